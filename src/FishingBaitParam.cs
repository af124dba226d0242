using System;
using UnityEngine;

/// <summary>
/// The baits (shipped as Resources/FishingBaitParam.param): the fishing level that unlocks each, its place
/// in the bait popup, and how likely a cast with it draws a fish of each rarity (weights by FishRare:
/// SS, S, A, B, C, D, E).
/// </summary>
public class FishingBaitParam : DataClassBase
{
	[Serializable]
	public class Param
	{
		[SerializeField]
		private	ItemList	m_ObjectName	= ItemList.NONE;
		[SerializeField]
		private	int			m_UnlockLevel;
		[SerializeField]
		private	int			m_SortId;
		[SerializeField]
		private	int			[]m_RareRate	= new int[0];

		//	Property.
		public	ItemList	ObjectName	{ get { return m_ObjectName; } }
		public	int			UnlockLevel	{ get { return m_UnlockLevel; } }
		public	int			SortId		{ get { return m_SortId; } }
		public	int[]		RareRate	{ get { return m_RareRate; } }
	}

	[SerializeField]
	private	Param		[]m_Params = new Param[0];

	public	Param[] Params { get { return m_Params; } }
}
