/*
 * Runs a six-seat pairing attraction. Characters claim seats through IsUsable, and Update drives a
 * state machine through these phases: it waits for seats to fill and for everyone to sit, picks
 * random pairings between seats 0–2 and seats 3–5, and animates a line of light sprites for each
 * pairing. It then colors a set of lines that share no seat red as the result, and resets once
 * every seat is released. m_UsingBits (claimed seats) and m_SitChair (seats reported seated
 * through SetSitDown) are the bit masks shared with outside callers, which release seats through
 * Finish. CheckTrueLove and CreateHeartEffect let those callers read the result and spawn effects
 * that Clear later destroys.
 */
using UnityEngine;
using System.Collections.Generic;

public class MatchmakingMachine : DecopartsManager {
	/// <summary>
	/// Per-seat data handed to the character through CreateParam; index and useMask identify the
	/// claimed seat, and the points have already been passed through RevisionTurn.
	/// </summary>
	public class RoutineParam {
		public int index;
		public int useMask;
		public Vector3 entryPoint;
		public Vector3 sitStartPoint;
		public Vector3 sitPoint;
		public float sitSpeedTime;
		public float teaWaitTime;
		public float minSittingTime;
		public float maxSittingTime;
		public int continuancePercent;
	}

	/// <summary>
	/// Animation state for one light line. After WaitTime, one sprite is activated every TimeCycle
	/// seconds, walking from LineIndex upward, or downward when Reverse is set; LoveFlag marks
	/// lines chosen in the result.
	/// </summary>
	public class LightOnParam
	{
		//! 使用フラグ
		public bool UseFlag = false;

		//! 最初の光に当たるか
		public bool LoveFlag = false;

		//! 開始フラグ
		public bool StartFlag = false;

		//! 点灯用インデックス
		public int LineIndex = -1;

		//! 待機時間
		public float WaitTime = 0.0f;

		//! 更新時間
		public float TimeCycle = 0.0f;

		//! 経過時間
		public float NowTime = 0.0f;

		//! リバース
		public bool Reverse = false;

		//! リスト
		public List<Transform> SpriteList;

		//! 初期化
		public void Clear()
		{
			UseFlag = false;
			LoveFlag = false;
			StartFlag = false;
			LineIndex = -1;
			WaitTime = 0.0f;
			TimeCycle = 0.0f;
			NowTime = 0.0f;
			Reverse = false;
			SpriteList = null;
		}
	}

	// ステート状態
	public enum STATE
	{
		READY,	///< 相手が来るのを待っている状態.
		SITWAIT,	///< 座るのを待っている状態.
		APPEAL,	///< 見つめ合う.
		SELECT, ///< 対象を決める.
		LIGHT1,	///< 点灯1段階目.
		LIGHT2,	///< 点灯2段階目.
		RESULT,	///< 抽選結果.
		FINISH, ///< 終了.
		NUM,
	};


	// デバッグ表示
	[SerializeField]
	private bool					m_DebugSphere;

	// 入り口
	[SerializeField]
	private Vector3[]				m_EntryPoints;

	// 座り開始位置
	[SerializeField]
	private Vector3[]				m_SitStartPoints;

	// 座る位置
	[SerializeField]
	private Vector3[]				m_SitPoints;

	// ジャンプ位置
	[SerializeField]
	private Vector3					m_ToJumpPoint;

	// 座りにかかる時間
	[SerializeField]
	private float					m_SitSpeedTime;

	// 休む時間(최소)
	[SerializeField]
	private float					m_MinSitTime;

	// 休む時間(최대)
	[SerializeField]
	private float					m_MaxSitTime;

	// 継続する確率
	[SerializeField]
	private int						m_ContinuancePercent;

	// ライト位置
	[SerializeField]
	private	Vector3[]				m_LightPosition;

	// ハートエフェクトテスト用
	[SerializeField]
	private GameObject				m_HeartEffectPrefab;

	/// <summary>
	/// Current phase; only the ExecState methods called from Update advance it, and Clear sets it
	/// back to READY.
	/// </summary>
	private STATE					m_State;

	// 使用
	private int						m_UsingBits;

	// 座っている
	private int						m_SitChair;

