/*
 * Runs a bench decoration where a group of marmots plays scripted animations and one character at
 * a time can join the event. MarmotEventUtil's house state controls availability. The marmots are
 * shown unless the state is LEVEL4 or the player is on a friend's island, and a character may use
 * the bench only at LEVEL5 while m_IsUsing is clear. IsUsable claims the bench by setting
 * m_IsUsing. Finish, a position or turn change, or hiding the marmots releases it. GetNextAction
 * picks routines by a weighted draw over m_ParamList, and the public Marmot methods start
 * coroutines that play per-marmot clips named from MARMOT_ANIME.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// マーモット避難マーモットベンチクラス
/// </summary>
public partial class MarmotEventBench : DecopartsManager
{
    //アクションタイプ
    public enum ACTION_TYPE
    {
        /// <summary>
        /// Bench actions are numbered from 100 and the front stroke from 200, so BENCH_SLEEP,
        /// BENCH_GLAD and MAX take 101, 102 and 201 implicitly.
        /// </summary>
        NONE = -1,
        WAIT = 0,
        BENCH_SIT = 100,
        BENCH_SLEEP,
        BENCH_GLAD,
        FRONT_STROKE = 200,
        MAX,
    }

    //ルーチンパラメータ
    [Serializable]
    public class RoutineParam
    {
        /// <summary>
        /// GetNextAction treats this as a count of table entries, so the weights are relative. They
        /// need not add to 100, and zero or a negative value gives the action no chance.
        /// </summary>
        public int actionPercent;
        public ACTION_TYPE actionType;
    }

    //待機パラメータ
    [Serializable]
    public class WaitParam
    {
        public float minTime;
        public float maxTime;
        public Vector3 position;
    }
    //共通ベンチパラメータ
    [Serializable]
    public class BenchCommonParam
    {
        public Vector3 onBenchPosition;
        public Vector3 underBenchPosition;
        public Vector3 lookPoint;
        public float halfSitTime;
    }
    //座りパラメータ
    [Serializable]
    public class BenchSitParam
    {
        public int minCount;
        public int maxCount;
        public int minLoopCount;
        public int maxLoopCount;
        public float minTime;
        public float maxTime;
        public Vector3 sitPosition;
    }
    //寝るパラメータ
    [Serializable]
    public class BenchSleepParam
    {
        public float minTime;
        public float maxTime;
        public Vector3 lookPoint;
    }
    //喜びパラメータ
    [Serializable]
    public class BenchGladParam
    {
        public int minCount;
        public int maxCount;
        public int minLoopCount;
        public int maxLoopCount;
        public float minTime;
        public float maxTime;
    }
    //前に撫で撫でパラメータ
    [Serializable]
    public class FrontStrokeParam
    {
        public int minCount;
        public int maxCount;
        public int minLoopCount;
        public int maxLoopCount;
        public float minTime;
        public float maxTime;
        public Vector3 position;
        public Vector3 waitLookPoint;
        public Vector3 strokeLookPoint;
    }

    /// <summary>
    /// Every clip name starts with this prefix, followed by a step tag such as _MOVE_READY_ or
    /// _WORK_STROKE_, then the Animation's GameObject name, then ___turn when objManager.HasTurned.
    /// </summary>
    const string MARMOT_ANIME = "3420_MARMOTEEVENTBENCH";

    //ルーチンリスト
    [SerializeField]
    List<RoutineParam> m_ParamList;
    //待機パラメータ
    [SerializeField]
    public WaitParam m_WaitParam;
    //共通ベンチパラメータ
    [SerializeField]
    public BenchCommonParam m_BenchCommonParam;
    //座りパラメータ
    [SerializeField]
    public BenchSitParam m_BenchSitParam;
    //寝るパラメータ
    [SerializeField]
    public BenchSleepParam m_BenchSleepParam;
    //喜びパラメータ
    [SerializeField]
    public BenchGladParam m_BenchGladParam;
    //前に撫で撫でパラメータ
    [SerializeField]
    public FrontStrokeParam m_FrontStrokeParam;

    //マーモット群
    [SerializeField]
    public GameObject m_Marmots;
    //マーモットのアニメーション群
    [SerializeField]
    public List<Animation> m_MarmotAnimeList;

    //進入点
    [SerializeField]
    Vector3 m_EntryPoint;

    RoutineParam m_RoutineParam;

    //駆動中か？
    bool m_IsUsing;
    //キャッシュの行動タイプ
    Dictionary<int, ACTION_TYPE> m_CachedActionPer;

    /**
     * 起動
     */
    protected override void Awake()
    {
        // InitializeParam clears m_IsUsing, and UpdasteMarmotsActive sets the marmots' visibility
        // at once instead of waiting for the first Update.
        base.Awake();
        InitializeParam();
        UpdasteMarmotsActive();
    }
    /**
     *  進入点を取得
     */
    public override Vector3[] GetEntryPoints()
    {
        // Null hides the entry point while another character holds the bench or before the house
        // reaches LEVEL5, which are the same gates IsUsable checks.
        if ( m_IsUsing )
        {
            return null;
        }
        MarmotEventUtil.STATE state = MarmotEventUtil.GetMarmotHouseState();
        if ( state != MarmotEventUtil.STATE.LEVEL5 )
        {
            return null;
        }
        return RevisionTurn(new Vector3[] { m_EntryPoint });

    }

    /**
     *  ポジション変更時
     */
    protected override void OnChangePosition()
    {
        // Clearing m_IsUsing here lets the bench be offered again even if Finish was never called.
        InitializeParam();
    }

    /**
     *  方向変更時
     */
    protected override void OnChangeTurn()
    {
        // Same release as on a position change.
        InitializeParam();
    }
    /**
     * 駆使可能か?
     */
    protected override DecopartsManager.Param IsUsable( Character chara )
    {
        if ( m_IsUsing )
        {
            return null;
        }
        MarmotEventUtil.STATE state = MarmotEventUtil.GetMarmotHouseState();
        if ( state != MarmotEventUtil.STATE.LEVEL5 )
        {
            return null;
        }
        // The character's local offset must lie within 1 unit of the entry point as passed through
        // RevisionTurn. For example, an offset 0.6 off in both x and z gives 0.72 and passes,
        // while 0.8 and 0.8 gives 1.28 and fails.
        Vector3 diff = chara.transform.localPosition - transform.localPosition;
        if ((RevisionTurn(m_EntryPoint)-diff).sqrMagnitude > 1.0f )
        {
            return null;
        }
        // The claim is set before the param is built, so a second character asking later is
        // refused until Finish or InitializeParam clears the flag.
        m_IsUsing = true;

        DecopartsManager.Param param = new DecopartsManager.Param(this,this, CharacterState.EventBreedMarmot_Free);
        return CreateParam(CharacterState.EventBreedMarmot_Free, param );
    }
    /// <summary>
    /// 更新
    /// </summary>
    protected override void Update()
    {
        base.Update();
        // This check runs every frame, so visibility follows house state and island changes
        // without any event.
        UpdasteMarmotsActive();
    }

    /*
     * 終了を通知
     */
    public void Finish()
    {
        m_IsUsing = false;
    }

    /// <summary>
    /// マーモット制御
    /// </summary>
    void UpdasteMarmotsActive()
    {
        MarmotEventUtil.STATE state = MarmotEventUtil.GetMarmotHouseState();
        // The marmots are shown in every state except LEVEL4, and hidden on a friend's island
        // whatever the state.
        if ( state != MarmotEventUtil.STATE.LEVEL4 && !FriendIslandController.In() )
        {
            //アクティブではない？
            if ( !m_Marmots.gameObject.activeInHierarchy )
            {
                m_Marmots.gameObject.SetActive(true);
            }
        }
        else
        {
            //アクティブである？
            if (m_Marmots.gameObject.activeInHierarchy)
            {
                m_Marmots.gameObject.SetActive(false);
                // Hiding also releases the bench, so a claim does not outlive the marmots.
                InitializeParam();
            }
        }
    }
    /*
     * マーモットを初期化
     */
    public void MarmotReset()
    {
        // Stopping every coroutine on this component first keeps a running ready, work or stroke
        // sequence from playing more clips over the reset pose. Here every marmot is reset in the
        // same frame.
        StopAllCoroutines();
        m_MarmotAnimeList.ForEach(a =>
        {
            string anime = MARMOT_ANIME + "_MOVE_RESET_" + a.name;
            if (objManager.HasTurned)
            {
                anime += "___turn";
            }
            a.Stop();
            a.Play(anime);
        });
    }
    /**
     * マーモット準備一度寝る
     */
    public void MarmotReady()
    {
        StartCoroutine(_MarmotReady());
    }
    IEnumerator _MarmotReady()
    {
        // The marmots play in turn. The loop waits until each ready clip stops before starting the
        // next, so the sequence lasts about as long as the clips added together.
        foreach (Animation animation in m_MarmotAnimeList)
        {
            string anime = MARMOT_ANIME + "_MOVE_READY_" + animation.name;
            if (objManager.HasTurned)
            {
                anime += "___turn";
            }
            animation.Stop();
            animation.Play(anime);
            while (animation.IsPlaying(anime) == true)
            {
                yield return null;
            }
        }
        yield return null;
    }
    /**
     * 待機からベンチへ移動
     */
    public void MarmotWaitToBench()
    {

    }
    /**
     * 待機から撫で撫でへ移動
     */
    public void MarmotWaitToStroke()
    {

    }
    /**
     * ベンチから待機へ移動
     */
    public void MarmotBenchToWait()
    {

    }
    /**
     * 撫で撫でから待機へ移動
     */
    public void MarmotStrokeToWait()
    {

    }
    /**
     * ベンチから撫で撫へ移動
     */
    public void MarmotBenchToStroke()
    {

    }
    /**
     * 撫で撫でからベンチへ移動
     */
    public void MarmotStrokeToBench()
    {

    }
    /**
     * ベンチで喜び
     */
    public void MarmotBenchGlad()
    {
        StartCoroutine(_MarmotBenchGlad());
    }
    /**
     * ベンチで座り
     */
    public void MarmotBenchSit()
    {
        StartCoroutine(_MarmotBenchSit());
    }
    IEnumerator _MarmotBenchGlad()
    {
        // The glad and sit wrappers share _MarmotWork and differ only in the step tag.
        return _MarmotWork("_WORK_BENCH_GLAD_");
    }
    IEnumerator _MarmotBenchSit()
    {
        return _MarmotWork("_WORK_BENCH_SIT_");
    }
    // Plays the work's clip, from its start, on each marmot that has one, one marmot a frame.
    IEnumerator _MarmotWork(string work)
    {
        foreach (Animation animation in m_MarmotAnimeList)
        {
            string anime = MARMOT_ANIME + work + animation.name;
            if (objManager.HasTurned)
            {
                anime += "___turn";
            }
            if (animation.GetClip(anime) != null)
            {
                // Resetting time and speed before Play starts the clip at its first frame at
                // normal rate, whatever state a previous call left it in.
                animation[anime].time = 0f;
                animation[anime].speed = 1f;
                animation.Play(anime);
                yield return null;
            }
        }
    }
    /**
     * 前に撫で撫で
     */
    public void MarmotStroke()
    {
        StartCoroutine(_MarmotStroke());
    }
    IEnumerator _MarmotStroke()
    {
        // This is the same sequence as _MarmotWork with the _WORK_STROKE_ tag, plus one extra
        // frame after the last marmot.
        foreach (Animation animation in m_MarmotAnimeList)
        {
            string anime = MARMOT_ANIME + "_WORK_STROKE_" + animation.name;
            if (objManager.HasTurned)
            {
                anime += "___turn";
            }
            if (animation.GetClip(anime) != null)
            {
                animation[anime].time = 0f;
                animation[anime].speed = 1f;
                animation.Play(anime);
                yield return null;
            }
        }
        yield return null;
    }
    /**
     * 初期化
     */
    void InitializeParam()
    {
        // Only the claim flag is reset, and the marmots' animations are left as they are.
        m_IsUsing = false;
    }
    /**
     *  進入点の取得
     */
    public Vector3 GetEntryPoint()
    {
        // Unlike GetEntryPoints, this returns the point whatever the claim or house state.
        return TransformPoint(m_EntryPoint);
    }
    /**
     * 全パラメータの取得
     */
    public List<RoutineParam> GetParam()
    {
        // This returns the serialized list itself, and changes made to it after the first
        // GetNextAction call do not reach the cached table.
        return m_ParamList;
    }
    /**
     * 次の行動タイプを取得
     */
    public ACTION_TYPE GetNextAction( ACTION_TYPE prevActionType )
    {
        //もし存在してない候補リストが存在しているなら構築
        if(m_CachedActionPer == null)
        {
            // The table is built once, on the first call. Each routine adds actionPercent
            // consecutive keys counting up from 0. For example, SIT 30 and SLEEP 10 give keys 0 to
            // 29 for SIT and 30 to 39 for SLEEP.
            m_CachedActionPer = new Dictionary<int, ACTION_TYPE>();
            int totalIndex = 0;
            m_ParamList.ForEach(o=>{
                for( int idx =0;idx<o.actionPercent;++idx)
                {
                    m_CachedActionPer.Add(totalIndex, o.actionType);
                    totalIndex++;
                }
            });
        }
        int key = 0;
        bool hasOther = false;
        foreach (var type in m_CachedActionPer.Values)
        {
            // This scan guards the redraw loop below, which would never end if every entry held
            // prevActionType. An empty table also leaves hasOther false.
            if (type != prevActionType) { hasOther = true; break; }
        }
        // Each call draws a key uniformly across the whole table and redraws while it hits
        // prevActionType, so the other actions keep their relative weights. If no entry holds
        // another type, prevActionType is returned.
        if (!hasOther)
        {
            return prevActionType;
        }
        do
        {
            // Range excludes the upper bound, so keys run from 0 to Count minus 1. Continuing the
            // example, a prevActionType of SIT lets only keys 30 to 39 end the loop, so SLEEP is
            // returned. A prevActionType absent from the table, such as BENCH_GLAD, keeps the
            // first draw: SIT 30 times in 40, SLEEP 10 times in 40.
            key = UnityEngine.Random.Range(0, m_CachedActionPer.Count);
        }
        while(m_CachedActionPer[key] == prevActionType  );

        return m_CachedActionPer[key];
    }
}
