/*
 * Coffin decoration usable by one character at a time by default. IsUsable checks capacity and
 * reach, reserves a slot in m_EnteringCount, and hands CreateParam a RoutineParam with the turned
 * route points, the ghost, lid and parent animations, the sleep-time ranges and the State weights.
 * Finish, called once per granted use, frees the slot and returns the lid and ghost to the resting
 * pose saved in Awake.
 */
using UnityEngine;

public class HalloweenCoffin : DecopartsManager
{
	/// <summary>
	/// デバッグ用表示：入るポイント
	/// </summary>
	[SerializeField] private bool __DebugShowEntryPoint;

	/// <summary>
	/// デバッグ用表示：飛び跳ねるポイント
	/// </summary>
	[SerializeField] private bool __DebugShowJumpPoint;

	/// <summary>
	/// デバッグ用表示：寝るポイント
	/// </summary>
	[SerializeField] private bool __DebugShowSleepPoint;

	/// <summary>
	/// デバッグ用表示：顔だけ出すポイント
	/// </summary>
	[SerializeField] private bool __DebugShowPeepPoint;

	/// <summary>
	/// デバッグ用表示：出るポイント
	/// </summary>
	[SerializeField] private bool __DebugShowExitPoint;

	/// <summary>
	/// 入るタイミング
	/// </summary>
	[SerializeField] private Vector3 m_EntryPoint;

	/// <summary>
	/// 飛び跳ねるタイミング
	/// </summary>
	[SerializeField] private Vector3 m_JumpPoint;

	/// <summary>
	/// 寝るタイミング
	/// </summary>
	[SerializeField] private Vector3 m_SleepPoint;

	/// <summary>
	/// 顔だけ出すタイミング
	/// </summary>
	[SerializeField] private Vector3 m_PeepPoint;

	/// <summary>
	/// 出るタイミング
	/// </summary>
	[SerializeField] private Vector3 m_ExitPoint;

	/// <summary>
	/// ゴーストのアニメーション
	/// </summary>
	[SerializeField] private Animation GhostAnimation;

	/// <summary>
	/// 棺桶の蓋側のアニメーション
	/// </summary>
	[SerializeField] private Animation LidAnimation;

	/// <summary>
	/// 棺桶の元側のアニメーション
	/// </summary>
	[SerializeField] private Animation ParentAnimation;

	/// <summary>
	/// 棺本の蓋側の元の座標
	/// </summary>
	private Vector3 LidDefaultLocalPosition;

	/// <summary>
	/// ゴーストの元の座標
	/// </summary>
	private Vector3 GhostDefaultLocalPosition;

	/// <summary>
	/// デコレーションを使用中のキャラの数。
	/// </summary>
	private int m_EnteringCount;

	private int m_LockRequestCount;

	/// <summary>
	/// IsAllBusy turns true once m_EnteringCount reaches this value. With 0 it is already true at
	/// zero users, so IsUsable never grants a use.
	/// </summary>
	[SerializeField] private int m_MaxEnteringCount = 1;

	private float m_LastExitTime = 0;

	[SerializeField] private float m_CloseSleepMinTime = 30;

	[SerializeField] private float m_CloseSleepMaxTime = 60;

	[SerializeField] private float m_OpenSleepMinTime = 10;

	[SerializeField] private float m_OpenSleepMaxTime = 20;

	/// <summary>
	/// Weights for the coffin behaviours, each defaulting to 30. IsUsable copies them unchanged
	/// into the RoutineParam rate fields.
	/// </summary>
	[System.Serializable]
	public class State
	{
		public int OpenSleep = 30;

		public int CloseSleep = 30;

		public int Jump = 30;

		public int Peep = 30;

		public int Surprise = 30;
	}

	[SerializeField] private State m_State = new State();

	/// <summary>
	/// Per-use snapshot built by IsUsable and passed through CreateParam, so the routine reads
	/// points, animations and timings from here rather than from this component.
	/// </summary>
	public class RoutineParam
	{
		public Vector3 entryPoint;

		public Vector3 jumpPoint;

		public Vector3 sleepPoint;

		public Vector3 peepPoint;

		public Vector3 exitPoint;

