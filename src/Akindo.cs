using UnityEngine;

/// <summary>The merchant cat standing on the friends' map: a tap plays its tap animation.</summary>
public class Akindo : MonoBehaviour
{
	[SerializeField]
	private string m_TapAnimation = "Tap";

	public void TapAction()
	{
		Animation anime = GetComponent<Animation>();
		if (anime != null && anime[m_TapAnimation] != null)
		{
			anime.Play(m_TapAnimation);
		}
	}
}
