using System;
using UnityEngine;

/// <summary>
/// The fishing rods (shipped as Resources/FishingRodParam.param): the fishing level that unlocks each,
/// how many casts it lasts before it breaks, what it adds to a fish's fight (FishMover7), the strengths
/// shown for it (RodStatus) and the picture of it broken.
/// </summary>
public class FishingRodParam : DataClassBase
{
	[Serializable]
	public class Param
	{
		[SerializeField]
		private	ItemList	m_Name			= ItemList.NONE;
		[SerializeField]
		private	int			m_UnlockFishingLevel;
		[SerializeField]
		private	int			m_MaxCount;
		/// <summary>Added to the fish's weights of its fight levels (FishFightParam.Ratio).</summary>
		[SerializeField]
		private	int			[]m_Ratio		= new int[0];
		[SerializeField]
		private	float		m_DodgeCenter;
		[SerializeField]
		private	float		m_MinSpeedOffset;
		[SerializeField]
		private	float		m_MoveRadiusScale	= 1f;
		[SerializeField]
		private	float		m_MinSpeed;
		[SerializeField]
		private	float		m_MaxSpeed;
		[SerializeField]
		private	int			m_TextAttack;
		[SerializeField]
		private	int			m_TextDeffence;
		[SerializeField]
		private	int			m_TextSpeed;
		[SerializeField]
		private	string		m_BreakImageKey	= string.Empty;

		//	Property.
		public	ItemList	Name				{ get { return m_Name; } }
		public	int			UnlockFishingLevel	{ get { return m_UnlockFishingLevel; } }
		public	int			MaxCount			{ get { return m_MaxCount; } }
		public	int[]		Ratio				{ get { return m_Ratio; } }
		public	float		DodgeCenter			{ get { return m_DodgeCenter; } }
		public	float		MinSpeedOffset		{ get { return m_MinSpeedOffset; } }
		public	float		MoveRadiusScale		{ get { return m_MoveRadiusScale; } }
		public	float		MinSpeed			{ get { return m_MinSpeed; } }
		public	float		MaxSpeed			{ get { return m_MaxSpeed; } }
		public	int			TextAttack			{ get { return m_TextAttack; } }
		public	int			TextDeffence		{ get { return m_TextDeffence; } }
		public	int			TextSpeed			{ get { return m_TextSpeed; } }
		public	string		BreakImageKey		{ get { return m_BreakImageKey; } }
	}

	[SerializeField]
	private	Param		[]m_Params = new Param[0];

	public	Param[] Params { get { return m_Params; } }

	/// <summary>The rod's row, or null when it is no rod.</summary>
	public Param GetParamByName(ItemList name)
	{
		foreach (Param param in m_Params)
		{
			if (param.Name == name)
			{
				return param;
			}
		}
		return null;
	}
}
