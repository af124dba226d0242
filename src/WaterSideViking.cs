/*
 * Runs a multi-seat swing ride. IsUsable gives a nearby character the first free seat's parameters
 * and marks that seat in a bitmask, which IsBusy and IsAllBusy read and Finish clears. Each seat
 * also has a slot in m_AssignedCharacter. Assign, SetActor, Ready and SetRunMode fill that slot,
 * and the angle and animation syncing across riders reads it. Deceleate starts a damped swing in
 * Update: the swing eases angle and angular speed back toward zero, sends each frame's angle to
 * the view and fires the queued stop handlers once settled. Keep runs a timed coroutine that holds
 * KeepAction true between its two callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class WaterSideViking : DecopartsManager
{
	public enum CharaState
	{
		NONE,
		WAIT,
		RUN,
	}

	/// <summary>
	/// どれかの座席を使っているか
	/// </summary>
	public bool Playing { get; set; }

	/// <summary>
	/// 表示回転
	/// </summary>
	[SerializeField]
	float m_Angle;
	public float Angle
	{
		get
		{
			return m_Angle;
		}
		set
		{
			m_Angle = value;
		}
	}

	/// <summary>
	/// Uses the float overload of Random.Range, so the result can be anywhere from minSwingTime to
	/// maxSwingTime inclusive.
	/// </summary>
	public float GetPlaytime()
	{
		return UnityEngine.Random.Range(minSwingTime, maxSwingTime);
	}

	public WaterSideVikingView View;
	/**
	 * @brief	入口(ワールド座標)
	 */
	public Vector3[] EntryPoints;

	[Serializable]
	public class RoutineParam : ICloneable
	{
		public Vector3 entryPoint;

		public Vector3 thresholdPoint;
		public List<ThreshouldAction> threshouldActions;
		public Vector3 sitStartPoint;
		public Vector3 sitPoint;
		public float sitTime;

		public float speed = 1;

		public float maxWaitTimeSec;

		public float waitActionInterval;

		public int useFlag;

		public int characterIndex;

		public object Clone()
		{
			// The memberwise copy only feeds the fresh object below, which receives each field
			// including speed.
			var newValue = (RoutineParam)MemberwiseClone();

			// Threshouldのコピー
			var newTh = new RoutineParam();
			newTh.entryPoint = newValue.entryPoint;
			newTh.thresholdPoint = newValue.thresholdPoint;
			// Each action gets a new ThreshouldAction, so IsUsable can move the copy's points
			// through TransformPoint without changing the serialized template in param.
			newTh.threshouldActions = new List<ThreshouldAction>();
			for (int i = 0; i < newValue.threshouldActions.Count; i++)
			{
				var newThres = new ThreshouldAction();
				newThres.point = newValue.threshouldActions[i].point;
				newThres.anime = newValue.threshouldActions[i].anime;
				newTh.threshouldActions.Add(newThres);
			}

			newTh.sitStartPoint = newValue.sitStartPoint;
			newTh.sitPoint = newValue.sitPoint;
			newTh.sitTime = newValue.sitTime;
			newTh.speed = newValue.speed;
			newTh.useFlag = newValue.useFlag;
			newTh.characterIndex = newValue.characterIndex;

			newTh.maxWaitTimeSec = newValue.maxWaitTimeSec;
			newTh.waitActionInterval = newValue.waitActionInterval;
			return newTh;
		}
	}

	[Serializable]
	public class ThreshouldAction
	{
		public Vector3 point;

		public CharaAnime anime;
	}

	[SerializeField]
	public RoutineParam[] param;
	public Vector3 StartOffset;

	[SerializeField]
	TapSound m_actionSound;
	[SerializeField]
	bool simultaneousUse;

	/// <summary>
	/// Bitmask of occupied entry points: bit i is set while seat i is taken. IsUsable sets it and
	/// Finish clears it.
	/// </summary>
	int used;


	/// <summary>
	/// 共有情報
	/// </summary>
	public float MaxWaitTimeSecond = 8.0f;

	public float LimitWaitTimeSecond = 8.0f;

	public float LimitTime;

	public float JumpHeight = 2f;
	public int Partition = 8;


	public Vector3 StandupOffset;

	public CharaAnime ActionAnime;

	[SerializeField]
	public Vector3 situpOffset;

	[SerializeField]
	public float jumpDecelerate;

	[SerializeField]
	public float flySpeed;

	class PartnerState
	{
		public CharacterState_Decoparts_WaterSideViking self;

		public CharaState state;

		public bool ready;

		public bool actor;
	}

	/// <summary>
	/// Holds one slot per entry point, added in Awake and indexed by RoutineParam.characterIndex.
	/// Finish empties a slot back to NONE, not ready and not actor.
	/// </summary>
	[SerializeField]
	private List<PartnerState> m_AssignedCharacter = new List<PartnerState>();

	[SerializeField]
	private CharacterState m_CurrentState = CharacterState.Decoparts_WaterSideViking;
	[SerializeField]
	public float MaxAngle;

	[SerializeField]
	public float MinAngle;

	protected override void Awake()
	{
		base.Awake();

		used = 0;
		Playing = false;
		Action = false;
		KeepAction = false;

		LimitTime = 0.0f;
		View = GetComponent<WaterSideVikingView>();

		// 人数分のデータを作る
		for (int i = 0; i < EntryPoints.Length; ++i)
		{
			// The slots must match EntryPoints one for one, because IsUsable stores the entry
			// index as characterIndex and every accessor indexes this list with it.
			m_AssignedCharacter.Add(new PartnerState());
		}
	}

	public void Finish(int useMask, int index)
	{
		// Clears only this seat's bit. The ride-wide flags below reset only when no seat is still
		// held, so the last rider to leave ends the session.
		used &= ~useMask;

		// 飛び終わりの時もここを通る
		if (used == 0)
		{
			if (Playing)
			{
				Playing = false;
			}
			Action = false;
			KeepAction = false;
		}
		// LimitTime and this slot reset on every call, whatever other seats are still occupied.
		LimitTime = 0.0f;
		m_AssignedCharacter[index].self = null;
		m_AssignedCharacter[index].ready = false;
		m_AssignedCharacter[index].state = CharaState.NONE;
		m_AssignedCharacter[index].actor = false;
	}

	public void PlayRandomSE()
	{
		if (m_actionSound != null)
		{
			m_actionSound.PlayForceRandomSE();
		}
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(EntryPoints);
	}

	// 使用中かどうか
	public override bool IsBusy()
	{
		return used != 0;
	}

	public override bool IsAllBusy()
	{
		// Without simultaneous use, one rider fills the ride. With it, every entry bit must be
		// set; for example, three entry points need used == 0b111 == 7.
		return (!simultaneousUse && used != 0) ||
			(simultaneousUse && used == ((1 << EntryPoints.Length) - 1));
	}

	public override bool IsPlayingAnimation()
	{
		return simultaneousUse ? IsAllBusy() : IsBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if (simultaneousUse)
		{
			// Tests only the seat's own bit; for example, entryPointIndex 1 checks bit value 2.
			return ((1 << entryPointIndex) & used) != 0;
		}
		else
		{
			return used != 0;
		}
	}

	// 現在のZ回転に連動したパラメータ取得
	public WaterSideVikingView.SitObjectDefine CurrentDef
	{
		get
		{
			return View.CurrentDef;
		}
	}

	public void Assign(CharacterState_Decoparts_WaterSideViking chara, RoutineParam param)
	{
		m_AssignedCharacter[param.characterIndex].self = chara;
		m_AssignedCharacter[param.characterIndex].state = CharaState.WAIT;
	}

	public void SetRunMode(RoutineParam param)
	{
		if (m_AssignedCharacter[param.characterIndex].self != null)
		{
			m_AssignedCharacter[param.characterIndex].state = CharaState.RUN;
		}
	}

	public void SetActor(CharacterState_Decoparts_WaterSideViking chara, RoutineParam param)
	{
		m_AssignedCharacter[param.characterIndex].actor = true;
	}

	public void Ready(CharacterState_Decoparts_WaterSideViking chara, RoutineParam param)
	{
		m_AssignedCharacter[param.characterIndex].ready = true;
	}

	public CharacterState_Decoparts_WaterSideViking GetSelf(RoutineParam param)
	{
		return m_AssignedCharacter[param.characterIndex].self;
	}

	public void AllSyncAngle(float angle)
	{
		for (int i = 0; i < m_AssignedCharacter.Count; i++)
		{
			// Actor slots are skipped, so only non-actor slots that hold a character get the
			// angle.
			if (m_AssignedCharacter[i] != null && m_AssignedCharacter[i].actor == false)
			{
				if (m_AssignedCharacter[i].self != null)
				{
					m_AssignedCharacter[i].self.SyncAngle(angle);
				}
			}
		}
	}

	public void AllSyncAnime()
	{
		for (int i = 0; i < m_AssignedCharacter.Count; i++)
		{
			if (m_AssignedCharacter[i] != null)
			{
				if (m_AssignedCharacter[i].self != null)
				{
					m_AssignedCharacter[i].self.SyncAnime();
				}
			}
		}
	}

	public bool GetFullLength()
	{
		int count = 0;
		for (int i = 0; i < m_AssignedCharacter.Count; i++)
		{
			if (m_AssignedCharacter[i] != null && m_AssignedCharacter[i].ready == true)
			{
				count++;
			}
		}

		// True only when every slot has been marked ready. An empty list also counts as full.
		return count == m_AssignedCharacter.Count;
	}

	public int GetStateCallCount()
	{
		// Counts the slots not yet marked ready, including slots that hold no character.
		return m_AssignedCharacter.Count(arg => arg.ready == false);
	}

	private bool IsRunning()
	{
		foreach (var assignedCharacter in m_AssignedCharacter)
		{
			if (assignedCharacter.state == CharaState.RUN)
			{
				return true;
			}
		}

		return false;
	}

	// 何秒かかけて飛ばす
	public void Keep(float time, Action startCallback = null, Action successCallback = null)
	{
		StartCoroutine(_Keep(time, startCallback, successCallback));
	}

	private IEnumerator _Keep(float time, Action startCallback, Action successCallback = null)
	{
		if (startCallback != null)
		{
			startCallback();
		}

		KeepAction = true;
		float t = 0.0f;
		// If time is zero or less, the loop never yields, so successCallback runs in the same
		// frame as startCallback.
		while (t < time)
		{
			t += Time.deltaTime;
			yield return null;
		}
		if (successCallback != null)
		{
			successCallback();
		}

		// KeepAction drops only after successCallback, so the callback still sees it as true.
		KeepAction = false;
	}

	[SerializeField]
	float m_MovePercent = 50.0f;
	[SerializeField]
	public float timeScale = 0.5f;

	// 行動する確率
    public bool HasAction()
	{
        // The integer Range(0, 100) yields 0 to 99. With m_MovePercent at 50, only 51 to 99 pass,
        // which is 49 rolls in 100.
        return UnityEngine.Random.Range(0, 100) > m_MovePercent;
	}

	public bool Action { get; set; }
	public bool KeepAction { get; set; }

	public void ResetAnime()
	{
		ActionAnime = CharaAnime.None;
	}

	public CharaAnime GetRandomAnime()
	{

		// The integer Range excludes 4, so each of the four cases can occur and one of them always
		// sets ActionAnime, which keeps its value until ResetAnime.
		switch ( UnityEngine.Random.Range(0,4))
		{
			case 0:
				ActionAnime =CharaAnime.DrumNoTool;
				break;

			case 1:
				ActionAnime = CharaAnime.GladMute;
				break;
			case 2:
				ActionAnime = CharaAnime.GachaMukPose;
				break;
			case 3:
				ActionAnime = CharaAnime.GachaMukHandclap;
				break;

		}

		return ActionAnime;
	}


	protected override Param IsUsable(Character chara)
	{
		Vector3 chara_pos = chara.transform.localPosition - transform.localPosition;

		// A full ride, or one already playing, turns away every newcomer before any seat is
		// checked.
		if (IsAllBusy())
		{
			return null;
		}

		if (Playing)
		{
			return null;
		}

		// Takes the first free entry point within ENTRY_DISTANCE_LIMIT_SQR of the character; later
		// seats that would also match are not considered.
		for (int index = 0; index < EntryPoints.Length; ++index)
		{
			var entryPoint = RevisionTurn(EntryPoints[index]);
			int bit = 1 << index;

			if ((bit & used) != 0)
			{
				continue;
			}

			if ((entryPoint - chara_pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			// The bit is claimed before the parameters are built, so any later IsUsable call skips
			// this seat until Finish clears it.
			used |= bit;

			// Working on a clone leaves param[index] unchanged while the copy's points are moved
			// through TransformPoint below.
			var theParam = (RoutineParam)param[index].Clone();
			theParam.entryPoint = RevisionTurn(EntryPoints[index]);
			theParam.thresholdPoint = TransformPoint(theParam.thresholdPoint);
			theParam.sitStartPoint = TransformPoint(theParam.sitStartPoint);
			theParam.sitPoint = TransformPoint(theParam.sitPoint);

			for (int i = 0; i < theParam.threshouldActions.Count; i++)
			{
				theParam.threshouldActions[i].point = TransformPoint(theParam.threshouldActions[i].point);
			}
			
			// The seat index and its bit travel with the parameters, matching the useMask and
			// index that Finish later takes.
			theParam.characterIndex = index;
			theParam.useFlag = bit;


			return CreateParam(m_CurrentState, theParam);
		}

		return null;
	}

	public WaterSideVikingView.CharaPosition SetBoardAngle(float angle, int index = 0)
	{
		// 反映
		return View.SetSitBoardTransform(angle, index);
	}

	public float GetBoardAngle()
	{
		return View.GetAngle();
	}

	public Vector3 GetSitupOffset()
	{
		return RevisionTurn(situpOffset);
	}

	[SerializeField]
	public float angularForce = 0.1f;
	[SerializeField]
	public float maxAngularSpeed = 20.0f;
	[SerializeField]
	public float startAngularSpeed = 60.0f;
	[SerializeField]
	public float acceleForceMultipier = 3.0f;
	[SerializeField]
	public float deceleForceMultipier = 2.0f;

	float angle;
	float angularSpeed;

	[SerializeField]
	public float minSwingTime = 1.0f;
	[SerializeField]
	public float maxSwingTime = 3.0f;
	[SerializeField]
	public float exitAngularSpeed = 5.0f;
	[SerializeField]
	public float exitAngular = 3.0f;
	[SerializeField]
	public float flyKickAngle = -30.0f;
	[SerializeField]
	public float flyLimitAngularSpeed = 200.0f;
	[SerializeField]
	public float flyCharaRotateReivion = 20.0f;
	[SerializeField]
	public float minFlyLength = 2.0f;
	[SerializeField]
	public float maxFlyLength = 4.0f;

	[SerializeField]
	public float jumpHeightCoeff = 1.2f;

	[SerializeField]
	public float flyPersent = 70;
	[SerializeField]
	public float tapCoeff = 1.5f;

	public void SetParam(float angle, float angularSpeed)
	{
		this.angle = angle;
		this.angularSpeed = angularSpeed;
	}

	public bool IsStoped()
	{
		// Exact zero holds after Update's finish step, or after SetParam is called with zeros.
		return angle == 0.0f && angularSpeed == 0.0f;
	}

	bool deceleate;
	/// <summary>
	/// Queued callbacks for the end of a deceleration, run and cleared by Update.
	/// </summary>
	event Action onStop;

	/// <summary>
	/// Handlers are added, not replaced, and are removed once they have run.
	/// </summary>
	public void Deceleate(Action onStop = null)
	{
		// Only sets the flag; the motion starts from whatever angle and speed SetParam last
		// stored.
		deceleate = true;

		if (onStop != null)
		{
			this.onStop += onStop;
		}
	}

	protected override void Update()
	{
		base.Update();
		if (deceleate == false)
		{
			return;
		}

		// 徐々に減速
		float dt = Time.deltaTime;

		// Each frame's time is split into eight substeps and scaled by timeScale. With dt 0.016
		// and timeScale 0.5, each substep is 0.001 seconds.
		const int MULTIPLIER = 8;
		dt /= MULTIPLIER;
		dt *= timeScale;

		bool finish = false;
		// The stop check runs before integration, so the settling frame draws the small remaining
		// angle and only then zeroes the state.
		if (Mathf.Abs(angle) < exitAngular && Mathf.Abs(angularSpeed) < exitAngularSpeed)
		{
			finish = true;
		}
		else
		{
			for (int i = 0; i < MULTIPLIER; ++i)
			{
				angle += angularSpeed * dt;

				// The force always points back toward zero angle. When it also opposes the current
				// speed, it is multiplied by deceleForceMultipier, so the swing brakes harder than
				// it accelerates.
				float force = angle > 0.0f ? -angularForce : angularForce;
				// 逆方向の力は強い
				if (angularSpeed * force < 0.0f)
				{
					force *= deceleForceMultipier;
				}

				angularSpeed += force * dt;
				angularSpeed = Mathf.Clamp(angularSpeed, -maxAngularSpeed, maxAngularSpeed);
			}
		}

		// 表示を反映
		SetBoardAngle(angle, 0);

		if (finish)
		{
			angle = 0.0f;
			angularSpeed = 0.0f;
			deceleate = false;
			if (onStop != null)
			{
				// Handlers are detached before they are called, so a handler that calls Deceleate
				// again is kept for the next stop instead of being cleared.
				var callback = onStop;
				onStop = null;
				callback();
			}
		}
	}
}
