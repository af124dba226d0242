/*
 * Holds a facility's upgrade progress together with its event data. An upgrade is in progress
 * exactly when startAt differs from DateTime.MinValue. StartUpgrade fills the timer and target
 * fields and deducts the required items, FinishUpgrade resets them, Resume restores saved values,
 * and BoostItemRemainingTime moves the start time. SetEventData swaps the event data without
 * touching the timer.
 */
using UnityEngine;
using System;

/// <summary>
/// アップグレードイベントのデータ/処理を持つクラスです。
/// SaveManagerで保存/復元を行うため、直接生成する必要はありません。
/// </summary>
public class UpgradeEventModel {
    public bool isResume;
    public UpgradeEventModel() { }


	/// <summary> アップグレード対象のID </summary>
	public int upgradeEventItemId
	{
		get; protected set;
	}

    /// <summary> アップグレードを開始した時間 </summary>
    public DateTime startAt
    {
        get; protected set;
    }

    /// <summary>アップグレードを完了させるのに必要な時間 </summary>
    public TimeSpan needTime
    {
        get; protected set;
    }

	/// <summary> アップグレードするターゲットのID </summary>
	public int targetId
	{
		get; protected set;
	}

	/// <summary> アップグレード後の施設ID </summary>
	public int nextId
	{
		get; protected set;
	}

    public int eventId
    {
        get; protected set;
    }

    public UpgradeEventData eventData
    {
        get; protected set;
    }

	public UpgradeEventModel(UpgradeEventResModel resModel)
	{
		// startAt keeps its default, DateTime.MinValue, so a newly built model is not upgrading.
		eventData = new UpgradeEventData (resModel);
	}


	public void SetEventData(UpgradeEventData data)
	{
		this.eventData = data;
		// data must not be null, and eventId follows its id.
		this.eventId = data.id;
	}

    public void Resume(int _upgradeEventItemId, DateTime time, TimeSpan need, int target, int next, int id)
    {
        this.upgradeEventItemId = _upgradeEventItemId;
        this.startAt = time;
        this.needTime = need;
        this.targetId = target;
        this.nextId = next;
        this.eventId = id;
        // isResume is true only when the restored start time marks an upgrade in progress.
        this.isResume = this.startAt != DateTime.MinValue;
    }

	/// <summary> 開催中もしくは、弊社施設であるかどうかを判断します。 </summary>
	/// <returns><c>true</c>, if active event was ised, <c>false</c> otherwise.</returns>
	public bool IsActiveEvent()
	{
		// An upgrade in progress keeps the model active even after its event has ended.
		return (eventData != null && eventData.IsActiveEvent()) || IsUpgrading();
	}

	public bool IsTarget(int target)
	{
		return eventData == null ? false : eventData.IsTarget (target);
	}



    public bool IsUpgradable(int targetId)
    {
        if (!IsUpgrading())
        {
            return false;
        }
        var now = GameController.GetNowTime();
        
        // Compares now with the end time in the long form GetNowTime returns. Example: a start of
        // T with 300 s needed becomes upgradable at T+300 s.
        return now >= startAt.Add(needTime).ToBinary();
    }

    public bool CanUpgrade(int targetId)
    {
        var target = eventData.GetTarget (targetId);
        foreach (var x in target.items) {
            // Checks every required item against the player's stock; any shortfall returns false.
            var have = PlayerController.GetItemCount ((ItemList)x.itemId);
            if (have < x.itemCount)
                return false;
        }

        return true;
    }

    public void StartUpgrade(int targetId, DateTime startTime)
    {

		var target = eventData.GetTarget (targetId);
        this.upgradeEventItemId = target.id;
        this.startAt = startTime;
        // target.time is in seconds, so 3600 becomes one hour.
        this.needTime = TimeSpan.FromSeconds(target.time);

        this.targetId = targetId;
		this.nextId = target.nextId;

        foreach (var x in target.items) {
			// Adding a negative count removes the required items from the player.
			PlayerController.AddItemCount ((ItemList)x.itemId, -x.itemCount);
		}

		UpgradeEventUIManager.sInstance.SetCount (true);
    }

    public void FinishUpgrade()
    {
        // Resetting startAt is what makes IsUpgrading false; upgradeEventItemId and eventId are
        // kept.
        startAt = DateTime.MinValue;
        needTime = TimeSpan.Zero;
        targetId = 0;
        nextId = 0;
    }

    public bool IsUpgrading()
    {
        return startAt != DateTime.MinValue;
    }

    public void BoostItemRemainingTime(DateTime time)
    {
        // Only the start changes, so the end time moves by the same amount.
        startAt = time;
    }
}
