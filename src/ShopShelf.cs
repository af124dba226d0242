/*
 * Builds one shop shelf row. CreateShelf reuses or instantiates an item view for each entry in the
 * shelf data, positions the views and hides leftover ones. SetShelfLayout then applies shelf,
 * badge and label styling, matched by type name from serialized layout lists, and shows or hides
 * the category button. Taps on items and on the category button are forwarded to callbacks that
 * CreateShelf stores. Null shelf data just deactivates the shelf.
 */
using System.Collections.Generic;
using System;
using DynamicAtlas;
using UnityEngine;

public class ShopShelf : MonoBehaviour
{
	// Left align default position and distance
	// (Change position with center alignment if changed distance between shelfs)
	public static readonly float BASE_POSITION_LEFT_ALIGMENT  = -360;
	/// <summary>
	/// With these values the n-th regular item sits at x = -360 + 240·n, giving -360, -120, 120 and
	/// 360 for n = 0 to 3.
	/// </summary>
	public static readonly float DICETANCE_LEFT_ALIGMENT = 240f;

	#region //-- OBJECT
    [SerializeField] GameObject m_shopItemPrefab;
	[SerializeField] ShopShelfCategoryButton m_categoryButton;
	#endregion

	#region //-- COLOR SETTING
	[SerializeField] exSpriteBorder m_ShelfSpriteBorder;
	
	[SerializeField] GameObject m_BadgeObject;
	[SerializeField] exSprite m_BadgeSprite;
	[SerializeField] exSprite m_BadgeIconSprite;
	[SerializeField] TextMeshHelper m_BadgeTextMeshHelper;

	[SerializeField] GameObject m_LabelObject;
	[SerializeField] TextMeshHelper m_LabelTextMeshHelper;
	[SerializeField] exSpriteBorder m_LabelSpriteBorder;
	
	[SerializeField] List<ShopShelfLayout.ShelfLayout> m_shelfLayoutList;
	[SerializeField] List<ShopShelfLayout.BadgeLayout> m_badgeLayoutList;
	[SerializeField] List<ShopShelfLayout.LabelLayout> m_labelLayoutList;
	#endregion

	#region //-- CACHE
	private Transform m_transformCache;
    public Transform m_transform
    {
        get { return m_transformCache ?? (m_transformCache = transform); }
    }
    #endregion

    #region //-- GETTER
    public class Data
    {
        public Data() {}

		/// <summary>
		/// Copies the display fields from a layout model. Underscores in the name become line
		/// breaks, so a badge name "A_B" renders on two lines. The item list starts empty for the
		/// caller to fill, and m_index starts at 0.
		/// </summary>
		public Data(ShopLayoutModel layout) 
		{
            m_index = 0;
			m_category = layout.Category;
			m_isDeploy = layout.IsDeploy;
			m_badgeName = (layout.Name).Replace("_", "\r\n");
			m_badgeType = layout.BadgeType;
			m_labelName = layout.LabelName;
			m_labelType = layout.LabelType;
			m_shelfType = layout.ShelfType;
			m_fileName = layout.fileName;
			m_itemDataList = new List<ShopItem.Data>();
		}

        public int m_index;
        public bool m_isDeploy;
        public string m_category;
        public string m_badgeName;
        public string m_badgeType;
        public string m_labelName;
        public string m_labelType;
        public string m_shelfType;
        public string m_fileName;
        public List<ShopItem.Data> m_itemDataList;
    }
    
    public ShopShelf.Data m_shopShelfData;
	private List<ShopItem> m_shopItemList = new List<ShopItem>();
	/// <summary>
	/// Both callbacks are overwritten on every CreateShelf call, even with null data; a null
	/// callback makes that tap a no-op.
	/// </summary>
	private Action<int> m_onTapItemCallBack;
    private Action<string> m_onTapCategoryCallBack;

    #endregion

