using System;
using UnityEngine;

/// <summary>
/// The fishery's sea routes per boat (shipped as Resources/FisheryRouteParam.param): the seconds a trip
/// takes and how many cats it needs.
/// </summary>
public class FisheryRouteParam : DataClassBase
{
	[Serializable]
	public class Param
	{
		[SerializeField]
		private	ItemList	m_Name			= ItemList.NONE;
		[SerializeField]
		private	ItemList	m_BoatName		= ItemList.NONE;
		[SerializeField]
		private	int			m_FisheryTime;
		[SerializeField]
		private	int			m_NeedPeople;

		//	Property.
		public	ItemList	Name		{ get { return m_Name; } }
		public	ItemList	BoatName	{ get { return m_BoatName; } }
		public	int			FisheryTime	{ get { return m_FisheryTime; } }
		public	int			NeedPeople	{ get { return m_NeedPeople; } }
	}

	[SerializeField]
	private	Param		[]m_Params = new Param[0];

	public	Param[] Params { get { return m_Params; } }
}
