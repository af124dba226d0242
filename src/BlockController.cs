/*
 * Holds a serialized text string and an OnBlocked method whose body is empty.
 */
using UnityEngine;
using ex2D;

public class BlockController : MonoBehaviour {

	[SerializeField]
	private string m_blockText;

	public void OnBlocked()
	{
	}

}
