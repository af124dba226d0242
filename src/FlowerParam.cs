using UnityEngine;
using System;

/// <summary>
/// The flower book: each flower's number, season and the two goals shown for it.
/// </summary>
public class FlowerParam : DataClassBase
{
	/// <summary>What a flower book goal counts (COUNT: flowers of that kind grown).</summary>
	public enum FlowerAchivementType
	{
		NONE,
		COUNT,
	}

	[Serializable]
	public class Param
	{
		[SerializeField]
		private	ItemList				m_Name			= ItemList.NONE;
		[SerializeField]
		private	int						m_Number;
		[SerializeField]
		private	int						m_Season;
		[SerializeField]
		private	FlowerAchivementType	m_AchieveType1;
		[SerializeField]
		private	string					m_AchieveValue1	= string.Empty;
		[SerializeField]
		private	FlowerAchivementType	m_AchieveType2;
		[SerializeField]
		private	string					m_AchieveValue2	= string.Empty;

		//	Property.
		public	ItemList				Name			{ get { return m_Name; }			set { m_Name = value; } }
		public	int						Number			{ get { return m_Number; }			set { m_Number = value; } }
		public	int						Season			{ get { return m_Season; }			set { m_Season = value; } }
		public	FlowerAchivementType	AchieveType1	{ get { return m_AchieveType1; }	set { m_AchieveType1 = value; } }
		public	string					AchieveValue1	{ get { return m_AchieveValue1; }	set { m_AchieveValue1 = value; } }
		public	FlowerAchivementType	AchieveType2	{ get { return m_AchieveType2; }	set { m_AchieveType2 = value; } }
		public	string					AchieveValue2	{ get { return m_AchieveValue2; }	set { m_AchieveValue2 = value; } }
	}

	[SerializeField]
	private	Param		[]m_Param;

	/// <summary>
	/// The flower's entry, or null when the book has none.
	/// </summary>
	public Param GetParamByName(ItemList item)
	{
		if (m_Param == null)
		{
			return null;
		}
		foreach (Param param in m_Param)
		{
			if (param.Name == item)
			{
				return param;
			}
		}
		return null;
	}
}
