using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The red carpet of the film festival. Cats that come to an entry point walk the carpet: the
/// first places (performerCount) are for the stars, who wait in line and then, together, go up
/// onto the stage, pose and come back; the others watch from the sides. A line that waits too
/// long starts with whoever is there. While a show is on nobody else comes in.
/// Points are in the carpet's own space; the getters return them in map space.
/// </summary>
public class FilmRedCarpet : DecopartsManager
{
	public enum RoleType
	{
		PERFORMER,
		VISITOR,
	}

	public class RoutineParam
	{
		public int index;
		public int useMask;
		public RoleType state;
	}

	[SerializeField] private Vector3[] entryPoints = new Vector3[0];
	[SerializeField] private Vector3[] nextEntryPoints = new Vector3[0];
	[SerializeField] private Vector3[] toStairsPoints = new Vector3[0];
	[SerializeField] private Vector3[] stageEndPoints = new Vector3[0];
	[SerializeField] private Vector3[] visitorPoints = new Vector3[0];
	[SerializeField] private Vector3 leftLookPoint;
	[SerializeField] private Vector3 rightLookPoint;
	[SerializeField] private Vector3 audienceLookPoint;
	/// <summary>How many of the places are for stars.</summary>
	[SerializeField] private int performerCount = 2;
	[SerializeField] private float maxWaitTime = 15f;

	/// <summary>False while a show is on.</summary>
	public bool m_IsReceivableCharacter = true;

	private int m_UseBits;
	private float m_WaitTimer;
	private List<CharacterState_Decoparts_FilmRedCarpet> m_Performers = new List<CharacterState_Decoparts_FilmRedCarpet>();
	private List<CharacterState_Decoparts_FilmRedCarpet> m_Visitors = new List<CharacterState_Decoparts_FilmRedCarpet>();

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return !m_IsReceivableCharacter;
	}

	public override bool IsAllBusy()
	{
		int all = (1 << entryPoints.Length) - 1;
		return IsBusy() || (m_UseBits & all) == all;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return IsBusy() || (m_UseBits & (1 << entryPointIndex)) != 0;
	}

	public override bool IsPlayingAnimation()
	{
		return IsBusy();
	}

	protected override Param IsUsable(Character chara)
	{
		if (IsBusy())
		{
			return null;
		}
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < entryPoints.Length; i++)
		{
			int mask = 1 << i;
			if ((m_UseBits & mask) != 0 || (RevisionTurn(entryPoints[i]) - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			m_UseBits |= mask;
			RoutineParam param = new RoutineParam();
			param.index = i;
			param.useMask = mask;
			param.state = i < performerCount ? RoleType.PERFORMER : RoleType.VISITOR;
			return CreateParam(CharacterState.Decoparts_FilmRedCarpet, param);
		}
		return null;
	}

	public void Register(CharacterState_Decoparts_FilmRedCarpet chara, RoleType role)
	{
		List<CharacterState_Decoparts_FilmRedCarpet> list = role == RoleType.PERFORMER ? m_Performers : m_Visitors;
		if (!list.Contains(chara))
		{
			list.Add(chara);
		}
	}

	public void Unregisiter(CharacterState_Decoparts_FilmRedCarpet chara, RoleType role)
	{
		(role == RoleType.PERFORMER ? m_Performers : m_Visitors).Remove(chara);
	}

	public void Finish(int useMask)
	{
		m_UseBits &= ~useMask;
		if (m_UseBits == 0)
		{
			m_IsReceivableCharacter = true;
		}
	}

	public Vector3 GetEntryPoint(int index) { return TransformPoint(entryPoints[index]); }
	public Vector3 GetNextEntryPoint(int index) { return TransformPoint(nextEntryPoints[index]); }
	public Vector3 GetToStairsPoint(int index) { return TransformPoint(toStairsPoints[index]); }
	public Vector3 GetStageEndPoint(int index) { return TransformPoint(stageEndPoints[index]); }
	public Vector3 GetVisitorPoint(int index) { return TransformPoint(visitorPoints[index]); }
	public Vector3 GetLeftLookPoint() { return TransformPoint(leftLookPoint); }
	public Vector3 GetRightLookPoint() { return TransformPoint(rightLookPoint); }
	public Vector3 GetAllAudienceLookPoint() { return TransformPoint(audienceLookPoint); }

	/// <summary>One of the stars, for a watcher to look at.</summary>
	public CharacterState_Decoparts_FilmRedCarpet GetRandomPerformer()
	{
		return m_Performers.Count > 0 ? m_Performers[Random.Range(0, m_Performers.Count)] : null;
	}

	public bool IsAllPerformerPodiumOrFinale()
	{
		return m_Performers.TrueForAll(p => p.m_NowState >= CharacterState_Decoparts_FilmRedCarpet.ai.WAITALLPODIUM);
	}

	public bool IsAllPerformerExit()
	{
		return m_Performers.TrueForAll(p => p.m_NowState >= CharacterState_Decoparts_FilmRedCarpet.ai.EXIT);
	}

	protected override void Update()
	{
		base.Update();
		if (!m_IsReceivableCharacter)
		{
			// Those who come into line after the show began miss it.
			foreach (CharacterState_Decoparts_FilmRedCarpet chara in m_Performers.FindAll(p => p.m_NowState == CharacterState_Decoparts_FilmRedCarpet.ai.WAITACTION))
			{
				chara.m_NowState = CharacterState_Decoparts_FilmRedCarpet.ai.ABORT;
			}
			foreach (CharacterState_Decoparts_FilmRedCarpet chara in m_Visitors.FindAll(p => p.m_NowState == CharacterState_Decoparts_FilmRedCarpet.ai.WAITACTION))
			{
				chara.m_NowState = CharacterState_Decoparts_FilmRedCarpet.ai.ABORT;
			}
			return;
		}
		int waiting = m_Performers.FindAll(p => p.m_NowState == CharacterState_Decoparts_FilmRedCarpet.ai.WAITACTION).Count;
		if (waiting == 0)
		{
			m_WaitTimer = maxWaitTime;
			return;
		}
		m_WaitTimer -= Time.deltaTime;
		// Starts when every star's place is filled and all are in line, or when the line has waited long enough.
		bool full = m_Performers.Count >= Mathf.Min(performerCount, entryPoints.Length) && waiting == m_Performers.Count;
		if (!full && m_WaitTimer > 0f)
		{
			return;
		}
		m_IsReceivableCharacter = false;
		foreach (CharacterState_Decoparts_FilmRedCarpet chara in m_Performers.FindAll(p => p.m_NowState == CharacterState_Decoparts_FilmRedCarpet.ai.WAITACTION))
		{
			chara.OnToStairs();
		}
		foreach (CharacterState_Decoparts_FilmRedCarpet chara in m_Visitors.FindAll(p => p.m_NowState == CharacterState_Decoparts_FilmRedCarpet.ai.WAITACTION))
		{
			chara.OnToStairs();
		}
	}
}