	// スタートロック
	private bool					m_StartLock;

	// 施設ステート用の時間管理
	private float					m_TimeWait;

	// ライトのライン
	private List<Transform>[]		m_Line = new List<Transform>[9];

	/// <summary>
	/// One entry per line index 0–8, created in Setup; Clear calls Clear on each entry, so Setup
	/// must run first.
	/// </summary>
	private LightOnParam[]			m_LightParam = new LightOnParam[9];

	// 正解
	private Dictionary<int, int>	m_TrueLove = new Dictionary<int, int>();

	/// <summary>
	/// Highest occupied-seat count seen during READY; a new maximum restarts the 3-second
	/// countdown, and the value only grows until Clear.
	/// </summary>
	private int						m_NowCatCount;

	// 鳴き声制御用
	private float					m_VoiceWait;

	// ハートエフェクトリスト
	private List<GameObject>		m_HeartEffectList = new List<GameObject>();

	#region MonoBehaviour functions

	/// <summary>
	/// A move or a turn aborts the current round: state, timers, result and lights are reset, but
	/// m_UsingBits is kept, so seats still held by characters stay claimed.
	/// </summary>
	protected override void OnChangePosition()
	{
		Clear();
	}

	protected override void OnChangeTurn()
	{
		Clear();		
	}

