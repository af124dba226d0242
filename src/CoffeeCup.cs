using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The coffee cups: cups (Cup, grandchild objects) go round the ride's centre, each spinning on
/// its own. Cats that come to an entry point get a seat (Assign), walk to their cup and climb in;
/// a while after the first one is in, boarding closes and, once every rider is in, the ride speeds
/// up, turns for runTime, slows down and tells the riders to get off (GetOff). When all have left,
/// the cups draw new seats and it takes riders again.
/// Points are in the ride's own space (entryPoints, exitPoints) or map space (RoutineParam).
/// </summary>
public class CoffeeCup : DecopartsManager
{
	/// <summary>The pictures of a cup seen from one angle (defs sorted by angle).</summary>
	[System.Serializable]
	public class ImageDef
	{
		public float angle;
		public string[] imageName;
		public Vector3[] position;
		public bool turned;
		public Vector3 charaOffset;
		public CharaAnime charaAnime = CharaAnime.SitSide_WithoutTail;
	}

	public class RoutineParam
	{
		public Cup cup;
		public int sitIndex;
		public float sitAngleOffset;
		/// <summary>Where the cat came in, in map space.</summary>
		public Vector3 entryPoint;
	}

	private enum State
	{
		ACCEPT,
		RUN,
		STOP,
		WAIT_EMPTY,
	}

	private const float WAIT_START_TIME = 5f;
	private const float ACCEL_TIME = 2f;

	[SerializeField] public Vector3[] entryPoints = new Vector3[0];
	[SerializeField] public Vector3[] exitPoints = new Vector3[0];
	/// <summary>Spinning speeds a cup may get, degrees a second.</summary>
	[SerializeField] public float[] CupVelocity = new float[] { 30f, 60f, 120f };
	/// <summary>Chance in percent that a slow cup lets its riders shake hands.</summary>
	[SerializeField] public int handShakePersent1 = 50;
	/// <summary>Chance in percent that a rider shakes hands when it may.</summary>
	[SerializeField] public int handShakePersent2 = 50;
	[SerializeField] public float cupMoveRadius = 1.5f;
	[SerializeField] public ImageDef[] defs = new ImageDef[0];
	[SerializeField] public Vector3 cupCenterOffset;
	[SerializeField] public Quaternion eyeRotate = Quaternion.identity;
	[SerializeField] public Vector3 charaSitOffset;
	[SerializeField] public Vector3 charaPositionScale = Vector3.one;
	[SerializeField] public Vector3 charaPositonOffset;
	[SerializeField] public Vector3 cupPositionScale = Vector3.one;
	[SerializeField] public Vector3 rotateCenter;
	[SerializeField] public Vector3 cupOffset;
	[SerializeField] public float charaScaleInCup = 1f;
	/// <summary>Turning speed of the whole ride, degrees a second.</summary>
	[SerializeField] private float rotateVelocity = 30f;
	[SerializeField] private float minRunTime = 10f;
	[SerializeField] private float maxRunTime = 20f;

	/// <summary>How fast the ride turns now, 0 (stopped) to 1.</summary>
	public float VelocityPersent { get; private set; }

