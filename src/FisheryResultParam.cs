using System;
using UnityEngine;

/// <summary>
/// What a fishery trip brings back (shipped as Resources/FisheryResultParam.param): per route, each fish
/// with its share of the catch, and whether it is a deep-sea fish (Sea 1).
/// </summary>
public class FisheryResultParam : DataClassBase
{
	[Serializable]
	public class Param
	{
		[SerializeField]
		private	ItemList	m_Name			= ItemList.NONE;
		[SerializeField]
		private	ItemList	m_FishName		= ItemList.NONE;
		[SerializeField]
		private	float		m_Rate;
		[SerializeField]
		private	int			m_Sea;

		//	Property.
		public	ItemList	Name		{ get { return m_Name; } }
		public	ItemList	FishName	{ get { return m_FishName; } }
		public	float		Rate		{ get { return m_Rate; } }
		public	int			Sea			{ get { return m_Sea; } }
	}

	[SerializeField]
	private	Param		[]m_Params = new Param[0];

	public	Param[] Params { get { return m_Params; } }
}
