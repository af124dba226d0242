/*
 * Keeps the names of sellable accessories for each body slot and loads their assets on demand.
 * Initialize runs once as the singleton is set up. It turns each name list from the inspector into
 * a lazily loading CachedPrefabs and into a set of ItemList values that IsSalesEnable checks, and
 * it warms the transform cache from a fixed list. GetWearAccessoryInfo looks an item up across the
 * five slot caches. UpdateItemLIst and ResetItemList switch accessory entries in GameController's
 * shared item table between buyable and non-buyable.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// アクセサリー管理用の仕組み
/// </summary>
public class AccessoryManager : EL_Singleton<AccessoryManager> {
    /// <summary>
    /// アクセサリーの販売情報
    /// </summary>
    [System.Serializable]
    public class SalesList {
        /// <summary>
        /// Each string list is filled in the inspector. The matching C-prefixed set holds the same
        /// names converted to ItemList and is rebuilt only by Initialize, so later edits to the
        /// lists do not reach the sets.
        /// </summary>
        public List<string> Head = new List<string>();              // 頭
        public HashSet<ItemList> CHead = new HashSet<ItemList>();
        public List<string> Eye = new List<string>();               // 目
        public HashSet<ItemList> CEye = new HashSet<ItemList>();
        public List<string> Mouth = new List<string>();             // 口
        public HashSet<ItemList> CMouth = new HashSet<ItemList>();
        public List<string> BodyUp = new List<string>();            // 上半身全般
        public HashSet<ItemList> CBodyUp = new HashSet<ItemList>();
        public List<string> BodyDown = new List<string>();          // 下半身全般
        public HashSet<ItemList> CBodyDown = new HashSet<ItemList>();
    }
    public SalesList m_SalesList = new SalesList();                 // アクセサリーの販売情報を保存するクラス
    /// <summary>
    /// インスペクタではうまく事前ロードさせることができない物のロードを確立させる
    /// </summary>
    List<string> PRELOAD_ACCESSORY_TRANSFORM = new List<string>(){ "BODYAPRON1BLUE","HEADCAT1WHITE","BODYFUNASSYI1","BODYFUNASSYI1_RIGHT","BODYFUNASSYI1_LEFT"};
    
    public class CachedPrefabs
    {
    	public HashSet<string> _salesList;
    	public Dictionary<string, ResourceRequest> _t = new Dictionary<string, ResourceRequest>();
    	
    	public CachedPrefabs( List<string> salesList )
    		{ this._salesList = new HashSet<string>(salesList); }
    	
    	public ResourceRequest this[string key]
    	{
    		get
    		{
    			// Only names in this slot's sales list are loaded, and any other key yields null
    			// without touching Resources. The first access starts Resources.LoadAsync and
    			// caches the request, so later accesses return that same request whether it has
    			// finished or not.
    			if (_salesList.Contains(key)) {
    				if (!_t.ContainsKey(key)) {
						ResourceRequest wai = Resources.LoadAsync<WearAccessoryInfo>(key);
						if (wai != null) {
    						_t.Add( key, wai);
						}
    				}
    				return _t.ContainsKey(key) ? _t[key] : null;
    			}
    			return null;
    		}
    	}
    }
    
    /// <summary>
    /// アクセサリーの位置情報
    /// </summary>
    public class CachedTransform
	{
		public Dictionary<string, AccessoryTransform> _t =
				new Dictionary<string, AccessoryTransform>();
	
		public AccessoryTransform this[string key]{ get {
			// Loaded synchronously from the Transform folder. Only a found asset is cached, so a
			// missing name is looked up again on every access.
			if (!_t.ContainsKey(key)) {
				AccessoryTransform at = Resources.Load<AccessoryTransform>("Transform/"+key);
				if( at != null )
					_t.Add(key,at);
			}
			return _t.ContainsKey(key)? _t[key] : null;
		}}
	}
    
    public CachedPrefabs Head;
    public CachedPrefabs Eye;
    public CachedPrefabs Mouth;
    public CachedPrefabs BodyUp;
    public CachedPrefabs BodyDown;
    public CachedTransform m_AccessoryTransform = new CachedTransform();
    // シングルトンクラスの初期化
    protected override void Initialize() {
        Head = new CachedPrefabs(m_SalesList.Head);
        Eye = new CachedPrefabs(m_SalesList.Eye);
        Mouth = new CachedPrefabs(m_SalesList.Mouth);
        BodyUp = new CachedPrefabs(m_SalesList.BodyUp);
        BodyDown = new CachedPrefabs(m_SalesList.BodyDown);

		m_SalesList.CHead = new HashSet<ItemList>();
		foreach( string name in m_SalesList.Head )
		{
			m_SalesList.CHead.Add(GameController.GetItemNameByName( name ));
		}
		m_SalesList.CEye = new HashSet<ItemList>();
		foreach( string name in m_SalesList.Eye )
		{
			m_SalesList.CEye.Add(GameController.GetItemNameByName( name ));
		}
		m_SalesList.CMouth = new HashSet<ItemList>();
		foreach( string name in m_SalesList.Mouth )
		{
			m_SalesList.CMouth.Add(GameController.GetItemNameByName( name ));
		}
		m_SalesList.CBodyUp = new HashSet<ItemList>();
		foreach( string name in m_SalesList.BodyUp )
		{
			m_SalesList.CBodyUp.Add(GameController.GetItemNameByName( name ));
		}
		m_SalesList.CBodyDown = new HashSet<ItemList>();
		foreach( string name in m_SalesList.BodyDown )
		{
			m_SalesList.CBodyDown.Add(GameController.GetItemNameByName( name ));
		}
		for( int i=0 ; i<PRELOAD_ACCESSORY_TRANSFORM.Count ; ++i )
		{
			// The result is discarded, because indexing alone fills the cache.
			AccessoryTransform acctf = m_AccessoryTransform[PRELOAD_ACCESSORY_TRANSFORM[i]];
		}
    }

	// 販売対象のアクセサリか判別
	public bool IsSalesEnable( string name )
	{
		return IsSalesEnable( GameController.GetItemNameByName(name) );
	}

	/// <summary>
	/// True when the item appears in any of the five slot sets. Each set starts empty and is filled
	/// by Initialize.
	/// </summary>
	public bool IsSalesEnable( ItemList item )
	{
		if(
			m_SalesList.CHead.Contains(item) ||
			m_SalesList.CEye.Contains(item) ||
			m_SalesList.CMouth.Contains(item) ||
			m_SalesList.CBodyUp.Contains(item) ||
			m_SalesList.CBodyDown.Contains(item)
		)
		{return true;}
		return false;
	}

    /// <summary>
    /// アクセサリー情報の取得
    /// </summary>
    /// <param name="itemList">アクセサリーのアイテム種別</param>
    /// <returns>アクセサリー情報</returns>
    public ResourceRequest GetWearAccessoryInfo( ItemList itemList ) {
		// The enum name is the resource key. Slots are tried in the order Head, Eye, Mouth,
		// BodyUp, BodyDown, and the first hit wins. The second indexer call returns the request
		// cached by the first, not a new load. Null means that no slot sells the item.
		string name = itemList.ToString();
        if (Head[name] != null) {
            return Head[name];
        } else if (Eye[name] != null) {
            return Eye[name];
        } else if (Mouth[name] != null) {
            return Mouth[name];
        } else if (BodyUp[name] != null) {
            return BodyUp[name];
        } else if (BodyDown[name] != null) {
            return BodyDown[name];
        }
        return null;
    }
    /// <summary>
	/// ItemListを更新する
    /// </summary>
    /// <param name="itemId">アイテム番号</param>
    /// <param name="isBuyable">購入可能かどうか</param>
	/// <param name="rem">残り</param>
	public void UpdateItemLIst( int itemId , bool isBuyable , float rem )
    {
		ItemListParam param = GameController.sInstance.m_ItemList;
		// An id at or past the end of the table is ignored, as is any entry that is not one of the
		// two accessory shop types.
		if( itemId < param.Param.Length )
		{
			ItemListParam.InnerClass itemlist = param.Param[itemId];
			if( 
				itemlist!=null && 
				( itemlist.ShopType == ShopType.ACCESSORIES_BUYABLE || itemlist.ShopType == ShopType.ACCESSORIES_NONBUYABLE )
			){
				// An item is buyable only when both inputs allow it. With isBuyable true and rem
				// 0.5 it becomes ACCESSORIES_BUYABLE. With rem 0, or with isBuyable false, it
				// becomes ACCESSORIES_NONBUYABLE.
				if( !isBuyable || rem <= 0 )
				{
					param.Param[itemId].ShopType = ShopType.ACCESSORIES_NONBUYABLE;
				}
				else
				{
					param.Param[itemId].ShopType = ShopType.ACCESSORIES_BUYABLE;
            	}
			}
        }
    }
	/// <summary>
	/// ItemListを初期化する
	/// </summary>
	public void ResetItemList()
    {
		ItemListParam param = GameController.sInstance.m_ItemList;
		// The ItemList value of each sales name is used directly as its index into Param, and a
		// name that is not an ItemList member makes Enum.Parse throw. Only buyable entries change,
		// so every sold accessory ends non-buyable and the rest of the table is left alone.
		foreach( string name in m_SalesList.Head )
		{
			int nId = (int)System.Enum.Parse( typeof( ItemList ) , name );
			if( nId != -1 && param.Param[nId] != null && param.Param[nId].ShopType == ShopType.ACCESSORIES_BUYABLE )
			{
				param.Param[nId].ShopType = ShopType.ACCESSORIES_NONBUYABLE;
			}
		}
		foreach( string name in m_SalesList.Eye )
		{
			int nId = (int)System.Enum.Parse( typeof( ItemList ) , name );
			if( nId != -1 && param.Param[nId] != null && param.Param[nId].ShopType == ShopType.ACCESSORIES_BUYABLE )
			{
				param.Param[nId].ShopType = ShopType.ACCESSORIES_NONBUYABLE;
			}
		}
		foreach( string name in m_SalesList.Mouth )
		{
			int nId = (int)System.Enum.Parse( typeof( ItemList ) , name );
			if( nId != -1 && param.Param[nId] != null && param.Param[nId].ShopType == ShopType.ACCESSORIES_BUYABLE )
			{
				param.Param[nId].ShopType = ShopType.ACCESSORIES_NONBUYABLE;
			}
		}
		foreach( string name in m_SalesList.BodyUp )
		{
			int nId = (int)System.Enum.Parse( typeof( ItemList ) , name );
			if( nId != -1 && param.Param[nId] != null && param.Param[nId].ShopType == ShopType.ACCESSORIES_BUYABLE )
			{
				param.Param[nId].ShopType = ShopType.ACCESSORIES_NONBUYABLE;
			}
		}
		foreach( string name in m_SalesList.BodyDown )
		{
			int nId = (int)System.Enum.Parse( typeof( ItemList ) , name );
			if( nId != -1 && param.Param[nId] != null && param.Param[nId].ShopType == ShopType.ACCESSORIES_BUYABLE )
			{
				param.Param[nId].ShopType = ShopType.ACCESSORIES_NONBUYABLE;
			}
		}
    }
}
