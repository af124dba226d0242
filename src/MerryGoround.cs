using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The merry-go-round: horses (MerryGoroundHorse, child objects) go round the ride's centre. Cats
/// that come to an entry point get a horse (Assign), walk to it and climb on; a while after the
/// first one is on, boarding closes and, once every rider is on, the ride turns for runTime, to
/// its music, and then tells the riders to get off (GetOff). When all have left it takes riders
/// again. Points are in the ride's own space.
/// </summary>
public class MerryGoround : DecopartsManager
{
	public class RoutineParam
	{
		public MerryGoroundHorse horse;
	}

	private enum State
	{
		ACCEPT,
		RUN,
		WAIT_EMPTY,
	}

	private const float WAIT_START_TIME = 5f;

	[SerializeField] public Vector3[] entryPoints = new Vector3[0];
	[SerializeField] public Vector3[] exitPoints = new Vector3[0];
	/// <summary>Where a rider sits on its horse, and jumps off from.</summary>
	[SerializeField] public Vector3 situpOffset = new Vector3(0f, 0.4f, 0f);
	[SerializeField] public float radius = 1.5f;
	[SerializeField] public Quaternion eyeRotate = Quaternion.identity;
	[SerializeField] public Vector3 positionScale = Vector3.one;
	[SerializeField] public Vector3 rotateCenter;
	/// <summary>Turning speed, degrees a second.</summary>
	[SerializeField] private float rotateVelocity = 30f;
	[SerializeField] private float minRunTime = 10f;
	[SerializeField] private float maxRunTime = 20f;

	private MerryGoroundHorse[] horses = new MerryGoroundHorse[0];
	private State state = State.ACCEPT;
	private float angle;
	private float timer;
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
		return IsBusy() || System.Array.TrueForAll(horses, h => h.Rider != null);
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return IsAllBusy();
	}

	/// <summary>True while the ride turns.</summary>
	public override bool IsPlayingAnimation()
	{
		return state == State.RUN;
	}

	public override bool IsAnimationEnable()
	{
		return System.Array.TrueForAll(horses, h => h.Rider == null);
	}

	protected override void Awake()
	{
		base.Awake();
		horses = GetComponentsInChildren<MerryGoroundHorse>(true);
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
				return CreateParam(CharacterState.Decoparts_MerryGoround, null);
			}
		}
		return null;
	}

	/// <summary>Gives the rider a free horse; null when the ride takes nobody now.</summary>
	public RoutineParam Assign(CharacterState_Decoparts_MerryGoround chara)
	{
		if (IsBusy())
		{
			return null;
		}
		List<MerryGoroundHorse> free = new List<MerryGoroundHorse>(System.Array.FindAll(horses, h => h.Rider == null));
		if (free.Count == 0)
		{
			return null;
		}
		RoutineParam param = new RoutineParam();
		param.horse = free[Random.Range(0, free.Count)];
		param.horse.Rider = chara;
		return param;
	}

	public void Release(CharacterState_Decoparts_MerryGoround chara)
	{
		foreach (MerryGoroundHorse horse in horses)
		{
			if (horse.Rider == chara)
			{
				horse.Rider = null;
			}
		}
	}

	/// <summary>To the foot of the horse, in map space.</summary>
	public MovePath GetGetOnPath(MerryGoroundHorse horse)
	{
		MovePath path = new MovePath();
		path.points = new MovePath.Point[]
		{
			new MovePath.Point(transform.localPosition + horse.transform.localPosition, MovePath.Type.Walk),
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
			angle = (angle + rotateVelocity * dt) % 360f;
			timer -= dt;
			if (timer <= 0f)
			{
				StopBGM();
				foreach (MerryGoroundHorse horse in horses)
				{
					if (horse.Rider != null)
					{
						horse.Rider.GetOff();
					}
				}
				state = State.WAIT_EMPTY;
			}
			break;
		case State.WAIT_EMPTY:
			if (System.Array.TrueForAll(horses, h => h.Rider == null))
			{
				closed = false;
				state = State.ACCEPT;
			}
			break;
		}
		foreach (MerryGoroundHorse horse in horses)
		{
			horse.UpdateTransform(angle);
		}
	}

	void _UpdateAccept(float dt)
	{
		if (!System.Array.Exists(horses, h => h.Rider != null && h.Rider.DoesGetOn))
		{
			timer = WAIT_START_TIME;
			closed = false;
			return;
		}
		timer -= dt;
		if (timer > 0f && !System.Array.TrueForAll(horses, h => h.Rider != null))
		{
			return;
		}
		closed = true;
		// Starts once every rider is on.
		if (System.Array.Exists(horses, h => h.Rider != null && !h.Rider.DoesGetOn))
		{
			return;
		}
		PlayBGM(true);
		timer = Random.Range(minRunTime, maxRunTime);
		state = State.RUN;
	}
}
