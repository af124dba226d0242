/*
 * Runs a restaurant-stand decoration whose seats are reached through entry points, with each seat
 * tracked as a bit of sits. IsUsable gives a character the first free seat near it. The
 * RoutineParam carries turned threshold and sit points, sit timings and the
 * ProcessingFacilityManager on the same object. Finish clears the seat bits. The stand counts as
 * closed while that manager is wrapping, or has neither a cooking start time nor waiting items,
 * and a closed stand is reported as playing. Each frame the fish sprites are mirrored to match the
 * part's turn.
 */
using UnityEngine;

public class Ryotei : DecopartsManager
{
    [SerializeField]
    private float sitTime = 0.8f;
    [SerializeField]
    private float sideSitTime = 0.8f;
    [SerializeField]
    private float sideSitStartTiming = 0.7f;
    [SerializeField]
    private float minSitTime = 5f;
    [SerializeField]
    private float maxSitTime = 10f;
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_Ryotei;

	public class RoutineParam
	{
		public Vector3		entryPoint;
		public Vector3[]	threthouldPoints;
		public Vector3		sitPoint;
		public float		sitTime;
		public int			useMask;

        public float        minActionTime;
        public float        maxActionTime;
        public ProcessingFacilityManager facility;
        public int index;
	}

	private const int FRONT_NUMBER	= 0;
	private const int BACK_NUMBER	= 1;

	[SerializeField] private GameObject ryoteiFish;
	[SerializeField] private exSprite swimingFish;
	[SerializeField] private exSprite poseFish;
	[SerializeField] private Vector3[] entryPoints;
	[SerializeField] private Vector3[] threshouldPointsFront;
	[SerializeField] private Vector3[] threshouldPointsBack;
	[SerializeField] private Vector3 sitPointFront;
	[SerializeField] private Vector3 sitPointBack;
    /// <summary>
    /// Bit i set means the seat behind entry point i is taken; bit 1 belongs to the back entrance.
    /// </summary>
    private int sits;

	public bool CloseRyouteiStand {
		get {
			return closeRyouteiStand;
		}
	}

	[SerializeField]
	private bool closeRyouteiStand;
	private ProcessingFacilityManager m_processingFacilityManager;

	public void ChangeRyouteiStandFlag()
	{
		var tmp = true;
		// XOR with true flips the flag on each call.
		closeRyouteiStand = closeRyouteiStand ^ tmp;
	}

	protected ProcessingFacilityManager CachedProccessingManager
	{
		get
		{
			// Looked up lazily; while the component is absent, the lookup repeats on every access.
			if(m_processingFacilityManager == null)
			{
				m_processingFacilityManager = GetComponent<ProcessingFacilityManager>();
			}
			return m_processingFacilityManager;
		}
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return (sits != 0);
	}

	public override bool IsAllBusy()
	{
		// Two entry points give mask 3; bits above the entry count are ignored.
		int mask = (1 << entryPoints.Length) - 1;
		return (sits & mask) == mask;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (sits & (1 << entryPointIndex)) != 0;
	}

	public override bool IsPlayingAnimation()
	{
        // Also reported as playing while the stand is closed, even when seats are free.
        if (IsAllBusy() || IsRyouteiStandClose())
        {
            return true;
        }
        return false;
	}

	protected override void Awake()
	{
		base.Awake();
		sits = 0;
	}

	/// <summary>
	/// Mirrors each fish by forcing the sign of its x scale, negative when turned and positive
	/// otherwise, while keeping the magnitude, so running it every frame gives the same result.
	/// </summary>
	private void FishUpdate()
	{
		if(ryoteiFish != null)
		{
			Vector3 scale = ryoteiFish.transform.localScale;
			if(IsTurned())
			{
				scale.x = -Mathf.Abs(scale.x);
			}
			else
			{
				scale.x = Mathf.Abs(scale.x);
			}
			ryoteiFish.transform.localScale = scale;
		}

		if(swimingFish != null)
		{
			Vector3 scale = swimingFish.transform.localScale;
			if(IsTurned())
			{
				scale.x = -Mathf.Abs(scale.x);
			}
			else
			{
				scale.x = Mathf.Abs(scale.x);
			}
			swimingFish.transform.localScale = scale;
		}

		if(poseFish != null)
		{
			Vector3 scale = poseFish.transform.localScale;
			if(IsTurned())
			{
				scale.x = -Mathf.Abs(scale.x);
			}
			else
			{
				scale.x = Mathf.Abs(scale.x);
			}
			poseFish.transform.localScale = scale;
		}
	}

	protected override void Update()
	{
		base.Update();
		FishUpdate();
	}


	public void Finish(int useMask)
	{
		sits &= ~useMask;
	}

	public int GetSits()
	{
		return sits;
	}

	protected override Param IsUsable(Character chara)
	{
		Vector3 deltaPos = chara.transform.localPosition - this.transform.localPosition;
		for(int i=0; i<entryPoints.Length; ++i)
		{
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);
			int useMask = 1 << i;
			if((sits & useMask) != 0) // 既に誰か使ってる
			{
                continue;
			}

			if((entryPoint - deltaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
                continue;
			}
			// The back entrance is only offered once some seat is already taken.
			if( BACK_NUMBER == i && 0 == sits )
			{//	入口が逆で空きが無している場合は入れない
                continue;
			}

			if( CachedProccessingManager != null )
			{
				// && binds tighter than ||, so the stand closes when wrapping, or when cooking has
				// no start time and no items are waiting. The flag is set, but the seat is still
				// given out below.
				if(CachedProccessingManager.IsWrapping() || CachedProccessingManager.m_CookingStartTime == 0 && CachedProccessingManager.GetWaitItemList().Count == 0)
				{
					this.closeRyouteiStand = true;
				}
			}

			// isFront is true for every index except FRONT_NUMBER, and it selects the back seat
			// and threshold points.
			var isFront = (i != FRONT_NUMBER);

			Ryotei.RoutineParam param = new Ryotei.RoutineParam()
			{
				entryPoint = entryPoint,
				sitTime = sitTime,
				sitPoint = RevisionTurn(isFront ? sitPointBack : sitPointFront),
				threthouldPoints = RevisionTurn(isFront ? threshouldPointsBack : threshouldPointsFront),
				useMask = useMask,
                minActionTime = minSitTime,
                maxActionTime = maxSitTime,
				facility = this.CachedProccessingManager,
				index = i
			};

			// The seat is reserved before the param is returned, so a second caller in the same
			// frame skips it.
			sits |= param.useMask;

			return CreateParam(this.changeState, param);
		}

        return null;
	}

	public bool IsRyouteiStandClose() 
	{
		if( CachedProccessingManager != null )
		{
			if(CachedProccessingManager.IsWrapping() || CachedProccessingManager.m_CookingStartTime == 0 && CachedProccessingManager.GetWaitItemList().Count == 0)
			{
				return true;
			}
		}
		return false;
	}
}
