/*
 * Runs a drum-set decoration. IsUsable gives a nearby character one free seat, with its entry,
 * way, sit and exit points and timing, and marks the seat in the m_SitPointFlag bitmask until
 * Finish clears it. While a character plays, PlaySound starts a coroutine that lowers the BGM,
 * plays the Drum2 sound effect a set number of times back to back, and then restores the BGM;
 * StopSound cuts this short. BlowBass and OpenShot animate the bass drum and the hi-hat, the
 * hi-hat after a 0.1 second delay.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// ドラムのやつ。
/// </summary>
public class DrumSet : DecopartsManager
{
    /// <summary>
    /// ルーチンのパラメータ。
    /// </summary>
    public class RoutineParam
    {
        public Vector3 entryPoint;  // 入る座標
        public Vector3 wayPoint;    // 中間点
        public Vector3 sitPoint;    // 座る座標
        public Vector3 exitPoint;   // 立ち上がる座標
        public int useMask;         // 使うマスク

        public float sitUpTime;     // 上がる時間
        public float sitDownTime;   // 下がる時間

        public float waitStartTime; // 演奏開始までの時間
        public float waitEndTime;   // 演奏開始から完全に演奏を終了するまでの時間

        /// <summary>最低動作回数</summary>
        public int minActionCount;
        /// <summary>最大動作回数</summary>
        public int maxActionCount;
        /// <summary>ドラムの動作リスト</summary>
        public List<DrumAction> m_DrumAction;
    }

    /// <summary>
    /// ドラムの状態
    /// </summary>
    [System.Serializable]
    public enum DrumState
    {
        /// <summary>閉めるハイハットでたたく</summary>
        CloseHighHat,
        /// <summary>ハイハットとスネアで叩く</summary>
        HighHatSnare,
        /// <summary>移動</summary>
        Move,
        /// <summary>フィル入れて叩く</summary>
        Fill,
        /// <summary>フラム</summary>
		Flam,
        /// <summary>空けるハイハットで叩く</summary>
		OpenHighHat
    }

    /// <summary>
    /// ドラムのアクションを表すクラス
    /// </summary>
    [System.Serializable]
    public class DrumAction
    {
        /// <summary>動作をするまでの時間</summary>
        public float time;
        /// <summary>どう動くか</summary>
        public DrumState state;
    }

    [SerializeField]
    GameObject m_BassDrum;  // バスドラムオブジェクト
    [SerializeField]
    GameObject m_HighHat;   // ハイハットオブジェクト

    /// <summary>
    /// Entry index i also selects m_Waypoints[i], m_SitPoints[i] and m_ExitPoints[i] in IsUsable,
    /// so those arrays need at least as many elements.
    /// </summary>
    [SerializeField]
    Vector3[] m_EntryPoints;   // 入場ポイントリスト
    [SerializeField]
    Vector3[] m_Waypoints;     // 中間ポイントリスト
    [SerializeField]
    Vector3[] m_SitPoints;     // アクションポイントリスト
    [SerializeField]
    Vector3[] m_ExitPoints;    // 出口ポイントリスト

    [SerializeField]
    float m_SitUpTime;         // 上がる時間

    [SerializeField]
    float m_SitDownTime;       // 下がる時間

    [SerializeField]
    float m_WaitStartTime;     // 演奏開始までの時間

    [SerializeField]
    float m_WaitEndTime;       // 演奏開始から完全に演奏を終了するまでの時間

    [SerializeField]
    int m_MinActionCount;      // 最低動作回数

    [SerializeField]
    int m_MaxActionCount;      // 最大動作回数

    // ドラムの動作リスト
    [SerializeField]
    List<DrumAction> m_DrumAction;

    // KyubiのStateを定義.
    [SerializeField]
    CharacterState m_ChangeState = CharacterState.Decoparts_Shower;

    // 音を鳴らしているか
    bool m_IsPlayingSound;

    /// <summary>
    /// Bit i is set while seat i is taken; IsAllBusy sizes the full mask by m_SitPoints.Length.
    /// </summary>
    int m_SitPointFlag;	// 使っている座る場所のマスクリスト。

    ObjectManager m_ObjManager;	// オブジェクト管理クラス

    /// <summary>
    /// 入場ポイントを返す。
    /// </summary>
    public override Vector3[] GetEntryPoints()
    {
        return this.RevisionTurn(m_EntryPoints);
    }

    /// <summary>
    /// 使用中かどうか。
    /// </summary>
    public override bool IsBusy()
    {
        return (m_SitPointFlag != 0);
    }

    /// <summary>
    /// 全部使用済みかどうか。
    /// </summary>
    public override bool IsAllBusy()
    {
        // With 2 seats full = 3: a flag of 1 leaves one seat free, and a flag of 3 means every
        // seat is taken.
        var full = (1 << m_SitPoints.Length) - 1;
        return (m_SitPointFlag & full) == full;
    }

    /// <summary>
    /// 指定の入口を使用しているかどうか。
    /// </summary>
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return ((m_SitPointFlag & (1 << entryPointIndex)) != 0);
    }

    public override bool IsPlayingAnimation()
    {
        // 全て使用中なら
        if (IsAllBusy())
        {
            // 演出中
            return true;
        }

        return false;
    }

    protected override void Awake()
    {
        base.Awake();

        m_SitPointFlag = 0;
        m_ObjManager = transform.GetComponent<ObjectManager>();
    }

    /// <summary>
    /// 終了。
    /// </summary>
    public void Finish(int useMask)
    {
        m_SitPointFlag &= ~useMask;
    }

    /// <summary>
    /// Claims the first free entry within ENTRY_DISTANCE_LIMIT_SQR (a squared distance) of the
    /// character and returns null if none qualifies.
    /// </summary>
    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        // キャラクターからみたドラムの相対距離
        Vector3 relative_pos = chara.transform.localPosition - base.transform.localPosition;

        for (int i = 0; i < m_EntryPoints.Length; ++i)
        {
            // 入場ポイント
            Vector3 ent = RevisionTurn(m_EntryPoints[i]);

            // i番目のマスク値。
            int use_mask = (1 << i);

            // iは使用済みか？
            if ((m_SitPointFlag & use_mask) != 0)
            {
                // 次へ
                continue;
            }

            // 相対距離がある規定より大きいなら
            if ((ent - relative_pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                // 次へ
                continue;
            }

            // RoutineParam関連
            {
                var param = new RoutineParam();

                param.entryPoint = ent;
                param.wayPoint = RevisionTurn(m_Waypoints[i]);
                param.sitPoint = RevisionTurn(m_SitPoints[i]);
                param.exitPoint = RevisionTurn(m_ExitPoints[i]);
                param.useMask = use_mask;

                param.sitUpTime = m_SitUpTime;
                param.sitDownTime = m_SitDownTime;
                param.waitStartTime = m_WaitStartTime;
                param.waitEndTime = m_WaitEndTime;
                param.minActionCount = m_MinActionCount;
                param.maxActionCount = m_MaxActionCount;
                // The list is assigned by reference, so every seat's routine shares this
                // component's m_DrumAction.
                param.m_DrumAction = m_DrumAction;

                // ビットマスクのORを行って今回使用する場所としてマーキング.
                m_SitPointFlag |= param.useMask;

                // CreateParam-> decopartsManagerに定義
                return CreateParam(m_ChangeState, param);
            }
        }

        return null;
    }

    /// <summary>
    /// ドラムの音を鳴らす
    /// </summary>
    /// <param name="roopCount">鳴らす回数</param>
    public void PlaySound(int roopCount)
    {
        // Each call starts its own coroutine, and m_IsPlayingSound is a single flag, so with
        // overlapping calls it turns false as soon as any one of them ends.
        base.StartCoroutine(_PlayLoopSound( roopCount));
    }

    /// <summary>
    /// ドラムの音を鳴らしているか
    /// </summary>
    public bool IsPlayingSound()
    {
        return m_IsPlayingSound;
    }

    /// <summary>
    /// 指定回数鳴らし続ける
    /// </summary>
    /// <param name="roopCount">鳴らす回数</param>
    private IEnumerator _PlayLoopSound( int roopCount)
    {
        var manager = EL_Singleton<SoundManager>.GetInstance();

        m_IsPlayingSound = true;

        // BGMを小さくする
        manager.FadeToLowVolumeBGM(1.0f, null);

        // With roopCount 3 the Drum2 clip starts three times, each start waiting out the clip
        // length plus one more frame; with 0 or less the BGM is lowered and then raised again
        // straight away.
        for (int i = 0; i < roopCount; ++i)
        {
            var time = 0.0f;
            var limit = manager.GetSELength(SoundManager.SE.Drum2);
            manager.Play(SoundManager.SE.Drum2 , -1);
            // The wait is summed from Time.deltaTime, so it follows scaled game time rather than
            // real time.
            while (time < limit)
            {
                time += Time.deltaTime;
                yield return null;
            }

            yield return null;
        }

        // BGMの音量を戻す(デフォルトに)
        manager.FadeToDefaultVolumeBGM(1.0f, false, null);
        m_IsPlayingSound = false;

        yield return null;
    }

    /// <summary>
    /// 音をとめる
    /// </summary>
    public void StopSound()
    {
        // The BGM is faded back only when a loop was running, since only then was it lowered.
        if (m_IsPlayingSound)
        {
            // BGMの音量を戻す(デフォルトに)
            EL_Singleton<SoundManager>.GetInstance().FadeToDefaultVolumeBGM(1.0f, false, null);
        }
        m_IsPlayingSound = false;

        // StopAllCoroutines also cancels a pending _OpenShot, not only the sound loop.
        base.StopAllCoroutines();
        EL_Singleton<SoundManager>.GetInstance().StopSE(SoundManager.SE.Drum2);
    }

    /// <summary>
    /// バスドラムを打つ
    /// </summary>
    public void BlowBass()
    {
        m_BassDrum.GetComponent<Animation>().Play("DrumSetBass");
    }

    /// <summary>
    /// ハイハットを開く
    /// </summary>
    public void OpenShot()
    {
        base.StartCoroutine(_OpenShot());
    }

    private IEnumerator _OpenShot()
    {
        // The hi-hat animation starts 0.1 seconds after OpenShot is called.
        yield return new WaitForSeconds(0.1f);

        m_HighHat.GetComponent<Animation>().Play("DrumSetOHH");
    }
}
