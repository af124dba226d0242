/*
 * Runs a rocket decoration that characters board through entry points, and which then shakes,
 * launches off screen and parachutes back down. IsUsable gives a boarding character a slot in a
 * bit mask of six action types, plus a route, and Finish releases that slot. Once every slot is
 * free, ResetAll returns the rocket to idle. StartDeco moves the state from IDLE to SHOT, and a
 * per-frame OnUpdate coroutine then drives the SHOT and PARACHUTE sequences, each stepped by
 * m_rno. Callers poll IsShot and IsStateEnd to keep riders in sync with the flight.
 */
using UnityEngine;
using System.Collections;


/// <summary>
/// ダッシュロケットのやつ
/// </summary>
public class DecoRocket : DecopartsManager
{
	/// <summary>
	/// Payload handed to the boarding character through CreateParam: its action slot, the
	/// turn-corrected entry point it matched, and its turn-corrected route.
	/// </summary>
	public class RoutineParam
	{
		public ActionType type;
		public Vector3 entryPoint;
		public Vector3[] movePoints;
	}

	/// <summary>
	/// The first six members are slot indices 0-5, and the BIT_ members are the matching masks; for
	/// example, CUSTOMER_02 = 3 gives BIT_CUSTOMER_02 = 8. Index and mask values overlap (BIT_PILOT
	/// = 1 = CUSTOMER_00), so the role a value plays depends on the method that receives it. MAX =
	/// 64 also serves as the "no free slot" result.
	/// </summary>
	public enum ActionType
	{
		PILOT,
		CUSTOMER_00,
		CUSTOMER_01,
		CUSTOMER_02,
		CUSTOMER_03,
		CUSTOMER_04,

		BIT_PILOT		= 1 << PILOT,
		BIT_CUSTOMER_00	= 1 << CUSTOMER_00,
		BIT_CUSTOMER_01	= 1 << CUSTOMER_01,
		BIT_CUSTOMER_02	= 1 << CUSTOMER_02,
		BIT_CUSTOMER_03	= 1 << CUSTOMER_03,
		BIT_CUSTOMER_04	= 1 << CUSTOMER_04,

		BIT_ALL = BIT_PILOT
				| BIT_CUSTOMER_00
				| BIT_CUSTOMER_01
				| BIT_CUSTOMER_02
				| BIT_CUSTOMER_03
				| BIT_CUSTOMER_04,

		MAX = 1 << 6,	// 6 = 5 + 1(MAX)
	}

	enum State
	{
		IDLE,
		SHOT,
		PARACHUTE,
		END,
	}

	[SerializeField] private Transform m_rocket;
	[SerializeField] private exSprite m_shadow;
	[SerializeField] private GameObject m_light;
	[SerializeField] public Vector3[]  m_entryPoints;
	[SerializeField] private Vector3[] m_movePoints;
	[SerializeField] private Vector3[] m_customerPoints;
	[SerializeField] private ParticleSystem[] m_readyParticles;
	[SerializeField] private ParticleSystem[] m_shotParticles;
	[SerializeField] private ParticleSystem   m_landParticle;

	private State m_state;
	/// <summary>
	/// One bit per ActionType index claimed by a character. It is set in IsUsable, cleared in
	/// Finish, and zeroed only in Awake.
	/// </summary>
	private int   m_useBit;
	/// <summary>
	/// Step counter within the current state, reset to 0 on every state change.
	/// </summary>
	private int   m_rno;
	/// <summary>
	/// Holds seconds left during countdown steps, but per-frame climb speed during the launch step.
	/// </summary>
	private float m_timer;

