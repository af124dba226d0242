using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A ride of one or more cars (paradeCars, child objects) that cats board at the entry points.
/// READY: cats claim a seat (IsUsable), walk to it and sit (SetSitDown); DEPARTURE_WAIT seconds
/// after the first one sits, boarding closes (lockFlag) and, once every claimed seat is taken, the
/// cars drive one lap round a square of gridSize cells, animeTime a cell (MOVE). Back at the start
/// the parade is FINISH until every rider has left (Finish), then READY again.
/// </summary>
public class ParadeBase : DecopartsManager
{
	public enum State
	{
		READY,
		MOVE,
		FINISH,
	}

	public class RoutineParam
	{
		public GameObject catObj;
		public int index;
		public int useFlag;
		public Vector3 entryPoint;
		public Vector3 actionPoint;
	}

	private const float DEPARTURE_WAIT = 3f;

	[SerializeField]
	public ParadeCarBase[] paradeCars = new ParadeCarBase[0];
	[SerializeField]
	public Vector3[] entryPoints = new Vector3[0];
	/// <summary>Where a cat steps onto its car, one per entry point.</summary>
	[SerializeField]
	public Vector3[] actionPoints = new Vector3[0];

	protected State state = State.READY;
	/// <summary>Bits of the entry points (seats) claimed.</summary>
	protected int used;
	/// <summary>Boarding is closed.</summary>
	protected bool lockFlag;
	protected CharacterState characterState = CharacterState.Decoparts_ParadeCommon;

	private int m_GridSize = 1;
	private float m_AnimeTime = 1f;
	private int m_SitDown;
	private float m_DepartureTimer;
	private bool m_CarsParked;

	protected void SetGridSize(long size)
	{
		m_GridSize = (int)size;
	}

	protected void SetAnimeTime(float time)
	{
		m_AnimeTime = time;
	}

	protected void SetCharacterState(CharacterState state)
	{
		characterState = state;
	}

	/// <summary>Corrects a seat offset for the way the car faces.</summary>
	protected virtual Vector3 GetCarsPosition(ParadeCarBase parade, Vector3 pos)
	{
		return pos;
	}

	public bool IsState(State state)
	{
		return this.state == state;
	}

