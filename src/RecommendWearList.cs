/*
 * Holds rows that each pair a name key with a list of WearAccessoryInfo entries.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RecommendWearList : DataClassBase
{
	[SerializeField]
	private	InnerClass		[]m_Param;
	public	InnerClass[] Param { get { return m_Param; } }

	[Serializable]
	public class InnerClass
	{
		[SerializeField]
		private string	m_NameKey = string.Empty;

		[SerializeField]
		private List<WearAccessoryInfo>	m_WearList = new List<WearAccessoryInfo>();

		//	Property.
		public string NameKey { get { return m_NameKey; } set { m_NameKey = value; } }
		public List<WearAccessoryInfo> WearList { get { return m_WearList; } set { m_WearList = value; } }
	}
}
