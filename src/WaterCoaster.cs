/*
 * Runs a water coaster deco part that enters and queues characters through a QueueSystem component
 * and carries rides in LogBoat children. AcceptableFromQueue admits one rider at a time and closes
 * the acceptable gate until Finish or CanRide reopens it and clears that rider's bit in m_Used.
 * Assign builds a per-rider RoutineParam by cloning the serialized template, converting its points
 * with TransformPoint and pairing it with a random boat that still has a seat. SetLogBoat forwards
 * each Route to that boat, and ReleaseBoat frees and resets it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WaterCoaster : DecopartsManager
{
	[Serializable]
	public class Route : ICloneable
	{
		public Vector3 position;

		public Vector3 sitOffset;

		public CharaAnime[] animes;

		public int spriteIndex;

		public int barSpriteIndex;

		public bool isFront;

		public bool isRight;

		public bool isTurn;

		public bool isBarEnable;

		public bool isSplash;

		public bool isEnd;

		public bool isAnimation;

		public bool isCatVoice;

		public bool isRattle;

		public bool isStart;

		public float slideSpeed;

		public float charaRotate;

		public float boatRotate;

		public object Clone()
		{
			return MemberwiseClone();
		}
	}

	[Serializable]
	public class RoutineParam : ICloneable
	{
		public Vector3 entryPoint;

		public Vector3 ridePoint;

		public Vector3 exitPoint;

		public List<Route> slidingPoints;

		public LogBoat boat;

		public int useMask;

		private static Route[] RoutesClone(Route[] routes)
		{
			Route[] clones = new Route[routes.Length];
			for (int i = 0; i < clones.Length; i++)
			{
				clones[i] = (Route)routes[i].Clone();
			}
			return clones;
		}

		private static Vector3 PosClone(Vector3 pos)
		{
			return new Vector3(pos.x, pos.y, pos.z);
		}

		/// <summary>
		/// Copies the Route list and every Route in it, so per-rider position rewrites in
		/// _NormalizeRoutes stay off the serialized template. The boat reference is still shared.
		/// </summary>
		public object Clone()
		{
			RoutineParam routineParam = (RoutineParam)MemberwiseClone();
			routineParam.entryPoint = PosClone(entryPoint);
			routineParam.ridePoint = PosClone(ridePoint);
			routineParam.exitPoint = PosClone(exitPoint);
			routineParam.slidingPoints = new List<Route>(RoutesClone(slidingPoints.ToArray()));
			return routineParam;
		}
	}

	public enum MoveState
	{
		GO_RIDING_POINT = 0,
		RIDING = 1,
		FINISH = 2,
		ABORT = 3
	}

	[SerializeField]
	private Vector3[] m_EntryPoints;

	[SerializeField]
	private Vector3[] m_RidePoints;

	[SerializeField]
	private Vector3[] m_ExitPoints;

	[SerializeField]
	private Vector3[] m_SprayEmitPoints;

	[SerializeField]
	private GameObject m_SprayParticle;

	[SerializeField]
	public GameObject[] logBoatParents;

	[SerializeField]
	public GameObject splashParent;

	[SerializeField]
	public int defaultSpriteNum;

	[SerializeField]
	public RoutineParam param;

	private QueueSystem queue;

	private int m_Used;

	private LogBoat[] logBoats;

	private Vector3 defaultLogBoatPos;

	private Animation splashAnimation;

	private bool acceptable = true;

	public override Vector3[] GetEntryPoints()
	{
		return queue.GetEntryPoints();
	}

	/// <summary>
	/// Always reports free; admission is decided through the queue and AcceptableFromQueue instead.
	/// </summary>
	public override bool IsBusy()
	{
		return false;
	}

	public override bool IsAllBusy()
	{
		return false;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return queue.IsBusyByEntryPoint(entryPointIndex);
	}

	public override bool UsedQueueSystem()
	{
		return true;
	}

	protected override Param IsUsable(Character chara)
	{
		return queue.IsUsable(chara);
	}

	public override bool AcceptableFromQueue()
	{
		// Admits only when the gate is open, no rider bit is set and some boat has a seat. A true
		// result closes the gate, so later calls return false until Finish or CanRide.
		bool result = acceptable && !_Full() && _FreeBoat();
		if (result)
		{
			acceptable = false;
		}
		return result;
	}

	public override bool IsPlayingAnimation()
	{
		return _Full();
	}

	public void Finish(int useMask)
	{
		acceptable = true;
		m_Used &= ~useMask;
	}

	public void SetLogBoat(RoutineParam param, Route route)
	{
		param.boat.UpdateTransform(route);
	}

	public void PlayLogAnimations(LogBoat boat)
	{
		boat.PlayLogAnimations();
	}

	public void PlaySplashAnimation()
	{
		// Does nothing when no splash object is set or the animation is already playing, so
		// repeated calls do not restart it.
		if (!(splashParent == null) && !splashAnimation.isPlaying)
		{
			splashParent.SetActive(true);
			splashAnimation.Play();
		}
	}

	public void StopSplashAnimation()
	{
		if (!(splashParent == null) && splashAnimation.isPlaying)
		{
			splashAnimation.Stop();
			splashParent.SetActive(false);
		}
	}

	public void ResetBoat()
	{
		for (int i = 0; i < logBoatParents.Length; i++)
		{
			// Every boat parent moves back to the position the first parent had at Awake.
			logBoatParents[i].transform.localPosition = defaultLogBoatPos;
		}
	}

	public void PlaySpray()
	{
		if (!(m_SprayParticle == null))
		{
			for (int i = 0; i < m_SprayEmitPoints.Length; i++)
			{
				// Creates one particle object per emit point, parented to this part and placed at
				// the turned local point. Nothing in this class destroys them.
				GameObject gameObject = Instantiate(m_SprayParticle);
				gameObject.transform.parent = base.transform;
				gameObject.transform.localPosition = RevisionTurn(m_SprayEmitPoints[i]);
			}
		}
	}

	public void CanRide(int useMask)
	{
		acceptable = true;
		m_Used &= ~useMask;
	}

	public void ReleaseBoat(RoutineParam param)
	{
		param.boat.Release();
		param.boat.ResetBoatParams();
	}

	private bool _Full()
	{
		return m_Used != 0;
	}

	private bool _FreeBoat()
	{
		// True when at least one boat still has a free seat.
		return logBoats.Where((LogBoat tmp) => !tmp.Full).ToArray().Length != 0;
	}

	protected override void Awake()
	{
		base.Awake();
		acceptable = true;
		queue = GetComponent<QueueSystem>();
		logBoats = GetComponentsInChildren<LogBoat>();
		if (splashParent != null)
		{
			splashAnimation = splashParent.GetComponent<Animation>();
		}
		// Needs at least one boat parent; that parent's starting position becomes the reset
		// position for all of them.
		defaultLogBoatPos = logBoatParents[0].transform.localPosition;
	}

	public RoutineParam Assign(Character chara)
	{
		for (int i = 0; i < m_EntryPoints.Length; i++)
		{
			Vector3 entryPoint = m_EntryPoints[i];
			Vector3 ridePoint = m_RidePoints[i];
			Vector3 exitPoint = m_ExitPoints[i];
			// Entry indices are tried in order, and each index's bit is set before boats are
			// checked. Every index sees the same boat list, so when no boat is free the loop ends
			// and null is returned.
			int bit = 1 << i;
			m_Used |= bit;
			LogBoat[] freeBoats = logBoats.Where((LogBoat tmp) => !tmp.Full).ToArray();
			if (freeBoats.Length == 0)
			{
				continue;
			}
			RoutineParam routineParam = (RoutineParam)param.Clone();
			// The chosen boat takes its single seat through Assign, so _FreeBoat and later Assign
			// calls no longer offer it.
			LogBoat logBoat = ArrayUtility_.RandomElement(freeBoats);
			logBoat.Assign(param);
			routineParam.entryPoint = TransformPoint(entryPoint);
			routineParam.ridePoint = TransformPoint(ridePoint);
			routineParam.exitPoint = TransformPoint(exitPoint);
			// Positions are converted in place on the cloned Route objects, which the ToArray copy
			// shares with the clone's list.
			_NormalizeRoutes(routineParam.slidingPoints.ToArray());
			routineParam.boat = logBoat;
			// Only this entry's bit is handed back, and Finish or CanRide clears exactly that bit.
			routineParam.useMask = bit;
			return routineParam;
		}
		return null;
	}

	private void _NormalizeRoutes(Route[] routes)
	{
		for (int i = 0; i < routes.Length; i++)
		{
			routes[i].position = TransformPoint(routes[i].position);
		}
	}

	private void _NormalizePositions(Vector3 pos)
	{
		pos = TransformPoint(pos);
	}
}
