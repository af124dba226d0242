/*
 * Holds a list of string keys, one per row. StringKey reads and writes m_WearNameKey, which starts
 * empty.
 */
using UnityEngine;
using System;

public class RandomDrarivanNameList : DataClassBase
{
	[SerializeField]
	private	InnerClass		[]m_Param;
	public	InnerClass[] Param { get { return m_Param; } }

	[Serializable]
	public class InnerClass
	{
		[SerializeField]
		private string	m_WearNameKey = string.Empty;

		//	Property.
		public string StringKey { get { return m_WearNameKey; } set { m_WearNameKey = value; } }
	}
}
