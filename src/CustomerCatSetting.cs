using System;
using UnityEngine;

/// <summary>
/// The second island's customers (Resources/CustomerCatSetting.param): each one's rarity, coat
/// colours (PartsColor by Customer.COLOR_PARTS; a clear colour for a part it lacks), the shop
/// clothes of its picture, its welcome message and the keys of what it says with an order.
/// </summary>
public class CustomerCatSetting : DataClassBase
{
	[SerializeField]
	private	InnerClass		[]m_Param;
	public	InnerClass[] Param { get { return m_Param; } }

	[Serializable]
	public class InnerClass
	{
		[SerializeField]
		private	Customer.CUSTOMER_ID	m_CustomerId	= Customer.CUSTOMER_ID.NONE;
		[SerializeField]
		private	Customer.RARITY			m_Rarity		= Customer.RARITY.NORMAL;
		[SerializeField]
		private	bool					m_Male;
		[SerializeField]
		private	Color[]					m_PartsColor	= new Color[0];
		[SerializeField]
		private	string[]				m_ShopEquipTextureName		= new string[0];
		[SerializeField]
		private	Vector3[]				m_ShopEquipTexturePosition	= new Vector3[0];
		[SerializeField]
		private	string					m_WelcomeMessageKey	= string.Empty;
		[SerializeField]
		private	string[]				m_SerifKey		= new string[0];

		//	Property.
		public	Customer.CUSTOMER_ID	CustomerId					{ get { return m_CustomerId; } }
		public	Customer.RARITY			Rarity						{ get { return m_Rarity; } }
		public	bool					Male						{ get { return m_Male; } }
		public	Color[]					PartsColor					{ get { return m_PartsColor; } }
		public	string[]				ShopEquipTextureName		{ get { return m_ShopEquipTextureName; } }
		public	Vector3[]				ShopEquipTexturePosition	{ get { return m_ShopEquipTexturePosition; } }
		public	string					WelcomeMessageKey			{ get { return m_WelcomeMessageKey; } }
		public	string[]				SerifKey					{ get { return m_SerifKey; } }
	}

	/// <summary>The customer's row; null for a customer the table does not hold.</summary>
	public InnerClass GetParam(Customer.CUSTOMER_ID customerId)
	{
		if (m_Param == null)
		{
			return null;
		}
		foreach (InnerClass param in m_Param)
		{
			if (param.CustomerId == customerId)
			{
				return param;
			}
		}
		return null;
	}
}
