/*
 * Runs a three-customer house with a door, a window and a squirrel. IsUsable claims a random free
 * bit of three in m_useBit, counts the character in m_enteringCount and returns entry, stand, sit,
 * rest and loft points passed through RevisionTurn; Finish clears the bit, decrements the count
 * and hides m_Squirrel. A coroutine polls m_state each frame, and PrepareDeco, StartDeco and
 * ReleaseDeco each lead to END on its next step, which IsStateEnd reports. The door is
 * reference-counted, and canEnter is true while any open request is outstanding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AcornHouse : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;

		public Vector3 standPoint;

		public Vector3 sitPoint;

		public Vector3 loftPreParePoint;

		public Vector3 restPoint;

		public Vector3 loftPoint;

		public ActionType type;
	}

	/// <summary>
	/// BIT_ values are masks (BIT_ALL = 7 covers all three), CUSTOMER_ values are bit positions,
	/// and MAX means none is free; CUSTOMER_01 and CUSTOMER_02 share the values 1 and 2 with
	/// BIT_CUSTOMER_00 and BIT_CUSTOMER_01.
	/// </summary>
	public enum ActionType
	{
		BIT_CUSTOMER_00 = 1,
		BIT_CUSTOMER_01 = 2,
		BIT_CUSTOMER_02 = 4,
		BIT_ALL = 7,
		CUSTOMER_00 = 0,
		CUSTOMER_01 = 1,
		CUSTOMER_02 = 2,
		MAX = 3
	}

	private enum State
	{
		DEFAULT,
		PREPARE,
		ACTIVE,
		FINISH,
		END
	}

	[SerializeField]
	private Vector3 m_EntryPoint;

	[SerializeField]
	private Vector3 m_StandPoint;

	[SerializeField]
	private Vector3 m_SitPoint;

	[SerializeField]
	private Vector3 m_RestPoint;

	[SerializeField]
	private Vector3 m_LoftPreParePoint;

	[SerializeField]
	private Vector3 m_LoftPoint;

	[SerializeField]
	private GameObject m_Squirrel;

	[SerializeField]
	private GameObject m_OpenDoor;

	[SerializeField]
	private GameObject m_CloseDoor;

	[SerializeField]
	private GameObject m_OpenWindow;

	[SerializeField]
	private GameObject m_CloseWindow;

	private State m_state;

	/// <summary>
	/// OpenDoor calls not yet matched by CloseDoor; never below zero.
	/// </summary>
	private int m_openRequestCount;

	/// <summary>
	/// Characters admitted by IsUsable and not yet finished; animation is allowed only while this
	/// is zero.
	/// </summary>
	private int m_enteringCount;

	private int m_useBit;

	protected override void Awake()
	{
		base.Awake();
		m_useBit = 0;
		m_enteringCount = 0;
		InitState();
	}

	private void OnEnable()
	{
		InitState();
	}

	/// <summary>
	/// The loop is stopped before starting so Awake followed by OnEnable leaves only one running.
	/// </summary>
	private void InitState()
	{
		ResetAll();
		StopCoroutine("OnUpdate");
		StartCoroutine("OnUpdate");
	}

	public override bool IsBusy()
	{
		return m_useBit != 0;
	}

	public override bool IsAllBusy()
	{
		return (m_useBit & 7) == 7;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		int entryBit = 1 << entryPointIndex;
		return (m_useBit & entryBit) == entryBit;
	}

	/// <summary>
	/// The OnUpdate loop turns PREPARE, ACTIVE and FINISH straight into END on its next step, so
	/// IsStateEnd turns true one step after any of these calls.
	/// </summary>
	public void PrepareDeco()
	{
		m_state = State.PREPARE;
	}

	public void StartDeco()
	{
		m_state = State.ACTIVE;
	}

	public void ReleaseDeco()
	{
		m_state = State.FINISH;
	}

	public bool IsStateEnd()
	{
		return m_state == State.END;
	}

	private IEnumerator OnUpdate()
	{
		while (true)
		{
			switch (m_state)
			{
			case State.DEFAULT:
				OnDefault();
				break;
			case State.PREPARE:
				OnPrepare();
				break;
			case State.ACTIVE:
				OnActive();
				break;
			case State.FINISH:
				OnRelease();
				break;
			}
			yield return null;
		}
	}

	private void OnDefault()
	{
	}

	private void OnPrepare()
	{
		m_state = State.END;
	}

	private void OnActive()
	{
		m_state = State.END;
	}

	private void OnRelease()
	{
		m_state = State.END;
	}

	private void ResetAll()
	{
		m_state = State.DEFAULT;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(new Vector3[1] { m_EntryPoint });
	}

	public override bool IsAnimationEnable()
	{
		return (m_enteringCount == 0) ? true : false;
	}

	/// <summary>
	/// Hides the squirrel and clears the finished action's bit; the entering count is clamped at
	/// zero.
	/// </summary>
	public void Finish(ActionType _type)
	{
		m_Squirrel.SetActive(false);
		ResetAll();
		m_useBit &= ~(1 << (int)_type);
		if (m_enteringCount > 0)
		{
			m_enteringCount--;
		}
		if (m_useBit == 0)
		{
			ResetAll();
		}
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			return null;
		}
		Vector3 charaPos = chara.transform.localPosition - base.transform.localPosition;
		Vector3 entryPos = RevisionTurn(m_EntryPoint);
		if ((entryPos - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
		{
			return null;
		}
		ActionType freeAction = GetFreeAction();
		if (freeAction == ActionType.MAX)
		{
			return null;
		}
		// Both the bit and the count are taken before returning, so the next call sees this
		// customer.
		m_useBit |= 1 << (int)freeAction;
		m_enteringCount++;
		RoutineParam routineParam = new RoutineParam();
		routineParam.entryPoint = entryPos;
		routineParam.standPoint = RevisionTurn(m_StandPoint);
		routineParam.sitPoint = RevisionTurn(m_SitPoint);
		routineParam.restPoint = RevisionTurn(m_RestPoint);
		routineParam.loftPoint = RevisionTurn(m_LoftPoint);
		routineParam.loftPreParePoint = RevisionTurn(m_LoftPreParePoint);
		routineParam.type = freeAction;
		return CreateParam(CharacterState.Decoparts_AcornHouse, routineParam);
	}

	public ActionType GetFreeAction()
	{
		// BIT_ALL counts as free while any of the three bits is clear; nothing is free only when
		// m_useBit is 7.
		if (!IsFreeAction(ActionType.BIT_ALL))
		{
			return ActionType.MAX;
		}
		// Keys are masks 1, 2 and 4, written with enum names of equal value and mapped to bit
		// positions 0, 1 and 2; with m_useBit 3, only key 4 is free, so CUSTOMER_02 is returned.
		Dictionary<ActionType, ActionType> candidate_dic = new Dictionary<ActionType, ActionType>
		{
			{
				ActionType.CUSTOMER_01,
				ActionType.CUSTOMER_00
			},
			{
				ActionType.CUSTOMER_02,
				ActionType.CUSTOMER_01
			},
			{
				ActionType.BIT_CUSTOMER_02,
				ActionType.CUSTOMER_02
			}
		};
		// The Guid shuffle makes free slots come out in random order, not index order.
		List<ActionType> shuffledTypes = candidate_dic.Keys.OrderBy((ActionType key) => Guid.NewGuid()).ToList();
		foreach (ActionType item in shuffledTypes)
		{
			if (IsFreeAction(item))
			{
				return candidate_dic[item];
			}
		}
		return ActionType.MAX;
	}

	private bool IsFreeAction(ActionType _typeBit)
	{
		return (m_useBit & (int)_typeBit) != (int)_typeBit;
	}

	public void OpenDoor()
	{
		m_OpenDoor.SetActive(value: true);
		m_CloseDoor.SetActive(value: false);
		m_openRequestCount++;
	}

	/// <summary>
	/// The door shows closed only once every OpenDoor has been matched; a close at zero just shows
	/// it closed again.
	/// </summary>
	public void CloseDoor()
	{
		if (m_openRequestCount > 0)
		{
			m_openRequestCount--;
		}
		if (m_openRequestCount == 0)
		{
			m_OpenDoor.SetActive(value: false);
			m_CloseDoor.SetActive(value: true);
		}
	}

	public bool canEnter()
	{
		return (m_openRequestCount <= 0) ? false : true;
	}

	/// <summary>
	/// The window isn't counted, so the latest call decides its state.
	/// </summary>
	public void OpenWindow()
	{
		m_OpenWindow.SetActive(value: true);
		m_CloseWindow.SetActive(value: false);
	}

	public void CloseWindow()
	{
		m_OpenWindow.SetActive(value: false);
		m_CloseWindow.SetActive(value: true);
	}
}