	/// <summary>
	/// The launch ends once the rocket's local y reaches this height.
	/// </summary>
	private readonly float SCREEN_OUT_POS_Y = 120.0f;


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
		// Unity stops coroutines when the object is deactivated, so the update loop is restarted
		// on each enable.
		InitState();
	}

	//---------------------------------------------------------

	void InitState()
	{
		m_state = State.IDLE;
		m_rno   = 0;
		m_timer = 0;

		// Stopping by name first keeps a single OnUpdate loop running when both Awake and OnEnable
		// call this. m_useBit is left as is, so claimed slots survive a re-enable.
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
		// Masks down to the six slot bits (64 - 1 = 63) and compares with BIT_ALL, which is also
		// 63.
		return ((m_useBit & ((int)ActionType.MAX - 1)) == (int)ActionType.BIT_ALL);
	}

	//---------------------------------------------------------

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// Treats the entry point index as a slot index, so index 2 tests mask 4, the CUSTOMER_01
		// bit.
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
		m_state = State.SHOT;
	}

	//---------------------------------------------------------

	public bool IsStateEnd()
	{
		return (m_state == State.END);
	}

	//---------------------------------------------------------

	public bool IsShot()
	{
		// True from the launch step onward. Step 2 starts the shot particles after the 3-second
		// shake, and the result stays true through the whole descent.
		return ((m_state == State.SHOT && m_rno >= 2) || m_state == State.PARACHUTE);
	}

	//---------------------------------------------------------

	public Vector3 GetRocketPos()
	{
		return m_rocket.localPosition;
	}

	//---------------------------------------------------------

	public void Finish(ActionType _type)
	{
		// Clears only this slot's bit, so other riders keep theirs. The rocket stays in END until
		// the last rider calls this.
		m_useBit &= ~(1 << ((int)_type & 0x1f));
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
		m_state = State.IDLE; //StateをIdleに
		m_rno	= 0;

		// Restores everything OnShot and OnParachute changed: the rocket returns to the origin
		// keeping its z, the shadow is shown and opaque, and the light and particles are off.
		// m_timer is left alone because every sequence step sets it before use.
		m_rocket.localPosition	= new Vector3(0.0f, 0.0f, m_rocket.localPosition.z);	// ロケット
		m_shadow.gameObject.SetActive(true);												// 影
		m_shadow.color			    = Color.white;
		m_light.SetActive(false);															// スポットライト

		// パーティクル
		foreach (ParticleSystem particle in m_readyParticles){
			particle.gameObject.SetActive(false);
		}
		foreach (ParticleSystem particle in m_shotParticles){
			particle.gameObject.SetActive(false);
		}
	}


	//---------------------------------------------------------

	//---------------------------------------------------------
	//---------------------------------------------------------
	protected override Param IsUsable(Character chara)
	{
		// Position relative to the rocket. Only x and y are compared below, as a squared distance
		// against ENTRY_DISTANCE_LIMIT_SQR.
		Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;

		if (IsAllBusy()){
			return null;
		}
		// Boarding closes once StartDeco moves the state out of IDLE, and stays closed until
		// ResetAll.
		if (m_state != State.IDLE)
		{
			return null;
		}
		for (int i = 0; i < m_entryPoints.Length; i++)
		{
			Vector3 entryPoint = RevisionTurn(m_entryPoints[i]);

			Vector2 toPos = new Vector2(entryPoint.x, entryPoint.y) - new Vector2(charaPos.x, charaPos.y);
			if (toPos.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR){
				continue;
			}
			// The slot comes from the fixed fill order, not from which entry point matched; the
			// first entry point in range wins.
			ActionType type = GetFreeAction();
			if (type == ActionType.MAX){
				break;
			}

			Vector3[] points = GetRoutePoints(type);
			if (points == null)
			{
				break;
			}

			// The slot is claimed before returning, so a second character in the same frame gets
			// the next slot.
			m_useBit |= (1 << ((int)type & 0x1f));

			RoutineParam info = new RoutineParam();
			info.type		   = type;
			info.entryPoint   = entryPoint;
			info.movePoints   = RevisionTurn(points);

			return CreateParam(CharacterState.Decoparts_SpaceRocket, info);
		}

		return null;
	}

	//---------------------------------------------------------

	private Vector3[] GetRoutePoints(ActionType _type)
	{
		// PILOT follows m_movePoints, while all five customers share m_customerPoints.
		switch (_type)
		{
		case ActionType.PILOT:
			return m_movePoints;
		case ActionType.CUSTOMER_00:
		case ActionType.CUSTOMER_01:
		case ActionType.CUSTOMER_02:
		case ActionType.CUSTOMER_03:
		case ActionType.CUSTOMER_04:
			return m_customerPoints;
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
		// Each check below passes a value whose number equals the returned slot's mask:
		// CUSTOMER_00 is 1 (PILOT's bit), CUSTOMER_01 is 2, CUSTOMER_03 is 4, then the explicit
		// masks 8, 16 and 32. Slots therefore fill in the order PILOT, CUSTOMER_00 through
		// CUSTOMER_04.
		if (!IsFreeAction(ActionType.BIT_ALL)){
			// エラー：全部使用中になってる
			return ActionType.MAX;
		}
		if (IsFreeAction(ActionType.CUSTOMER_00)){
			return ActionType.PILOT;
		}
		if (IsFreeAction(ActionType.CUSTOMER_01)){
			return ActionType.CUSTOMER_00;
		}
		if (IsFreeAction(ActionType.CUSTOMER_03)){
			return ActionType.CUSTOMER_01;
		}
		if (IsFreeAction(ActionType.BIT_CUSTOMER_02)){
			return ActionType.CUSTOMER_02;
		}
		if (IsFreeAction(ActionType.BIT_CUSTOMER_03)){
			return ActionType.CUSTOMER_03;
		}
		if (IsFreeAction(ActionType.BIT_CUSTOMER_04)){
			return ActionType.CUSTOMER_04;
		}

		return ActionType.MAX;
	}

	//---------------------------------------------------------
	private bool IsFreeAction(ActionType _typeBit)
	{
		// Returns free unless every bit of the mask is set; with BIT_ALL, it is true while any
		// slot is free.
		return (!((m_useBit & (int)_typeBit) == (int)_typeBit));
	}


	//---------------------------------------------------------
	//---------------------------------------------------------
	IEnumerator OnUpdate()
	{
		// Runs once per frame. IDLE and END do nothing, so the rocket waits in them until
		// StartDeco or ResetAll.
		while (true)
		{
			switch (m_state)
			{
			case State.IDLE:
				break;
			case State.SHOT:
				OnShot();
				break;
			case State.PARACHUTE:
				OnParachute();
				break;
			}

			yield return null;
		}
	}

	//---------------------------------------------------------
	///<summary> 発射</summary>
	//---------------------------------------------------------
	void OnShot()
	{
		switch (m_rno)
		{
		case 0:
			// Step 0 arms a 3-second shake: x offset by 0.0125, light on, shadow hidden and ready
			// particles playing.
			m_timer = 3.0f;//--- 点滅開始 ----
			m_rocket.localPosition = new Vector3(0.0125f, 0, m_rocket.localPosition.z);	
			m_light.SetActive(true);
			m_shadow.gameObject.SetActive(false);
			foreach (ParticleSystem particle in m_readyParticles){
				particle.gameObject.SetActive(true);
				particle.Play();
			}
			m_rno++;
			break;
		case 1:
			m_timer -= Time.deltaTime;
			// Flips the sign of x every frame, so the rocket jitters between +0.0125 and -0.0125
			// until the timer runs out and x snaps back to 0.
			m_rocket.localPosition = new Vector3(m_rocket.localPosition.x * -1.0f, 0.0f, m_rocket.localPosition.z);
			if (m_timer <= 0.0f)
			{
				m_rocket.localPosition = new Vector3(0, 0, m_rocket.localPosition.z);
				m_rno++;
			}
			break;
		case 2:
			m_timer = 0.0f;
			foreach (ParticleSystem particle in m_readyParticles)
			{
				particle.gameObject.SetActive(false);
			}
			foreach (ParticleSystem particle in m_shotParticles)
			{
				particle.gameObject.SetActive(true);
				particle.Play();
			}
			m_rno++;
			break;
		case 3:
			// Frame-based acceleration: speed grows by 0.02 per frame and caps at 0.75 after 38
			// frames. For example, the third frame moves the rocket 0.06.
			m_timer = Mathf.Min(m_timer + 0.02f, 0.75f);
			m_rocket.localPosition = new Vector3(0, m_rocket.localPosition.y + m_timer, m_rocket.localPosition.z);
			if (m_rocket.localPosition.y >= SCREEN_OUT_POS_Y)//---- 画面外 ----
			{
				foreach (ParticleSystem particle in m_shotParticles)
				{
					particle.gameObject.SetActive(false);
				}
				m_rno++;
			}
			break;
		case 4:
			// Once off screen, the rocket waits 3 seconds before the parachute phase.
			m_timer = 3.0f;//--- 時間だけ待機 ----
			m_rno++;
			break;
		case 5:
			m_timer -= Time.deltaTime;
			if (m_timer <= 0.0f)
			{
				m_state = State.PARACHUTE;
				m_rno = 0;
			}
			break;
		}
	}


	//---------------------------------------------------------
	///<summary> パラシュート降下 </summary>
	//---------------------------------------------------------
	void OnParachute()
	{
		switch (m_rno)
		{
			case 0:
				// Step 0 repeats every frame, re-stopping the landing particle while the rocket
				// falls 0.25 per frame from the launch height until it clamps at y = 3.
				m_landParticle.Stop();
				m_landParticle.gameObject.SetActive(false);
				m_rocket.localPosition = new Vector3(0.0f, m_rocket.localPosition.y - 0.25f, m_rocket.localPosition.z);
			{
				Vector3 pos = m_rocket.localPosition;
				if (pos.y <= 3.0f)
				{
					m_rocket.localPosition = new Vector3(0, 3, m_rocket.localPosition.z);
					m_rno++;
				}
			}
			break;
		case 1:
			m_timer = 2.0f;
			m_landParticle.gameObject.SetActive(true);
			m_landParticle.Play();
			// 影を戻していく
			m_shadow.gameObject.SetActive(true);
			// The shadow reappears fully transparent and fades in over the 2-second landing below.
			m_shadow.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			m_rno++;
			break;
		case 2:
			m_timer -= Time.deltaTime;
			// Progress (2 - m_timer) / 2 runs from 0 to 1 over 2 seconds (0.5 after one second)
			// and drives both the eased height between 3 and 0 and the shadow alpha. The step
			// snaps to y = 0 because the last frame can overshoot the timer.
			float posY = Util.EasingCubicOut((2.0f - m_timer) / 2.0f, 3.0f, 0.0f);
			m_rocket.localPosition = new Vector3(0.0f, posY, m_rocket.localPosition.z);
			m_shadow.color = new Color(1.0f, 1.0f, 1.0f, (2.0f - m_timer) / 2.0f);
			if (m_timer <= 0.0f)
			{
				m_rocket.localPosition = new Vector3(0.0f, 0.0f, m_rocket.localPosition.z);
				m_shadow.color = Color.white;
				m_rno++;
			}
			break;
		case 3:
			m_light.SetActive(false);
			// END is held until the last rider calls Finish, which resets the rocket to IDLE.
			m_state = State.END;
			m_rno = 0;
			break;
		}
	}
}
