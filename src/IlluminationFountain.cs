/*
 * Runs a fountain show as a timed state machine. IsUsable claims a free entry point near a
 * character by setting its bit in m_UseBits. Finish clears that bit, and RegisterCat and
 * UnregisterCat track the cats that are present. The first RegisterCat starts WAIT_CAT. Update
 * then counts m_Timer down through OPENING (lights on), ACTION (animation playing) and END
 * (animation stopped, lights off), and returns to BEFORE_OPEN once no cat is registered and no bit
 * is set.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The illuminated fountain: cats come to their places around it (RegisterCat); a while after the
/// first one arrives the lights come on (OPENING) and the fountain plays (ACTION) for its show
/// time, then it closes (END) and, once the cats have left, waits for the next ones.
/// </summary>
public class IlluminationFountain : DecopartsManager
{
	public enum DecoState
	{
		BEFORE_OPEN,
		WAIT_CAT,
		OPENING,
		ACTION,
		END,
	}

	public class RoutineParam
	{
		public int index;
		public int usemask;
	}

	[SerializeField] private Vector3[] entryPoints = new Vector3[0];
	[SerializeField] private Vector3[] actionPoints = new Vector3[0];
	[SerializeField] private float waitCatTime = 5f;
	[SerializeField] private float openingTime = 2f;
	[SerializeField] private float actionTime = 15f;
	[SerializeField] private Animation fountainAnimation;
	[SerializeField] private GameObject illumination;

	private DecoState m_State = DecoState.BEFORE_OPEN;
	private float m_Timer;
	/// <summary>
	/// Bit i is set while entry point i is claimed.
	/// </summary>
	private int m_UseBits;
	private List<CharacterState_Decoparts_IlluminationFountain> m_Cats = new List<CharacterState_Decoparts_IlluminationFountain>();

	/// <summary>The places' entry and action points, in map space.</summary>
	public List<Vector3> EntryPointList { get { return TransformPointList(new List<Vector3>(entryPoints)); } }
	public List<Vector3> ActionPointList { get { return TransformPointList(new List<Vector3>(actionPoints)); } }

	public DecoState GetState()
	{
		return m_State;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		// Busy from OPENING onward, so places can be claimed only while the fountain is closed or
		// waiting for cats.
		return m_State != DecoState.BEFORE_OPEN && m_State != DecoState.WAIT_CAT;
	}

	public override bool IsAllBusy()
	{
		// This is a mask of every entry bit. With 3 points it is (1<<3)-1 = 7 (binary 111), and
		// all places are taken when m_UseBits & 7 equals 7.
		int all = (1 << entryPoints.Length) - 1;
		return IsBusy() || (m_UseBits & all) == all;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return IsBusy() || (m_UseBits & (1 << entryPointIndex)) != 0;
	}

	public override bool IsPlayingAnimation()
	{
		return m_State == DecoState.OPENING || m_State == DecoState.ACTION;
	}

	protected override void Awake()
	{
		base.Awake();
		_SetIllumination(false);
	}

	protected override Param IsUsable(Character chara)
	{
		if (IsBusy())
		{
			return null;
		}
		// The character's position is taken relative to the fountain and compared with each entry
		// point after RevisionTurn. The first free point within ENTRY_DISTANCE_LIMIT_SQR is
		// chosen.
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < entryPoints.Length; i++)
		{
			int mask = 1 << i;
			if ((m_UseBits & mask) != 0 || (RevisionTurn(entryPoints[i]) - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			// The bit is set at once, so another character checked afterwards cannot take the same
			// point. The mask travels in RoutineParam so that Finish can release it later.
			m_UseBits |= mask;
			RoutineParam param = new RoutineParam();
			param.index = i;
			param.usemask = mask;
			return CreateParam(CharacterState.Decoparts_IlluminationFountain, param);
		}
		return null;
	}

	public void RegisterCat(CharacterState_Decoparts_IlluminationFountain cat)
	{
		if (!m_Cats.Contains(cat))
		{
			m_Cats.Add(cat);
		}
		// Only a registration in BEFORE_OPEN starts the wait, so cats that arrive during WAIT_CAT
		// do not restart the timer.
		if (m_State == DecoState.BEFORE_OPEN)
		{
			_Next(DecoState.WAIT_CAT, waitCatTime);
		}
	}

	public void UnregisterCat(CharacterState_Decoparts_IlluminationFountain cat)
	{
		m_Cats.Remove(cat);
	}

	public void Finish(int useMask)
	{
		m_UseBits &= ~useMask;
	}

	protected override void Update()
	{
		base.Update();
		// The timer drops every frame in every state. BEFORE_OPEN and END ignore it, so it can run
		// negative there.
		m_Timer -= Time.deltaTime;
		switch (m_State)
		{
		case DecoState.WAIT_CAT:
			if (m_Timer <= 0f)
			{
				_SetIllumination(true);
				_Next(DecoState.OPENING, openingTime);
			}
			break;
		case DecoState.OPENING:
			if (m_Timer <= 0f)
			{
				if (fountainAnimation != null)
				{
					fountainAnimation.Play();
				}
				_Next(DecoState.ACTION, actionTime);
			}
			break;
		case DecoState.ACTION:
			if (m_Timer <= 0f)
			{
				if (fountainAnimation != null)
				{
					fountainAnimation.Stop();
				}
				_SetIllumination(false);
				_Next(DecoState.END, 0f);
			}
			break;
		case DecoState.END:
			// END holds until every cat has unregistered and every claimed point has been released
			// through Finish.
			if (m_Cats.Count == 0 && m_UseBits == 0)
			{
				_Next(DecoState.BEFORE_OPEN, 0f);
			}
			break;
		}
	}

	protected override void OnChangePosition()
	{
		_SetIllumination(false);
		// A move turns the lights off and jumps to BEFORE_OPEN when no cats are registered.
		// Otherwise it jumps to END, which waits for the cats to leave.
		_Next(m_Cats.Count == 0 ? DecoState.BEFORE_OPEN : DecoState.END, 0f);
	}

	void _Next(DecoState state, float time)
	{
		m_State = state;
		m_Timer = time;
	}

	void _SetIllumination(bool on)
	{
		if (illumination != null)
		{
			illumination.SetActive(on);
		}
	}
}