		public Animation ghost;

		public Animation coffinLib;

		public Animation parent;

		public float openSleepMinTime;

		public float openSleepMaxTime;

		public float closeSleepMinTime;

		public float closeSleepMaxTime;

		public int openSleepStateRate;

		public int closeSleepStateRate;

		public int jumpStateRate;

		public int peepStateRate;

		public int surpliseStateRate;
	}

	private CharacterState changeState = CharacterState.Decoparts_HalloweenCoffin;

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
		return IsAllBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	/// <summary>
	/// Lowers the count that IsUsable raised. The lid and ghost resets below run even if another
	/// character still holds a slot.
	/// </summary>
	public void Finish()
	{
		m_EnteringCount--;
		// Restores the saved local position and sets the lid's world rotation to identity, undoing
		// the pose the lid animation left behind.
		LidSetDefault();
		GhostSetDefault();
	}

	/// <summary>
	/// base.Awake runs first. The lid and ghost local positions are captured here, before any
	/// animation moves them, so LidSetDefault and GhostSetDefault have a resting pose to return to.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		//	初期化。
		m_EnteringCount = 0;

		//	棺桶の蓋の座標を退避
		LidDefaultLocalPosition = LidAnimation.transform.localPosition;

		//	ゴーストの座標を退避
		GhostDefaultLocalPosition = GhostAnimation.transform.localPosition;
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
			// Squared distances are compared, so ENTRY_DISTANCE_LIMIT_SQR is a squared limit; for
			// example, a limit of 0.25 allows a gap of up to 0.5.
			if ((entryPoint - localVect).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				//	入口がキャラから遠すぎる。
				return null;
			}
			// The slot is reserved before CreateParam returns, so a second character asking
			// straight after already sees IsAllBusy.
			m_EnteringCount++;

			RoutineParam routineParam = new RoutineParam();
			routineParam.entryPoint = entryPoint;
			routineParam.jumpPoint = RevisionTurn(m_JumpPoint);
			routineParam.sleepPoint = RevisionTurn(m_SleepPoint);
			routineParam.peepPoint = RevisionTurn(m_PeepPoint);
			routineParam.exitPoint = RevisionTurn(m_ExitPoint);
			routineParam.coffinLib = LidAnimation;
			routineParam.parent = ParentAnimation;
			routineParam.ghost = GhostAnimation;
			routineParam.openSleepMinTime = m_CloseSleepMinTime;
			routineParam.openSleepMaxTime = m_CloseSleepMaxTime;
			routineParam.closeSleepMinTime = m_OpenSleepMinTime;
			routineParam.closeSleepMaxTime = m_OpenSleepMaxTime;
			routineParam.openSleepStateRate = m_State.OpenSleep;
			routineParam.closeSleepStateRate = m_State.CloseSleep;
			routineParam.jumpStateRate = m_State.Jump;
			routineParam.peepStateRate = m_State.Peep;
			routineParam.surpliseStateRate = m_State.Surprise;
			return CreateParam(changeState, routineParam);
		}

		return null;
	}

	/// <summary>
	/// アニメーション中か？
	/// </summary>
	public bool IsAnimating()
	{
		return GetComponent<Animation>().isPlaying;
	}

	/// <summary>
	/// 棺桶の蓋を初期値に戻す
	/// </summary>
	private void LidSetDefault()
	{
		//	座標
		LidAnimation.transform.localPosition = LidDefaultLocalPosition;

		//	回転
		LidAnimation.transform.rotation = Quaternion.Euler(Vector3.zero);

	}

	/// <summary>
	/// ゴーストを初期値に戻す
	/// </summary>
	private void GhostSetDefault()
	{
		//	座標
		GhostAnimation.transform.localPosition = GhostDefaultLocalPosition;

		//	透明度
		GhostAnimation.transform.GetComponent<exSprite>().color = new Color(1, 1, 1, 0);
		// The child named CoffinGhost has its own exSprite, so it gets alpha 0 too; after this
		// both ghost sprites are fully transparent.
		GhostAnimation.transform.FindChild("CoffinGhost").transform.GetComponent<exSprite>().color = new Color(1, 1, 1, 0);
	}
}
