/*
 * Runs a decoration house that characters enter through numbered entry points. Occupancy lives in
 * the bit mask `used`: IsUsable claims a free entry near a character and returns a per-entry copy
 * of its route data, and Finish releases it. In partner mode, one PartnerState slot per entry
 * tracks who is inside and whether they are waiting or running. A static list of live houses lets
 * GetRandomDecoHouse pick one that is placed and not full. Reference counters keep the door open
 * while anyone needs it and hold back tap animations while locked. The file also drives the
 * fruit-tip tap animation, the cycle sprite and the box open/close visuals.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RascalWoodHouse : DecopartsManager
{
	/// <summary>
	/// One slot per entry point, created in Awake only in partner mode and indexed by
	/// RoutineParam.index; a null partner makes GetPartnerState report NONE whatever the stored
	/// state.
	/// </summary>
	private class PartnerState
	{
		public CharacterState_Decoparts_RascalWoodHouse partner;

		public CharaState state;
	}

	/// <summary>
	/// _TipsSetup overwrites DefaultPosition from the tip's transform and derives both Turn
	/// positions by negating x. `move` stays true while a tip coroutine runs, so TapAction skips
	/// that tip.
	/// </summary>
	[Serializable]
	public class FruitsTip
	{
		public GameObject Tips;

		public Vector3 DefaultPosition = default(Vector3);

		public Vector3 TurnDefaultPosition = default(Vector3);

		public Vector3 BouncePosition = default(Vector3);

		public Vector3 TurnBouncePosition = default(Vector3);

		public Vector3 BezierOffset = default(Vector3);

		public float bounceTime = 2f;

		public bool move
		{
			get;
			set;
		}
	}

	/// <summary>
	/// Clone is memberwise, and every field is a struct, enum or bool, so a cloned Route shares
	/// nothing with its source.
	/// </summary>
	[Serializable]
	public class Route : ICloneable
	{
		public enum LongActionType
		{
			None,
			Sleep,
			Rundom
		}

		public enum SpriteActionType
		{
			None,
			Shadow,
			Smoke
		}

		public Vector3 Point = default(Vector3);

		public bool LateAction;

		public bool End;

		public bool SetWalk;

		public bool SpriteAction;

		public bool LongAction;

		public bool routeJump;

		public SpriteActionType type;

		public LongActionType actionType;

		public object Clone()
		{
			return MemberwiseClone();
		}
	}

	/// <summary>
	/// Clone also copies the route array one Route at a time, so _NormalizePoint can rewrite points
	/// on the copy while the serialized m_DecoRoute stays unchanged.
	/// </summary>
	[Serializable]
	public class RoutineParam : ICloneable
	{
		public Route[] aroundRoute;

		public Vector3 entryPoint = default(Vector3);

		public Vector3 thresholdPoint = default(Vector3);

		public Vector3 stayPoint = default(Vector3);

		public Vector3 middlePoint = default(Vector3);

		public Vector3 roofOffset;

		public Vector3 upperPoint;

		public Vector3 upperEndPoint;

		public ActionType actionType;

		public float thresholdPointReachTime;

		public float stayPointReachTime;

		public float waitActionInterval;

		public float stayAnimTime;

		public int index;

		public int useFlag;

		private static Route[] RoutesClone(Route[] routes)
		{
			Route[] clones = new Route[routes.Length];
			for (int i = 0; i < clones.Length; i++)
			{
				clones[i] = (Route)routes[i].Clone();
			}
			return clones;
		}

		public object Clone()
		{
			RoutineParam routineParam = (RoutineParam)MemberwiseClone();
			routineParam.aroundRoute = RoutesClone(aroundRoute);
			return routineParam;
		}
	}

	public enum ActionType
	{
		IN_HOUSE_ACT,
		SIDE_ACT,
		UPPER_TREE_ACT,
		BED_ACT,
		CYCLE_ACT,
		CYCLE_BACKWARD_ACT,
		ARCH_ACT,
		BOX_ACT
	}

	public enum CharaState
	{
		NONE,
		WAIT,
		RUN
	}

	/// <summary>
	/// IsUsable reads entry i from this and from every other per-entry array (points, reach times,
	/// m_DecoRoute, m_ActionType), so those arrays need at least as many items as EntryPoint.
	/// </summary>
	public Vector3[] EntryPoint;

	public Vector3[] ThresholdPoint;

	public Vector3[] MiddlePoint;

	public Vector3[] StayPoint;

	public Vector3 SitOffset = default(Vector3);

	public Vector3 ThresholdPointReverseOffset = default(Vector3);

	public float WaitTimeOnTop = 0.5f;

	public float StayAnimTime = 0.8f;

	public float[] ThresholdPointReachTime;

	public float[] StayPointReachTime;

	public float[] WaitactionInterval;

	public float ReverseOffset;

	public float MinPlayTime = 10f;

	public float MaxPlayTime = 24f;

	public float ExitRoomInterval = 1f;

	public CharacterState changeState = CharacterState.Decoparts_RascalWoodHouse;

	[SerializeField]
	private RoutineParam[] m_DecoRoute;

	[SerializeField]
	private ActionType[] m_ActionType;

	[SerializeField]
	private GameObject m_CloseDoorObject;

	[SerializeField]
	private GameObject m_OpenDoorObject;

	[SerializeField]
	private List<PartnerState> m_AssignedCharacter = new List<PartnerState>();

	[SerializeField]
	private bool simultaneousUse;

	[SerializeField]
	private float m_LateActionPercent = 25f;

	[SerializeField]
	private float m_LastExitTime;

	[SerializeField]
	private int m_LockRequestCount;

	[SerializeField]
	private int m_OpenDoorRequestCount;

	/// <summary>
	/// Bit i is set while entry point i is taken: IsUsable sets it and Finish clears it.
	/// </summary>
	private int used;

	[SerializeField]
	private ParticleEmitter[] m_TapEffect;

	[SerializeField]
	private FruitsTip[] tips;

	[SerializeField]
	private exSpriteAnimation m_CycleAnimation;

	[SerializeField]
	private GameObject m_InaboxMiddleObject;

	[SerializeField]
	private GameObject m_InaboxCloseObject;

	[SerializeField]
	private exSpriteAnimation m_InaboxOpenObject;

	[SerializeField]
	private ParticleEmitter m_InaboxEffect;

	[SerializeField]
	private bool m_IsPartnerState;

	[SerializeField]
	private float m_TipsAliveAtTime = 6f;

	[SerializeField]
	private float m_SleepPercent;

	[SerializeField]
	private float m_EffectKeepTime = 1f;

	public float DelayTime = 2f;

	public float MaxWaitTimeSecond = 0f;

	public float LimitTime = 0f;

	public CharaAnime ActionAnime;

	[SerializeField]
	private bool enableBasePath;

	[SerializeField]
	private bool enableFruitsTipPath;

	[SerializeField]
	private bool enableRroundPath;

	public bool Playing
	{
		get;
		set;
	}

	public float SetTotalTime
	{
		get;
		set;
	}

	/// <summary>
	/// Live instances are added in Awake and removed in OnDestroy; GetRandomDecoHouse reads this
	/// list.
	/// </summary>
	public static List<RascalWoodHouse> decoHouses = new List<RascalWoodHouse>();

	/// <summary>
	/// True only in partner mode once Awake has made slots; IsUsable combines it with Playing to
	/// turn away new characters during a partner session.
	/// </summary>
	private bool CanArchState()
	{
		if (m_AssignedCharacter.Count <= 0)
		{
			return false;
		}
		if (!m_IsPartnerState)
		{
			return false;
		}
		return true;
	}

	public void Assign(CharacterState_Decoparts_RascalWoodHouse chara, RoutineParam param)
	{
		m_AssignedCharacter[param.index].partner = chara;
		m_AssignedCharacter[param.index].state = CharaState.WAIT;
	}

	public void SetRunMode(RoutineParam param)
	{
		if (!(m_AssignedCharacter[param.index].partner == null))
		{
			m_AssignedCharacter[param.index].state = CharaState.RUN;
		}
	}

	public CharaState GetPartnerState(RoutineParam param)
	{
		if (m_AssignedCharacter[param.index].partner == null)
		{
			return CharaState.NONE;
		}
		return m_AssignedCharacter[param.index].state;
	}

	public CharacterState_Decoparts_RascalWoodHouse GetPartner(RoutineParam param)
	{
		// Chooses the other of two slots (0 gives 1, 1 gives 0), so this only works with exactly
		// two entry points.
		int index = 1 - param.index;
		return m_AssignedCharacter[index].partner;
	}

	private bool IsRunning()
	{
		foreach (PartnerState item in m_AssignedCharacter)
		{
			if (item.state == CharaState.RUN)
			{
				return true;
			}
		}
		return false;
	}

	public CharaAnime GetRandomAnime()
	{
		// The integer Range excludes its upper bound, so it yields 0 to 3 and every case can be
		// chosen; the choice is also left in ActionAnime.
		switch (UnityEngine.Random.Range(0, 4))
		{
		case 0:
			ActionAnime = CharaAnime.DrumNoTool;
			break;
		case 1:
			ActionAnime = CharaAnime.Glad;
			break;
		case 2:
			ActionAnime = CharaAnime.Sing;
			break;
		case 3:
			ActionAnime = CharaAnime.HipDance;
			break;
		}
		return ActionAnime;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(EntryPoint);
	}

	public override bool IsBusy()
	{
		return used != 0;
	}

	public override bool IsAllBusy()
	{
		// With simultaneous use and three entries, the house is full at mask (1<<3)-1 = 7 (binary
		// 111); without it, any set bit already means full.
		if ((!simultaneousUse && used != 0) || (simultaneousUse && used == (1 << EntryPoint.Length) - 1))
		{
			return true;
		}
		return false;
	}

	public override bool IsPlayingAnimation()
	{
		if (!simultaneousUse)
		{
			return IsBusy();
		}
		return IsAllBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if (simultaneousUse)
		{
			// Tests only this entry's bit; for entry 2 that is 4 & used.
			return (1 << entryPointIndex & used) != 0;
		}
		return used != 0;
	}

	/// <summary>
	/// pIndex is applied as a bit mask, so the caller passes RoutineParam.useFlag; for example 2
	/// frees entry 1. In partner mode, Playing ends only when the last user leaves. The box is
	/// always returned to its closed state.
	/// </summary>
	public void Finish(int pIndex, RoutineParam pParam)
	{
		used &= ~pIndex;
		if (m_IsPartnerState)
		{
			if (used == 0 && Playing)
			{
				Playing = false;
			}
			LimitTime = 0f;
			m_AssignedCharacter[pParam.index].partner = null;
			m_AssignedCharacter[pParam.index].state = CharaState.NONE;
		}
		InaboxOpen(false);
	}

	/// <summary>
	/// The partner slots must exist before Assign, SetRunMode or GetPartnerState index into them by
	/// param.index.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		decoHouses.Add(this);
		_TipsSetup();
		if (!m_IsPartnerState)
		{
			return;
		}
		for (int i = 0; i < EntryPoint.Length; i++)
		{
			m_AssignedCharacter.Add(new PartnerState());
		}
	}

	public void Start()
	{
		SetCycleAnimation(false);
	}

	public bool CanSleep()
	{
		// Integer Range gives 0 to 99, so an m_SleepPercent of 25 gives a 25-in-100 chance.
		return UnityEngine.Random.Range(0, 100) < m_SleepPercent;
	}

	/// <summary>
	/// Captures each tip's current localPosition as its rest position, so it must run before any
	/// tip animation moves it.
	/// </summary>
	private void _TipsSetup()
	{
		if (!_CanTips())
		{
			return;
		}
		for (int i = 0; i < tips.Length; i++)
		{
			tips[i].DefaultPosition = tips[i].Tips.transform.localPosition;
			Vector3 defaultPosition = tips[i].DefaultPosition;
			defaultPosition.x *= -1f;
			tips[i].TurnDefaultPosition = defaultPosition;
			Vector3 bouncePosition = tips[i].BouncePosition;
			bouncePosition.x *= -1f;
			tips[i].TurnBouncePosition = bouncePosition;
		}
	}

	private bool _CanTips()
	{
		if (tips != null && tips.Length > 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Puts tips, door, cycle sprite, box and box effect back to their resting visuals.
	/// </summary>
	public void DecopartsMoved()
	{
		_InitTips();
		ResetDoor();
		SetCycleAnimation(false);
		InaboxOpen(false);
		_InaboxEffectStop();
	}

	private void _InitTips()
	{
		if (!_CanTips())
		{
			return;
		}
		for (int i = 0; i < tips.Length; i++)
		{
			StopAllCoroutines();
			exSprite tipSprite = tips[i].Tips.GetComponent<exSprite>();
			tipSprite.color = new Color(1f, 1f, 1f, 1f);
			tips[i].Tips.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
			// A turned house mirrors each tip with a negative x scale instead of a different
			// sprite.
			tips[i].Tips.transform.localScale = ((!IsTurned()) ? Vector3.one : new Vector3(-1f, 1f, 1f));
			tips[i].Tips.transform.localPosition = ((!IsTurned()) ? tips[i].DefaultPosition : tips[i].TurnDefaultPosition);
			tips[i].move = false;
		}
	}

	public override void TapAction()
	{
		base.TapAction();
		if (!_CanTips())
		{
			return;
		}
		// Picks a count from 0 up to tips.Length inclusive; the first `count` tips animate, each
		// started i/100 seconds later than the previous one.
		int count = UnityEngine.Random.Range(0, tips.Length + 1);
		for (int i = 0; i < count; i++)
		{
			if (!tips[i].move)
			{
				StartCoroutine(_RandomFruitsTipAction(tips[i], i / 100f));
			}
		}
	}

	/// <summary>
	/// Arcs the tip along a quadratic Bezier to its bounce point, spins it, fades it out, then
	/// hands over to _WaitOnFruitsTips, which regrows it and clears `move`.
	/// </summary>
	private IEnumerator _RandomFruitsTipAction(FruitsTip tips, float interval = 0f)
	{
		tips.move = true;
		yield return new WaitForSeconds(interval);
		exSprite sprite = tips.Tips.GetComponent<exSprite>();
		Vector3 jCurves = tips.BezierOffset;
		Vector3 startPosition = ((!IsTurned()) ? tips.DefaultPosition : tips.TurnDefaultPosition);
		Vector3 toPosition = ((!IsTurned()) ? tips.BouncePosition : tips.TurnBouncePosition);
		Bezier2 bezier = new Bezier2(startPosition, (startPosition + toPosition + jCurves) * tips.bounceTime / 4f, toPosition);
		float time = tips.bounceTime / 4f;
		// After the first third of the arc time, t advances at double speed; with bounceTime 2 the
		// arc lasts up to 0.5 s and speeds up after about 0.17 s.
		for (float t = 0f; t < time; t = ((!(t > time / 3f)) ? (t + Time.deltaTime) : (t + Time.deltaTime * 2f)))
		{
			float rate = Mathf.Clamp01(t / time);
			tips.Tips.transform.localPosition = bezier.GetPointAtTime(rate);
			yield return null;
		}
		tips.Tips.transform.localPosition = toPosition;
		yield return null;
		float rotStart = 0f;
		// The tip turns 100 degrees per second until it reaches a random 10 to 359 degrees. Tilt
		// scales with interval, so the first tip (interval 0) ends the loop unrotated.
		float rotEnd = UnityEngine.Random.Range(10, 360);
		while (rotStart < rotEnd)
		{
			rotStart += Time.deltaTime * 100f;
			tips.Tips.transform.rotation = Quaternion.Euler(0f - rotStart * interval / 2f, 0f, 0f + rotStart * interval);
			yield return null;
		}
		// With m_TipsAliveAtTime 6, the tip rests 1.5 s and then fades for 3 s, its alpha falling
		// as 1 - t/3.
		yield return new WaitForSeconds(m_TipsAliveAtTime / 4f);
		for (float t = 0f; t < m_TipsAliveAtTime / 2f; t += Time.deltaTime)
		{
			sprite.color = new Color(1f, 1f, 1f, 1f - Mathf.Clamp01(t / m_TipsAliveAtTime * 2f));
			yield return null;
		}
		yield return StartCoroutine(_WaitOnFruitsTips(tips));
	}

	/// <summary>
	/// Resets the pose at zero scale and grows it back. t/m_TipsAliveAtTime*15 reaches 1 after one
	/// fifteenth of that time (0.4 s for 6), then holds until the loop ends at half (3 s).
	/// </summary>
	private IEnumerator _WaitOnFruitsTips(FruitsTip tips)
	{
		tips.Tips.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
		tips.Tips.transform.localPosition = ((!IsTurned()) ? tips.DefaultPosition : tips.TurnDefaultPosition);
		tips.Tips.transform.localScale = Vector3.zero;
		exSprite sprite = tips.Tips.GetComponent<exSprite>();
		yield return null;
		for (float t = 0f; t < m_TipsAliveAtTime / 2f; t += Time.deltaTime)
		{
			float value = 0f + Mathf.Clamp01(t / m_TipsAliveAtTime * 15f);
			sprite.color = new Color(1f, 1f, 1f, value);
			tips.Tips.transform.localScale = new Vector3((!IsTurned()) ? value : (0f - value), value, value);
			yield return null;
		}
		yield return null;
		sprite.color = new Color(1f, 1f, 1f, 1f);
		tips.Tips.transform.localScale = ((!IsTurned()) ? Vector3.one : new Vector3(-1f, 1f, 1f));
		tips.move = false;
		yield return null;
	}

	private void OnDestroy()
	{
		decoHouses.Remove(this);
	}

	public static RascalWoodHouse GetRandomDecoHouse()
	{
		// Returns null when no house is registered or none qualifies; a house qualifies if it is
		// non-null, has an objManager whose IsFixed is true, and still has a free entry.
		if (decoHouses.Count == 0)
		{
			return null;
		}
		RascalWoodHouse[] freeHouses = decoHouses.Where(delegate(RascalWoodHouse house)
		{
			if (house == null)
			{
				return false;
			}
			if (house.objManager == null)
			{
				return false;
			}
			if (!house.objManager.IsFixed())
			{
				return false;
			}
			return !house.IsAllBusy();
		}).ToArray();
		if (freeHouses.Length == 0)
		{
			return null;
		}
		return freeHouses[UnityEngine.Random.Range(0, freeHouses.Length)];
	}

	/// <summary>
	/// Walks the entries in order and claims the first free one whose turned entry point lies
	/// within ENTRY_DISTANCE_LIMIT_SQR of the character's offset from the house. It returns null if
	/// none matches or the house is refused outright.
	/// </summary>
	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy() || (CanArchState() && Playing))
		{
			return null;
		}
		Vector3 offset = chara.transform.localPosition - base.transform.localPosition;
		for (int i = 0; i < EntryPoint.Length; i++)
		{
			Vector3 entry = RevisionTurn(EntryPoint[i]);
			int flag = 1 << i;
			if ((flag & used) == 0 && (entry - offset).sqrMagnitude <= ENTRY_DISTANCE_LIMIT_SQR)
			{
				used |= flag;
				// The route is cloned per use so the per-entry fields and any ARCH_ACT point
				// rewriting stay on this character's copy.
				RoutineParam routineParam = (RoutineParam)m_DecoRoute[i].Clone();
				routineParam.entryPoint = RevisionTurn(EntryPoint[i]);
				routineParam.thresholdPoint = RevisionTurn(ThresholdPoint[i]);
				routineParam.stayPoint = RevisionTurn(StayPoint[i]);
				routineParam.middlePoint = RevisionTurn(MiddlePoint[i]);
				routineParam.actionType = m_ActionType[i];
				routineParam.stayAnimTime = StayAnimTime;
				routineParam.index = i;
				routineParam.useFlag = flag;
				routineParam.thresholdPointReachTime = ThresholdPointReachTime[i];
				routineParam.stayPointReachTime = StayPointReachTime[i];
				// Only ARCH_ACT routes get a wait interval, and their route points pass through
				// TransformPoint.
				if (routineParam.actionType == ActionType.ARCH_ACT)
				{
					routineParam.waitActionInterval = WaitactionInterval[i];
					_NormalizePoint(routineParam.aroundRoute);
				}
				return CreateParam(changeState, routineParam);
			}
		}
		return null;
	}

	/// <summary>
	/// Calls must come in pairs; PlayTapAnimation does nothing while the count is above zero.
	/// </summary>
	public void RequestLockAnimation(bool isLock)
	{
		if (isLock)
		{
			m_LockRequestCount++;
		}
		else
		{
			m_LockRequestCount--;
		}
	}

	public float GetPlayTime()
	{
		return UnityEngine.Random.Range(MinPlayTime, MaxPlayTime);
	}

	private bool HasDoorObject()
	{
		if (m_CloseDoorObject != null)
		{
			return m_OpenDoorObject != null;
		}
		return false;
	}

	/// <summary>
	/// Each OpenDoor adds one request; CloseDoor shows the closed door only when the count returns
	/// to zero, so with two users the door stays open until both have closed it.
	/// </summary>
	public void OpenDoor()
	{
		if (HasDoorObject())
		{
			m_CloseDoorObject.SetActive(false);
			m_OpenDoorObject.SetActive(true);
			m_OpenDoorRequestCount++;
		}
	}

	public void CloseDoor()
	{
		if (HasDoorObject())
		{
			m_OpenDoorRequestCount--;
			if (m_OpenDoorRequestCount == 0)
			{
				m_CloseDoorObject.SetActive(true);
				m_OpenDoorObject.SetActive(false);
			}
			ToggleLightUp();
		}
	}

	/// <summary>
	/// Clears any outstanding open requests, so later CloseDoor calls start from zero.
	/// </summary>
	public void ResetDoor()
	{
		if (HasDoorObject())
		{
			m_OpenDoorRequestCount = 0;
			m_CloseDoorObject.SetActive(true);
			m_OpenDoorObject.SetActive(false);
		}
	}

	public void ToggleLightUp()
	{
	}

	public void PlayTapAnimation()
	{
		if (!IsAnimating() && !IsLockingAnimation())
		{
			if (GetComponent<UnityEngine.Animation>().GetClip("DecopartsTap") != null)
			{
				GetComponent<UnityEngine.Animation>().Play("DecopartsTap");
			}
			if (GetComponent<UnityEngine.Animation>().GetClip("DecopartsTap2") != null)
			{
				GetComponent<UnityEngine.Animation>().Play("DecopartsTap2");
			}
		}
	}

	public virtual void PlayAnimation()
	{
	}

	public void SetCycleAnimation(bool pEnable)
	{
		if (!(m_CycleAnimation == null))
		{
			// The clip name is the house object's name, "_" and the cycle child's name, so prefab
			// clips must be named that way.
			m_CycleAnimation.SetFrame(base.gameObject.name + "_" + m_CycleAnimation.gameObject.name, -1);
			m_CycleAnimation.enabled = pEnable;
			if (pEnable)
			{
				m_CycleAnimation.Play(base.gameObject.name + "_" + m_CycleAnimation.gameObject.name);
			}
		}
	}

	/// <summary>
	/// The box methods do nothing unless all three box objects are assigned.
	/// </summary>
	private bool CanInaboxEvent()
	{
		if (m_InaboxMiddleObject != null && m_InaboxOpenObject != null)
		{
			return m_InaboxCloseObject != null;
		}
		return false;
	}

	public void InaboxStart(bool pVisible = true)
	{
		if (CanInaboxEvent())
		{
			m_InaboxMiddleObject.SetActive(!pVisible);
			m_InaboxCloseObject.SetActive(pVisible);
		}
	}

	/// <summary>
	/// Resets the box sprite through InaboxClose(false) and runs the callback. pVisible then
	/// chooses between the middle and open objects. The sound plays either way, including the
	/// InaboxOpen(false) call in Finish.
	/// </summary>
	public void InaboxOpen(bool pVisible = true, Action pCallback = null)
	{
		if (CanInaboxEvent())
		{
			InaboxClose(false);
			if (pCallback != null)
			{
				pCallback();
			}
			m_InaboxMiddleObject.SetActive(!pVisible);
			m_InaboxCloseObject.SetActive(false);
			m_InaboxOpenObject.gameObject.SetActive(pVisible);
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.RASCAL6);
		}
	}

	public void InaboxClose(bool pEnable = true)
	{
		if (CanInaboxEvent())
		{
			string imgName = "3111_RASCALINABOX_1";
			exSprite boxSprite = m_InaboxOpenObject.gameObject.GetComponent<exSprite>();
			SpriteUtility.SetSpriteFromName(boxSprite, imgName);
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(boxSprite, imgName);
			m_InaboxOpenObject.SetFrame(base.gameObject.name + "_box", -1);
			m_InaboxOpenObject.enabled = pEnable;
			m_InaboxOpenObject.playAutomatically = pEnable;
			if (pEnable)
			{
				m_InaboxOpenObject.Play(base.gameObject.name + "_box");
			}
		}
	}

	public void InaboxEffect()
	{
		StartCoroutine(_InaboxEffect());
	}

	private void _InaboxEffectStop()
	{
		if (!(m_InaboxEffect == null))
		{
			m_InaboxEffect.emit = false;
		}
	}

	/// <summary>
	/// Emits for m_EffectKeepTime seconds, measured by summing frame deltas.
	/// </summary>
	private IEnumerator _InaboxEffect()
	{
		if (!(m_InaboxEffect == null))
		{
			m_InaboxEffect.emit = true;
			float _t = 0f;
			while (_t < m_EffectKeepTime)
			{
				_t += Time.deltaTime;
				yield return null;
			}
			m_InaboxEffect.emit = false;
			yield return null;
		}
	}

	public bool IsAnimating()
	{
		return GetComponent<UnityEngine.Animation>().isPlaying;
	}

	private bool IsLockingAnimation()
	{
		return m_LockRequestCount > 0;
	}

	/// <summary>
	/// Rewrites points in place, so it is only called on the clone made in IsUsable.
	/// </summary>
	private void _NormalizePoint(Route[] pRoute)
	{
		for (int i = 0; i < pRoute.Length; i++)
		{
			pRoute[i].Point = TransformPoint(pRoute[i].Point);
		}
	}
}
