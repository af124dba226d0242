/*
 * Holds the item master data and serves it as a dense table indexed by item value. The asset
 * serializes only the filled-in rows in m_Param, in any order. The first read of Param calls
 * BuildTable, which puts each row at the index of its own ItemList, fills every other slot with a
 * blank InnerClass, and caches the result in m_Table. GetParam bounds-checks an item against that
 * table, GetPrice picks a currency from the row, and GetItemsRequiredFishingLv scans every row.
 * Each row can also say whether the player has unlocked it, from the player and fishing levels.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The item master table. Callers read a row as Param[(int)item], so Param has one row for every
/// ItemList value below ItemListCount.N. The asset keeps only the rows the game fills in, each
/// naming its own item; the other slots are blank rows (ShopType NONE, nothing to buy or grow)
/// so that a look-up or a scan over the whole table never meets a hole.
/// GameController's item look-ups (GetItemParam, GetCoinPrice ...) go through GetParam and GetPrice.
/// </summary>
public class ItemListParam : DataClassBase
{
	/// <summary>
	/// Sparse rows as the asset stores them. Each row's own ItemList decides its slot, so the array
	/// order does not matter, and nothing reads this array again once the table is built.
	/// </summary>
	[SerializeField]
	private	InnerClass		[]m_Param;

	/// <summary>
	/// Dense table, null until the first Param read. Once built it is kept for the object's
	/// lifetime, so changes to m_Param made after that are not seen.
	/// </summary>
	private	InnerClass		[]m_Table = null;

	public	InnerClass[] Param
	{
		get
		{
			// Builds lazily on first access, and every later read returns the same array, so a
			// caller that changes a row changes it for everyone.
			if (m_Table == null)
			{
				BuildTable();
			}
			return m_Table;
		}
	}

	/// <summary>
	/// 価格情報 (the price an item is bought for: premium currency when it has a ruby price, coins otherwise)
	/// </summary>
	public class PriceParam
	{
		/// <summary>
		/// True for a ruby price. It is false for a coin price, and also for the empty price
		/// GetPrice returns for an item outside the table.
		/// </summary>
		public	bool	isRuby;
		public	int		count;
	}

	[Serializable]
	public class InnerClass
	{
		/// <summary>
		/// BuildTable uses this key to place the row; a row whose value is outside 0..N-1 is
		/// dropped.
		/// </summary>
		[SerializeField]
		private	ItemList			m_ItemList			= ItemList.NONE;
		[SerializeField]
		private	ItemList			m_ObjectName		= ItemList.NONE;
		[SerializeField]
		private	int					m_ObjectId;
		[SerializeField]
		private	ShopType			m_ShopType			= ShopType.NONE;
		[SerializeField]
		private	ShopType			m_AnyThingShopType	= ShopType.NONE;
		[SerializeField]
		private	ShopOptionIconType	m_OptionIconType	= ShopOptionIconType.NONE;
		[SerializeField]
		private	FunctionType		m_FunctionType		= FunctionType.NONE;
		[SerializeField]
		private	CopyRightType		m_CopyRightType		= CopyRightType.NONE;
		[SerializeField]
		private	int					m_EventId;
		[SerializeField]
		private	int					m_UnLockLevel;
		[SerializeField]
		private	int					m_UnLockFishingLevel;
		[SerializeField]
		private	int					m_Coin;
		[SerializeField]
		private	int					m_Ruby;
		[SerializeField]
		private	int					m_CatCoin;
		[SerializeField]
		private	int					m_SellMoney;
		[SerializeField]
		private	int					m_ExperiencePoint;
		/// <summary>Seconds to grow or to make.</summary>
		[SerializeField]
		private	float				m_WaitTime;
		/// <summary>-1: made in no facility.</summary>
		[SerializeField]
		private	int					m_FacilityId		= -1;
		[SerializeField]
		private	int					m_NewFacilityId		= -1;
		[SerializeField]
		private	float				m_NewWaitTime;
		[SerializeField]
		private	int					m_FacilityItemCount;
		/// <summary>
		/// Five fixed material slots; each Material_n goes with the MaterialCount_n of the same
		/// number.
		/// </summary>
		[SerializeField]
		private	ItemList			m_Material_0		= ItemList.NONE;
		[SerializeField]
		private	int					m_MaterialCount_0;
		[SerializeField]
		private	ItemList			m_Material_1		= ItemList.NONE;
		[SerializeField]
		private	int					m_MaterialCount_1;
		[SerializeField]
		private	ItemList			m_Material_2		= ItemList.NONE;
		[SerializeField]
		private	int					m_MaterialCount_2;
		[SerializeField]
		private	ItemList			m_Material_3		= ItemList.NONE;
		[SerializeField]
		private	int					m_MaterialCount_3;
		[SerializeField]
		private	ItemList			m_Material_4		= ItemList.NONE;
		[SerializeField]
		private	int					m_MaterialCount_4;
		[SerializeField]
		private	float				m_IconScaleX		= 1.0f;
		[SerializeField]
		private	float				m_IconScaleY		= 1.0f;
		/// <summary>Grid cells the object covers (1, 4, 9 or 16).</summary>
		[SerializeField]
		private	int					m_DiamondSide		= 1;
		[SerializeField]
		private	bool				m_IsSiloItem;
		[SerializeField]
		private	bool				m_IsBarnItem;

		public InnerClass() {}
		/// <summary>
		/// Blank row for a slot the asset leaves empty. Only ItemList and ObjectName are set, to
		/// the slot's item; every other field keeps its declared default (ShopType NONE, FacilityId
		/// -1, icon scales 1, DiamondSide 1, prices and counts 0).
		/// </summary>
		public InnerClass(ItemList item)
		{
			m_ItemList = item;
			m_ObjectName = item;
		}

		//	Property.
		public	ItemList			ItemList			{ get { return m_ItemList; }			set { m_ItemList = value; } }
		public	ItemList			ObjectName			{ get { return m_ObjectName; }			set { m_ObjectName = value; } }
		public	int					ObjectId			{ get { return m_ObjectId; }			set { m_ObjectId = value; } }
		public	ShopType			ShopType			{ get { return m_ShopType; }			set { m_ShopType = value; } }
		public	ShopType			AnyThingShopType	{ get { return m_AnyThingShopType; }	set { m_AnyThingShopType = value; } }
		public	ShopOptionIconType	OptionIconType		{ get { return m_OptionIconType; }		set { m_OptionIconType = value; } }
		public	FunctionType		FunctionType		{ get { return m_FunctionType; }		set { m_FunctionType = value; } }
		public	CopyRightType		CopyRightType		{ get { return m_CopyRightType; }		set { m_CopyRightType = value; } }
		public	int					EventId				{ get { return m_EventId; }				set { m_EventId = value; } }
		public	int					UnLockLevel			{ get { return m_UnLockLevel; }			set { m_UnLockLevel = value; } }
		public	int					UnLockFishingLevel	{ get { return m_UnLockFishingLevel; }	set { m_UnLockFishingLevel = value; } }
		public	int					Coin				{ get { return m_Coin; }				set { m_Coin = value; } }
		public	int					Ruby				{ get { return m_Ruby; }				set { m_Ruby = value; } }
		public	int					CatCoin				{ get { return m_CatCoin; }				set { m_CatCoin = value; } }
		public	int					SellMoney			{ get { return m_SellMoney; }			set { m_SellMoney = value; } }
		public	int					ExperiencePoint		{ get { return m_ExperiencePoint; }		set { m_ExperiencePoint = value; } }
		public	float				WaitTime			{ get { return m_WaitTime; }			set { m_WaitTime = value; } }
		public	int					FacilityId			{ get { return m_FacilityId; }			set { m_FacilityId = value; } }
		public	int					NewFacilityId		{ get { return m_NewFacilityId; }		set { m_NewFacilityId = value; } }
		public	float				NewWaitTime			{ get { return m_NewWaitTime; }			set { m_NewWaitTime = value; } }
		public	int					FacilityItemCount	{ get { return m_FacilityItemCount; }	set { m_FacilityItemCount = value; } }
		public	ItemList			Material_0			{ get { return m_Material_0; }			set { m_Material_0 = value; } }
		public	int					MaterialCount_0		{ get { return m_MaterialCount_0; }		set { m_MaterialCount_0 = value; } }
		public	ItemList			Material_1			{ get { return m_Material_1; }			set { m_Material_1 = value; } }
		public	int					MaterialCount_1		{ get { return m_MaterialCount_1; }		set { m_MaterialCount_1 = value; } }
		public	ItemList			Material_2			{ get { return m_Material_2; }			set { m_Material_2 = value; } }
		public	int					MaterialCount_2		{ get { return m_MaterialCount_2; }		set { m_MaterialCount_2 = value; } }
		public	ItemList			Material_3			{ get { return m_Material_3; }			set { m_Material_3 = value; } }
		public	int					MaterialCount_3		{ get { return m_MaterialCount_3; }		set { m_MaterialCount_3 = value; } }
		public	ItemList			Material_4			{ get { return m_Material_4; }			set { m_Material_4 = value; } }
		public	int					MaterialCount_4		{ get { return m_MaterialCount_4; }		set { m_MaterialCount_4 = value; } }
		public	float				IconScaleX			{ get { return m_IconScaleX; }			set { m_IconScaleX = value; } }
		public	float				IconScaleY			{ get { return m_IconScaleY; }			set { m_IconScaleY = value; } }
		public	int					DiamondSide			{ get { return m_DiamondSide; }			set { m_DiamondSide = value; } }
		public	bool				IsSiloItem			{ get { return m_IsSiloItem; }			set { m_IsSiloItem = value; } }
		public	bool				IsBarnItem			{ get { return m_IsBarnItem; }			set { m_IsBarnItem = value; } }

		/// <summary>プレイヤーレベルで解放済みか</summary>
		public bool IsUnlockedLevel
		{
			// Blank rows have UnLockLevel 0, so any player level of 0 or more counts as unlocked
			// for them.
			get { return PlayerController.GetLevel() >= m_UnLockLevel; }
		}

		/// <summary>プレイヤーレベルと釣りレベルの両方で解放済みか</summary>
		public bool IsUnlocked()
		{
			// Checks the player level first, so FishingController is not asked when that check
			// already fails.
			if (!IsUnlockedLevel)
			{
				return false;
			}
			// A fishing level of 0 or less means there is no fishing condition. For example,
			// UnLockFishingLevel 3 needs FishingController.GetLevel() to be at least 3.
			return m_UnLockFishingLevel <= 0 || FishingController.GetLevel() >= m_UnLockFishingLevel;
		}
	}

	/// <summary>
	/// The row of an item, or null for NONE and for values outside the table.
	/// </summary>
	public InnerClass GetParam(ItemList item)
	{
		int index = (int)item;
		// Rejects negative values and values at or past ItemListCount.N. Inside that range the
		// table has no nulls, so a non-null result is always a real row.
		if (index < 0 || index >= Param.Length)
		{
			return null;
		}
		return Param[index];
	}

	/// <summary>
	/// 購入価格: the ruby price when the item has one, else its coin price.
	/// </summary>
	public PriceParam GetPrice(ItemList item)
	{
		// Never returns null: an item outside the table yields a PriceParam with isRuby false and
		// count 0.
		PriceParam price = new PriceParam();
		InnerClass param = GetParam(item);
		if (param == null)
		{
			return price;
		}
		// A positive ruby price wins over any coin price. Ruby 5 and Coin 300 give isRuby true and
		// count 5; Ruby 0 and Coin 300 give isRuby false and count 300.
		price.isRuby = param.Ruby > 0;
		price.count = price.isRuby ? param.Ruby : param.Coin;
		return price;
	}

	/// <summary>
	/// 釣りレベルが解放条件に含まれるアイテム
	/// </summary>
	public List<InnerClass> GetItemsRequiredFishingLv()
	{
		// Returns a new list on each call, in item order. Blank rows have UnLockFishingLevel 0, so
		// they are never included.
		List<InnerClass> list = new List<InnerClass>();
		foreach (InnerClass param in Param)
		{
			if (param.UnLockFishingLevel > 0)
			{
				list.Add(param);
			}
		}
		return list;
	}

	private void BuildTable()
	{
		// Sized from ItemListCount.N, not from m_Param, so the table always has one slot per item
		// value.
		InnerClass[] table = new InnerClass[(int)ItemListCount.N];
		if (m_Param != null)
		{
			foreach (InnerClass param in m_Param)
			{
				// A later row overwrites an earlier one, so when two rows name the same item, the
				// last one in m_Param wins.
				int index = (int)param.ItemList;
				if (index >= 0 && index < table.Length)
				{
					table[index] = param;
				}
			}
		}
		// Fills the holes. For example, with N = 5 and asset rows for items 1 and 3, the table
		// becomes blank 0, row 1, blank 2, row 3, blank 4.
		for (int i = 0; i < table.Length; i++)
		{
			if (table[i] == null)
			{
				table[i] = new InnerClass((ItemList)i);
			}
		}
		// Assigned only after every slot is filled, so Param never hands out a half-built table.
		m_Table = table;
	}
}
