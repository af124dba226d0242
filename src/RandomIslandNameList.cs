/*
 * Holds rows that pair an integer KeyIndex with a string key that defaults to an empty string. No
 * lookup by index is done here.
 */
using UnityEngine;
using System;

public class RandomIslandNameList : DataClassBase
{
	[SerializeField]
	private	InnerClass		[]m_Param;
	public	InnerClass[] Param { get { return m_Param; } }

	[Serializable]
	public class InnerClass
	{
		[SerializeField]
		private int	m_KeyIndex;
		[SerializeField]
		private string	m_StringKey = string.Empty;

		//	Property.
		public int KeyIndex { get { return m_KeyIndex; } set { m_KeyIndex = value; } }
		public string StringKey { get { return m_StringKey; } set { m_StringKey = value; } }
	}
}
