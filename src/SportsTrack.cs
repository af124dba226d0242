/*
 * Runs a sports-track decoration that admits characters at entry slots, records which slots are
 * taken in the bitmask used, and gives each character its own copy of that slot's route data.
 * IsUsable picks the first free slot within reach and clones that slot's RoutineParam. It shifts
 * the points by a per-slot z offset and a per-use offset, turns them into world space and marks
 * the slot taken; Finish later clears the bit and lowers the use count. Assign, Release and
 * GetPartner keep the charas array so paired runners can find each other, and SummonVisitor sends
 * nearby free cats to watch.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class SportsTrack : DecopartsManager {

    const int MAX_USE_COUNT = 3;
    bool m_IsBusy;
    /// <summary>
    /// Number of runners currently admitted. IsUsable multiplies baseOffset by it, so the second
    /// runner's points sit 0.012 further along z than the first and the third's 0.024, and Finish
    /// lowers it again.
    /// </summary>
    int m_UseCount;
    public List<Vector3>	m_EntryPoints;
    public List<Vector3>	m_ExitPoints;
    public Vector3	sitdownOffset;
    public float	sitdownTime;
    public Vector3	tumbleOffset;
    public float	tumbleTime;
    int index;
    /// <summary>
    /// Bitmask of taken entry slots, bit i for m_EntryPoints[i]. IsUsable sets it, and Finish
    /// clears it with the mask stored in the runner's RoutineParam.
    /// </summary>
    int used;

	[System.Serializable]
	public class Route : System.ICloneable {
		public Vector3		p;
		public bool			isFront;
		public bool			isRight;
		public bool			end;
		public bool			finish;
		public bool			jump;
		public bool			reversePoint;
		public bool			reverseSuccess;
		public bool			reverseLR;
		public float		charaRotate;
		public CharaAnime[]	anime;
        public float runningMinSpeed = 1;
        public float runningMaxSpeed = 1;
        public float tumbleRate = 0.5f;

		public object Clone() {
			return base.MemberwiseClone();
		}
	}

	[System.Serializable]
	public class RoutineParam : System.ICloneable {
		public List<Vector3>	goLandingPoints;
		public Vector3			landingPoint;
		public List<Vector3>	goTop3Points;
		public Vector3			top3Point;
		public List<Vector3>	goTop2Points;
		public Vector3			top2Point;
		public List<Vector3>	goTop1Points;
		public Vector3			top1Point;
		public List<Route>		runningPoints;
		public Vector3			exitPoint;
		public int				index;
		public int				useMask;

		/// <summary>
		/// Clones every Route so that moving p in the copy leaves the template's routes untouched.
		/// </summary>
		static Route[] RoutesClone(Route[] routes) {
			var result = new Route[routes.Length];
			for (int i = 0; i < result.Length; i++) {
				result[i] = (Route)routes[i].Clone();
			}
			return result;
		}

		static Vector3 PosClone(Vector3 pos) {
			return new Vector3(pos.x, pos.y, pos.z);
		}

		/// <summary>
		/// Gives the copy its own point lists and cloned Route objects, because IsUsable rewrites
		/// these positions in place. Sharing them would shift the template points again on every
		/// admission.
		/// </summary>
		public object Clone() {
			var result = (RoutineParam)this.MemberwiseClone();
			result.goLandingPoints = new List<Vector3>(this.goLandingPoints);
			result.landingPoint = PosClone(this.landingPoint);

			result.goTop3Points = new List<Vector3>(this.goTop3Points);
			result.top3Point = PosClone(this.top3Point);

			result.goTop2Points = new List<Vector3>(this.goTop2Points);
			result.top2Point = PosClone(this.top2Point);

			result.goTop1Points = new List<Vector3>(this.goTop1Points);
			result.top1Point = PosClone(this.top1Point);

			result.runningPoints = new List<Route>(RoutesClone(runningPoints.ToArray()));
			return result;
		}
	}

	public enum MoveState {
		GO_LANDING_POINT,
		WAIT_LANDING_POINT,

		GO_TOP_POINT_3,
		WAIT_TOP_POINT_3,

		GO_TOP_POINT_2,
		WAIT_TOP_POINT_2,

		GO_TOP_POINT_1,
		WAIT_TOP_POINT_1,

		SLIDING,

		FINISH,
		ABORT,
		WAIT_PARTNER,
	};

    [SerializeField]
    List<Vector3> m_VisitorPoints;
    [SerializeField]
    List<Vector3> m_VisitorStartPoints;
    [SerializeField]
    List<Vector3> m_VisitorExitPoints;
    public float	jumpSpeed = 2.56f * 2.8125f;
	public float	slideSpeed = 4.2f;
	public float	endParsent = 30;
	public float	waitTimeOnTop = 0.5f;
	public float	m_Speed = 0.12f;
	public float	reverseParsent = 100;
	public float	slideParsent = 85;
	public float	jumpPath1Parsent = 2.5f;
	public float	jumpPath2Parsent = 2.5f;
	public float	tumbleRate = 0.50f;


	/// <summary>
	/// Entry i is true while index i is handed out by getCatIndex. The list only grows until
	/// SetResetIsUsingIndex empties it.
	/// </summary>
	List<bool> isUsingIndex = new List<bool>();
	public UnityEngine.Vector3 baseOffset = new UnityEngine.Vector3(0, 0, 0.012f);
	public float waitActionInterval = 0.5f;
	public float maxWaitTime = 10.0f;

    /// <summary>
    /// Runner occupying each entry slot, indexed by RoutineParam.index. It is sized to
    /// m_EntryPoints in Awake, which must run before Assign, Release or GetPartner.
    /// </summary>
    private CharacterState_Decoparts_SportsTrack[]	charas;

    [SerializeField]
	public List<RoutineParam>	paramList;
    [SerializeField]
    float[] offsetOfEachChara = new float[3];

    [SerializeField]
	public new Renderer	renderer;
    [SerializeField]
	public GameObject	goalObject;
    [SerializeField]
	public Animation	decoAnimation;
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_SportsTrack;
	public bool Playing { get; private set; }

	public override Vector3[] GetEntryPoints() {
        return RevisionTurn(m_EntryPoints.ToArray());
	}

	public override bool IsBusy() {
		return used != 0;
	}

	public override bool IsAllBusy() {
		// With two params the full mask is (1 << 2) - 1 = 3, so both bits must be set.
		int all = (1 << paramList.Count) - 1;
		return (used & all) == all;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		return (used & (1 << entryPointIndex)) != 0;
	}

	public override bool IsPlayingAnimation() {
		return IsBusy();
	}

	protected override void Awake() {
		base.Awake();

		this.charas = new CharacterState_Decoparts_SportsTrack[m_EntryPoints.Count];
		used = 0;
		this.goalObject.SetActive(false);
	}

	/// <summary>
	/// Frees the runner's slot and empties its charas entry, clears Playing and lowers m_UseCount.
	/// It should be called once per admitted runner, since each call decrements the count.
	/// </summary>
	public void Finish(RoutineParam param) {
		used &= ~param.useMask;
		this.charas[param.index] = null;
		this.LeaveVisitor();
		m_UseCount--;
		m_IsBusy = false;
	}
	
	public void Assign(CharacterState_Decoparts_SportsTrack chara, RoutineParam param) {
		this.charas[param.index] = chara;
	}

	/// <summary>
	/// Clears the slot only if chara is still the one assigned there, so a late release cannot
	/// remove a newer runner.
	/// </summary>
	public void Release(CharacterState_Decoparts_SportsTrack chara, RoutineParam param) {
		int index = param.index;
		if (this.charas[index] == chara) {
			this.charas[index] = null;
		}
	}

	/// <summary>
	/// Pairs slot 0 with slot 1 and slot 1 with slot 0, and returns null while the other slot is
	/// empty.
	/// </summary>
	public CharacterState_Decoparts_SportsTrack GetPartner(RoutineParam param) {
		int myIndex = param.index;
		return this.charas[1 - myIndex];
	}

	/// <summary>
	/// Asks CatController for as many nearby free cats as there are start points, excluding the
	/// player. Each returned cat not already running here enters the visitor state with its points
	/// rotated by RevisionTurn. Only the start points are shuffled, so cat i gets a random start
	/// but the i-th action and exit point.
	/// </summary>
	public void SummonVisitor(Character player) {
        Playing = true;
        Character[] cats = CatController.GetNearFreeCat(transform.localPosition, m_VisitorStartPoints.Count, new Character[] { player });
        ArrayUtility_.Shuffle(m_VisitorStartPoints);
		for (int i = 0; i < cats.Length; i++) {
			var param = new SportsTrack.VisitorParam();
			param.m_Instance = this;
			param.m_Offset = RevisionTurn(m_VisitorStartPoints[i]);
			param.m_ActionPoint = RevisionTurn(m_VisitorPoints[i]);
			param.m_ExitPoint = RevisionTurn(m_VisitorExitPoints[i]);
			if (cats[i].State != CharacterState.Decoparts_SportsTrack) {
				cats[i].ChangeState(CharacterState.Decoparts_SportsTrackVisitor, param);
			}
		}
	}

	public void LeaveVisitor() {
		this.Playing = false;
	}

	public class VisitorParam {
		public SportsTrack m_Instance;
		public Vector3 m_Offset;
		public Vector3 m_ActionPoint;
		public Vector3 m_ExitPoint;
	}

	/// <summary>
	/// Admits chara at the first free slot whose rotated entry point lies within
	/// ENTRY_DISTANCE_LIMIT of the character's offset from the track. Returns null when no slot
	/// qualifies.
	/// </summary>
	protected override DecopartsManager.Param IsUsable(Character chara) {
		var diff = chara.transform.localPosition - transform.localPosition;
        for (int i = 0; i < m_EntryPoints.Count; i++) {
            var useFlag = 1 << i;
            if ((used & useFlag) != 0) {
				continue;
			}
            Vector3 entryPoint = RevisionTurn(m_EntryPoints[i]);
			if ((entryPoint - diff).sqrMagnitude > Decoparts.ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}

            // Works on a clone so the Inspector template keeps its local coordinates.
            RoutineParam param = (RoutineParam)paramList[i].Clone();
            // The per-slot z adjustment happens first, in local space, before the per-use offset
            // and TransformPoint.
            param.goLandingPoints = AdjustPosList(param.goLandingPoints, i);
            param.landingPoint = AdjustPos(param.landingPoint, i);
            param.goTop3Points = AdjustPosList(param.goTop3Points, i);
            param.top3Point = AdjustPos(param.top3Point, i);
            param.top2Point = AdjustPos(param.top2Point, i);
            param.goTop1Points = AdjustPosList(param.goTop1Points, i);
            param.top1Point = AdjustPos(param.top1Point, i);
            _NormalizePositions(param.goLandingPoints);
            // Vector3 is a struct, so the single points are assigned back after transforming.
            param.landingPoint = TransformPoint(param.landingPoint + baseOffset * m_UseCount);
            _NormalizePositions(param.goTop3Points);
            param.top3Point = TransformPoint(param.top3Point + baseOffset * m_UseCount);
            _NormalizePositions(param.goTop2Points);
            param.top2Point = TransformPoint(param.top2Point + baseOffset * m_UseCount);
            _NormalizePositions(param.goTop1Points);
            param.top1Point = TransformPoint(param.top1Point + baseOffset * m_UseCount);
            // ToArray copies only references, so transforming the array's Route objects also
            // updates the cloned routes held in param.runningPoints.
            _NormalizeRoutes(param.runningPoints.ToArray());
            // The exit point gets neither the per-slot nor the per-use offset.
            param.exitPoint = TransformPoint(m_ExitPoints[i]);
            // Raised only after the offsets are applied, so the first runner's points use a factor
            // of 0.
            m_UseCount++;
            param.index = i;
			param.useMask = useFlag;
			used |= useFlag;
			return CreateParam(changeState, param);
        }

        return null;
	}

    /// <summary>
    /// Adds the per-use offset to each route point and converts it with TransformPoint, writing
    /// into the Route objects themselves, which is why callers pass clones.
    /// </summary>
    void _NormalizeRoutes(Route[] routes)
    {
        for (int i = 0; i < routes.Length; ++i)
        {
            routes[i].p = TransformPoint(routes[i].p + baseOffset * m_UseCount);
        }
    }

    void _NormalizePositions(Vector3 pos)
    {
    	pos = TransformPoint(pos + baseOffset * m_UseCount);
    }

    /// <summary>
    /// Replaces each element in turn, because a Vector3 read through the list indexer is a copy and
    /// can't be changed in place.
    /// </summary>
    void _NormalizePositions(List<Vector3> poses)
    {
        for (int i = 0; i < poses.Count; ++i)
        {
            poses[i] = TransformPoint(poses[i] + baseOffset * m_UseCount);
        }
    }

    /// <summary>
    /// With offsetOfEachChara {0, 0.05, 0.1}, index 1 gives z + 0.05, and an index of 3 or more
    /// adds nothing.
    /// </summary>
    Vector3 AdjustPos(Vector3 pos, int index)
    {
        float adjustZ = 0;

        if (index < offsetOfEachChara.Length)
        {
            adjustZ = offsetOfEachChara.ElementAtOrDefault(index);
        }

        pos.z = pos.z + adjustZ;

        return pos;
    }

    /// <summary>
    /// Builds a new list, leaving posList unchanged.
    /// </summary>
    List<Vector3> AdjustPosList(List<Vector3> posList, int index)
    {
        var ret = new List<Vector3>();

        foreach (var pos in posList)
        {
            ret.Add(AdjustPos(pos, index));
        }

        return ret;
    }

    /// <summary>
    /// Returns the lowest index marked false and marks it true, or appends a new true entry when
    /// all are in use. With {true, false, true} it returns 1, and with {true, true} it returns 2.
    /// </summary>
    public int getCatIndex()
    {
        int reIndex = -1;
        int len = isUsingIndex.Count;
        for (int i = 0; i < len; ++i)
        {
            if (!isUsingIndex[i])
            {
                isUsingIndex[i] = true;
                reIndex = i;
                break;
            }
        }
        if (reIndex < 0)
        {
            isUsingIndex.Add(true);
            reIndex = isUsingIndex.Count - 1;
        }
        return reIndex;
    }

    public void SetResetIsUsingIndex()
    {
        isUsingIndex.Clear();
    }
    public void SetNotUsingIndex(int index)
    {
        // Out-of-range indices are ignored.
        if (index < isUsingIndex.Count)
        {
            isUsingIndex[index] = false;
        }
    }

    /// <summary>
    /// Skips both the spawn and the ripple sound while the track's renderer is off screen.
    /// Otherwise it places a copy of particle under the track at world position pos.
    /// </summary>
    public void CreateParticle(GameObject particle, Vector3 pos)
    {
        if(!renderer.isVisible)
        {
            return;
        }
        GameObject obj = GameObject.Instantiate(particle);
        obj.SetParent(transform);
        obj.transform.position = pos;
        Vector3 v = obj.transform.localPosition;
        obj.transform.localPosition = v;
        obj.SetActive(true);
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple);
    }

    /// <summary>
    /// Plays the end clip when end is true and the begin clip otherwise.
    /// </summary>
    public void PlayGoalTapeAnimation(bool end)
    {
        if(end)
        {
            this.decoAnimation.Play("SportsTrack_GoalTape_End");
        }
        else
        {
            this.decoAnimation.Play("SportsTrack_GoalTape_Begin");
        }
    }
}
