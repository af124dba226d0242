/*
 * Runs a UFO decoration that lifts off, pulls up to three characters in with a spotlight, holds
 * them, releases them and lands again. IsUsable gives a boarding character one of three slots in
 * m_useBit; each rider then reports with SetReady and leaves with Finish, which resets the UFO
 * once no slot is held. StartDeco sets FLY, and the per-frame OnUpdate coroutine steps through
 * FLY, CATLE, WAIT, RELEASE and DOWN via m_rno. FLY waits until every claimed slot is ready.
 * Callers poll IsFlyEnd, IsCatleReady and IsStateRelease to time their riders.
 */
using UnityEngine;
using System.Collections;


/// <summary>
/// UFOのやつ
/// </summary>
public class DecoUFO : DecopartsManager
{
	/// <summary>
	/// Payload handed to a boarding character through CreateParam: its slot, the entry point it
	/// uses and its turn-corrected route.
	/// </summary>
	public class RoutineParam
	{
		public ActionType type;
		public Vector3 entryPoint;
		public Vector3[] movePoints;
		public Vector3[] subPoints;
	}

	/// <summary>
	/// Indices 0-2 pair with masks 1, 2 and 4, and values overlap (BIT_CATLE01 = 2 = CATLE02). MAX
	/// = 8 is one past the masks and also serves as the "no free slot" result.
	/// </summary>
	public enum ActionType
	{
		CATLE00,
		CATLE01,
		CATLE02,

		BIT_CATLE00	= 1 << CATLE00,
		BIT_CATLE01	= 1 << CATLE01,
		BIT_CATLE02	= 1 << CATLE02,

		BIT_ALL = BIT_CATLE00
				| BIT_CATLE01
				| BIT_CATLE02,

		MAX = 1 << 3,		// 3 = 2 + 1(MAX)
	}

	enum State
	{
		IDLE,
		FLY,
		CATLE,
		WAIT,
		RELEASE,
		DOWN,
	}

	[SerializeField] private Transform m_root;
	[SerializeField] private GameObject m_baseSprite;
	[SerializeField] private exSprite   m_shadow;
	[SerializeField] private exSprite   m_spotLight;
	[SerializeField] private SequencialAnime m_animeRoot;
	[SerializeField] public Vector3[]  m_entryPoints;
	[SerializeField] private Vector3[] m_movePoints;

	private State m_state;
	private int   m_useBit;		// オブジェクトがつかわれているかどうか
	private int   m_readyBit;	// オブジェクトが用意されたかどうか
	private int   m_rno;
	/// <summary>
	/// Seconds left in the current timed step.
	/// </summary>
	private float m_timer;

	/// <summary>
	/// The hover offset, reached at the end of the lift and left at the start of DOWN.
	/// </summary>
	private readonly Vector3 FLYING_POS = new Vector3(0.0f, 4.8f, 0.0f);
	/// <summary>
	/// Seconds the spotlight takes to open or close.
	/// </summary>
	private readonly float SPOT_LIGHT_TIME = 0.5f;

	//---------------------------------------------------------

	protected override void Awake()
	{
		base.Awake();

		m_useBit = 0;
		InitState();
	}


	//---------------------------------------------------------

	void OnEnable()
	{
		InitState();
	}

	//---------------------------------------------------------

	void InitState()
	{
		m_state = State.IDLE;
		// Unlike m_useBit, readiness is cleared on every enable, so riders must report again with
		// SetReady.
		m_readyBit = 0;
		m_rno   = 0;
		m_timer = 0;

		// Restarting by name keeps a single update loop. Unity stops the loop when the object is
		// deactivated, which is why OnEnable calls this too.
		StopCoroutine("OnUpdate");
		StartCoroutine("OnUpdate");
	}

	//---------------------------------------------------------

	public override bool IsBusy()
	{
		return (!(m_useBit == (int)0));
	}

	//---------------------------------------------------------

	public override bool IsAllBusy()
	{
		return ((m_useBit & ((int)ActionType.MAX - 1)) == (int)ActionType.BIT_ALL);
	}

	//---------------------------------------------------------

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// 飛行中かつ移動中の場合はダメ
		if (m_state != State.IDLE  &&  IsFlyEnd()){
			// IsFlyEnd is true in every state except FLY before step 2, so once the UFO has
			// finished rising, every entry point reads as busy regardless of m_useBit.
			return true;
		}

