/*
 * Runs a stage show that several characters join through numbered slots, tracked as bit masks.
 * IsUsable claims a free slot by setting its bit in m_Used and hands the character a RoutineParam
 * built from that slot's route. The character side reports back through SetReady and Finish.
 * Update stops new joiners once every occupied slot is ready or a 15-second timer runs out, and it
 * drives the fire sprite and stage lights through small state machines that other code steers with
 * ReqFireState and ReqLight. Clear returns everything to idle after the last Finish, a position
 * change or a turn change.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// スポーツ１６ - ステージ
/// </summary>
public class Sports16Stage : DecopartsManager
{
	/// <summary>
	/// One route per slot. Awake copies each entryPoint into m_EntryPoints in the same order, so a
	/// slot index also indexes this array.
	/// </summary>
	[SerializeField]
	public RouteParam[] routeParam;
	[SerializeField]
	public exSprite fireSpriteAnim;
	[SerializeField]
	public exSprite[] lightSprite;
	[SerializeField]
	public FireWorksDefine m_FireWorksDefine;

	/// <summary>
	/// ルート情報
	/// </summary>
	[System.Serializable]
	public class RouteParam
	{
		public ActionType type;
		public Vector3 entryPoint;
		public Vector3[] path;
	}

	/// <summary>
	/// 花火定義
	/// </summary>
	[System.Serializable]
	public class FireWorksDefine
	{
		public Fireworks Prefab;
		public int RandomPercent;
		public List<Vector3> PositionList;
	}

	/// <summary>
	/// 演出中キャラ管理パラメータ
	/// </summary>
	public class RoutineParam
	{
		public ActionType actionType;
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public int index;
		public int useFlag;
		public RouteParam routeParam = null;
	}

	/// <summary>
	/// 行動タイプ
	/// </summary>
	public enum ActionType
	{
		FIRE,		//肩車
		STAIRS_1,	//ステージ手前
		STAIRS_2,
		STAIRS_3,
		STAGE_1,	//ステージ上
		STAGE_2,
		STAGE_3,
		STAGE_4,
		GUEST_LEFT_1,	//ゲスト左
		GUEST_LEFT_2,
		GUEST_LEFT_3,
		GUEST_LEFT_4,
		GUEST_RIGHT_1,	//ゲスト右
		GUEST_RIGHT_2,
		GUEST_RIGHT_3,
		GUEST_RIGHT_4,

		NUM
	}

	public enum FIRE_STATE
	{
		WAIT,
		SMALL_START,
		BIG_START,
		STOP,

		NUM
	}

	public enum LIGHT_STATE
	{
		WAIT,
		ROLL,
		ALL,

		NUM
	}

	/// <summary>
	/// Durations in seconds of the small-flame fade-in, the grow-to-full step and the fade-out used
	/// by FireUpdate.
	/// </summary>
	private const float FireStartTime = 0.2f;
	private const float FireBigStartTime = 0.25f;
	private const float FireStopTime = 1.0f;
	/// <summary>
	/// Number of fireworks PlayFireworks spawns at once when the big flame starts.
	/// </summary>
	private static int FIREWORKS_COUNT = 5;

	/// <summary>
	/// 状態のクリア
	/// </summary>
	private void Clear()
	{
		// Resets the slot masks, lock, timers and effect states. The old light index starts at the
		// last sprite so that the first ROLL step turns that one off. While idle, the lights are
		// switched on, the fire is made opaque and BGM is stopped.
		m_Used = 0;
		m_Ready = 0;
		m_LockFlag = false;
		m_TimeOut = 0.0f;
		m_PrevUsed = 0;
		m_WaitTime = 0.0f;
		m_WaitTimeMax = 0.0f;
		m_FireAnimTime = 0.0f;
		m_FireState = FIRE_STATE.WAIT;
		m_LightState = LIGHT_STATE.WAIT;
		m_LightTime = 0.0f;
		m_LightIndex = 0;
		m_LightOldIndex = lightSprite.Length - 1;
		m_StairsAnime = CharaAnime.None;
		m_CharaList.Clear();
		if (fireSpriteAnim != null)
		{
			fireSpriteAnim.color = FireColor;
		}
		SetLight(true);
		aStopBGM();
	}

	public void aPlayBGM()
	{
		PlayBGM(true);
	}

	public void aStopBGM()
	{
		StopBGM();
	}

	public bool IsLightState(LIGHT_STATE state)
	{
		return (m_LightState == state);
	}

	private void SetLight(bool act)
	{
		// Turning the lights off also drops the light state to WAIT, so LightUpdate stops changing
		// them. Turning them on leaves the state as it is.
		if (!act)
		{
			m_LightState = LIGHT_STATE.WAIT;
		}
		if (lightSprite != null)
		{
			for (int i = 0; i < lightSprite.Length; i++)
			{
				if (lightSprite[i] != null)
				{
					lightSprite[i].gameObject.SetActive(act);
				}
			}
		}
	}

	/// <summary>
	/// ルートパラメータ取得
	/// </summary>
	public RouteParam GetRouteParam(ActionType type)
	{
		// Linear search: with duplicate types the first matching route wins, and null comes back
		// when none matches.
		for (int i = 0; i < routeParam.Length; i++)
		{
			if (routeParam[i].type == type)
			{
				return routeParam[i];
			}
		}
		return null;
	}

	/// <summary>
	/// エントリーポイント配列取得
	/// </summary>
	/// <returns></returns>
	public override Vector3[] GetEntryPoints()
	{
		// Returns one Vector3.zero per slot. IsUsable likewise measures every slot's distance from
		// the turned origin.
		Vector3[] points = new Vector3[m_EntryPoints.Length];
		for (int i = 0; i < points.Length; i++)
		{
			points[i] = Vector3.zero;
		}
		return points;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		//エントリーポイント確定
		m_EntryPoints = new Vector3[routeParam.Length];
		for (int i = 0; i < routeParam.Length; i++)
		{
			m_EntryPoints[i] = routeParam[i].entryPoint;
		}
		if (fireSpriteAnim != null)
		{
			// The authored scale is cached once. FireUpdate scales from it: 0.5x for the small
			// flame, up to 1x for the big one.
			m_FireScale = fireSpriteAnim.scale;
		}
		SoundDelayLoad(SEClips.SE008_DL);
		Clear();
	}

	/// <summary>
	/// 場所移動時
	/// </summary>
	protected override void OnChangePosition()
	{
		Clear();
	}

	/// <summary>
	/// ターン切り替え時
	/// </summary>
	protected override void OnChangeTurn()
	{
		Clear();
	}

	/// <summary>
	/// 終了処理
	/// </summary>
	/// <param name="useFlag">処理に使われたフラグ</param>
	/// <param name="chara">キャラクタ</param>
	/// <param name="index">使っている場所のインデックス</param>
	public void Finish(int useFlag, Character chara, int index)
	{
		// Clears this character's slot bit, and the rotation reset undoes any turn applied during
		// the show. The whole stage returns to idle only when no slot bit remains. For example,
		// m_Used 0b011 with useFlag 0b010 leaves 0b001, and the show continues.
		m_Used &= ~useFlag;
		if (m_CharaList.Contains(chara))
		{
			chara.transform.localRotation = Quaternion.identity;
			m_CharaList.Remove(chara);
		}
		if (m_Used == 0)
		{
			Clear();
		}
	}

	/// <summary>
	/// 準備完了
	/// </summary>
	/// <param name="act">状態</param>
	/// <param name="index">使っている場所のインデックス</param>
	public void SetReady(bool act, int index)
	{
		// index is a slot number, so index 2 maps to mask 0b100. A true act marks the slot ready.
		// A false act clears the slot's bit in m_Used and leaves m_Ready as it is.
		int useFlag = 1 << index;
		if (act)
		{
			m_Ready |= useFlag;
		}
		else
		{
			m_Used &= ~useFlag;
		}
	}

	/// <summary>
	/// 準備完了を確認する
	/// </summary>
	/// <param name="index"></param>
	public bool IsReady(int index)
	{
		int useFlag = 1 << index;
		// Tests the slot's bit in the occupancy mask m_Used. Update uses slot 0 to decide whether
		// the timeout counter runs.
		return (useFlag & m_Used) != 0;
	}

	/// <summary>
	/// TIMEOUT
	/// </summary>
	/// <returns></returns>
	public bool IsTimeOut()
	{
		// Counts seconds accumulated in Update while slot 0 is occupied. At 15 or more, the stage
		// locks to new joiners.
		return (m_TimeOut >= 15.0f);
	}

	/// <summary>
	/// 全員完了
	/// </summary>
	/// <returns></returns>
	public bool IsAllReady()
	{
		// True only when at least one slot is occupied and the ready mask equals it exactly. For
		// example, m_Used 0b101 needs m_Ready 0b101, and an extra ready bit for a free slot also
		// makes it false.
		return (m_Used != 0 && m_Used == m_Ready);
	}

	protected override Param IsUsable(Character chara)
	{
		//発動中
		if (m_LockFlag)
		{
			// Once locked, no one can join until Clear runs.
			return null;
		}
		// Distance uses x and y only, ignoring z, and is measured against RevisionTurn of the
		// origin, the same point for every slot. A squared distance above 1.3 (about 1.14 units)
		// skips the slot, so an in-range character takes the lowest-numbered free slot.
		Vector3 charaPosition = chara.transform.localPosition - this.transform.localPosition;
		for (int index = 0; index < m_EntryPoints.Length; index++)
		{
			int i = index;
			Vector3 entryPoint = RevisionTurn(Vector3.zero);
			int useFlag = 1 << i;
			if ((useFlag & m_Used) != 0)
			{
				continue;
			}
			Vector3 vec = entryPoint - charaPosition;
			Vector2 vec2 = new Vector2(vec.x, (entryPoint - charaPosition).y);
			float deltaDistanceSqr = vec2.sqrMagnitude;
			if (deltaDistanceSqr > 1.3f)
			{
				continue;
			}
			// The first joiner picks the shared stairs animation, turns the lights off and starts
			// the fire fade-out, all before its own bit is set.
			if (m_Used == 0)
			{
				//ビット演算、最初一人目は演算情報をセット
				UpdateStairsAnime();
				SetLight(false);
				ReqFireState(FIRE_STATE.STOP);
			}
			m_Used |= useFlag;
			RoutineParam pParam = new RoutineParam();
			pParam.index = i;
			pParam.useFlag = useFlag;
			// entryPoint is the slot's configured point converted by TransformPoint. The route is
			// looked up by type, so slots sharing a type share the first such route.
			pParam.entryPoint = TransformPoint(m_EntryPoints[i]);
			pParam.actionType = routeParam[i].type;
			pParam.routeParam = GetRouteParam(routeParam[i].type);
			// The list lets Finish reset rotation only for characters this stage admitted. A
			// character is listed once even if it claims more than one slot.
			if (!m_CharaList.Contains(chara))
			{
				m_CharaList.Add(chara);				
			}
			//途中参加が出来るようリクエスト
			return CreateParam(CharacterState.Decoparts_Sports16Stage, pParam);
		}
		return null;
	}

	/// <summary>
	/// Update
	/// </summary>
	protected override void Update()
	{
		base.Update();
		if (IsReady(0))
		{
			// The timeout only counts while slot 0 is occupied. If slot 0 is free, the show locks
			// only when all occupied slots are ready.
			m_TimeOut += Time.deltaTime;
		}
		// Nothing here lifts the lock; only Clear does.
		if (IsAllReady() || IsTimeOut())
		{
			m_LockFlag = true;
		}
		FireUpdate();
		LightUpdate();

	}



	/// <summary>
	/// 炎状態リクエスト
	/// </summary>
	public void ReqFireState(FIRE_STATE state)
	{
		// Only BIG_START resets the animation timer and fires the opening burst. SMALL_START and
		// STOP carry on from the timer's current value. For example, a STOP after a finished big
		// flame starts at 0.25 of its 1.0-second fade, so alpha begins at 0.75.
		if (state == FIRE_STATE.BIG_START)
		{
			m_FireAnimTime = 0.0f;
			PlayFireworks();
		}
		m_FireState = state;
	}

	/// <summary>
	/// 炎の更新
	/// </summary>
	private void FireUpdate()
	{
		// Each active state advances the timer and clamps it at its duration, so the lerp factor
		// runs from 0 to 1 and then holds. A state stays until ReqFireState changes it.
		switch (m_FireState)
		{
			case FIRE_STATE.WAIT: break;
			case FIRE_STATE.SMALL_START:
				{
					m_FireAnimTime += Time.deltaTime;
					if (FireStartTime <= m_FireAnimTime)
					{
						m_FireAnimTime = FireStartTime;
					}
					fireSpriteAnim.scale = m_FireScale * 0.5f;
					// Fades alpha from 0 to 1 over 0.2 s at half scale; for example, 0.1 s in
					// gives alpha 0.5.
					fireSpriteAnim.color = Color.Lerp(FireDefColor, FireColor, m_FireAnimTime / FireStartTime);
					break;
				}
			case FIRE_STATE.BIG_START:
				{
					m_FireAnimTime += Time.deltaTime;
					if (FireBigStartTime <= m_FireAnimTime)
					{
						m_FireAnimTime = FireBigStartTime;
					}
					// Grows from half to full scale over 0.25 s, and every frame in this state
					// rolls for one extra random firework.
					fireSpriteAnim.scale = Vector2.Lerp(m_FireScale * 0.5f, m_FireScale, m_FireAnimTime / FireBigStartTime);
					PlayFireworksRandome();
					break;
				}
			case FIRE_STATE.STOP:
				{
					m_FireAnimTime += Time.deltaTime;
					if (FireStopTime <= m_FireAnimTime)
					{
						m_FireAnimTime = FireStopTime;
					}
					// Fades the flame back to transparent over 1 s and leaves the scale as it was.
					fireSpriteAnim.color = Color.Lerp(FireColor, FireDefColor, m_FireAnimTime / FireStopTime);
					break;
				}
		}
	}

	/// <summary>
	/// ライト状態リクエスト
	/// </summary>
	public void ReqLight(LIGHT_STATE state)
	{
		if (state == LIGHT_STATE.ROLL)
		{
			// Starting ROLL points the old index at the last sprite, so the first step turns that
			// one off while turning on the current index.
			m_LightOldIndex = lightSprite.Length - 1;
		}
		m_LightState = state;
	}

	/// <summary>
	/// ライトの更新
	/// </summary>
	private void LightUpdate()
	{
		switch (m_LightState)
		{
			case LIGHT_STATE.WAIT: break;
			case LIGHT_STATE.ROLL:
				{
					// Every 0.1 s the next light turns on and the previous one turns off, wrapping
					// at the end: with 4 lights, on 0 off 3, then on 1 off 0, and so on. The index
					// is not reset here, so ROLL resumes where it stopped.
					m_LightTime += Time.deltaTime;
					if (0.1f <= m_LightTime)
					{
						lightSprite[m_LightIndex].gameObject.SetActive(true);
						lightSprite[m_LightOldIndex].gameObject.SetActive(false);
						m_LightOldIndex = m_LightIndex;
						m_LightIndex++;
						if (lightSprite.Length <= m_LightIndex)
						{
							m_LightIndex = 0;
						}
						m_LightTime = 0.0f;
					}
					break;
				}
			case LIGHT_STATE.ALL:
				{
					if (lightSprite != null)
					{
						for (int i = 0; i < lightSprite.Length; i++)
						{
							if (lightSprite[i] != null)
							{
								// Switches on any light that is not active and leaves lights that
								// are already on alone.
								if (!lightSprite[i].gameObject.activeInHierarchy)
								{
									lightSprite[i].gameObject.SetActive(true);
								}
							}
						}
					}
					break;
				}
		}
	}

	private void UpdateStairsAnime()
	{
		// Integer Random.Range returns 0 to 99: 0..33 (34 values) gives Sing, 34..66 gives
		// HipDance and 67..99 gives FastTurn, roughly a third each.
		int rand = Random.Range(0, 100);
		if (rand <= 33)
		{
			m_StairsAnime = CharaAnime.Sing;
		}
		else if (rand <= 66)
		{
			m_StairsAnime = CharaAnime.HipDance;
		}
		else
		{
			m_StairsAnime = CharaAnime.FastTurn;
		}
	}

	public CharaAnime GetStairsAnime()
	{
		return m_StairsAnime;
	}

	public void PlayFireworks()
	{
		for (int i = 0; i < FIREWORKS_COUNT; ++i)
		{
			GenerateFireworks();
		}
	}

	public void PlayFireworksRandome()
	{
		// The integer draw 0..99 is compared with RandomPercent, so a value of 10 spawns a
		// firework on about 10% of frames in BIG_START.
		float rand = Random.Range(0, 100);
		if(rand < m_FireWorksDefine.RandomPercent)
		{
			GenerateFireworks();
		}
	}

	private void GenerateFireworks()
	{
		// Each firework takes a random PositionList entry as its local position under the child
		// Root/Fireworks, so the list must not be empty.
		int positionIndex = Random.Range(0, m_FireWorksDefine.PositionList.Count);
		Fireworks fireworks = Instantiate(m_FireWorksDefine.Prefab) as Fireworks;
		fireworks.transform.parent = this.transform.FindChild("Root/Fireworks");
		fireworks.transform.localPosition = m_FireWorksDefine.PositionList[positionIndex];
		fireworks.gameObject.SetActive(true);
	}

	private FIRE_STATE m_FireState = FIRE_STATE.WAIT;
	private LIGHT_STATE m_LightState = LIGHT_STATE.WAIT;

	private Vector3[] m_EntryPoints = null;

	private int m_Used = 0;					//使用中かどうか
	private int m_Ready = 0;				//全員揃ったかどうか
	private bool m_LockFlag = false;		//以降受付禁止
	private float m_TimeOut = 0;			//タイムアウトのカウント

	private int m_PrevUsed = 0;
	private float m_WaitTime = 0.0f;
	private float m_WaitTimeMax = 0.0f;
	private float m_FireAnimTime = 0.0f;
	private float m_LightTime = 0.0f;
	private int m_LightIndex = 0;
	private int m_LightOldIndex = 0;

	private CharaAnime m_StairsAnime = CharaAnime.None;

	private Color FireDefColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
	private Color FireColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	private Vector2 m_FireScale = Vector2.one;
	private List<Character> m_CharaList = new List<Character>();
}
