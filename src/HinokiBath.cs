using UnityEngine;
using System;

/// <summary>
/// cs_3013.
/// ヒノキ風呂用のデコPARTS.
/// </summary>
public class HinokiBath : DecopartsManager
{
	/// <summary> 入る点. </summary>
	[SerializeField] private Vector3[] m_EntryPoints;
	/// <summary> ジャンプする点. </summary>
	[SerializeField] private Vector3[] m_JumpPoints;
	/// <summary> 座る点. </summary>
	[SerializeField] private Vector3[] m_SitPoints;

	/// <summary> 篭って遊ぶ点. </summary>
	[SerializeField] private Vector3 m_PlayPoint;

	/// <summary> 抜ける点. </summary>
	[SerializeField] private Vector3[] m_ExitPoints;

	[SerializeField] private Vector3 m_ParticlePoint;

	[SerializeField] private float m_ActionMinTime = 30.0f;		// 出るまでの時間.
	[SerializeField] private float m_ActionMaxTime = 60.0f;
	[SerializeField] private float m_SitTime = 0.8f;		// 座る時間
	[SerializeField] private float m_SitStartTiming = 0.7f;	// 座るタイミング.
	[SerializeField] private float m_SideSitTime = 0.8f;		// 座る時間
	[SerializeField] private float m_SideSitStartTiming = 0.7f;		// 座るタイミング.
	[SerializeField] private float m_PlayingMinTime = 30.0f;	// 篭って遊ぶ時間.
	[SerializeField] private float m_PlayingMaxTime = 60.0f;
	[SerializeField] private int m_CloseMinTime = 10;	// 箱にしまう.
	[SerializeField] private int m_CloseMaxTime = 20;
	[SerializeField] private int m_JumpRate = 50;	// ジャンプするか.
	[SerializeField] private int m_TermCountMin = 1;	// ジャンプ間隔
	[SerializeField] private int m_TermCountMax = 4;
	[SerializeField] private int m_JumpCountMin = 3;	// ジャンプ回数
	[SerializeField] private int m_JumpCountMax = 3;

	/// <summary> ヒノキ風呂のふたのオブジェ. </summary>
	[SerializeField] private GameObject m_HinokiLid;
	/// <summary> ヒノキ風呂のオブジェ. </summary>
	[SerializeField] private GameObject m_HinokiBath;
	/// <summary> 炎のオブジェ. </summary>
	[SerializeField] private GameObject m_Fire;
	/// <summary> 煙のオブジェ. </summary>
	[SerializeField] private GameObject m_Smog;

	[SerializeField]
	public GameObject m_RippleParticle;

	/// <summary> 使用座標フラグ. </summary>
	private int sits = 0;
	/// <summary> 現在利用中のキャラ. </summary>
	private int catCount = 0;

	/// <summary> ヒノキ風呂のふたの初期座標. </summary>
	private Vector3 m_LidDefaultPosition = Vector3.zero;
	/// <summary> アニメーション. </summary>
	private Animation m_LidAnimation = null;
	/// <summary> 表アニメーション. </summary>
	private string LID_OPEN_ANIM = "HinokiBath_Open";
	/// <summary> 裏アニメーション. </summary>
	private string LID_CLOSE_ANIM = "HinokiBath_Close";

	/// <summary> ユーザをしまうときの挙動. </summary>
	private CharacterState changeState = CharacterState.Decoparts_HinokiBath;

