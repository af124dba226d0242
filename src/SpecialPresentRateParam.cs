/*
 * Holds rows that pair an item with a count and a list of float rates, with constructors for
 * building rows in code.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SpecialPresentRateParam : DataClassBase
{
	[SerializeField]
	private	InnerClass		[]m_Param;
	public	InnerClass[] Param { get { return m_Param; } }

	[Serializable]
	public class InnerClass
	{
		[SerializeField]
		private	ItemList		m_ItemName		= ItemList.NONE;
		[SerializeField]
		private int				m_Count;
		[SerializeField]
		private List<float>		m_Rate			= new List<float>();

		public InnerClass() {}
		public InnerClass( ItemList itemName, int count, List<float> rate )
		{
			ItemName	= itemName;
			Count		= count;
			// Stores the caller's list reference, not a copy, so later changes to that list show
			// through Rate.
			Rate		= rate;
		}

		//	Property.
		public ItemList				ItemName		{ get { return m_ItemName; }		set { m_ItemName = value; } }
		public int					Count			{ get { return m_Count; }			set { m_Count = value; } }
		public List<float>			Rate			{ get { return m_Rate; }			set { m_Rate = value; } }

	}
}
