/*
 * Holds a list of sign board field managers set in the inspector and returns that same list.
 */
using UnityEngine;
using System.Collections.Generic;

//ブッシュの看板リストを保持
public class BushManager : MonoBehaviour
{
	[SerializeField]private List<ExtendFieldManager> m_signBoardList;

	public List<ExtendFieldManager> GetSignBoards()
	{
		return m_signBoardList;
	}
}