	/// <summary>
	/// Setup creates the m_LightParam entries and finds the line sprites, so it must precede Clear,
	/// which dereferences both.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		Setup();
		Clear();
	}

	#endregion MonoBehaviour functions

	#region public functions

	public STATE GetState()
	{
		return m_State;
	}

	#endregion

	/// <summary>
	/// Returns to READY with the start lock released, destroys the effects spawned by
	/// CreateHeartEffect, and hides every line sprite after turning it back to white, undoing the
	/// red set in LIGHT2.
	/// </summary>
	private void Clear()
	{
		m_State = STATE.READY;
		m_SitChair = 0;
		m_StartLock = false;
		
		m_TimeWait = 0;
		m_NowCatCount = 0;
		m_VoiceWait = 0.0f;
		m_TrueLove.Clear();
		for(int i=0; i<m_LightParam.Length; ++i)
		{
			m_LightParam[i].Clear();
		}

		for(int i=0; i<m_HeartEffectList.Count; ++i)
		{
			if(m_HeartEffectList[i] != null)
				GameObject.Destroy(m_HeartEffectList[i]);

		}
		m_HeartEffectList.Clear();

		LightHide();
	}

	// 初期化
	void Setup()
	{
		// ライトの座標取得
		for(int i=0; i < m_Line.Length; ++i)
		{
			m_Line[i] = new List<Transform>();
			Transform trans = transform.FindChild("LightLocator" + (i+1));
			for(int j=0; j < trans.childCount; ++j)
			{
				Transform spr = trans.GetChild(j);
				if(spr == null)
					continue;

				m_Line[i].Add(spr);
			}
		}

		// ライトの座標設定
		for(int i=0; i < m_Line.Length; ++i)
		{
			for(int j=0; j < m_Line[i].Count; ++j)
			{
				// Line i runs from m_LightPosition[i / 3] to endpoint 3, 5 or 4 for i % 3 = 0, 1
				// or 2, the same mapping ApplyLine uses. Sprites are spaced evenly, so 5 sprites
				// get t = 0, 0.25, 0.5, 0.75 and 1.
				if(i == 0)	m_Line[i][j].localPosition = Vector3.Lerp(m_LightPosition[0], m_LightPosition[3], (float)(j) / (float)(m_Line[i].Count-1));
				if(i == 1)	m_Line[i][j].localPosition = Vector3.Lerp(m_LightPosition[0], m_LightPosition[5], (float)(j) / (float)(m_Line[i].Count-1));
				if(i == 2)	m_Line[i][j].localPosition = Vector3.Lerp(m_LightPosition[0], m_LightPosition[4], (float)(j) / (float)(m_Line[i].Count-1));

				if(i == 3)	m_Line[i][j].localPosition = Vector3.Lerp(m_LightPosition[1], m_LightPosition[3], (float)(j) / (float)(m_Line[i].Count-1));
				if(i == 4)	m_Line[i][j].localPosition = Vector3.Lerp(m_LightPosition[1], m_LightPosition[5], (float)(j) / (float)(m_Line[i].Count-1));
				if(i == 5)	m_Line[i][j].localPosition = Vector3.Lerp(m_LightPosition[1], m_LightPosition[4], (float)(j) / (float)(m_Line[i].Count-1));

				if(i == 6)	m_Line[i][j].localPosition = Vector3.Lerp(m_LightPosition[2], m_LightPosition[3], (float)(j) / (float)(m_Line[i].Count-1));
				if(i == 7)	m_Line[i][j].localPosition = Vector3.Lerp(m_LightPosition[2], m_LightPosition[5], (float)(j) / (float)(m_Line[i].Count-1));
				if(i == 8)	m_Line[i][j].localPosition = Vector3.Lerp(m_LightPosition[2], m_LightPosition[4], (float)(j) / (float)(m_Line[i].Count-1));

				// Sprites stay hidden until UpdateLightAnim reveals them one by one.
				m_Line[i][j].gameObject.SetActive(false);
			}
		}

		for(int i=0; i < m_LightParam.Length; ++i)
		{
			m_LightParam[i] = new LightOnParam();
		}
	}

	private void LightHide()
	{
		for(int i=0; i < m_Line.Length; ++i)
		{
			for(int j=0; j < m_Line[i].Count; ++j)
			{
				Transform trans = m_Line[i][j];
				trans.gameObject.SetActive(false);

				// Only sprites with an exSprite get their color restored; the others are just
				// hidden.
				exSprite spr = trans.GetComponent<exSprite>();
				if(spr == null)
					continue;

				spr.color = Color.white;
			}
		}
	}

	/// <summary>
	/// Starts the animation of line type, or does nothing for -1, which ApplyLine returns for an
	/// unknown pair. The first sprite appears after 1 second, then one more every TimeCycle
	/// seconds, which takes the value of ENTRY_DISTANCE_LIMIT_SQR.
	/// </summary>
	void test(int type)
	{
		if(type == -1 )	return;

		m_LightParam[type].UseFlag		= true;
		m_LightParam[type].StartFlag	= true;
		m_LightParam[type].WaitTime		= 1.0f;
		m_LightParam[type].TimeCycle	= ENTRY_DISTANCE_LIMIT_SQR;
		m_LightParam[type].NowTime		= 0.0f;
		// Random.Range(0, 100) yields 0–99 and Reverse is true for 0–49, an even split.
		m_LightParam[type].Reverse		= (Random.Range(0, 100) >= 50) ? false : true;
		m_LightParam[type].SpriteList	= m_Line[type];

		if(m_LightParam[type].Reverse)
		{
			// A reversed line starts at its last sprite and counts down.
			m_LightParam[type].LineIndex = m_LightParam[type].SpriteList.Count - 1;
		}
		else
		{
			m_LightParam[type].LineIndex = 0;
		}
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints);
	}

	public override bool IsBusy()
	{
		return (m_UsingBits == 0) ? false : true;
	}

	public override bool IsAllBusy()
	{
		// One bit per sit point, so 6 points give 0b111111 = 63.
		int mask = (1 << m_SitPoints.Length) - 1;
		return ((m_UsingBits & mask) == mask);
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (((m_UsingBits & (1 << entryPointIndex)) == 0) ? false : true);
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	/// <summary>
	/// Releases the seats in useMask; FINISH waits for m_UsingBits to reach zero before resetting.
	/// </summary>
	public void Finish(int useMask)
	{
		m_UsingBits &= ~useMask;
	}

	/// <summary>
	/// Sets or clears the seated bits; SITWAIT compares the result with m_UsingBits.
	/// </summary>
	public void SetSitDown(int useBit, bool flag)
	{
		if (flag)
		{
			m_SitChair |= useBit;
		}
		else
		{
			m_SitChair &= ~useBit;
		}
	}

	public bool GetSitDown(int mask)
	{
		if((m_SitChair & mask) == 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Counts occupied seats 0–2; GetMenCount counts seats 3–5 and GetTotalCount counts all six.
	/// </summary>
	int GetManCount()
	{
		int nRet = 0;
		for (int i = 0; i < 3; i++)
		{
			int mask = 1 << i;
			if((m_UsingBits & mask) != 0)
			{
				nRet++;
			}
		}
		return nRet;
	}

	int GetMenCount()
	{
		int nRet = 0;
		for (int i = 3; i < 6; i++)
		{
			int mask = 1 << i;
			if((m_UsingBits & mask) != 0)
			{
				nRet++;
			}
		}
		return nRet;
	}

	int GetTotalCount()
	{
		int nRet = 0;
		for (int i = 0; i < 6; i++)
		{
			int mask = 1 << i;
			if((m_UsingBits & mask) != 0)
			{
				nRet++;
			}
		}
		return nRet;
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		Vector3 position = chara.transform.localPosition - transform.localPosition;
		int nManCnt	= GetManCount();
		int nMenCnt = GetMenCount();
		int nStart	= 0;

		// ロック中に入ってきたら弾く
		if(m_StartLock)
		{
			return null;
		}

		// オスが多めに通るように
		if(nManCnt < nMenCnt)
		{
			nStart = 0;
		}
		else
		{
			nStart = 3;
		}


		for (int i = nStart; i < (nStart + 3); i++)
		{
			int mask = 1 << i; // 0001 0010 0100 1000

			if ((m_UsingBits & mask) != 0)
			{
				continue;
			}
			// Accepts only entry points within a squared distance of 2.0 of the character.
			if ((RevisionTurn(m_EntryPoints[i]) - position).sqrMagnitude > 2.0f)
			{
				continue;
			}
			RoutineParam param = new RoutineParam();
			param.index				= i;
			param.useMask			= mask;
			param.entryPoint        = RevisionTurn(m_EntryPoints[i]);
			param.sitStartPoint     = RevisionTurn(m_SitStartPoints[i]);
			param.sitPoint          = RevisionTurn(m_SitPoints[i]);
			param.sitSpeedTime      = m_SitSpeedTime;
			param.minSittingTime	= m_MinSitTime;
			param.maxSittingTime	= m_MaxSitTime;
			param.continuancePercent = m_ContinuancePercent;
			// The seat is claimed here, before the character has walked to it.
			m_UsingBits			   |= mask;
			return CreateParam(CharacterState.Decoparts_MatchmakingMachine, param);
		}
		return null;
	}

	#region Execute

	/// <summary>
	/// Six claimed seats lock the start at once. Two to five seats lock it after 3 seconds without
	/// a new maximum: two seats at 0 s and a third at 2 s restart the count, so the lock comes at 5
	/// s.
	/// </summary>
	private void ExecStateReady()
	{
		// 6人揃った場合の抜けられる処理.
		if(GetTotalCount() >= 6)
		{
			m_TimeWait   = 0.0f;
			m_StartLock  = true;
			m_State      = STATE.SITWAIT;
		}
		// 2～5人の場合の抜けられる処理.
		else if(GetTotalCount() >= 2)
		{
			// 最大値補正.
			if(m_NowCatCount < GetTotalCount())
			{
				m_TimeWait   = 0.0f;
				m_NowCatCount = GetTotalCount();
			}

			// 3秒カウント.
			m_TimeWait += Time.deltaTime;
			if(m_TimeWait >= 3.0f)
			{
				m_TimeWait   = 0.0f;
				m_StartLock  = true;
				m_State      = STATE.SITWAIT;
			}
		}
		// 1人以下の場合の処理.
		else
		{
			// With one seat or none, the countdown is held at zero; m_NowCatCount is not lowered.
			m_TimeWait = 0.0f;
		}
	}

	/// <summary>
	/// Maps a seat pair to a line index. The first argument (0–2) picks a block of three, and the
	/// second argument (3, 5 or 4) picks 0, 1 or 2 inside it, so (1, 5) gives 4. Any other pair
	/// returns -1.
	/// </summary>
	int ApplyLine(int menNum, int manNum)
	{
		if(menNum == 0 && manNum == 3)	return 0;
		if(menNum == 0 && manNum == 5)	return 1;
		if(menNum == 0 && manNum == 4)	return 2;

		if(menNum == 1 && manNum == 3)	return 3;
		if(menNum == 1 && manNum == 5)	return 4;
		if(menNum == 1 && manNum == 4)	return 5;

		if(menNum == 2 && manNum == 3)	return 6;
		if(menNum == 2 && manNum == 5)	return 7;
		if(menNum == 2 && manNum == 4)	return 8;

		return -1;
	}

	private void ExecStateSitWait()
	{
		// 全キャラが座っている.
		if(m_SitChair == m_UsingBits)
		{
			m_TimeWait = 0.0f;
			m_State    = STATE.APPEAL;
		}
	}

	private void ExecStateAppeal()
	{
		// m_TimeWait was zeroed on entering this phase, so the characters face each other for 5
		// seconds.
		m_TimeWait += Time.deltaTime;
		if (m_TimeWait >= 5.0f)
		{
			m_State = STATE.SELECT;
		}
	}

	/// <summary>
	/// Randomly pairs occupied seats across the two groups and starts a light line for each pair.
	/// </summary>
	private void ExecStateSelect()
	{
		int[] manList = new int[]{ 0, 1, 2 };
		int[] menList = new int[]{ 3, 4, 5 };
		int   manPos  = 0;
		int   menPos  = 0;

		for(int i=0; i<manList.Length; ++i)
		{
			manList[i] = i;
		}

		for(int i=0; i<menList.Length; ++i)
		{
			menList[i] = i + 3;
		}

		// オスシャッフル
		for(int i=0; i<manList.Length; ++i)
		{
			// Each position swaps with a random index, randomizing the order in which seats are
			// tried.
			int	rand	= Random.Range(0, manList.Length);
			int	temp	= manList[i];

			manList[i]		= manList[rand];
			manList[rand]	= temp;
		}

		// メスシャッフル
		for(int i=0; i<menList.Length; ++i)
		{
			int	rand	= Random.Range(0, menList.Length);
			int	temp	= menList[i];

			menList[i]		= menList[rand];
			menList[rand]	= temp;
		}

		// m_SitChair is reused as the set of still-unpaired occupied seats, so empty seats are
		// never paired.
		m_SitChair = m_UsingBits;

		for(int i=0; i<3; ++i)
		{
			manPos = manList[i];
			int maskMan = 1 << manPos;

			if ((m_SitChair & maskMan) == 0)	continue;

			int pro = Random.Range(0, 100);
			// Random.Range(0, 100) gives 0–99 and values 0–20 skip, so this check passes 79% of
			// the time; each candidate partner faces the same check.
			if(pro <= 20)	continue;

			for(int j=3; j<6; ++j)
			{
				menPos = menList[j - 3];
				int mask = 1 << menPos;

				// Only the partner's bit is checked here, so after a match the loop goes on and
				// the same first seat can start lines to further remaining partners.
				if((m_SitChair & mask) == 0)	continue;

				pro = Random.Range(0, 100);
				if(pro <= 20)	continue;

				// 関係発生
				m_SitChair &= ~(1 << (manPos & 31));
				m_SitChair &= ~(1 << (menPos & 31));

				// The arguments are seat numbers, manPos (0–2) then menPos (3–5), matching the
				// order ApplyLine expects.
				test(ApplyLine(manPos, menPos));
			}
		}

		// Moves to LIGHT1 even when no pair formed; UpdateLightAnim then returns false at once and
		// LIGHT2 follows.
		m_State = STATE.LIGHT1;
	}

	private void ExecStateLight1()
	{
		// Plays the line animations and, while any is running, a random cat voice every 0.1–0.5
		// seconds. m_VoiceWait starts at 0, so the first voice plays on the first frame.
		if(UpdateLightAnim() == false)
		{
			m_State = STATE.LIGHT2;
			return;
		}

		// A new voice is drawn every frame but used only when the wait runs out.
		int rand = Random.Range(0, 5);
		m_VoiceWait -= Time.deltaTime;

		if(m_VoiceWait <= 0.0f)
		{
			switch (rand)
			{
			case 0:
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice1, -1);
				break;
			case 1:
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice2, -1);
				break;
			case 2:
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice3, -1);
				break;
			case 3:
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice4, -1);
				break;
			case 4:
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice5, -1);
				break;
			}

			m_VoiceWait = Random.Range(0.1f, 0.5f);
		}
	}

	private void ExecStateLight2()
	{
		int[] lightList = new int[9];
		for(int i=0; i<lightList.Length; ++i)
		{
			lightList[i] = i;
		}

		for(int i=0; i<lightList.Length; ++i)
		{
			int rand = Random.Range(0, lightList.Length);
			int temp = lightList[i];

			lightList[i]		= lightList[rand];
			lightList[rand]	= temp;
		}

		for(int i=0; i<lightList.Length; ++i)
		{
			if(m_LightParam[lightList[i]].UseFlag == false)			continue;

			if(lightList[i] == 0 && !m_TrueLove.ContainsKey(0) && !m_TrueLove.ContainsKey(3))
			{
				m_LightParam[lightList[i]].LoveFlag = true;
				m_TrueLove.Add(0, 0);
				m_TrueLove.Add(3, 3);
			}
			if(lightList[i] == 1 && !m_TrueLove.ContainsKey(0) && !m_TrueLove.ContainsKey(5))
			{
				m_LightParam[lightList[i]].LoveFlag = true;
				m_TrueLove.Add(0, 0);
				m_TrueLove.Add(5, 5);
			}
			if(lightList[i] == 2 && !m_TrueLove.ContainsKey(0) && !m_TrueLove.ContainsKey(4))
			{
				m_LightParam[lightList[i]].LoveFlag = true;
				m_TrueLove.Add(0, 0);
				m_TrueLove.Add(4, 4);
			}

			if(lightList[i] == 3 && !m_TrueLove.ContainsKey(1) && !m_TrueLove.ContainsKey(3))
			{
				m_LightParam[lightList[i]].LoveFlag = true;
				m_TrueLove.Add(1, 1);
				m_TrueLove.Add(3, 3);
			}
			if(lightList[i] == 4 && !m_TrueLove.ContainsKey(1) && !m_TrueLove.ContainsKey(5))
			{
				m_LightParam[lightList[i]].LoveFlag = true;
				m_TrueLove.Add(1, 1);
				m_TrueLove.Add(5, 5);
			}
			if(lightList[i] == 5 && !m_TrueLove.ContainsKey(1) && !m_TrueLove.ContainsKey(4))
			{
				m_LightParam[lightList[i]].LoveFlag = true;
				m_TrueLove.Add(1, 1);
				m_TrueLove.Add(4, 4);
			}

			if(lightList[i] == 6 && !m_TrueLove.ContainsKey(2) && !m_TrueLove.ContainsKey(3))
			{
				m_LightParam[lightList[i]].LoveFlag = true;
				m_TrueLove.Add(2, 2);
				m_TrueLove.Add(3, 3);
			}
			if(lightList[i] == 7 && !m_TrueLove.ContainsKey(2) && !m_TrueLove.ContainsKey(5))
			{
				m_LightParam[lightList[i]].LoveFlag = true;
				m_TrueLove.Add(2, 2);
				m_TrueLove.Add(5, 5);
			}
			if(lightList[i] == 8 && !m_TrueLove.ContainsKey(2) && !m_TrueLove.ContainsKey(4))
			{
				m_LightParam[lightList[i]].LoveFlag = true;
				m_TrueLove.Add(2, 2);
				m_TrueLove.Add(4, 4);
			}
		}

		for(int i=0; i<m_LightParam.Length; ++i)
		{
			// Lines that won the draw are recolored red over their whole length.
			if(m_LightParam[i].LoveFlag == false)	continue;
			if(m_LightParam[i].SpriteList == null)	continue;

			for(int j=0; j<m_LightParam[i].SpriteList.Count; ++j)
			{
				if(m_LightParam[i].SpriteList[j] == null)	continue;

				exSprite spr = m_LightParam[i].SpriteList[j].GetComponent<exSprite>();
				if(spr == null)	continue;

				spr.color = Color.red;
			}
		}

		// The timer is zeroed so RESULT counts its 3 seconds from here.
		m_TimeWait = 0.0f;
		m_State = STATE.RESULT;
	}

	private void ExecStateResult()
	{
		m_TimeWait += Time.deltaTime;
		if (m_TimeWait >= 3.0f)
		{
			m_TimeWait = 0.0f;
			m_State = STATE.FINISH;
		}
	}

	/// <summary>
	/// Waits until every seat has been released through Finish, then 3 more seconds before Clear
	/// reopens the machine.
	/// </summary>
	private void ExecStateFinish()
	{
		if(m_UsingBits == 0)
		{
			m_TimeWait += Time.deltaTime;
			if(m_TimeWait >= 3.0f)
			{
				Clear();
			}
		}
	}

	protected override void Update()
	{
		// The base update runs first; then exactly one state step runs per frame.
		base.Update();

		switch (m_State)
		{
		case STATE.READY:	ExecStateReady();	break;
		case STATE.SITWAIT:	ExecStateSitWait();	break;
		case STATE.APPEAL:	ExecStateAppeal();	break;
		case STATE.SELECT:	ExecStateSelect();	break;
		case STATE.LIGHT1:	ExecStateLight1();	break;
		case STATE.LIGHT2:	ExecStateLight2();	break;
		case STATE.RESULT:	ExecStateResult();	break;
		case STATE.FINISH:	ExecStateFinish();	break;
		}
	}

	/// <summary>
	/// Returns true if any line had StartFlag set when the call began. Each started line counts
	/// WaitTime down to 0, then shows one sprite every TimeCycle seconds. A forward line with 4
	/// sprites shows indices 0–3 over four cycles, and on the fifth it sees LineIndex 4 equal to
	/// Count and stops.
	/// </summary>
	private bool UpdateLightAnim()
	{
		bool retFlag = false;

		for(int i=0; i<m_LightParam.Length; ++i)
		{
			if(m_LightParam[i].StartFlag == false)	continue;

			retFlag = true;

			if(m_LightParam[i].WaitTime > 0.0f)
			{
				m_LightParam[i].WaitTime -= Time.deltaTime;
				// Clamped so the next frame takes the else branch and starts counting cycles.
				if(m_LightParam[i].WaitTime < 0.0f)
				{
					m_LightParam[i].WaitTime = 0.0f;
				}
			}
			else
			{
				m_LightParam[i].NowTime += Time.deltaTime;

				if(m_LightParam[i].TimeCycle <= m_LightParam[i].NowTime)
				{
					m_LightParam[i].NowTime = 0.0f;

					if(m_LightParam[i].Reverse)
					{
						// A reversed line stops once LineIndex has passed below 0.
						if(m_LightParam[i].LineIndex > -1)
						{
							m_LightParam[i].SpriteList[m_LightParam[i].LineIndex].gameObject.SetActive(true);
							m_LightParam[i].LineIndex--;
						}
						else
						{
							m_LightParam[i].StartFlag = false;	
						}
					}
					else
					{
						if(m_LightParam[i].LineIndex < m_LightParam[i].SpriteList.Count)
						{
							m_LightParam[i].SpriteList[m_LightParam[i].LineIndex].gameObject.SetActive(true);
							m_LightParam[i].LineIndex++;
						}
						else
						{
							m_LightParam[i].StartFlag = false;	
						}
					}
				}
			}
		}

		return retFlag;
	}

	/// <summary>
	/// True when the seat index was claimed in LIGHT2; keys are seat numbers 0–5, and the values
	/// repeat them.
	/// </summary>
	public bool CheckTrueLove(int index)
	{
		// ハートなり
		return m_TrueLove.ContainsKey(index);
	}

	/// <summary>
	/// Spawns the heart prefab as a sibling of the machine, at pos in the parent's local space, and
	/// keeps it so Clear can destroy it; returns false when no prefab is set.
	/// </summary>
	public bool CreateHeartEffect(Vector3 pos)
	{
		if(m_HeartEffectPrefab == null)
			return false;

		GameObject obj = GameObject.Instantiate(m_HeartEffectPrefab);
		if(obj == null)
			return false;

		obj.transform.parent		= this.transform.parent;
		obj.transform.localPosition	= pos;

		m_HeartEffectList.Add(obj);

		return true;	
	}

	#endregion
}