    #region //-- BASE
    public void CreateShelf(ShopShelfController controller, ShopShelf.Data shelfData, HashSet<ItemList> _newItems, Action<int> onTapItemCallBack, Action<string> onTapCategoryCallBack)
    {
        m_shopShelfData = shelfData;
        m_onTapItemCallBack = onTapItemCallBack;
        m_onTapCategoryCallBack = onTapCategoryCallBack;
        if(shelfData != null)
        {
            int item_count = shelfData.m_itemDataList.Count;
			for(int i = 0;i < item_count; i++)
			{				
                ShopItem.Data data = shelfData.m_itemDataList[i];
				GameObject obj;
                
				ShopItem item;
				
				// A view already pooled at this index is reused; otherwise a new one is
				// instantiated and appended to the pool.
				if(m_shopItemList.Count > i && m_shopItemList[i] != null)
				{
					obj = m_shopItemList[i].gameObject;
					item = m_shopItemList[i];
				}
				else
				{
					obj = GameObject.Instantiate(m_shopItemPrefab);
					item = obj.GetComponent<ShopItem>();
					m_shopItemList.Add(item);
				}

				ItemListParam.InnerClass param = GameController.GetItemParam((ItemList)data.m_itemId);
				
				obj.transform.parent = this.transform;
				
				// The invitation stamp is centered whatever the item count.
				if(data.m_itemId == (int)ItemList.STAMP_INVIATION)
				{
					obj.transform.localPosition = new Vector3(0f,0f,0f);
				}				
				else if(param.ShopType == ShopType.ITEMPACK)
				{
					// For item packs, one is centered and two sit at x = -160 and 200 (-160 +
					// 360·i). Three or more only log an error and keep the view's previous
					// position.
					switch(item_count)
					{
						case 1:
						obj.transform.localPosition = new Vector3(0f,0f,0f);
						break;
					
						case 2:
						obj.transform.localPosition = new Vector3(-160f + 360f * i,0f,0f);						
						break;

						default:
						Debug.LogError("ItemPack max 2 per Shelf.");
						break;
					
					}
				}
				else
				{					
					// Other items are left-aligned on the 240 step and placed at z -0.5.
					obj.transform.localPosition = new Vector3(BASE_POSITION_LEFT_ALIGMENT + DICETANCE_LEFT_ALIGMENT * i ,0f,-0.5f);
				}
				
                obj.transform.localScale = Vector3.one;
				item.Show(controller, i);
				// The new-item flag is true only when a set is given and it contains this item id.
				item.SetItem(data, _newItems != null ? _newItems.Contains((ItemList)data.m_itemId) : false, OnTappedShopItem);
			}

			// 数が足りない商品を非表示にする
			if(item_count < m_shopItemList.Count)
			{
				// Extra pooled views are hidden rather than destroyed, so a later shelf with more
				// items can reuse them.
				for(int i = item_count;i < m_shopItemList.Count;i++)
				{
					m_shopItemList[i].Hide();
				}
			}

			SetShelfLayout();
			this.gameObject.SetActive(true);
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }
	
	#region //-- COLOR SETTING
	/// <summary>
	/// Each layout list is searched in order for the first entry whose enum value name equals the
	/// type string from the data. When no shelf layout matches, the border is left unchanged; when
	/// no badge layout matches, the badge is hidden.
	/// </summary>
	private void SetShelfLayout()
	{
		if(m_shopShelfData == null){return;}

		string shelf_type = m_shopShelfData.m_shelfType;
		
		ShopShelfLayout.ShelfLayout shelfLayout = null;
		
		foreach(ShopShelfLayout.ShelfLayout layout in m_shelfLayoutList)
		{
			if(((ShelfType)layout.m_shelfType).ToString().Equals(shelf_type))
			{
				shelfLayout = layout;
				break;
			}
		}
		
		if(shelfLayout != null)
		{
			m_ShelfSpriteBorder.SetBorder(shelfLayout.m_border,m_ShelfSpriteBorder.atlas);
			m_ShelfSpriteBorder.color = shelfLayout.m_color;
		}
		
		string badge_type = m_shopShelfData.m_badgeType;		
		ShopShelfLayout.BadgeLayout badgeLayout = null;
		
		foreach(ShopShelfLayout.BadgeLayout layout in m_badgeLayoutList)
		{
			if(((BadgeType)layout.m_badgeType).ToString().Equals(badge_type))
			{
				badgeLayout = layout;
				break;
			}
		}
		
		if(badgeLayout != null)
		{
			SpriteUtility.SetSpriteFromName3(m_BadgeSprite,badgeLayout.m_badgeImageName);
			m_BadgeSprite.color = badgeLayout.m_badgeColor;

			SpriteUtility.SetSpriteFromName3(m_BadgeIconSprite,badgeLayout.m_badgeIconImageName);
			m_BadgeIconSprite.color = badgeLayout.m_badgeIconColor;
			m_BadgeIconSprite.scale = new Vector2(badgeLayout.m_badgeIconScale,badgeLayout.m_badgeIconScale);
			
			m_BadgeTextMeshHelper.SetColor(badgeLayout.m_textColor);			
		
			// The badge sprite is shown only when there is badge text, but its colors and icon
			// scale are set either way.
			if(!string.IsNullOrEmpty(m_shopShelfData.m_badgeName))
			{
				m_BadgeSprite.gameObject.SetActive(true);
				m_BadgeTextMeshHelper.SetText(m_shopShelfData.m_badgeName);	
			}
			else
			{
				m_BadgeSprite.gameObject.SetActive(false);
			}
				
		}
		else
		{
			m_BadgeSprite.gameObject.SetActive(false);
		}

		string label_type = m_shopShelfData.m_labelType;
		ShopShelfLayout.LabelLayout labelLayout = null;
		
		foreach(ShopShelfLayout.LabelLayout layout in m_labelLayoutList)
		{			
			if(((LabelType)layout.m_Type).ToString().Equals(label_type))
			{
				labelLayout = layout;
				break;
			}
		}
		
		// The label shows only for a non-null type other than "NONE" with non-empty text; its
		// colors come from the matching label layout.
		if(label_type != null && m_shopShelfData.m_labelType != "NONE" && !string.IsNullOrEmpty(m_shopShelfData.m_labelName))	
		{
			m_LabelObject.SetActive(true);
			m_LabelTextMeshHelper.SetColor(labelLayout.m_textColor);		
			m_LabelTextMeshHelper.SetText(m_shopShelfData.m_labelName);
			m_LabelSpriteBorder.color = labelLayout.m_color;
		}
		else
		{
			m_LabelObject.SetActive(false);
		}

		// A non-deployed shelf shows the category button with an icon named after the shelf's file
		// name; a deployed shelf hides the button.
		if (!m_shopShelfData.m_isDeploy)
		{
			this.m_categoryButton.SetSprite(m_shopShelfData.m_fileName);
		}
        else {
            this.m_categoryButton.Hide();
        }
	}
	#endregion
	

    /// <summary>
    /// Destroys every pooled item view, hidden ones included, clears the data and destroys the
    /// shelf object.
    /// </summary>
    public void Destroy()
    {
        foreach(ShopItem item in m_shopItemList)
        {
            item.Destroy();
        }
        m_shopShelfData = null;
        GameObject.DestroyObject(this.gameObject);
    }
	
	public void OnTappedShopItem(int itemId)
	{
		if (m_onTapItemCallBack != null)
		{
			m_onTapItemCallBack(itemId);
		}
	}
	
    /// <summary>
    /// Passes the category of the current shelf data to the stored callback.
    /// </summary>
    public void CategoryButtonReleased()
    {
        if(m_onTapCategoryCallBack != null)
        {
            m_onTapCategoryCallBack(m_shopShelfData.m_category);
        }
    }

	#endregion

	#region //-- TUTORIAL
    /// <summary>
    /// Returns the first pooled view whose ItemId matches, or null when none does; hidden views are
    /// searched too.
    /// </summary>
    public Transform FindItemTransformByItemId(int itemId)
    {
        foreach(ShopItem shopItem in m_shopItemList)
        {
			if(itemId == shopItem.ItemId)
			{
                return shopItem.transform;
			}
        }
        return null;
    }
	#endregion
}
