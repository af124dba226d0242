using UnityEngine;

/// <summary>
/// The lovers' sanctuary: two cats come, each to its seat. When both are at the entrance (or one
/// has waited alone too long: StandAlone) they may sit (SITWAIT); when they are seated the light
/// comes on (LIGHT1) and hearts rise over them. No one else comes until both have gone. Points are
/// offsets from the sanctuary, turned with it.
/// </summary>
public class LoversSanctuary : DecopartsManager
{
	public enum STATE
	{
		WAIT,
		SITWAIT,
		LIGHT1,
	}

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 sitStartPoint;
		public Vector3 sitPoint;
		public int index;
		public int useMask;
	}

	[SerializeField] private Vector3[] entryPoints = new Vector3[0];
	[SerializeField] private Vector3[] sitStartPoints = new Vector3[0];
	[SerializeField] private Vector3[] sitPoints = new Vector3[0];
	/// <summary>Where a cat that came alone sits, away from the seats.</summary>
	[SerializeField] private Vector3 standAlonePos;
	[SerializeField] private GameObject lightObject;
	[SerializeField] private GameObject heartEffectPrefab;
	[SerializeField] private ParticleSystem gladEffect;

	/// <summary>Only one cat came: it sits apart.</summary>
	public bool StandAlone { get; set; }
	/// <summary>No more cats come in.</summary>
	public bool LockFlag { get; set; }

	private STATE m_State = STATE.WAIT;
	private int m_UseBits;
	private int m_ArrivedBits;
	private int m_SatBits;

	public STATE GetState()
	{
		return m_State;
	}

	public Vector3 GetStandAlonePos()
	{
		return RevisionTurn(standAlonePos);
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return m_UseBits != 0;
	}

	public override bool IsAllBusy()
	{
		int all = (1 << entryPoints.Length) - 1;
		return LockFlag || m_State != STATE.WAIT || (m_UseBits & all) == all;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return IsAllBusy() || (m_UseBits & (1 << entryPointIndex)) != 0;
	}

	public override bool IsPlayingAnimation()
	{
		return m_State == STATE.LIGHT1;
	}

	protected override void Awake()
	{
		base.Awake();
		_Reset();
	}

	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			return null;
		}
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < entryPoints.Length; i++)
		{
			int mask = 1 << i;
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);
			if ((m_UseBits & mask) != 0 || (entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			m_UseBits |= mask;
			RoutineParam param = new RoutineParam();
			param.entryPoint = entryPoint;
			param.sitStartPoint = RevisionTurn(sitStartPoints[i]);
			param.sitPoint = RevisionTurn(sitPoints[i]);
			param.index = i;
			param.useMask = mask;
			return CreateParam(CharacterState.Decoparts_LoversSanctuary, param);
		}
		return null;
	}

	/// <summary>The cat of useMask is at the entrance (first call) or in its seat (second call).</summary>
	public void SetSitDown(int useMask, bool sitDown)
	{
		if (!sitDown)
		{
			return;
		}
		if ((m_ArrivedBits & useMask) == 0)
		{
			m_ArrivedBits |= useMask;
		}
		else
		{
			m_SatBits |= useMask;
		}
	}

	public void Finish(int useMask)
	{
		m_UseBits &= ~useMask;
		m_ArrivedBits &= ~useMask;
		m_SatBits &= ~useMask;
		if (m_UseBits == 0)
		{
			_Reset();
		}
	}

	public void CreateHeartEffect(Vector3 position)
	{
		if (heartEffectPrefab == null)
		{
			return;
		}
		GameObject heart = Instantiate(heartEffectPrefab);
		heart.transform.parent = transform.parent;
		heart.transform.localPosition = position;
		OneShot oneShot = heart.GetComponent<OneShot>();
		if (oneShot != null)
		{
			oneShot.SetOneShot(3f);
		}
	}

	public void StartGladEffect()
	{
		if (gladEffect != null)
		{
			gladEffect.Play();
		}
	}

	protected override void Update()
	{
		base.Update();
		int all = (1 << entryPoints.Length) - 1;
		switch (m_State)
		{
		case STATE.WAIT:
			// Both cats at the entrance, or the one that came alone.
			if (m_UseBits != 0 && m_ArrivedBits == m_UseBits && (m_UseBits == all || StandAlone))
			{
				LockFlag = true;
				m_State = STATE.SITWAIT;
			}
			break;
		case STATE.SITWAIT:
			if (m_UseBits != 0 && m_SatBits == m_UseBits)
			{
				if (lightObject != null)
				{
					lightObject.SetActive(true);
				}
				m_State = STATE.LIGHT1;
			}
			break;
		}
	}

	void _Reset()
	{
		m_State = STATE.WAIT;
		m_ArrivedBits = 0;
		m_SatBits = 0;
		StandAlone = false;
		LockFlag = false;
		if (lightObject != null)
		{
			lightObject.SetActive(false);
		}
	}
}
