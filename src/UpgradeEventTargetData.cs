/*
 * Describes one upgrade step of an event: the facility to upgrade, the facility it becomes, the
 * duration in seconds, the display asset and the required items. objectId and nextObjectId index
 * GameController's objectsItemList, and targetId and nextId return the ItemList values found
 * there.
 */
using UnityEngine;
using System.Collections.Generic;

public class UpgradeEventTargetData  {
	/// <summary>イベントのユニークIDです</summary>
	public int id;

    /// <summary>アップグレードするゲーム内施設のItemEnumに設定して下さい</summary>
	public int objectId;

    /// <summary>アップグレード後施設のItemEnumに設定して下さい</summary>
	public int nextObjectId;

    /// <summary>アップグレードにかかる時間を秒で設定して下さい</summary>
	public int time;

	public string description;

    /// <summary>アップグレード中に表示する画像のパスを設定して下さい</summary>
	public string assetPath;

    /// <summary>アップグレード時の表示する画像の拡大率です</summary>
	public Vector2 assetScale;

    /// <summary>画像に赤色を乗算したい場合は、別途使用カラーを設定して下さい。</summary>
	public List<int> color;

	/// <summary>アップグレード開始に必要なアイテムを設定して下さい</summary>
	public List<UpgradeEventItemData> items;

    public UpgradeEventTargetData() { }

	public UpgradeEventTargetData(int i, int target, int next, int t, string desc, string asset,List<float> scale, List<int> col, List<UpgradeEventItemData> item)
    {
        this.id = i;
		this.objectId = target;
        this.nextObjectId = next;
        // Read by UpgradeEventModel.StartUpgrade through TimeSpan.FromSeconds.
        this.time = t;
		this.description = desc;
        this.assetPath = asset;
		// A null scale list gives (1, 1); otherwise the first two entries are used as x and y.
		this.assetScale = scale == null ? Vector2.one : new Vector2 (scale[0],scale[1]);
		this.color = col;
		this.items = item;
    }

	public int targetId
    {
		get{ 
			// Without a GameController instance, targetId and nextId both read as WHEAT, so every
			// target then has the same id.
			return (int)(GameController.sInstance == null ? ItemList.WHEAT : GameController.sInstance.objectsItemList[this.objectId]);
		}
    }

    public int nextId
    {
		get{
			return (int)(GameController.sInstance == null ? ItemList.WHEAT : GameController.sInstance.objectsItemList[nextObjectId]);
        }
    }
}
