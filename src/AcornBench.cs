/*
 * Runs a one-seat bench with an animated squirrel. IsUsable claims the single bit in m_useBit for
 * a nearby character and returns entry, stand and sit points passed through RevisionTurn; Finish
 * clears that bit. A coroutine started from InitState polls m_state each frame. PrepareDeco and
 * StartDeco play a one-shot clip, and the loop moves to END once it stops, which IsStateEnd
 * reports; ResetAll returns to the looping idle clip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AcornBench : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;

		public Vector3 standPoint;

		public Vector3 sitPoint;

		public ActionType type;
	}

	/// <summary>
	/// BIT_ values are masks tested against m_useBit, CUSTOMER_ values are bit positions shifted
	/// into it, and MAX means none is free; with one customer, BIT_CUSTOMER_00 and BIT_ALL are both
	/// mask 1.
	/// </summary>
	public enum ActionType
	{
		BIT_CUSTOMER_00 = 1,
		BIT_ALL = 1,
		CUSTOMER_00 = 0,
		MAX = 2
	}

	private enum State
	{
		DEFAULT,
		PREPARE,
		ACTIVE,
		END
	}

	[SerializeField]
	private Vector3 m_EntryPoint;

	[SerializeField]
	private Vector3 m_StandPoint;

	[SerializeField]
	private Vector3 m_SitPoint;

	[SerializeField]
	private Animation m_Anim;

	private State m_state;

	/// <summary>
	/// Bit n is set while action n is in use.
	/// </summary>
	private int m_useBit;

	protected override void Awake()
	{
		base.Awake();
		m_useBit = 0;
		InitState();
	}

	private void OnEnable()
	{
		InitState();
	}

	/// <summary>
	/// Stopping by name first keeps a single OnUpdate loop when Awake and OnEnable both call this.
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
		return (m_useBit & 1) == 1;
	}

	/// <summary>
	/// The entry index doubles as the bit position, so index 0 checks mask 1.
	/// </summary>
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		int entryBit = 1 << entryPointIndex;
		return (m_useBit & entryBit) == entryBit;
	}

	private string GetAnimationName(string fileName)
	{
		// The "___turn" clip variant is used when objManager reports the deco turned.
		return objManager.HasTurned ? fileName + "___turn" : fileName;
	}

	public void PrepareDeco()
	{
		// Stopping first restarts the clip even while the looping idle clip plays.
		m_Anim.Stop();
		m_Anim.wrapMode = WrapMode.Once;
		m_Anim.Play(GetAnimationName("ACORNBENCH_prepare_Squirrel"));
		m_state = State.PREPARE;
	}

	public void StartDeco()
	{
		m_Anim.Stop();
		m_Anim.wrapMode = WrapMode.Once;
		m_Anim.Play(GetAnimationName("ACORNBENCH_active_Squirrel"));
		m_state = State.ACTIVE;
	}

	public void ReleaseDeco()
	{
		m_state = State.END;
	}

	public bool IsStateEnd()
	{
		return m_state == State.END;
	}

	/// <summary>
	/// One state step per frame; DEFAULT and END do nothing, so END holds until ResetAll.
	/// </summary>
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
			}
			yield return null;
		}
	}

	private void OnDefault()
	{
	}

	private void OnPrepare()
	{
		// END is reached once the one-shot clip stops.
		if (!m_Anim.isPlaying)
		{
			m_state = State.END;
		}
	}

	private void OnActive()
	{
		if (!m_Anim.isPlaying)
		{
			m_state = State.END;
		}
	}

	private void ResetAll()
	{
		// The idle look is the active clip looping until a prepare or active call replaces it.
		m_Anim.wrapMode = WrapMode.Loop;
		m_Anim.Play(GetAnimationName("ACORNBENCH_active_Squirrel"));
		m_state = State.DEFAULT;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(new Vector3[1] { m_EntryPoint });
	}

	public override bool IsAnimationEnable()
	{
		int result;
		if (IsAllBusy())
		{
			result = 0;
		}
		else
		{
			result = 1;
		}
		return result != 0;
	}

	/// <summary>
	/// ResetAll runs first whether or not other bits remain, and again once none do.
	/// </summary>
	public void Finish(ActionType _type)
	{
		ResetAll();
		m_useBit &= ~(1 << (int)_type);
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
		// Claiming the bit before returning makes the next caller see it taken.
		m_useBit |= 1 << (int)freeAction;
		RoutineParam routineParam = new RoutineParam();
		routineParam.entryPoint = entryPos;
		routineParam.standPoint = RevisionTurn(m_StandPoint);
		routineParam.sitPoint = RevisionTurn(m_SitPoint);
		routineParam.type = freeAction;
		return CreateParam(CharacterState.Decoparts_AcornBench, routineParam);
	}

	public ActionType GetFreeAction()
	{
		if (!IsFreeAction(ActionType.BIT_CUSTOMER_00))
		{
			return ActionType.MAX;
		}
		Dictionary<ActionType, ActionType> candidate_dic = new Dictionary<ActionType, ActionType>
		{
			{
				ActionType.BIT_CUSTOMER_00,
				ActionType.CUSTOMER_00
			}
		};
		// Ordering by fresh Guids shuffles the candidates; with one candidate the order is fixed.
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
		// A mask is free unless all of its bits are set.
		return (m_useBit & (int)_typeBit) != (int)_typeBit;
	}
}
