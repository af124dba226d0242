/*
 * Manages a placeable part that characters enter, sit in and leave, tracking which of its entry
 * points are taken in the bit mask used. IsUsable picks the first free entry point near the
 * character, sets its bit, raises m_EnteringCount and packs that index's points and timings into a
 * RoutineParam for changeState. Finish later releases that bit and lowers the count, and the
 * lights go off only once the count reaches zero. Whether one occupant blocks the whole part or
 * only its own entry point depends on simultaneousUse.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// にゃんこイグルーのデコパーツ管理クラス
/// </summary>
public class DrarivanIgloo : DecopartsManager
{
    /// <summary>
    /// When false, any set bit in used makes the whole part busy; when true, each entry point is
    /// occupied independently.
    /// </summary>
    [SerializeField]
    private bool simultaneousUse = false;

    /// <summary>
    /// 入る位置
    /// </summary>
    [SerializeField]
    public Vector3[] entryPoints;

    /// <summary>
    /// 中間地点
    /// </summary>
    [SerializeField]
    public Vector3[] middlePoints;

    /// <summary>
    /// スワレ位置
    /// </summary>
    [SerializeField]
    public Vector3[] sitPoints;

    /// <summary>
    /// 出る位置
    /// </summary>
    [SerializeField]
    public Vector3[] exitPoints;

    /// <summary>
    /// スワレ時間
    /// </summary>
    [SerializeField]
    private float[] sitTimes;

    /// <summary>
    /// スワレ開始タイミング
    /// </summary>
    [SerializeField]
    private float[] sitStartTimings;

    /// <summary>
    /// 匍匐時間
    /// </summary>
    [SerializeField]
    private float[] crawlTimes;

    /// <summary>
    /// Switched on and off together by SetLight and SetLightForce.
    /// </summary>
    [SerializeField]
    private List<GameObject> lightOnObjects;

    /// <summary>
    /// 使用状況
    /// </summary>
    private int used;

    /// <summary>
    /// 猫が入った、あるいは入る途中であることを表す
    /// </summary>
    private int m_EnteringCount;

    /// <summary>
    /// Only read from outside through EnableAdjustPoint.
    /// </summary>
    [SerializeField]
    private bool enableAdjustPoint = false;

    [SerializeField]
    private AdjustExitPoint m_adjustExitPoint;

    [Serializable]
    public class AdjustExitPoint
    {
        public float time;
        public float zValue;
    }

    /// <summary>
    /// コルーチン用のパラメーター
    /// </summary>
    public class RoutineParam
    {
        public Vector3 entryPoint;    // 入口点
        public Vector3 actionPoint;   // スワリ点
        public Vector3 middlePoint;   // 中間地点
        public Vector3 exitPoint;     // 出口点
        public float crawlTime;       // 匍匐時間
        public float actionTime;      // アクション時間
        public float situpTime;       // 起上り時間
        public float actionStartTiming; // アクション開始タイミング
        /// <summary>
        /// Single-bit mask of the claimed entry point, which Finish takes to release it.
        /// </summary>
        public int useFlag;

        public float minSitTime;      // 滞在時間の最小値
        public float maxSitTime;      // 滞在時間の最大値
    }

    [SerializeField]
    private float minSitTime = 5f;

    [SerializeField]
    private float maxSitTime = 10f;

    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_DrarivanIgloo;

    public bool EnableAdjustPoint { get { return this.enableAdjustPoint; } }

    public AdjustExitPoint adjustExitPoint { get { return m_adjustExitPoint; } }

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }


    public override bool IsBusy()
    {
        return used != 0;
    }

    public override bool IsAllBusy()
    {
        // With simultaneousUse and three entry points, all are busy when used equals (1 << 3) - 1
        // = 7, binary 111.
        return (!simultaneousUse && (used != 0)) ||
           (simultaneousUse && used == ((1 << entryPoints.Length) - 1));
    }

    public override bool IsPlayingAnimation()
    {
        return simultaneousUse ? IsAllBusy() : IsBusy();
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        if (simultaneousUse)
        {
            // Entry point 2 tests mask 1 << 2 = 4 against used.
            return ((1 << entryPointIndex) & used) != 0;
        }
        return used != 0;
    }

    protected override void Awake()
    {
        base.Awake();

        used = 0;
        m_EnteringCount = 0;
    }

    public void Finish(int useFlag)
    {
        // The count drops before SetLight, so the last occupant to finish sees zero and the lights
        // turn off.
        used &= ~useFlag;
        m_EnteringCount -= 1;
        SetLight(false);
    }

    /// <summary>
    /// 使用可能判定
    /// </summary>
    /// <param name="chara">猫</param>
    /// <returns>使用可能なパラメーター/使用不可能の場合null</returns>
    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        // 完全に使用中の場合リターン
        if (!simultaneousUse && used != 0)
        {
            // Without simultaneous use, one occupant blocks every entry point.
            return null;
        }

        // 猫とオブジェクトの相対位置
        var p = chara.transform.localPosition - transform.localPosition;

        // 各出入り口のループ
        for (int i = 0; i < entryPoints.Length; i++)
        {
            // The turned entry point is compared with the character's offset p, so both positions
            // are relative to this object's local position.
            var wp = RevisionTurn(entryPoints[i]);

            // 自身を判別するビットマスクを作成
            int mask = 1 << i;

            // 使用中であることを判別
            if ((mask & used) != 0)
                continue;

            // 出入り口が離れている場合は判定しない
            if ((wp - p).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
                continue;

            // ステートに渡すパラメーターを作成
            var param = new RoutineParam();

            // 使用中をセット
            used |= mask;
            // This count, not used, decides when SetLight may turn the lights off.
            m_EnteringCount += 1;

            // The timing and point arrays are read at index i, so each must be at least as long as
            // entryPoints.
            param.crawlTime = crawlTimes[i];
            param.actionStartTiming = sitStartTimings[i];
            param.actionTime = sitTimes[i];
            // Stand-up time reuses the sit time for the same entry point.
            param.situpTime = sitTimes[i];

            param.actionPoint = RevisionTurn(sitPoints[i]);
            param.entryPoint = wp;
            param.middlePoint = RevisionTurn(middlePoints[i]);
            param.exitPoint = RevisionTurn(exitPoints[i]);
            param.useFlag = mask;

            param.minSitTime = minSitTime;
            param.maxSitTime = maxSitTime;

            // Only the first free entry point within range is claimed, and the loop stops here.
            return CreateParam(changeState, param);
        }

        // Null when every entry point is taken or out of range.
        return null;
    }

    /// <summary>
    /// 光を灯す(入った時点、最後に出た時点で呼ぶ)
    /// </summary>
    /// <param name="isEnable">光を灯すかの判定</param>
    public void SetLight(bool isEnable)
    {
        // Turning on always applies, but turning off waits until no character is entering or
        // inside.
        if (isEnable)
        {
            this.lightOnObjects.ForEach(obj =>
            {
                obj.SetActive(true);
            });
        }
        else if (!isEnable && m_EnteringCount == 0)
        {
            this.lightOnObjects.ForEach(obj =>
            {
                obj.SetActive(false);
            });
        }
    }

    /// <summary>
    /// 光を灯す(DB用)
    /// </summary>
    /// <param name="isEnable"></param>
    public void SetLightForce(bool isEnable)
    {
        // Ignores m_EnteringCount and sets every object to the given state.
        this.lightOnObjects.ForEach(obj =>
        {
            obj.SetActive(isEnable);
        });
    }
}
