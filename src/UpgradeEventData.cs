using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// イベントアップグレードのモデルです。
/// </summary>
public class UpgradeEventData
{
    /// <summary>イベントのユニークIDです</summary>
	public int id;

    /// <summary>終わるまでの残り時間</summary>
    public float remainingEndTime=0f;

    /// <summary>ボタンに表示するテキストです</summary>
    public string buttonName;

    /// <summary>アップグレードするターゲットのデータです</summary>
    public List<UpgradeEventTargetData> targets;

    /// <summary>
    /// Initializes a new instance of the <see cref="UpgradeEventData"/> class.
    /// </summary>
    public UpgradeEventData () {}

    /// <summary>
    /// Initializes a new instance of the <see cref="UpgradeEventData"/> class.
    /// </summary>
    /// <param name="res">Res.</param>
	public UpgradeEventData(UpgradeEventResModel res)
    {
        this.id = res.id;
        this.remainingEndTime = res.remainingEndTime;
        this.targets = res.targets.Select (x => new UpgradeEventTargetData (x.id, x.targetId, x.nextId, x.time, x.description, x.assetPath, x.scale, x.color,x.items.Select(y=>new UpgradeEventItemData(y.itemId, y.itemCount, y.scale)).ToList())).ToList();
        this.buttonName = res.buttonName;
    }

    /// <summary>
    /// Walks the upgrade chain from targetId by following nextId, yielding each target in order;
    /// stops at the first id with no matching target, so an id not in targets yields nothing.
    /// </summary>
    public IEnumerable<UpgradeEventTargetData> GetFollowingTarget (int targetId)
    {
        bool find = false;
        do {
            var data = targets.GetTargetData (targetId);
            find = data != null;
            if (find) {
                yield return data;
                targetId = data.nextId;
            }
        } while(find);
    }

    /// <summary>指定したイベントがアクティブであるかどうかを返します。</summary>
    /// <returns>アクティブならばtrueを返します。</returns>
    public bool IsActiveEvent()
    {
        // Only HOLDING or FINISH come back from GetEventHoldingPeriod, so the result is decided by
        // remainingEndTime alone.
        switch (GetEventHoldingPeriod())
        {
			case EventHoldingPeriod.FINISH:
				return false;
			case EventHoldingPeriod.HOLDING:
			case EventHoldingPeriod.UPCOMING:
				return true;
        }
        return true;
    }

    /// <summary>現在の開催期間を取得します。</summary>
    /// <returns>開催期間の状態</returns>
	public EventHoldingPeriod GetEventHoldingPeriod()
	{
		// Zero or negative remaining time counts as finished; remainingEndTime is the value read
		// in the constructor and is not counted down here.
		return remainingEndTime>0 ? EventHoldingPeriod.HOLDING : EventHoldingPeriod.FINISH;

	}

	/// <summary>指定しをItemIdが条件に当てはまるかどうか返します。</summary>
	/// <returns><c>true</c>条件に当てはまる。<c>false</c>条件にあてはまらない</returns>
	/// <param name="itemId">Item identifier.</param>
	/// <param name="targetId">Target identifier.</param>
	public bool IsEventItem(int itemId, int targetId)
	{
	    return  GetItem(itemId, targetId) != null;
	}

	public bool IsTarget(int target)
	{
		return GetTarget (target) != null;
    }

	public UpgradeEventItemData GetItem(int itemId,int targetId)
	{
		var items = GetItemsByTarget (targetId);
		return items != null ? items.GetItemData (itemId) : null;
	}

    /// <summary>
	/// このイベントアップグレードのターゲットデータを返してす。
    /// </summary>
    /// <returns>ターゲットデータ</returns>
	public UpgradeEventTargetData GetTarget(int targetId)
	{
		return targets.GetTargetData (targetId);
    }

    /// <summary>
	/// 対象のアップグレードターゲットで使用されるアイテムデータを返してす。
    /// </summary>
    /// <returns>ターゲットで使用するアイテムデータ</returns>
    public List<UpgradeEventItemData> GetItemsByTarget(int targetId)
    {
        // FirstOrDefault returns null when no target matches, so an unknown targetId returns null.
        var target = targets.FirstOrDefault(x => x.targetId == targetId);
        return target != null ? target.items : null;
    }
}
