/*
 * A goal post that counts how many characters are inside it through m_EnteringCount, capped by
 * m_MaxEnteringCount, and offers one entry point. IsUsable checks that the character is near the
 * turn-adjusted entry point and adds one to the count. It then returns a RoutineParam with the
 * turn-adjusted threshold, stay and exit points for the changeState routine. Finish takes one
 * away, and all the busy queries come from the count.
 */
using UnityEngine;


/// <summary>ゴールポストクラス</summary>
public class GoalPost : DecopartsManager
{
    /// <summary>初期位置.</summary>
    [SerializeField]
    private Vector3 m_EntryPoint;

    /// <summary>閾値地点.</summary>
    [SerializeField]
    private Vector3 m_ThresholdPoint;

    /// <summary>遊ぶ地点.</summary>
    [SerializeField]
    private Vector3 m_StayPoint;

    /// <summary>さよなら地点.</summary>
    [SerializeField]
    private Vector3 m_ExitPoint;


    /// <summary>閾値地点に到達する時間.</summary>
    [SerializeField]
    private float m_ThresholdPointReachTime = 0.05f;

    /// <summary>出入口に入ることができる最大猫の数.</summary>
    [SerializeField]
    private int m_MaxEnteringCount = 1;

    /// <summary>
    /// The character state passed to CreateParam. It is serialized, so each instance can choose the
    /// routine.
    /// </summary>
    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_GoalPost;

    /// <summary>入出入口に入っている猫の数.</summary>
    private int m_EnteringCount;

    /// <summary>猫が入出入口をロックしているリクエストの数.</summary>
    private int m_LockRequestCount;

    /// <summary>将猫が入出入口から出た時間.</summary>
    private float m_LastExitTime = 0.0f;


    #region public.
    /// <summary>入口座標を取得する</summary>
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(new Vector3[] { m_EntryPoint });
    }


    /// <summary>入出入口が使用されているか.</summary>
    public override bool IsBusy()
    {
        return m_EnteringCount > 0;
    }

    /// <summary>全ての入出入口が使用されているか.</summary>
    public override bool IsAllBusy()
    {
        // With the default maximum of 1, a single occupant makes the post fully busy.
        return (m_EnteringCount >= m_MaxEnteringCount);
    }

    /// <summary>指定した入出入口は使用されているか.</summary>
    public override bool IsBusyByEntryPoint(int i)
    {
        // There is only one entry point, so the index is ignored.
        return IsAllBusy();
    }

    /// <summary>現在アニメーション中か.</summary>
    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    /// <summary>使用終了.</summary>
    public void Finish()
    {
        // Finish must be called once for each successful IsUsable. Nothing stops the count from
        // going below zero.
        m_EnteringCount--;
    }
    #endregion public.

    #region Overrider
    /// <summary>初期化</summary> 
    protected override void Awake()
    {
        base.Awake();

        m_EnteringCount = 0;
    }

    /// <summary>入出入口を使用可能かどうかを調べる</summary>
    protected override Param IsUsable(Character chara)
    {

        // 入場条件の判定
        if (IsAllBusy())
        {
            return null;
        }

        // 判定に使用するデータの作成
        Vector3 pos = chara.transform.localPosition - transform.localPosition;
        // The entry point is turned once and used both for the distance test and in the parameter.
        Vector3 entryPos = RevisionTurn(m_EntryPoint);

        for (int i = 0; i < m_MaxEnteringCount; i++)
        {
            // 判定
            if ((entryPos - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                return null;
            }

            // The count rises before the parameter is returned, so a later caller is turned away
            // once the maximum is reached.
            m_EnteringCount++;

            RoutineParam param = new RoutineParam();
            param.entryPoint = entryPos;
            param.thresholdPoint = RevisionTurn(m_ThresholdPoint);
            param.stayPoint = RevisionTurn(m_StayPoint);
            param.exitPoint = RevisionTurn(m_ExitPoint);
            // stayPointReachTime and stayAnimTime are not set here, so they stay at zero.
            param.thresholdPointReachTime = m_ThresholdPointReachTime;

            return CreateParam(changeState, param);
        }

        return null;
    }
    #endregion Overrider


    #region DecopartsMethod
    public bool IsAnimating()
    {
        // Reports whether the Animation component on this object is playing. The component must be
        // present.
        return GetComponent<Animation>().isPlaying;
    }
    #endregion DecopartsMethod.


    #region public
    public class RoutineParam
    {

        /// <summary>入口.</summary>
        public Vector3 entryPoint;

        /// <summary>閾値座標.</summary>
        public Vector3 thresholdPoint;

        /// <summary>遊ぶ座標.</summary>
        public Vector3 stayPoint;

        /// <summary>出口座標.</summary>
        public Vector3 exitPoint;


        /// <summary>出口座標の閾値地点まで到達する時間.</summary>
        public float thresholdPointReachTime;

        /// <summary>閾値地点から遊ぶ座標まで到達する時間.</summary>
        public float stayPointReachTime;

        /// <summary>遊ぶアニメの時間.</summary>
        public float stayAnimTime;
    }
    #endregion public
}
