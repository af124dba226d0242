/* *------------------------------------------------------------
*
*			装飾クラス(フナッシー 梨Class)
*
*------------------------------------------------------------ */

using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Single-sleeper decoration. IsUsable admits a character near the entrance and gives it the
/// points, timing ranges and the two Animation references. Finish frees the slot and resets the lid
/// with LidSetDefault.
/// </summary>
public class FunassyiPear : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 jumpPoint;
		public Vector3 sleepPoint;
		public Vector3 exitPoint;
		/// <summary>
		/// These are references to this object's own Animation components, so a route that drives
		/// them moves the lid and body here.
		/// </summary>
		public Animation pumpkinBox_LidAnimation;
		public Animation parentAnimation;
		public float sleepingMinTime;
		public float sleepingMaxTime;
		public float closeMinTime;
		public float closeMaxTime;
		/// <summary>
		/// Both fields are filled from int inspector values and widen to float.
		/// </summary>
		public int sleepLibCloseRate;
		public int jumpRate;
		public float funassyiJumpRate;

	}

	//////////////////////////////////////////////////////////////////////////

	// 【入口】家の前
	[SerializeField]
	private Vector3 m_EntryPoint;

	// 【入口】入場前の場所
	[SerializeField]
	private Vector3 m_JumpPoint;

    // 【入口】キャラが寝る時の場所
    [SerializeField]
    private Vector3 m_SleepPoint;

    // 【入口】家から出て行く場所
    [SerializeField]
    private Vector3 m_ExitPoint;

    /// <summary>
    /// Animation on the lid object. LidSetDefault stops it and also resets its transform.
    /// </summary>
    [SerializeField]
	private Animation PumpkinBox_LidAnimation;

	[SerializeField]
	private Animation ParentAnimation;

	// 【入口】家に入れるキャラの最大値
	[SerializeField]
	private int m_MaxEnteringCount = 1;

	// 寝ている時間の最小値
	[SerializeField]
	private float m_SleepingMinTime = 30.0f;

	// 寝ている時間の最大値
	[SerializeField]
	private float m_SleepingMaxTime = 60.0f;

	// 寝ている時のふたが解放されてる時間の最小値
	[SerializeField]
	private int m_CloseMinTime = 10;

	// 寝ている時のふたが解放されている時間の最大値
	[SerializeField]
	private int m_CloseMaxTime = 20;

	//　ふたが解放される確率
	[SerializeField]
	private int m_SleepLibCloseRate = 50;

    // ジャンプする確率
    [SerializeField]
    private int m_JumpRate = 50;

    // フナッシーがジャンプする確率
    [SerializeField]
	private float m_FunassyiJumpRate = 0.3f;
    //	踏まれとき
    [SerializeField]
    protected List<SoundManager.SE> tapSE;
    //	踏む音
    [SerializeField]
    protected List<SoundManager.SE> actionSE;
    //	音再生条件用
    [SerializeField]
    private Renderer objectRenderer;


    /// 現在の入場者
    private int m_EnteringCount;

	/// アニメーションのロック
	private int m_LockRequestCount;
	private float m_LastExitTime;

    /// <summary>
    /// The state handed to CreateParam. It is not serialized, so it stays as written here.
    /// </summary>
    CharacterState changeState = CharacterState.Decoparts_FunassyiPear;

	// デフォルト時に設定される、かぼちゃのふたの位置
	private Vector3 LidDefaultLocalPosition = new Vector3(0.0f, 1.5f, -0.08f);

    public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(new Vector3[]{ m_EntryPoint });
	}

    /// 入場者がいるかどうか
    public override bool IsBusy()
	{
        return (m_EnteringCount > 0);
	}

    public override bool IsAllBusy()
    {
        // The default maximum of 1 makes the pear full after a single admission.
        return (m_EnteringCount >= m_MaxEnteringCount);
    }

    public override bool IsBusyByEntryPoint(int i)
    {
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
        --m_EnteringCount;
        // Freeing the slot also restores the lid, so the next sleeper starts from the default lid
        // pose.
        LidSetDefault();
    }

    /// 初期化
    protected override void Awake()
    {
        base.Awake();
        m_EnteringCount = 0;
    }
    //----------------------------------------------------

    //	踏まれ時
    public override void TapAction()
    {
        //	それぞれ一つを再生
        //	踏まれとき
        int AcIndex = UnityEngine.Random.Range(0, tapSE.Count);
        SoundManager.GetInstance().Play(tapSE[AcIndex]);
    }
    //	アニメイベ時
    public void PlaySE()
    {
        //	同タイミング3回の内ランダム一つ再生
        int AcIndex = UnityEngine.Random.Range(0, actionSE.Count);
        //		画面外だったら鳴らさない
        if (objectRenderer.isVisible)
        {
            SoundManager.GetInstance().Play(actionSE[AcIndex]);
        }
    }
    //----------------------------------------------------

    /// 使用可能か
    protected override Param IsUsable(Character chara)
    {
        // A full pear refuses before any distance work.
        if (IsAllBusy())
        {
            return null;
        }

        Vector3 local = (chara.transform.localPosition - transform.localPosition);

        Vector3 check = RevisionTurn(m_EntryPoint);

        // The body returns on its first pass. The loop therefore acts as one check that runs only
        // when m_MaxEnteringCount is above zero.
        for (int i = 0; i < m_MaxEnteringCount; i++)
        {
            if ((check - local).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                return null;
            }

            // The slot is counted before the param is built and stays held until Finish.
            m_EnteringCount++;

            RoutineParam Param = new RoutineParam();
            Param.entryPoint = check;
            Param.jumpPoint = RevisionTurn(m_JumpPoint);
            Param.sleepPoint = RevisionTurn(m_SleepPoint);
            Param.exitPoint = RevisionTurn(m_ExitPoint);
            Param.pumpkinBox_LidAnimation = PumpkinBox_LidAnimation;
            Param.sleepingMinTime = m_SleepingMinTime;
            Param.sleepingMaxTime = m_SleepingMaxTime;
            Param.sleepLibCloseRate = m_SleepLibCloseRate;
            Param.jumpRate = m_JumpRate;
            Param.closeMinTime = m_CloseMinTime;
            Param.closeMaxTime = m_CloseMaxTime;
            Param.parentAnimation = ParentAnimation;

            return CreateParam<RoutineParam>(changeState, Param);

        }
        // Reached only when m_MaxEnteringCount is zero or less.
        return null;
    }

    /// アニメーションをしているかどうか
    public bool IsAnimating()
    {
        // Checks the Animation component on this object, which is separate from the two referenced
        // animations.
        return GetComponent<Animation>().isPlaying;
    }

    public void LidSetDefault()
    {
        // Both animations are stopped first so they do not overwrite the pose set next.
        ParentAnimation.Stop();

        PumpkinBox_LidAnimation.Stop();

        // Restores the lid to the fixed local offset (0, 1.5, -0.08). The rotation line then sets
        // world rotation to identity, not local rotation.
        PumpkinBox_LidAnimation.transform.localPosition = LidDefaultLocalPosition;

        PumpkinBox_LidAnimation.transform.rotation = Quaternion.Euler(Vector3.zero);
    }
}