		// The entry point index is used directly as the slot index, matching how IsUsable picks
		// the entry point at index (int)type.
		int actionBit = (1 << entryPointIndex);
		return ((m_useBit & actionBit) == actionBit);
	}

	//---------------------------------------------------------

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_entryPoints);
	}

	//---------------------------------------------------------

	public void StartDeco()
	{
		// Ignored outside IDLE, so a running sequence is never restarted.
		if (m_state == State.IDLE){
			m_state = State.FLY;
		}
	}

	//---------------------------------------------------------

	public bool IsFlyEnd()
	{
		// True once the lift in FLY steps 0-1 is done, and in every other state, IDLE included.
		return ((m_state == State.FLY && m_rno >= 2) || m_state != State.FLY);
	}

	//---------------------------------------------------------

	public bool IsStateRelease()
	{
		return (m_state == State.RELEASE);
	}

	//---------------------------------------------------------

	public bool IsCatleReady()
	{
		return (m_state == State.CATLE);
	}

	//---------------------------------------------------------

	public void SetReady(ActionType _type)
	{
		// ActionFly step 4 checks this and holds the UFO until readiness matches m_useBit exactly.
		m_readyBit |= (1 << ((int)_type & 0x1f));
	}

	//---------------------------------------------------------

	public void Finish(ActionType _type)
	{
		// Clears both the claim and the readiness bit, so a later rider of the same slot must
		// report again.
		m_useBit &= ~(1 << ((int)_type & 0x1f));
		m_readyBit &= ~(1 << ((int)_type & 0x1f));
		if (m_useBit == 0)
		{
			ResetAll();
		}
	}

	//---------------------------------------------------------
	/// <summary>
	///初期化
	/// </summary>
	private void ResetAll()
	{
		// Also covers a Finish that arrives mid-sequence: state, step, music, animation, sprites,
		// spotlight and height all return to the landed idle look.
		m_state = State.IDLE;
		m_rno	= 0;

		StopBGM();
		m_animeRoot.Stop();
		m_animeRoot.gameObject.SetActive(false);
		m_baseSprite.SetActive(true);
		m_shadow.gameObject.SetActive(true);
		m_shadow.color = Color.white;
		m_spotLight.gameObject.SetActive(false);
		m_root.localPosition = Vector3.zero;
	}


	//---------------------------------------------------------

	//---------------------------------------------------------
	//---------------------------------------------------------
	protected override Param IsUsable(Character chara)
	{
		// Position relative to the UFO. Only x and y are compared below, as a squared distance.
		Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;

		if (IsAllBusy()){
			return null;
		}
		// These nested ifs return null only when the state is neither IDLE nor FLY, so characters
		// can still board during FLY.
		if (m_state != State.IDLE)
		if (m_state != State.FLY)
		{
			return null;
		}
		for (int i = 0; i < m_entryPoints.Length; i++)
		{
			Vector3 entryPoint = RevisionTurn(m_entryPoints[i]);

			Vector2 toPos = new Vector2(entryPoint.x, entryPoint.y) - new Vector2(charaPos.x, charaPos.y);
			if (toPos.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			// The slot comes from the fixed fill order, not from which entry point was in range.
			ActionType type = GetFreeAction();//--- タイプ
			if (type == ActionType.MAX)
			{
				break;//--- MAX を超えたら終わり ----
			}

			Vector3[] points = GetRoutePoints(type);

			if (points == null)
			{
				break;
			}

			// The slot is claimed before returning, so the next caller gets the next slot. This
			// also makes ActionFly step 4 wait for this rider's SetReady.
			m_useBit |= (1 << ((int)type & 0x1f));

			RoutineParam info = new RoutineParam();
			info.type		   = type;
			// The rider is sent the entry point at index (int)type (CATLE01 uses entry 1, for
			// example), even when a different entry point was the one in range.
			info.entryPoint   = RevisionTurn(m_entryPoints[(int)type]);
			info.movePoints   = RevisionTurn(points);

			return CreateParam(CharacterState.Decoparts_SpaceUFO, info);
		}

		return null;
	}

	//---------------------------------------------------------

	private Vector3[] GetRoutePoints(ActionType _type)
	{
		switch (_type)
		{
		case ActionType.CATLE00:
		case ActionType.CATLE01:
		case ActionType.CATLE02:
			// All three slots share one route.
			return m_movePoints;
		default:
			break;
		}

		return null;
	}

	//---------------------------------------------------------
	///<summary> フリーのアクションを返す</summary>
	//---------------------------------------------------------
	public ActionType GetFreeAction()
	{
		// 全部使用中
		if (!IsFreeAction(ActionType.BIT_ALL))
		{
			return ActionType.MAX;
		}
		// Each value passed equals the returned slot's mask: CATLE01 is 1 (CATLE00's bit), CATLE02
		// is 2 (CATLE01's bit), then mask 4. Slots therefore fill in the order 0, 1, 2.
		if (IsFreeAction(ActionType.CATLE01)){
			return ActionType.CATLE00;
		}
		if (IsFreeAction(ActionType.CATLE02)){
			return ActionType.CATLE01;
		}
		if (IsFreeAction(ActionType.BIT_CATLE02)){
			return ActionType.CATLE02;
		}

		return ActionType.MAX;
	}

	//---------------------------------------------------------
	private bool IsFreeAction(ActionType _typeBit)
	{
		return (!((m_useBit & (int)_typeBit) == (int)_typeBit));
	}


	//---------------------------------------------------------
	//---------------------------------------------------------
	IEnumerator OnUpdate()
	{
		// Runs once per frame; IDLE does nothing until StartDeco.
		while (true)
		{
			switch (m_state)
			{
			case State.IDLE:
				break;
			case State.FLY:
				ActionFly();
				break;
			case State.CATLE:
				ActionCatle();
				break;
			case State.WAIT:
				ActionWait();
				break;
			case State.RELEASE:
				ActionRelease();
				break;
			case State.DOWN:
				ActionDown();
				break;
			}

			yield return null;
		}
	}

	//---------------------------------------------------------
	///<summary> 飛行</summary>
	//---------------------------------------------------------
	void ActionFly()
	{
		switch (m_rno)
		{
		case 0:
			m_baseSprite.SetActive(false);
			m_animeRoot.gameObject.SetActive(true);
			m_animeRoot.Play(0, true, null);
			PlayBGM(false);

			m_timer = 2.0f;
			m_rno++;
			break;
		case 1:
			m_timer -= Time.deltaTime;
			// Linear lift over 2 seconds while the shadow alpha fades from 1 to 0.5; after one
			// second, y is 2.4 and alpha is 0.75. The final frame snaps to FLYING_POS because the
			// timer can drop below zero.
			m_root.localPosition = FLYING_POS * ((2.0f - m_timer) / 2.0f);// 上昇
			m_shadow.color = new Color(1.0f, 1.0f, 1.0f, (m_timer / 2.0f) * 0.5f + 0.5f); //少し薄くなったり
			if (m_timer <= 0.0f)
			{
				m_root.localPosition = FLYING_POS;
				m_rno++;
			}
			break;

		case 2:
			// The UFO hovers for one second before checking its riders.
			m_timer = 1.0f;
			m_rno++;
			break;
		case 3:
			m_timer -= Time.deltaTime;
			if (m_timer <= 0.0f)
			{
				m_rno++;
			}
			break;
			
		case 4:
			if (m_readyBit == m_useBit) // 停止するアイテムが出揃うまで待つ
			{
				// For example, with slots 0 and 2 claimed, m_useBit is 5, and this waits for both
				// riders' SetReady. A rider who boards during FLY raises m_useBit and extends the
				// wait.
				m_rno = 0;
				m_state = State.CATLE;
			}
			break;
		}
	}

	//---------------------------------------------------------
	///<summary> スポットライトで掴む </summary>
	//---------------------------------------------------------
	void ActionCatle()
	{
		switch (m_rno)
		{
		case 0:
			m_spotLight.gameObject.SetActive(true);
			// The spotlight grows from nothing over SPOT_LIGHT_TIME, holds for 4.5 seconds, then
			// shrinks before WAIT.
			SpotLightAnime(0.0f);
			m_timer = SPOT_LIGHT_TIME;
			m_rno++;
			break;
		case 1:
			SpotLightAnime((SPOT_LIGHT_TIME - m_timer) / SPOT_LIGHT_TIME);
			m_timer -= Time.deltaTime;
			if (m_timer <= 0.0f)
			{
				m_rno++;
			}
			break;
		case 2:
			m_timer = 4.5f;
			m_rno++;
			break;
		case 3:
			m_timer -= Time.deltaTime;
			if (m_timer <= 0.0f)
			{
				m_rno++;
			}
			break;
		case 4:
			m_timer = SPOT_LIGHT_TIME;
			m_rno++;
			break;
		case 5:
			// Passes the raw remaining time rather than a 0-1 fraction, so t falls from 0.5 to 0.
			// At t = 0.5 the light is about 0.011 wide and 0.03 tall; its height drops to zero
			// over the last 0.2 seconds.
			SpotLightAnime(m_timer);
			m_timer -= Time.deltaTime;
			if (m_timer <= 0.0f)
			{
				m_spotLight.gameObject.SetActive(false);
				m_state = State.WAIT;
				m_rno = 0;
			}
			break;
		}
	}

	//---------------------------------------------------------
	///<summary> 待機 </summary>
	//---------------------------------------------------------
	void ActionWait()
	{
		switch (m_rno)
		{
		case 0:
			// A 3-second hold between the grab and the release.
			m_timer = 3.0f;
			m_rno++;
			break;
		case 1:
			m_timer -= Time.deltaTime;
			if (m_timer <= 0.0f)
			{
				m_state = State.RELEASE;
				m_rno = 0;
			}
			break;
		}
	}

	//---------------------------------------------------------
	///<summary> 逃がす </summary>
	//---------------------------------------------------------
	void ActionRelease()
	{
		switch (m_rno)
		{
		case 0:
			m_spotLight.gameObject.SetActive(true);
			SpotLightAnime(0.0f);
			m_timer = SPOT_LIGHT_TIME;
			m_rno++;
			break;
		case 1:
			SpotLightAnime((SPOT_LIGHT_TIME - m_timer) / SPOT_LIGHT_TIME); // スポットライトが出現
			m_timer -= Time.deltaTime;
			if (m_timer <= 0.0f)
			{
				m_rno++;
			}
			break;
		case 2:
			m_timer = 4.5f; // 見えるように（長めに）
			m_rno++;
			break;
		case 3:
			m_timer -= Time.deltaTime;
			if (m_timer <= 0.0f)
			{
				m_rno++;
			}
			break;
		case 4:
			m_timer = SPOT_LIGHT_TIME;
			m_rno++;
			break;
		case 5:
			SpotLightAnime(m_timer);
			m_timer -= Time.deltaTime;
			if (m_timer <= 0.0f)
			{
				m_rno++;
			}
			break;
		case 6:
			// After the spotlight closes, 7 seconds pass before the UFO descends.
			m_timer = 7.0f;
			m_rno++;
			break;
		case 7:
			m_timer -= Time.deltaTime;
			if (m_timer <= 0.0f)
			{
				m_state = State.DOWN;
				m_rno = 0;
			}
			break;
		}
	}

	//---------------------------------------------------------
	///<summary> UFO帰り</summary>
	//---------------------------------------------------------
	void ActionDown()
	{
		switch (m_rno)
		{
			case 0:
				m_timer = 2.0f;
				m_rno++;
				break;
		case 1:
			m_timer -= Time.deltaTime;
			// The reverse of the lift: height falls linearly from FLYING_POS to zero over 2
			// seconds while the shadow alpha rises from 0.5 to 1.
			m_root.localPosition = FLYING_POS * (m_timer / 2.0f);
			m_shadow.color = new Color(1.0f, 1.0f, 1.0f, ((2.0f - m_timer) / 2.0f) * 0.5f + 0.5f);
			if (m_timer <= 0.0f)
			{
				m_root.localPosition = Vector3.zero;
				m_rno++;
			}
			break;
			case 2:
				m_timer = 0.5f;
				m_rno++;
				break;
			case 3:
				m_timer -= Time.deltaTime;
				if (m_timer <= 0.0f)
				{
					// Returns to IDLE with m_useBit untouched; the full reset happens when the
					// last rider calls Finish.
					m_animeRoot.Stop();
					StopBGM();
					m_baseSprite.SetActive(true);
					m_animeRoot.gameObject.SetActive(false);
					m_state = State.IDLE;
					m_rno = 0;
				}
				break;
		}
	}

	//---------------------------------------------------------
	///<summary> スポットライトのアニメーション</summary>
	//---------------------------------------------------------
	private void SpotLightAnime(float t)
	{
		// A t between 0 and 1 opens the light in two phases: height grows over t 0-0.2, and width
		// grows from 0.0002 to 0.03 over t 0.2-1. For example, t = 0.6 gives the full height of
		// 0.03 and a width of 0.0151.
		float t1 = Mathf.Max(t - 0.2f,0.0f);
		float width = Mathf.Lerp(0.0002f, 0.03f, t1 / 0.8f);
		float height = Mathf.Lerp(0.0f, 0.03f, Mathf.Min(t / 0.2f,1.0f));
		m_spotLight.scale = new Vector2(width, height);
	}
}
