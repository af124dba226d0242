/*
 * Pumpkin-box decoration with a single entry point and, by default, room for one character.
 * IsUsable checks capacity and reach, reserves a slot, and hands CreateParam the turned entry,
 * jump, sleep and exit points, the lid and box animations, the sleep and close time ranges, and
 * the two rates. Finish frees the slot and puts the lid back in its resting pose.
 */
using UnityEngine;

public class HalloweenPumpkinBox : DecopartsManager
{
	/// <summary>
	/// 入るタイミング
	/// </summary>
	[SerializeField]
	private Vector3 m_EntryPoint;

	/// <summary>
	/// 飛び跳ねるタイミング
	/// </summary>
	[SerializeField]
	private Vector3 m_JumpPoint;

	/// <summary>
	/// 寝るタイミング
	/// </summary>
	[SerializeField]
	private Vector3 m_SleepPoint;

	/// <summary>
	/// 出るタイミング
	/// </summary>
	[SerializeField]
	private Vector3 m_ExitPoint;

	/// <summary>
	/// 蓋のアニメーション
	/// </summary>
	[SerializeField]
	private Animation PumpkinBox_LidAnimation;

	/// <summary>
	/// パンプキンボックスのアニメーション!
	/// </summary>
	[SerializeField]
	private Animation ParentAnimation;

	/// <summary>
	/// 蓋の元の座標
	/// </summary>
	private Vector3 LidDefaultLocalPosition = new Vector3(0, 1.5f, -0.08f);

	/// <summary>
	/// デコレーションを使用中のキャラの数。
	/// </summary>
	private int m_EnteringCount;

	private int m_LockRequestCount;

	[SerializeField]
	private int m_MaxEnteringCount = 1;

	private float m_LastExitTime = 0;

	[SerializeField]
	private float m_SleepingMinTime = 30;

	[SerializeField]
	private float m_SleepingMaxTime = 60;

	/// <summary>
	/// Whole numbers here; IsUsable widens them to the float closeMinTime and closeMaxTime fields
	/// of RoutineParam.
	/// </summary>
	[SerializeField]
	private int m_CloseMinTime = 10;

	[SerializeField]
	private int m_CloseMaxTime = 20;

	/// <summary>
	/// Copied as-is into sleepLibCloseRate and jumpRate; both default to 50.
	/// </summary>
	[SerializeField]
	private int m_SleepLibCloseRate = 50;

	[SerializeField]
	private int m_JumpRate = 50;

	public class RoutineParam
	{
		public Vector3 entryPoint;

		public Vector3 jumpPoint;

		public Vector3 sleepPoint;
		
		public Vector3 exitPoint;

		public Animation pumpkinBox_LidAnimation;

		public Animation parentAnimation;

		public float sleepingMinTime;

		public float sleepingMaxTime;

		public float closeMinTime;

		public float closeMaxTime;

		public int sleepLibCloseRate;

		public int jumpRate;
	}

	private CharacterState changeState = CharacterState.Decoparts_HalloweenPumpkinBox;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(new[] {m_EntryPoint});
	}

	public override bool IsBusy()
	{
		return (m_EnteringCount > 0);
	}

	public override bool IsAllBusy()
	{
		return (m_EnteringCount >= m_MaxEnteringCount);
	}

	public override bool IsBusyByEntryPoint(int i)
	{
		// There is only one entry point, so the index is ignored.
		return IsAllBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish()
	{
		m_EnteringCount--;
		// The lid goes back to the fixed local position (0, 1.5, -0.08) with identity world
		// rotation, not to a position read from the scene.
		LidSetDefault();

	}

	protected override void Awake()
	{
		base.Awake();

		//	初期化。
		m_EnteringCount = 0;
	}

	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			//	誰かが使用中。
			return null;
		}

		//	キャラとギミックの距離。
		Vector3 localVect = chara.transform.localPosition - transform.localPosition;


		Vector3 entryPoint = RevisionTurn(m_EntryPoint);

		if (m_MaxEnteringCount > 0)
		{
			// The squared gap is compared with a squared limit, which avoids a square root.
			if ((entryPoint - localVect).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				//	入口がキャラから遠すぎる。
				return null;
			}
			// Raised before CreateParam so the box counts as taken at once; Finish lowers it
			// again.
			m_EnteringCount++;

			RoutineParam routineParam = new RoutineParam();
			routineParam.entryPoint = entryPoint;
			routineParam.jumpPoint = RevisionTurn(m_JumpPoint);
			routineParam.sleepPoint = RevisionTurn(m_SleepPoint);
			routineParam.exitPoint = RevisionTurn(m_ExitPoint);
			routineParam.pumpkinBox_LidAnimation = PumpkinBox_LidAnimation;
			routineParam.sleepingMinTime = m_SleepingMinTime;
			routineParam.sleepingMaxTime = m_SleepingMaxTime;
			routineParam.sleepLibCloseRate = m_SleepLibCloseRate;
			routineParam.jumpRate = m_JumpRate;
			routineParam.closeMinTime = m_CloseMinTime;
			routineParam.closeMaxTime = m_CloseMaxTime;
			routineParam.parentAnimation = ParentAnimation;

			return CreateParam(changeState, routineParam);
		}

		return null;
	}

	public bool IsAnimating()
	{
		// Checks the Animation on this GameObject, not the lid or parent animations passed to the
		// routine.
		return GetComponent<Animation>().isPlaying;
	}
	//イベント終了後に発行される蓋を初期化
	public void LidSetDefault()
	{
		//	座標
		PumpkinBox_LidAnimation.transform.localPosition = LidDefaultLocalPosition;
        //	回転
        PumpkinBox_LidAnimation.transform.rotation = Quaternion.Euler(Vector3.zero);
	}
}