	/// <summary>
	/// 座標情報取得.
	/// </summary>
	/// <returns></returns>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn (m_EntryPoints);
	}

	/// <summary>
	/// ビジー状態化確認.
	/// </summary>
	/// <returns>Yes:ビジー状態 .</returns>
	public override bool IsBusy()
	{
		// Each bit of sits marks one claimed slot, bit i for entry point i, so any nonzero value
		// means at least one character holds a slot.
		return sits != 0;
	}

	/// <summary>
	/// 全体ビジー状態化確認.
	/// </summary>
	/// <returns>Yes:ビジー状態 .</returns>
	public override bool IsAllBusy()
	{
		// フルビット値を求める.
		int isAll = (1 << m_SitPoints.Length) - 1;
		return (sits & isAll) == isAll;
	}

	/// <summary>
	/// 座標をビジー状態取得.
	/// </summary>
	/// <param name="entryPointIndex">座標の番号.</param>
	/// <returns>Yes:ビジー状態 .</returns>
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (sits & (1 << entryPointIndex)) != 0;
	}

	/// <summary>
	/// アニメーション状態かどうか取得.
	/// </summary>
	/// <returns>Yes:アニメーション中.</returns>
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}


	/// <summary>
	///	終了.
	/// </summary>
	/// <param name="useMask">使用マスク.</param>
	public void Finish(int useMask)
	{
		// Must pair with the increment in IsUsable; a Finish call without a matching claim drives
		// catCount below zero and the lid then never closes on the zero check.
		catCount--;
		// A lonely claim passes useMask -1, so clearing it here frees every slot at once.
		sits &= ~useMask;

		// 誰もいなくなったとき.
		if(catCount == 0)
		{
			// ふたを閉める.
			PlayLidCloseAnimation();

			m_Smog.SetActive (false);

		}
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		sits = 0;
		catCount = 0;

		// ヒノキ風呂のふたの初期座標を保持しておく.
		m_LidDefaultPosition = m_HinokiLid.transform.localPosition;
		// アニメーションを取得.
		m_LidAnimation = m_HinokiLid.GetComponent<Animation>();
	}

	/// <summary>
	/// 座標とタグ利用判定.
	/// </summary>
	/// <param name="chara">判定キャラ.</param>
	/// <returns>可否.Yesで使用開始.</returns>
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		// Skipping the search when full also avoids incrementing catCount for a character that
		// cannot be placed.
		if (IsAllBusy())
		{
			return null;
		}
		// Distances are compared in the parent's local space, so the character and this part are
		// assumed to share the same parent.
		Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;

		for (int i = 0; i < m_EntryPoints.Length; i++)
		{
			// 座標を取得.
			Vector3 entryPoint = RevisionTurn(m_EntryPoints[i]);
			// m_ExitPoints is indexed by entry slot, so it needs at least as many entries as
			// m_EntryPoints.
			Vector3 exitPoint = RevisionTurn(m_ExitPoints[i]);
			// 座標使用マスク取得.
			int useMask = 1 << i;

			// 使用中だった場合はパス.
			if ((sits & useMask) != 0)
			{
				continue;
			}
			// 対象とキャラとの距離が遠い場合.
			if ((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			// 使用人数を1つ加算.
			catCount++;

			// パーツ情報を作成.
			HinokiBath.RoutineParam param = new HinokiBath.RoutineParam();
			// 座標の保持.
			param.entryPoint = entryPoint;
			param.exitPoint = exitPoint;

			// ひとりきりのお遊びだった場合は.
			bool lonely = false;
			// The solo play branch can only start when nobody holds a slot; the roll succeeds when
			// 0..99 falls under the character's percentage.
			if (sits == 0 && UnityEngine.Random.Range(0, 100) < chara.Param.CenterSleepOnWhiteBench)
			{
				// Only the middle sit point counts as lonely here; any other entry slot uses the
				// side sit timing instead.
				lonely = (m_SitPoints.Length/2 == i);
				param.sitStartTiming = (lonely == false) ? m_SideSitStartTiming : m_SitStartTiming;
				param.sitTime = (lonely == false) ? m_SideSitTime : m_SitTime;

				// Every solo player sits at the middle point, whichever entry slot they came in
				// from.
				param.sitPoint = RevisionTurn(m_SitPoints[m_SitPoints.Length/2]);

				// -1 sets every bit, so the solo player blocks all slots and IsAllBusy becomes
				// true until Finish clears it.
				param.useMask = -1;

				// param.lonely is always true in this branch, unlike the local lonely, which only
				// chooses the sit timing.
				param.lonely = true;

				param.playPoint = RevisionTurn(m_PlayPoint);

				param.playingMinTime = m_PlayingMinTime;
				param.playingMaxTime = m_PlayingMaxTime;

				param.jumpRate = m_JumpRate;
				param.jumpCountMin = m_JumpCountMin;
				param.jumpCountMax = m_JumpCountMax;

				param.termCountMin = m_TermCountMin;
				param.termCountMax = m_TermCountMax;

				param.closeMinTime = m_CloseMinTime;
				param.closeMaxTime = m_CloseMaxTime;
			}
			else
			{
				param.sitStartTiming = m_SitStartTiming;
				param.sitTime = m_SitTime;
				// m_JumpPoints and m_SitPoints are also indexed by entry slot and must be at least
				// as long as m_EntryPoints.
				param.jumpPoint = RevisionTurn(m_JumpPoints[i]);
				param.sitPoint = RevisionTurn(m_SitPoints[i]);

				// The particle point is passed without RevisionTurn, unlike the other points, so
				// it does not follow the part's turn.
				param.particlePoint = m_ParticlePoint;

				param.useMask = useMask;

				param.lonely = false;

				param.actionMinTime = m_ActionMinTime;
				param.actionMaxTime = m_ActionMaxTime;

				param.closeMinTime = m_CloseMinTime;
				param.closeMaxTime = m_CloseMaxTime;
			}

            param.ripple = m_RippleParticle;
			param.fire = m_Fire;
			param.smog = m_Smog;
			// This is the count including this character, so the first user sees 1.
			param.catCount = catCount;
			param.index = i;

			// The slot is marked only after the param is built, so the index used for the arrays
			// above is still free.
			sits |= param.useMask;

			return CreateParam(changeState, param);
		}

		return null;
	}

	/// <summary>
	/// アニメーション中かどうか.
	/// </summary>
	/// <returns>アニメーション中.</returns>
	public bool IsAnimating()
	{
		return GetComponent<Animation>().isPlaying;
	}

	/// <summary>
	/// アニメーション中かどうか.
	/// </summary>
	/// <returns>アニメーション中.</returns>
	public bool IsLidAnimation()
	{
		return m_LidAnimation.isPlaying;
	}

	/// <summary>
	/// ヒノキ風呂のふたのオブジェの座標を初期座標に戻す.
	/// </summary>
	public void LidSetDefault()
	{
		m_HinokiLid.transform.localPosition = this.m_LidDefaultPosition;
		m_HinokiLid.transform.rotation = Quaternion.Euler(Vector3.zero);
	}
	
	/// <summary>
	/// ヒノキ風呂のふたのオブジェを開けるアニメーション再生.
	/// </summary>
	public void PlayLidOpenAnimation()
	{
		if(!m_LidAnimation.isPlaying)
		{
			m_LidAnimation.Play(LID_OPEN_ANIM);
		}
	}
	
	/// <summary>
	/// ヒノキ風呂のふたのオブジェを閉めるアニメーション再生.
	/// </summary>
	public void PlayLidCloseAnimation(bool forceToPlay = false)
	{
		// Without force, a close request is ignored while any lid clip is playing, including an
		// open still in progress.
		if (!m_LidAnimation.isPlaying)
		{
			m_LidAnimation.Play(LID_CLOSE_ANIM);
		}

		// アニメーション中だった場合中断させる.
		if (m_LidAnimation.isPlaying)
		{
			if(forceToPlay)
			{
				// Forcing stops the current clip first so the close restarts from its beginning
				// rather than blending with it.
				m_LidAnimation.Stop();
				m_LidAnimation.Play(LID_CLOSE_ANIM);
			}
		}
	}

    /// <summary>
    /// パーティクルの生成.
    /// </summary>
    /// <param name="particle">生成するパーティクルのゲームオブジェクト.</param>
    /// <param name="pos">生成する座標.</param>
    public void CreateParticle(GameObject particle, Vector3 pos)
	{
		// 表示されていなかったら再生しない.
		if(!m_HinokiBath.GetComponent<Renderer>().isVisible)
		{
			return;
		}

		// 生成.
		GameObject part = GameObject.Instantiate<GameObject>(particle);
		GameObjectExtension.SetParent(part, this.transform);
		part.transform.position = pos;
		
		// コールバックのために位置調整.
		Vector3 temp = part.transform.localPosition;
		// The z is pinned just in front of the parent so the effect draws over the bath whatever z
		// the given position had.
		part.transform.localPosition = new Vector3(temp.x, temp.y, -0.01f);
		part.SetActive(true);

		// 再生.
		SoundManager soundMgr = EL_Singleton<SoundManager>.GetInstance();
		soundMgr.Play(SoundManager.SE.Ripple, -1);
	}

	/// <summary> パラメータ上書き. </summary>
	public void ResetParam()
	{
		// 利用人数をなくす.
		catCount = 0;
	}

	/// <summary>
	/// 個別パラメータ.
	/// </summary>
	public class RoutineParam
	{
		/// <summary> 入る座標. </summary>
		public Vector3 entryPoint;
		/// <summary> ジャンプ座標. </summary>
		public Vector3 jumpPoint;
		/// <summary> 座る座標. </summary>
		public Vector3 sitPoint;
		
		/// <summary> 遊び座標. </summary>
		public Vector3 playPoint;
		
		/// <summary> 出る座標. </summary>
		public Vector3 exitPoint;
		
		/// <summary> 水しぶき座標. </summary>
		public Vector3 particlePoint;

		// ひとり遊び.
		public bool lonely = false;
		/// <summary> 座るタイミング. </summary>
		public float sitStartTiming = 0.0f;
		/// <summary> 座る時間. </summary>
		public float sitTime = 0.0f;
		
		/// <summary> 入攻撃最小時間. </summary>
		public float actionMinTime = 0.0f;
		/// <summary> 入攻撃最大時間. </summary>
		public float actionMaxTime = 0.0f;
		
		/// <summary> 遊攻撃最小時間. </summary>
		public float playingMinTime = 0.0f;
		/// <summary> 遊攻撃最大時間. </summary>
		public float playingMaxTime = 0.0f;
		
		/// <summary> 中止最小時間. </summary>
		public float closeMinTime = 0.0f;
		/// <summary> 中止最大時間. </summary>
		public float closeMaxTime = 0.0f;
		
		/// <summary> ジャンプ間隔最小. </summary>
		public int termCountMin = 0;
		/// <summary> ジャンプ間隔最大. </summary>
		public int termCountMax = 0;
		
		/// <summary> ジャンプ最小回数. </summary>
		public int jumpCountMin = 0;
		/// <summary> ジャンプ最大回数. </summary>
		public int jumpCountMax = 0;
		/// <summary> ジャンプ確率. </summary>
		public int jumpRate = 0;

		/// <summary> 現在利用中のキャラ. </summary>
		public int catCount = 0;

		/// <summary> 使用座標のインデックス. </summary>
		public int index = 0;
		/// <summary> 使用座標フラグ. </summary>
		public int useMask = 0;

		/// <summary> 水しぶきのパーティクル. </summary>
		public GameObject ripple = null;
		/// <summary> 炎のパーティクル. </summary>
		public GameObject fire = null;

		/// <summary> 煙のパーティクル. </summary>
		public GameObject smog = null;
	}

}
