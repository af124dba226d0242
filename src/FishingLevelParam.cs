using System;
using UnityEngine;

/// <summary>
/// The angler's levels (shipped as Resources/FishingLevelParam.param): the experience needed to leave each
/// level, its rank title (a GameString key) and the presents given on reaching it.
/// </summary>
public class FishingLevelParam : DataClassBase
{
	[Serializable]
	public class Param
	{
		[SerializeField]
		private	int			m_Level;
		[SerializeField]
		private	int			m_Exp;
		[SerializeField]
		private	string		m_Rank			= string.Empty;
		[SerializeField]
		private	ItemList	[]m_Present		= new ItemList[0];
		[SerializeField]
		private	int			[]m_PresentCount	= new int[0];

		//	Property.
		public	int			Level			{ get { return m_Level; } }
		public	int			Exp				{ get { return m_Exp; } }
		public	string		Rank			{ get { return m_Rank; } }
		public	ItemList[]	Present			{ get { return m_Present; } }
		public	int[]		PresentCount	{ get { return m_PresentCount; } }
	}

	[SerializeField]
	private	Param		[]m_Params = new Param[0];

	public	Param[] Params { get { return m_Params; } }

	/// <summary>The level's row, or null past the last level.</summary>
	public Param GetParamByLevel(int level)
	{
		foreach (Param param in m_Params)
		{
			if (param.Level == level)
			{
				return param;
			}
		}
		return null;
	}
}
