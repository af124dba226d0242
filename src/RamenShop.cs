/*
 * Seats any character that has a Customer component at the first free seat, tracking seats in a
 * bit mask where seat i is bit 1 << i. It refuses everyone while the attached
 * ProcessingFacilityManager is wrapping or building. The useMask carried in the returned
 * RoutineParam must be passed to Finish to free the seat.
 */
using UnityEngine;

public class RamenShop : DecopartsManager {

    [SerializeField]
    CharacterState changeState = CharacterState.Decoparts_RamenShop;

    [SerializeField]
    float sitTime = 0.8f;

    [SerializeField]
    float sitStartTimiing = 0.7f;

    [SerializeField]
    float sideSitTime = 0.8f;

    [SerializeField]
    float sideSitStartTiming = 0.7f;

    [SerializeField]
    private Vector3[] entryPoints;

    [SerializeField]
    private Vector3[] sitPoints;

    [SerializeField]
    private Vector3 sleepPoint;

    private int sits;

    [SerializeField]
    private float minSitTime = 5f;
    [SerializeField]
    private float maxSitTime = 10f;

    public class RoutineParam
    {
        public Vector3 entryPoint;
        // 座る
        public Vector3 sitPoint;
        // 寝る
        public Vector3 sleepPoint;
        public float sitTime;
        public float sitStartTiming;
        public bool sleep;
        public int useMask;

		public float minActionTime;
		public float maxActionTime;

        // 施設を取得
        public ProcessingFacilityManager facility;
	}

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

    public override bool IsBusy()
    {
        return this.sits != 0;
    }

    public override bool IsAllBusy()
    {
        // With three seats the mask is (1 << 3) - 1 = 7, so the shop is full only when bits 1, 2
        // and 4 are all set.
        var sitMask = (1 << sitPoints.Length) - 1;

        return ((this.sits & sitMask) == sitMask);
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return ((this.sits & (1 << entryPointIndex)) != 0);
    }

    public override bool IsPlayingAnimation()
    {
        if (IsAllBusy() || IsRamenShopClose())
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

    public void Finish(int useMask)
    {
        this.sits &= ~useMask;
    }

    protected override Param IsUsable(Character chara)
    {
        if (IsRamenShopClose())
        {
            return null;
        }

        // Seat index i picks both entryPoints[i] and sitPoints[i], so sitPoints needs at least as
        // many entries as entryPoints; no distance check is made.
        for (int i = 0; i < entryPoints.Length; ++i)
        {
            var entryPoint = RevisionTurn(entryPoints[i]);

            var sitMask = 1 << i;

            if ((this.sits & sitMask) != 0)
            {
                continue;
            }
			var custmoer = chara.GetComponent<Customer>();

			// A character without Customer is skipped at every seat and so ends with null.
			if (custmoer == null)
			{
				continue;
			}

			var routParam = new RoutineParam();

	        routParam.entryPoint = entryPoint;
	        routParam.sitStartTiming = sitStartTimiing;
	        routParam.sitTime = sitTime;
	        routParam.sitPoint = RevisionTurn(sitPoints[i]);
	        routParam.useMask = sitMask;
	        routParam.sleep = false;
	        routParam.minActionTime = minSitTime;
	        routParam.maxActionTime = maxSitTime;
	        routParam.facility = GetComponent<ProcessingFacilityManager>();


            // The seat is marked before returning, so the next caller cannot get the same seat.
            this.sits |= routParam.useMask;

            // お客さんにステートを設定
            return CreateParam(changeState, routParam);
        }

        return null;
    }

    public bool IsRamenShopClose()
    {
        // Without a ProcessingFacilityManager the shop counts as open.
        var facility = GetComponent<ProcessingFacilityManager>();
        if (facility != null)
        {
            if (facility.IsWrapping() || facility.IsBuilding)
            {
                return true;
            }
        }
        return false;
    }
}
