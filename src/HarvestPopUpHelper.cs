/*
 * Lays out icons of the items that can be obtained by exchange on a background sprite. SetUI takes
 * item-list entries that have no shop type, whose function is unlocked and that HarvestUtil
 * accepts. It sorts them by unlock level and keeps those at or below the player's level. It then
 * hides every icon and picks one of three background scales and position tables by how many items
 * remain. Each matching icon is shown at the slot given by the item's rank. The scale and position
 * tables are static and shared by every instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/*
 * 無料でお得！交換所から交換できるアイテムの画像を表示するためのクラス
*/

public class HarvestPopUpHelper : MonoBehaviour
{
    /// <summary>
    /// Inspector-assigned icon and item pairs; an icon is shown only if its item ID is among the
    /// unlocked items.
    /// </summary>
    [SerializeField]
    List<IconInfo> m_iconList;

	public exSprite m_Bg;	// 背景

	/// <summary>
	/// These counts are 2, 5 and 15, and SetUI uses them as thresholds for choosing a layout.
	/// </summary>
	static public int ICON_POSITION_SIZE_1_COUNT { get { return m_IconPositionList1.Count(); } }
	static public int ICON_POSITION_SIZE_2_COUNT { get { return m_IconPositionList2.Count(); } }
	static public int ICON_POSITION_SIZE_3_COUNT { get { return m_IconPositionList3.Count(); } }

	/// <summary>
	/// Index 0, 1 or 2 is paired with position list 1, 2 or 3 respectively.
	/// </summary>
	static Vector2[] m_BgScaleList = new Vector2[]
	{
		new Vector2(1.0f,1.0f),
		new Vector2(1.5f,1.5f),
		new Vector2(2.0f,2.0f)
	};

	static Vector3[] m_IconPositionList1 =
	{
		new Vector3(-100,200,-1),
		new Vector3(-225,100,-1),
	};

	static Vector3[] m_IconPositionList2 =
	{
		new Vector3(-100,275,-1),
		new Vector3(-230.0f,200,-1),
		new Vector3(-330.0f,90,-1),
		new Vector3(-240.0f,330,-1),
		new Vector3(-360.0f,215,-1),
	};

	static Vector3[] m_IconPositionList3 =
	{
		new Vector3(-75,348.6f,-1),
		new Vector3(-180,315,-1),
		new Vector3(-280,240,-1),
		new Vector3(-371.4f,164.5f,-1),
		new Vector3(-460,85,-1),
		new Vector3(-120,452,-1),
		new Vector3(-223.6f,398.1f,-1),
		new Vector3(-333.2f,332.1f,-1),
		new Vector3(-430.7f,256,-1),
		new Vector3(-524.2f,165.5f,-1),
		new Vector3(-204.9f,510,-1),
		new Vector3(-309.4f,485,-1),
		new Vector3(-408.7f,425,-1),
		new Vector3(-490.1f,361.6f,-1),
		new Vector3(-559.7f,281.9f,-1),
	};



    /// <summary>
    /// アイコン配置情報
    /// </summary>
    [System.Serializable]
    public class IconInfo
    {
		/// <summary>
		/// アイコンスプライト
		/// </summary>
        public exSprite m_icon;

		/// <summary>
		/// アイテムID
		/// </summary>
        public ItemList m_itemID;
    }

    /// <summary>
    /// UI設定
    /// </summary>
    public void SetUI()
    {
        ItemListParam paramList = GameController.sInstance.m_ItemList;
        List<ItemListParam.InnerClass> localFirstList = new List<ItemListParam.InnerClass>();
        List<ItemList> unlockItemList = new List<ItemList>();

        int i;
        for (i = 0; i < paramList.Param.Length; i++)
        {
			// 交換所から交換できるアイテムのみ要素追加
			if (paramList.Param[i].ShopType == PopUpShopType.NULL &&
                FunctionController.I.IsFunctionUnlocked(paramList.Param[i].FunctionType) &&
				HarvestUtil.IsHarvestEnable(paramList.Param[i].ObjectName))
			{
				localFirstList.Add(paramList.Param[i]);
			}
        }

        // Sorts in ascending unlock level, so earlier-unlocked items take the lower position
        // slots.
        localFirstList.Sort(delegate(ItemListParam.InnerClass a, ItemListParam.InnerClass b)
        {
            return a.UnLockLevel - b.UnLockLevel;
        });

        for (i = 0; i < localFirstList.Count; i++)
        {
            // The list is sorted, but every entry is still checked against the player level rather
            // than stopping at the first higher one.
            if (localFirstList[i].UnLockLevel <= PlayerController.GetLevel())
            {
                unlockItemList.Add(localFirstList[i].ObjectName);
            }
        }

		// Hides every icon first, so icons for items not in the unlocked list stay hidden.
		for(i = 0; i < m_iconList.Count ; i ++)
		{
			m_iconList[i].m_icon.gameObject.SetActive(false);
        }

		m_Bg.gameObject.SetActive(true);

		// For example, 4 unlocked items exceed 2 but not 5, so the background scales to 1.5 and
		// the five-slot list is used; 6 or more items select scale 2.0 and the fifteen-slot list.
		Vector3[] positionList = null;

		// 解放されているアイテムの数に応じて背景画像のスケールと、アイコンの位置を切り替える
		if (ICON_POSITION_SIZE_2_COUNT < unlockItemList.Count)
		{
			m_Bg.scale = m_BgScaleList[2];
			positionList = m_IconPositionList3;
		}
		else if (ICON_POSITION_SIZE_1_COUNT < unlockItemList.Count)
		{
			m_Bg.scale = m_BgScaleList[1];
			positionList = m_IconPositionList2;
		}
		else
		{
			m_Bg.scale = m_BgScaleList[0];
			positionList = m_IconPositionList1;
		}

		// 各アイコンの配置を変更
        for (i = 0; i < unlockItemList.Count; i++)
        {
            // Every entry with this item ID is placed, so duplicates share the same slot.
            var list = m_iconList.Where(o => o.m_itemID == unlockItemList[i]);

            foreach (var iconInfo in list)
            {
                iconInfo.m_icon.gameObject.SetActive(true);
                // The transform scale is reset before the sprite scale is set, so only
                // GetIconScale decides the final size.
                iconInfo.m_icon.transform.localScale = Vector3.one;
                iconInfo.m_icon.scale = GetIconScale(iconInfo.m_itemID);
                // The slot index is the item's rank in the sorted unlocked list.
                iconInfo.m_icon.transform.localPosition = positionList[i];
            }
        }
    }

    // コットンだけスケールが異なるため、そのための処理
    private Vector2 GetIconScale(ItemList item)
    {
        // Cotton is drawn at 0.85 and every other item at 1.0.
        switch (item)
        {
            case ItemList.COTTON:
                return new Vector2(0.85f, 0.85f);

            default:
                return new Vector2(1.0f, 1.0f);
        }
    }
}
