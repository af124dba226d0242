/* *------------------------------------------------------------
*
*			装飾クラス(フナッシー ハウスClass)
*
*------------------------------------------------------------ */

using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using Random = UnityEngine.Random;


/// <summary>
/// Class that admits up to m_MaxEnteringCount characters through one entrance. IsUsable raises the
/// visitor count and hands the character a RoutineParam, and Finish lowers the count again.
/// Separate counters for the door and the animation lock let overlapping requests share one open
/// door or one lock. Each instance adds itself to a static list on Awake so the static random
/// picker can choose among houses.
/// </summary>
public class FunassyiHouse : DecopartsManager
{
    /// 【入口】家の前
    [SerializeField]
    protected Vector3 m_EntryPoint;

    /// 【入口】踏む前
    [SerializeField]
    protected Vector3 m_ActionPoint;

    /// 【入口】踏む
    [SerializeField]
    protected Vector3 m_ThresholdPoint;

    /// 【入口】踏む位置に着くまでの時間
    [SerializeField]
    protected float m_ThresholdPointReachTime = 0.8f;

    /// 【入口】穴
    [SerializeField]
    protected Vector3 m_StayPoint;

    /// 【入口】穴から落ちるまでの時間
    [SerializeField]
    protected float m_StayPointReachTime = 0.8f;

    /// 【入口】穴から落ちた時のぼよんぼよんアニメ時間
    [SerializeField]
    protected float m_StayAnimTime = 0.8f;

    // 【入口】家に入れるキャラの最大値
    [SerializeField]
    protected int m_MaxEnteringCount = 2;

    /// 滞在回数の最小値
    [SerializeField]
    protected int m_MinStayCount = 3;

    /// 滞在回数の最大値
    [SerializeField]
    protected int m_MaxStayCount = 5;

    /// 家の出る際のインターバル
    [SerializeField]
    protected float m_ExitRoomInterval = 1.0f;

    /// アクションする確率
    [SerializeField]
    protected float m_ActionRate = 0.3f;

    /// 【入口】閉じているドアオブジェクト
    [SerializeField]
    protected GameObject m_CloseDoorObject;

    /// 【入口】開いているドアオブジェクト
    [SerializeField]
    protected GameObject m_OpenDoorObject;

    /// 【入口】明かりをつけている窓オブジェクト
    [SerializeField]
    protected GameObject m_LightUpWindow;

    /// 【入口】明かりを消している窓オブジェクト
    [SerializeField]
    protected GameObject m_LightDownWindow;
    //	踏まれとき
    [SerializeField]
    protected List<SoundManager.SE> tapSE;
    //	踏む音
    [SerializeField]
    protected List<SoundManager.SE> actionSE;

    //	音再生条件用
    [SerializeField]
    private Renderer objectRenderer;

    /// 遷移先の状態
    [SerializeField]
    protected CharacterState changeState = CharacterState.Decoparts_FunassyiHouse;


    /// 現在の入場者
    protected int m_EnteringCount;

    /// ドアを開いている個数(名前つけるコマンド発動などの場合にアニメーションが被る事があるので、
    /// その際にドアを開ける回数と同じだけ閉めるようにカウントしておく)
    private int m_OpenDoorRequestCount;

    /// 同時にアニメーションが走る事はないが、名前つけるコマンドの兼ね合いでアニメーションがブレンドされる事があるので、
    /// 家事前のアニメーション以外ではリクエストカウント分のアニメーションをロックする。
    private int m_LockRequestCount;

    /// 最後に家を出た時間
    private float m_LastExitTime;

    /// 擬似的にグローバルな存在にする処理(同じカウント数の別クラスとごちゃごちゃしないように)
    private static List<FunassyiHouse> funassyiHouses = new List<FunassyiHouse>();

    // 【入口】
    public override Vector3[] GetEntryPoints()
	{
		// The single entrance is wrapped in an array and passed through RevisionTurn, which is the
		// same treatment IsUsable gives it. Callers therefore see the point in the orientation the
		// admission check uses.
		return RevisionTurn(new Vector3[]{ m_EntryPoint });
	}

    /// <summary>
    /// Snapshot of the house settings handed to the character route through CreateParam. IsUsable
    /// passes the four points through RevisionTurn and copies the timings and counts as set in the
    /// inspector.
    /// </summary>
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 actionPoint;
        public Vector3 thresholdPoint;
        public Vector3 stayPoint;

        public float thresholdPointReachTime;
        public float stayPointReachTime;
        public float stayAnimTime;
        public float actionRate;

