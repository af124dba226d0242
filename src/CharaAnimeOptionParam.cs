using System;
using UnityEngine;

/// <summary>
/// Where the option parts of a cat lie in depth for each animation: a row per animation name (the
/// CharaAnime name with _Front, _Back or _Both) with the order index of each part
/// (CharacterLayer.GetOptionZValue).
/// </summary>
public class CharaAnimeOptionParam : DataClassBase
{
	[SerializeField]
	private InnerClass[] m_Param = null;

	public InnerClass[] Param
	{
		get { return m_Param; }
	}

	[Serializable]
	public class InnerClass
	{
		public string AnimeName;
		public OptionParts[] OptionParts;
	}

	[Serializable]
	public class OptionParts
	{
		public string OptionName;
		public int OptionOrderIndex;
	}
}