	private Cup[] cups = new Cup[0];
	private State state = State.ACCEPT;
	private Dictionary<RoutineParam, CharacterState_Decoparts_CoffeeCup> riders = new Dictionary<RoutineParam, CharacterState_Decoparts_CoffeeCup>();
	private float angle;
	private float timer;
	/// <summary>Boarding is over for this round.</summary>
	private bool closed;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return state != State.ACCEPT || closed;
	}

	public override bool IsAllBusy()
	{
		return IsBusy() || System.Array.TrueForAll(cups, r => r.Full);
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return IsAllBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return VelocityPersent > 0f;
	}

	public override bool IsAnimationEnable()
	{
		return riders.Count == 0;
	}

	protected override void Awake()
	{
		base.Awake();
		cups = GetComponentsInChildren<Cup>(true);
	}

	void Start()
	{
		foreach (Cup cup in cups)
		{
			cup.ResetSitParam();
		}
	}

	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			return null;
		}
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		foreach (Vector3 entryPoint in entryPoints)
		{
			if ((RevisionTurn(entryPoint) - charaPos).sqrMagnitude <= ENTRY_DISTANCE_LIMIT_SQR)
			{
				return CreateParam(CharacterState.Decoparts_CoffeeCup, null);
			}
		}
		return null;
	}

	/// <summary>Gives the rider a free seat on a random cup; null when the ride takes nobody now.</summary>
	public RoutineParam Assign(CharacterState_Decoparts_CoffeeCup chara)
	{
		if (IsBusy())
		{
			return null;
		}
		List<Cup> free = new List<Cup>(System.Array.FindAll(cups, r => !r.Full));
		if (free.Count == 0)
		{
			return null;
		}
		RoutineParam param = new RoutineParam();
		free[Random.Range(0, free.Count)].Assign(param);
		Vector3 charaPos = InverseTransformPoint(chara.character.transform.localPosition);
		param.entryPoint = TransformPoint(Util.GetNearPoint(charaPos, entryPoints));
		riders[param] = chara;
		return param;
	}

	public void Release(RoutineParam param)
	{
		if (param.cup != null)
		{
			param.cup.Release(param);
		}
		riders.Remove(param);
	}

	/// <summary>From the entry point to the cup, in map space.</summary>
	public MovePath GetGetOnPath(RoutineParam param)
	{
		MovePath path = new MovePath();
		path.points = new MovePath.Point[]
		{
			new MovePath.Point(param.entryPoint, MovePath.Type.Walk),
			new MovePath.Point(transform.localPosition + param.cup.GetSitPoint(param), MovePath.Type.Walk),
		};
		return path;
	}

	/// <summary>From beside the cup to the nearest exit point, in map space.</summary>
	public MovePath GetGetOffPath(RoutineParam param)
	{
		Vector3 start = transform.localPosition + param.cup.GetSitPoint(param);
		Vector3 exit = TransformPoint(Util.GetNearPoint(InverseTransformPoint(start), exitPoints));
		MovePath path = new MovePath();
		path.points = new MovePath.Point[]
		{
			new MovePath.Point(start, MovePath.Type.Walk),
			new MovePath.Point(exit, MovePath.Type.Walk),
		};
		return path;
	}

	protected override void Update()
	{
		base.Update();
		float dt = Time.deltaTime;
		switch (state)
		{
		case State.ACCEPT:
			_UpdateAccept(dt);
			break;
		case State.RUN:
			VelocityPersent = Mathf.Min(1f, VelocityPersent + dt / ACCEL_TIME);
			timer -= dt;
			if (timer <= 0f)
			{
				state = State.STOP;
			}
			break;
		case State.STOP:
			VelocityPersent = Mathf.Max(0f, VelocityPersent - dt / ACCEL_TIME);
			if (VelocityPersent <= 0f)
			{
				foreach (Cup cup in cups)
				{
					cup.StopWork();
				}
				foreach (CharacterState_Decoparts_CoffeeCup rider in new List<CharacterState_Decoparts_CoffeeCup>(riders.Values))
				{
					rider.GetOff();
				}
				state = State.WAIT_EMPTY;
			}
			break;
		case State.WAIT_EMPTY:
			if (riders.Count == 0)
			{
				foreach (Cup cup in cups)
				{
					cup.ResetSitParam();
				}
				closed = false;
				state = State.ACCEPT;
			}
			break;
		}
		angle = (angle + rotateVelocity * VelocityPersent * dt + 360f) % 360f;
		foreach (Cup cup in cups)
		{
			cup.UpdateTransform(angle);
		}
	}

	void _UpdateAccept(float dt)
	{
		if (!_AnyRider(true))
		{
			timer = WAIT_START_TIME;
			closed = false;
			return;
		}
		timer -= dt;
		if (timer > 0f && !System.Array.TrueForAll(cups, r => r.Full))
		{
			return;
		}
		closed = true;
		// Starts once every rider is on.
		if (_AnyRider(false))
		{
			return;
		}
		foreach (Cup cup in cups)
		{
			cup.StartWork();
		}
		timer = Random.Range(minRunTime, maxRunTime);
		state = State.RUN;
	}

	bool _AnyRider(bool getOn)
	{
		foreach (CharacterState_Decoparts_CoffeeCup rider in riders.Values)
		{
			if (rider.DoesGetOn == getOn)
			{
				return true;
			}
		}
		return false;
	}
}
