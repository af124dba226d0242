using System;
using UnityEngine;

/// <summary>
/// How a fish swims before it bites (shipped as Resources/FishMoveParam.param, a row by the fish's item
/// name): how long it rests at each point of its path (FishMover2).
/// </summary>
public class FishMoveParam : DataClassBase
{
	[Serializable]
	public class Param : ICloneable
	{
		[SerializeField]
		private	string		m_Name			= string.Empty;
		[SerializeField]
		private	float		m_MinWaitTime;
		[SerializeField]
		private	float		m_MaxWaitTime;

		//	Property.
		public	string		Name		{ get { return m_Name; } }
		public	float		MinWaitTime	{ get { return m_MinWaitTime; }	set { m_MinWaitTime = value; } }
		public	float		MaxWaitTime	{ get { return m_MaxWaitTime; }	set { m_MaxWaitTime = value; } }

		public object Clone()
		{
			return MemberwiseClone();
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
