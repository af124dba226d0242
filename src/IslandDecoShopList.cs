using System;
using UnityEngine;

/// <summary>
/// The decorations of the island on the friends' map (Resources/IslandDecoShopList.param): each one's
/// name key, its picture and its price in premium currency.
/// </summary>
public class IslandDecoShopList : DataClassBase
{
	[SerializeField]
	private	InnerClass		[]m_Param;
	public	InnerClass[] Param { get { return m_Param; } }

	[Serializable]
	public class InnerClass
	{
		[SerializeField]
		private	string	m_NameKey			= string.Empty;
		[SerializeField]
		private	string	m_DecoSpriteName	= string.Empty;
		[SerializeField]
		private	int		m_Price;

		//	Property.
		public	string	NameKey			{ get { return m_NameKey; } }
		public	string	DecoSpriteName	{ get { return m_DecoSpriteName; } }
		public	int		Price			{ get { return m_Price; } }
	}
}
