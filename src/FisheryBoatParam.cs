using System;
using UnityEngine;

/// <summary>
/// The fishery boats (shipped as Resources/FisheryBoatParam.param): the fishing level that unlocks each,
/// how many trips it makes before it breaks, and the seconds a repair takes.
/// </summary>
public class FisheryBoatParam : DataClassBase
{
	[Serializable]
	public class Param
	{
		[SerializeField]
		private	ItemList	m_Name			= ItemList.NONE;
		[SerializeField]
		private	int			m_UnlockFishingLevel;
		[SerializeField]
		private	int			m_MaxUseCount;
		[SerializeField]
		private	int			m_RepairTime;

		//	Property.
		public	ItemList	Name				{ get { return m_Name; } }
		public	int			UnlockFishingLevel	{ get { return m_UnlockFishingLevel; } }
		public	int			MaxUseCount			{ get { return m_MaxUseCount; } }
		public	int			RepairTime			{ get { return m_RepairTime; } }
	}

	[SerializeField]
	private	Param		[]m_Params = new Param[0];

	public	Param[] Params { get { return m_Params; } }
}
