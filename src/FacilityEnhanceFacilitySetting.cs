using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The enhancements of each processing facility (the facility enhancer's list): for a facility, the
/// abilities it can unlock and, at the same index, the ability's strength (Values: the bonus rate of
/// COINUP / NYANCOINUP, the chance of SPEEDUP) and the coins, cat coins and items one unlock costs.
/// </summary>
public class FacilityEnhanceFacilitySetting : DataClassBase
{
	/// <summary>The items one unlock takes: target[i], count[i] of each.</summary>
	[Serializable]
	public class UpgradeItem
	{
		public List<ItemList> target = new List<ItemList>();
		public List<int> count = new List<int>();
	}

	[Serializable]
	public class InnerClass
	{
		[SerializeField]
		private	ItemList							m_Facility			= ItemList.NONE;
		[SerializeField]
		private	List<FacilityEnhanceUtil.ABILITY>	m_Abilities			= new List<FacilityEnhanceUtil.ABILITY>();
		[SerializeField]
		private	List<float>							m_Values			= new List<float>();
		[SerializeField]
		private	List<int>							m_UpgradeCoins		= new List<int>();
		[SerializeField]
		private	List<int>							m_UpgradeCatCoins	= new List<int>();
		[SerializeField]
		private	List<UpgradeItem>					m_UpgradeItems		= new List<UpgradeItem>();

		//	Property.
		public	ItemList							Facility			{ get { return m_Facility; } }
		public	List<FacilityEnhanceUtil.ABILITY>	Abilities			{ get { return m_Abilities; } }
		public	List<float>							Values				{ get { return m_Values; } }
		public	List<int>							UpgradeCoins		{ get { return m_UpgradeCoins; } }
		public	List<int>							UpgradeCatCoins		{ get { return m_UpgradeCatCoins; } }
		public	List<UpgradeItem>					UpgradeItems		{ get { return m_UpgradeItems; } }
	}

	[SerializeField]
	private	InnerClass		[]m_Param;

	/// <summary>The facility's row, or null when it has no enhancements.</summary>
	public InnerClass GetParam(ItemList facility)
	{
		if (m_Param == null)
		{
			return null;
		}
		foreach (InnerClass param in m_Param)
		{
			if (param.Facility == facility)
			{
				return param;
			}
		}
		return null;
	}
}
