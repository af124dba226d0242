/*
 * Manages a rickshaw decoration with one seat slot per entry point. IsUsable claims the first free
 * entry point near the character in the bit mask used and builds a RoutineParam with entry, jump,
 * ride and look points. The character state then registers through Assign, finds the character in
 * the opposite slot through GetPartner, and gives the slot back through Release and Finish. Slot 0
 * counts as the rider, tracked by m_IsRiderAssign.
 */
using UnityEngine;

public class Rickhaw : DecopartsManager
{
	[SerializeField] private Vector3[]	m_EntryPoints = null;  //出現位置
	[SerializeField] private Vector3[]	m_JumpPoints = null;  //飛び乗りポイント
	[SerializeField] private Vector3[]	m_RidePoints = null;  //座る位置
	[SerializeField] private Vector3		m_LookPoint = Vector3.zero;
	public bool			m_IsPlaying = false;

	public bool			m_IsRiderAssign = false;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints);
	}

	/// <summary>
	/// Sized to m_EntryPoints.Length in Awake, so it shares its slot index with the bits in used.
	/// </summary>
	private CharacterState_Decoparts_Rickhaw[]	charas;

	private int	used;

	[SerializeField] private GameObject onRickhaw;
	[SerializeField] private GameObject offRickhaw;

	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_Rickhaw;

	[SerializeField] private float	minSitTime = 5.0f;
	[SerializeField] private float	maxSitTime = 10.0f;

	[SerializeField] private int minTurm = 2;
	[SerializeField] private int maxTurm = 4;

	[SerializeField]
	public float maxWaitTime = 10.0f;
	[SerializeField]
	public float waitActionInterval = 0.5f;

	public override bool IsBusy()
	{
		return used != 0;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (((1 << entryPointIndex) & used) != 0);
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish(RoutineParam param)
	{
		int i	= param.characterIndex;
		// The i&31 mask keeps the shift inside the 32 bits of the int mask; m_IsRiderAssign is
		// cleared whatever the slot, unlike in Release.
		used	&= ~(1<<(i&31));
		charas[i] = null;
		m_IsRiderAssign = false;
	}

	/// <summary>
	/// Shows exactly one of the two rickshaw objects, onRickhaw when isOn is true and offRickhaw
	/// otherwise.
	/// </summary>
	public void IsOnRickhaw(bool isOn)
	{
		if (isOn)
		{
			onRickhaw.SetActive(true);
			offRickhaw.SetActive(false);
		}
		else
		{
			onRickhaw.SetActive(false);
			offRickhaw.SetActive(true);
		}
	}

	protected override void Awake()
	{
		base.Awake();

		charas = new CharacterState_Decoparts_Rickhaw[m_EntryPoints.Length];

		used = 0;
	}

	public void Assign(CharacterState_Decoparts_Rickhaw chara, RoutineParam param)
	{
		charas[param.characterIndex] = chara;
		if (param.characterIndex == 0)
		{
			m_IsRiderAssign = true;
		}
	}

	public void Release(CharacterState_Decoparts_Rickhaw chara, RoutineParam param)
	{
		int	i	= param.characterIndex;
		// Clears the slot only if it still holds this character, so a stale release leaves a newer
		// occupant in place.
		if (charas[i] == chara)
		{
			charas[i] = null;
		}
		if (i == 0)
		{
			m_IsRiderAssign = false;
		}
	}

	public CharacterState_Decoparts_Rickhaw GetPartner(RoutineParam param)
	{
		int	i	= param.characterIndex;
		// Slots pair from opposite ends: with 2 entry points slot 0 pairs with 1 and 1 with 0;
		// with 3, slot 1 pairs with itself.
		return charas[m_EntryPoints.Length-1-i];
	}

	public int GetPartnerCount(RoutineParam param)
	{
		// Counts every occupied slot, the caller's own included; param is not read.
		int count=0;
		foreach( CharacterState_Decoparts_Rickhaw chr in charas ) 
		{
			if( chr != null )
				count++;
		}
		
		return count;
	}

	protected override Param IsUsable(Character chara)
	{
		Vector3 p	= chara.transform.localPosition - transform.localPosition;
		// The relative position is turn-corrected here so it can be compared with the stored,
		// uncorrected entry points.
		p			= RevisionTurn(p);

		for( int i=0; i<m_EntryPoints.Length; i++ )
		{
			int		flag	= (1<<i);
			if( (flag&used) != 0 )
			{
				continue;
			}

			if( (m_EntryPoints[i] - p).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
			{
				continue;
			}

			used |= flag;

			RoutineParam	param	= new RoutineParam();

			param.entryPoint	= TransformPoint(m_EntryPoints[i]	);
			// m_JumpPoints and m_RidePoints are indexed in step with m_EntryPoints, so they need
			// at least as many elements.
			param.jumpPoint		= TransformPoint(m_JumpPoints[i]	);
			param.ridePoint		= TransformPoint(m_RidePoints[i]	);
			param.lookPoint		= TransformPoint(m_LookPoint		);
			param.minSitTime	= minSitTime;
			param.maxSitTime	= maxSitTime;
			param.minTurm		= minTurm;
			param.maxTurm		= maxTurm;
			param.characterIndex	= i;

			return CreateParam(changeState, param);

		}

		return null;
	}

    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 jumpPoint;
        public Vector3 ridePoint;
        public Vector3 lookPoint;
        public float minSitTime;
        public float maxSitTime;
        public int characterIndex;
		public int minTurm;
		public int maxTurm;
    }

}
