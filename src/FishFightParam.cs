using System;
using UnityEngine;

/// <summary>
/// How a hooked fish fights (shipped as Resources/FishFightParam.param; a fish names its fights in
/// FishListParam.FightTypes): the weights of its strength levels (level 0 heads for the circle's centre,
/// level n for its n-th ring), how often it dodges the centre, its speeds and how often it turns quickly.
/// FishingController hands out a copy, which FishMover7 adjusts by the rod.
/// </summary>
public class FishFightParam : DataClassBase
{
	[Serializable]
	public class Param : ICloneable
	{
		[SerializeField]
		private	string		m_Name				= string.Empty;
		[SerializeField]
		private	int			[]m_Ratio			= new int[0];
		[SerializeField]
		private	int			m_SumRatio;
		[SerializeField]
		private	float		m_DodgeCenter;
		[SerializeField]
		private	float		m_MinSpeedOffset;
		[SerializeField]
		private	float		m_MoveRadiusScale	= 1f;
		[SerializeField]
		private	float		m_QuickTurnFreq		= 1f;

		//	Property.
		public	string		Name			{ get { return m_Name; } }
		public	int[]		Ratio			{ get { return m_Ratio; }			set { m_Ratio = value; } }
		public	int			SumRatio		{ get { return m_SumRatio; }		set { m_SumRatio = value; } }
		public	float		DodgeCenter		{ get { return m_DodgeCenter; }		set { m_DodgeCenter = value; } }
		public	float		MinSpeedOffset	{ get { return m_MinSpeedOffset; }	set { m_MinSpeedOffset = value; } }
		public	float		MoveRadiusScale	{ get { return m_MoveRadiusScale; }	set { m_MoveRadiusScale = value; } }
		public	float		QuickTurnFreq	{ get { return m_QuickTurnFreq; }	set { m_QuickTurnFreq = value; } }

		public object Clone()
		{
			Param param = (Param)MemberwiseClone();
			param.m_Ratio = (int[])m_Ratio.Clone();
			return param;
		}
	}

	[SerializeField]
	private	Param		[]m_Params = new Param[0];

	public Param GetParamByName(string name)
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