        public int minStayCount;
        public int maxStayCount;
    }

    /// 入場者がいるかどうか
    public override bool IsBusy()
	{
        // True while at least one admitted character has not yet called Finish. ToggleLightUp
        // reads this to choose the lit or dark window.
        return (m_EnteringCount > 0);
	}

    public override bool IsAllBusy()
    {
        // With the default m_MaxEnteringCount of 2, the second admission makes this true.
        // IsUsable, the random picker and IsPlayingAnimation then treat the house as full until
        // Finish runs.
        return (m_EnteringCount >= m_MaxEnteringCount);
    }

    /// 指定された入場口が入場待機中かどうか
    public override bool IsBusyByEntryPoint(int i)
    {
        // There is only one entrance, so the index is ignored and the answer is simply whether the
        // house is full.
        return IsAllBusy();
    }

    // 【設定】何のアニメを再生しているか
    // 排他制御用
    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    /// 退場
    public void Finish()
    {
        // Pairs with the increment in IsUsable, so it should be called once per admitted
        // character.
        --m_EnteringCount;
        
    }

    /// 初期化
    protected override void Awake()
    {
        base.Awake();
        m_EnteringCount = 0;
        // Adds this instance to the static list shared by every house. OnDestroy takes it out
        // again.
        funassyiHouses.Add(this);
    }

    /// 擬似グローバル削除
    private void OnDestroy()
    {
        funassyiHouses.Remove(this);
    }

    /// 音を鳴らす
    public override void TapAction()
    {
        // Int Random.Range excludes its upper bound, so three sounds give index 0, 1 or 2. tapSE
        // must hold at least one entry.
        int AcIndex = UnityEngine.Random.Range(0, tapSE.Count);
        SoundManager.GetInstance().Play(tapSE[AcIndex]);
    }
    //	特定状況下でのみactionSEを鳴らす
    public void PlaySE()
    {
        //	同タイミング3回の内ランダム一つ再生
        int AcIndex = UnityEngine.Random.Range(0, actionSE.Count);
        //		画面外だったら鳴らさない
        if (objectRenderer.isVisible)
        {
            // The sound plays only while some camera renders objectRenderer, so an off-screen
            // house stays silent. actionSE must hold at least one entry.
            SoundManager.GetInstance().Play(actionSE[AcIndex]);
        }
    }

    /// 設置済みで空きのある家をランダムに取得する
    public static FunassyiHouse GetRandomFunassyiHouse()
    {
        // An empty registry returns null at once. Callers must handle null from either exit.
        if (funassyiHouses.Count == 0)
        {
            return null;
        }

        // Keeps houses that still exist, whose objManager reports IsFixed, and that have room
        // left. Unity's overloaded null check also drops destroyed objects.
        FunassyiHouse[] candidates = funassyiHouses
            .Where(house => house != null && house.objManager != null && house.objManager.IsFixed() && !house.IsAllBusy())
            .ToArray();

        if (candidates.Length <= 0)
        {
            return null;
        }

        // The pick is uniform; with 3 candidates Random.Range(0, 3) yields 0, 1 or 2.
        return candidates[UnityEngine.Random.Range(0, candidates.Length)];
    }
    //----------------------------------------------------


    /// 使用可能か
    protected override Param IsUsable(Character chara)
    {
        // A full house refuses before any distance work, so no counter changes.
        if (IsAllBusy())
        {
            return null;
        }

        // Offset of the character from the house in the shared parent's local space, compared
        // below against the turned entrance point.
        Vector3 local = (chara.transform.localPosition - transform.localPosition);

        Vector3 check = RevisionTurn(m_EntryPoint);

        // A maximum of zero or less means no one is ever admitted and the method falls through to
        // null.
        if (0 < m_MaxEnteringCount)
        {
            // Squared lengths are compared to avoid a square root. A character farther than the
            // limit is refused without touching the count.
            if ((check - local).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                return null;
            }

            // The slot is counted before the param is built, so it is held from admission until
            // Finish.
            m_EnteringCount++;

            RoutineParam param = new RoutineParam();
            param.entryPoint = check;
            param.actionPoint = RevisionTurn(m_ActionPoint);
            param.thresholdPoint = RevisionTurn(m_ThresholdPoint);
            param.stayPoint = RevisionTurn(m_StayPoint);
            param.thresholdPointReachTime = m_ThresholdPointReachTime;
            param.stayPointReachTime = m_StayPointReachTime;
            param.stayAnimTime = m_StayAnimTime;
            param.minStayCount = m_MinStayCount;
            param.maxStayCount = m_MaxStayCount;
            param.actionRate = m_ActionRate;

            // Pairs the target state changeState, which can be set in the inspector, with this
            // param for the character to switch into.
            return CreateParam<RoutineParam>(changeState, param);
        }

        return null;
    }

    /// アニメーションのロックをリクエストする
    public void RequestLockAnimation(bool isLock)
    {
        // Each true call must be matched by a false call. The lock holds while the count is above
        // zero, so two overlapping locks need two releases.
        if (isLock)
        {
            m_LockRequestCount++;
        }
        else
        {
            m_LockRequestCount--;
        }
    }

    /// 家のドアを開ける
    public void OpenDoor()
    {
        m_CloseDoorObject.SetActive(false);
        m_OpenDoorObject.SetActive(true);

        // Two OpenDoor calls followed by one CloseDoor leave the door open. The counter is what
        // lets overlapping users share it.
        m_OpenDoorRequestCount++;
    }

    /// 家のドアを閉める
    public void CloseDoor()
    {
        // The count is decremented first and the door closes only when it reaches exactly zero.
        // From 2 opens, the first close leaves 1 and the door stays open; the second reaches 0 and
        // swaps the objects.
        m_OpenDoorRequestCount--;

        // 誰も開いていなかったら閉める
        if (m_OpenDoorRequestCount == 0)
        {
            m_CloseDoorObject.SetActive(true);
            m_OpenDoorObject.SetActive(false);
        }

        // 「フナッシー・ファミリー」アイテム「フナッシー ハウス」復刻に伴い不具合修正「フナッシー ハウス」のカーテンがぜんぜん閉まらない
        ToggleLightUp();
    }

    /// ドアのカウントをリセットする。開けられているカウントが同じ以上にドア閉めようとしたなどで意図しない挙動になることを防ぐ。
    public void ResetDoor()
    {
        // Unlike CloseDoor, this forces the dark window without consulting IsBusy, even while
        // characters are still inside.
        m_OpenDoorRequestCount = 0;

        m_CloseDoorObject.SetActive(true);
        m_OpenDoorObject.SetActive(false);

        /// ドア開閉リクエスト数が0以下になる事がある(明かりつけるコマンド連打など)ので、0の値でリセットする。
        if (m_LightDownWindow != null && m_LightUpWindow != null)
        {
            m_LightUpWindow.SetActive(false);
            m_LightDownWindow.SetActive(true);
        }
    }

    public bool CanExitRoom()
    {
        // Rate limit shared by every caller of this house. With an interval of 1.0 and a last exit
        // at 10.0, a call at 10.5 returns false, while one at 11.2 returns true and moves the mark
        // to 11.2.
        if (Time.time - m_LastExitTime > m_ExitRoomInterval)
        {
            // Only a successful call moves the mark, so refused calls do not extend the wait.
            m_LastExitTime = Time.time;
            return true;
        }

        return false;
    }

    public void PlayTapAnimation()
    {
        // Skipped while any clip plays or a lock is held, so taps never cut into a running or
        // locked animation.
        if (IsAnimating() || IsLockingAnimation())
        {
            return;
        }

        // Each clip plays only if it exists. When both exist, the default Play mode stops other
        // clips on the same layer, so DecopartsTap2 replaces DecopartsTap.
        if (GetComponent<Animation>().GetClip("DecopartsTap") != null)
        {
            GetComponent<Animation>().Play("DecopartsTap");
        }

        if (GetComponent<Animation>().GetClip("DecopartsTap2") != null)
        {
            GetComponent<Animation>().Play("DecopartsTap2");
        }

    }

    public virtual void PlayAnimation()
    {
        // This is the same guard as the tap animation, so random house clips and taps never
        // overlap.
        if (IsAnimating() || IsLockingAnimation())
        {
            return;
        }


        // Int Random.Range excludes its upper bound, so with 4 clips clipIndex is 0 to 2; clips must be
        // named DecoHouse0, DecoHouse1 and so on.
        int clipIndex = UnityEngine.Random.Range(0, GetComponent<Animation>().GetClipCount() - 1);

        GetComponent<Animation>().Play("DecoHouse" + clipIndex);
    }

    /// アニメーションをしているかどうか
    public bool IsAnimating()
    {
        // Reports any clip on this object's Animation component, not just the house clips.
        return GetComponent<Animation>().isPlaying;
    }

    /// アニメーションがロック中かどうか
    private bool IsLockingAnimation()
    {
        return m_LockRequestCount > 0;
    }

    /// 家の明かりをつける
    public virtual void ToggleLightUp()
    {
        if (m_LightDownWindow != null && m_LightUpWindow != null)
        {
            // The window shows lit while anyone is inside. Both window objects must be assigned,
            // or nothing changes.
            m_LightUpWindow.SetActive(IsBusy());
            m_LightDownWindow.SetActive(!IsBusy());
        }
    }

}
