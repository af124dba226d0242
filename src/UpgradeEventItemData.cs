/*
 * One required item for an upgrade, with its display size. itemObjectId is turned into an ItemList
 * value through GameController's objectsItemList.
 */
using UnityEngine;
using System.Collections.Generic;

public class UpgradeEventItemData
{
    /// <summary> 必要アイテムの表示に使われるID </summary>
	public int itemObjectId;

    /// <summary> 必要アイテムの数 </summary>
	public int itemCount;

    /// <summary>
    /// 必要アイテムの表示サイズ
    /// </summary>
	public Vector2 scale;

    public UpgradeEventItemData () {}

	public UpgradeEventItemData(int item, int count, List<float> itemScale)
    {
        this.itemObjectId = item;
        this.itemCount = count;
		// A null scale list gives 0.775 on both axes; otherwise the first two entries are used as
		// x and y.
		this.scale = itemScale == null ? Vector2.one * 0.775f : new Vector2 (itemScale [0], itemScale [1]);
    }

    public int itemId
    {
		get{
			// Without a GameController instance, every item reads as WHEAT.
			return (int)(GameController.sInstance == null ? ItemList.WHEAT : GameController.sInstance.objectsItemList[itemObjectId]);
		}
    }
}