	#region DecopartsManager

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return state != State.READY || lockFlag;
	}

	public override bool IsAllBusy()
	{
		return IsBusy() || used == (1 << entryPoints.Length) - 1;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return IsBusy() || (used & (1 << entryPointIndex)) != 0;
	}

	public override bool IsPlayingAnimation()
	{
		return state == State.MOVE;
	}

	protected override Param IsUsable(Character chara)
	{
		if (lockFlag || state != State.READY)
		{
			return null;
		}
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < entryPoints.Length; i++)
		{
			int useFlag = 1 << i;
			if ((used & useFlag) != 0 || GetRideCar(i) == null)
			{
				continue;
			}
			if ((RevisionTurn(entryPoints[i]) - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			used |= useFlag;
			RoutineParam param = new RoutineParam();
			param.catObj = chara.gameObject;
			param.index = i;
			param.useFlag = useFlag;
			param.entryPoint = TransformPoint(entryPoints[i]);
			param.actionPoint = TransformPoint(actionPoints[i]);
			return CreateParam(characterState, param);
		}
		return null;
	}

	protected override void Update()
	{
		base.Update();
		if (!m_CarsParked)
		{
			m_CarsParked = true;
			_ParkCars();
		}
		switch (state)
		{
		case State.READY:
			_UpdateReady();
			break;
		case State.MOVE:
			_UpdateMove();
			break;
		}
	}

	protected override void OnChangePosition()
	{
		_Reset();
	}

	protected override void OnChangeTurn()
	{
		_Reset();
		_ParkCars();
	}

	#endregion

	#region riders

	/// <summary>The seat of this number and its car; null when no car holds it.</summary>
	public ParadeCarBase.RideCharacter GetRideCar(int index)
	{
		foreach (ParadeCarBase car in paradeCars)
		{
			ParadeCarBase.RideCharacter ride = car.GetRideCharacter(index);
			if (ride != null)
			{
				return ride;
			}
		}
		return null;
	}

	/// <summary>Where the rider of this seat is, in map space.</summary>
	public Vector3 UpdatePosition(GameObject chara, int index)
	{
		ParadeCarBase.RideCharacter ride = GetRideCar(index);
		if (ride == null || ride.posIndex >= ride.car.drarivanPos.Length)
		{
			return chara.transform.localPosition;
		}
		Vector3 seat = GetCarsPosition(ride.car, ride.car.drarivanPos[ride.posIndex]);
		return transform.localPosition + ride.car.transform.localPosition + seat;
	}

	public void SetSitDown(int index, bool setting, Character chara)
	{
		ParadeCarBase.RideCharacter ride = GetRideCar(index);
		if (ride == null)
		{
			return;
		}
		if (setting && !ride.sitDown)
		{
			m_SitDown++;
		}
		else if (!setting && ride.sitDown)
		{
			m_SitDown--;
		}
		ride.sitDown = setting;
		ride.chara = setting ? chara : null;
	}

	/// <summary>A rider leaves before the end: the parade ends for everyone.</summary>
	public void ReqFinish()
	{
		if (state != State.READY || lockFlag)
		{
			state = State.FINISH;
		}
	}

	/// <summary>The rider of these seat bits has left.</summary>
	public void Finish(int useFlag)
	{
		used &= ~useFlag;
		for (int i = 0; i < entryPoints.Length; i++)
		{
			if ((useFlag & (1 << i)) != 0)
			{
				SetSitDown(i, false, null);
			}
		}
		if (used == 0 && (state == State.FINISH || lockFlag))
		{
			_Reset();
		}
	}

	#endregion

	void _UpdateReady()
	{
		if (m_SitDown == 0)
		{
			m_DepartureTimer = DEPARTURE_WAIT;
			return;
		}
		if (!lockFlag)
		{
			m_DepartureTimer -= Time.deltaTime;
			if (m_DepartureTimer > 0f && used != (1 << entryPoints.Length) - 1)
			{
				return;
			}
			lockFlag = true;
		}
		// Leaves once every claimed seat is taken.
		for (int i = 0; i < entryPoints.Length; i++)
		{
			ParadeCarBase.RideCharacter ride = GetRideCar(i);
			if ((used & (1 << i)) != 0 && ride != null && !ride.sitDown)
			{
				return;
			}
		}
		_Departure();
	}

	void _Departure()
	{
		state = State.MOVE;
		List<Vector3> legs = _GetLap();
		foreach (ParadeCarBase car in paradeCars)
		{
			List<Vector3> route = new List<Vector3>();
			Vector3 pos = car.transform.localPosition;
			route.Add(pos);
			foreach (Vector3 leg in legs)
			{
				pos += leg;
				route.Add(pos);
			}
			car.StartMove(route, m_AnimeTime);
		}
	}

	void _UpdateMove()
	{
		foreach (ParadeCarBase car in paradeCars)
		{
			if (!car.IsState(ParadeCarBase.STATE.MOVE_COMPLETE))
			{
				return;
			}
		}
		state = State.FINISH;
	}

	/// <summary>
	/// The cell steps of one lap: first the way the cars face at rest (front left, or front right
	/// when turned), then round the square back to the start.
	/// </summary>
	List<Vector3> _GetLap()
	{
		Vector2Int coord = objManager != null ? objManager.m_Coord : Vector2Int.zero;
		Vector3 origin = MapController.sInstance.GetPositionByCoord(coord);
		Vector3 ex = MapController.sInstance.GetPositionByCoord(coord + new Vector2Int(1, 0)) - origin;
		Vector3 ey = MapController.sInstance.GetPositionByCoord(coord + new Vector2Int(0, 1)) - origin;
		Vector3[] steps = new Vector3[] { ex, ey, -ex, -ey };
		// Sorted round the screen: front left, back left, back right, front right.
		Vector3[] order = new Vector3[4];
		foreach (Vector3 step in steps)
		{
			int i = step.y < 0f ? (step.x < 0f ? 0 : 3) : (step.x < 0f ? 1 : 2);
			order[i] = step;
		}
		if (IsTurned())
		{
			order = new Vector3[] { order[3], order[2], order[1], order[0] };
		}
		List<Vector3> legs = new List<Vector3>();
		foreach (Vector3 step in order)
		{
			for (int n = 0; n < m_GridSize; n++)
			{
				legs.Add(step);
			}
		}
		return legs;
	}

	void _ParkCars()
	{
		foreach (ParadeCarBase car in paradeCars)
		{
			if (!car.IsMoving())
			{
				car.Park(IsTurned() ? Character.DIRECTION.Right : Character.DIRECTION.Left);
			}
		}
	}

	void _Reset()
	{
		foreach (ParadeCarBase car in paradeCars)
		{
			car.ClearBase();
		}
		if (used != 0)
		{
			// Riders still on board see the end and leave.
			state = State.FINISH;
			lockFlag = true;
			return;
		}
		state = State.READY;
		lockFlag = false;
		m_SitDown = 0;
	}
}
