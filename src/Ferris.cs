/*
 * Runs the wheel from two loops that share state. Update turns the wheel and refreshes the rider
 * flags every frame. The Routine coroutine, started in Start once FerrisView has handed over the
 * gondolas, sets currentWaitInfo and the acceptable flag. Accept and IsBusy read those two fields,
 * so a cat can join only while Routine is gathering riders. Riders stay in waitChara from Accept
 * until every one has reported its boarding done, and CancelGetOn removes a rider early.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Ferris wheel (FerrisView draws it, FerrisGondola holds the riders). It runs a loop: pick a wait
/// layout, gather the cats that came to the entry points, wait for an empty gondola at the
/// boarding angle, board them all, then repeat. Riders get off at the get-off angle after the laps
/// their gondola was given.
/// </summary>
public class Ferris : DecopartsManager
{
	[System.Serializable]
	public class WaitInfo
	{
		public int ratio;
		public Vector3[] points;
	}

	public enum ActionType
	{
		Glad,
		Turn,
		Move,
		Sit,
	}

	[System.Serializable]
	public class Action
	{
		public int ratio;
		public ActionType type;
	}

	public class RoutineParam
	{
		public Vector3 entryPoint;
	}

	[System.Serializable]
	public class ExitInfo
	{
		public bool front;
		public bool left;
		public int minAngle;
		public int maxAngle;
		public Vector3[] exitPoints;
	}

	[SerializeField] public Vector3[] entryPoints = new Vector3[0];
	[SerializeField] public Vector3[] pointsOnGondora;
	[SerializeField] public Character.DIRECTION[] sitDirection;
	public float waitActionInterval = 1.5f;
	public int minWaitTime = 3;
	public int maxWaitTime = 5;
	public float actionIntervalOnGondola = 1f;
	[SerializeField] public Vector3[] returnPath;
	public WaitInfo[] waitInfos;
	[SerializeField] float angularSpeed = 30f;
	[SerializeField] public float minSitTime = 10f;
	[SerializeField] public float maxSitTime = 20f;
	[SerializeField] public Vector3 sitdownOffset;
	[SerializeField] public Action[] actions;
	[SerializeField] float minGetOnAngle = -100f;
	[SerializeField] float maxGetOnAngle = -90f;
	[SerializeField] float minGetOffAngle = 260f;
	[SerializeField] float maxGetOffAngle = 265f;
	public int[] lapRatio;
	[SerializeField] public ExitInfo[] exitInfos;

	float angle;
	FerrisView ferrisView;
	FerrisGondola[] gondolas;
	List<CharacterState_Decoparts_Ferris> waitChara = new List<CharacterState_Decoparts_Ferris>();
	WaitInfo currentWaitInfo;
	long waitLimitTime;
	bool acceptable;
	bool onChara;

	public bool ExistGladChara { get; private set; }

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		// Uses the same test as Accept's guard: busy before Routine picks its first layout, while
		// boarding (acceptable is false), or once every wait point of the layout has a rider.
		return !acceptable || currentWaitInfo == null || waitChara.Count >= currentWaitInfo.points.Length;
	}

	public override bool IsAllBusy()
	{
		return IsBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return IsBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return onChara;
	}

	public override bool IsAnimationEnable()
	{
		return !onChara;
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
			// The distance test runs in the wheel's turned local space, while the param carries
			// the point in map space through TransformPoint.
			if ((RevisionTurn(entryPoints[i]) - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			RoutineParam param = new RoutineParam();
			param.entryPoint = TransformPoint(entryPoints[i]);
			return CreateParam(CharacterState.Decoparts_Ferris, param);
		}
		return null;
	}

	public Vector3[] GetReturnPath()
	{
		return TransformPoint(returnPath);
	}

	protected override void Awake()
	{
		base.Awake();
		ferrisView = GetComponent<FerrisView>();
	}

	private void Start()
	{
		gondolas = ferrisView.GetGondolas();
		StartCoroutine(Routine());
	}

	/// <summary>
	/// Gives a rider the next free wait point of the current layout, or false when no layout is
	/// chosen yet or every point is taken. Each rider pushes the departure back.
	/// </summary>
	public bool Accept(CharacterState_Decoparts_Ferris chara, out Vector3 waitPosition)
	{
		if (!acceptable || currentWaitInfo == null || waitChara.Count >= currentWaitInfo.points.Length)
		{
			waitPosition = Vector3.zero;
			return false;
		}
		// The index is the count before the add, so the first rider gets points[0], the second
		// points[1], and so on.
		waitPosition = TransformPoint(currentWaitInfo.points[waitChara.Count]);
		waitChara.Add(chara);
		// Every new rider resets the departure deadline. The int overload of Random.Range excludes
		// its maximum, so 3 and 5 give a wait of 3 or 4 seconds.
		waitLimitTime = GameController.GetAfterTime(Random.Range(minWaitTime, maxWaitTime));
		return true;
	}

	public void CancelGetOn(CharacterState_Decoparts_Ferris chara)
	{
		waitChara.Remove(chara);
	}

	public CharacterState_Decoparts_Ferris[] GetOtherWaitChara(CharacterState_Decoparts_Ferris chara)
	{
		return waitChara.Where(c => c != chara).ToArray();
	}

	/// <summary>A gondola lets its riders off only in the get-off angles.</summary>
	public bool EnabledGetOff(FerrisGondola gondola)
	{
		if (gondola == null)
		{
			// A rider with no gondola may always get off.
			return true;
		}
		float gondolaAngle = gondola.Angle;
		return minGetOffAngle <= gondolaAngle && gondolaAngle <= maxGetOffAngle;
	}

	public ExitInfo GetExitPoints(FerrisGondola gondola)
	{
		// The angle is truncated before the modulo. For example, 370.6 becomes 370, then 10. A
		// negative angle stays negative, e.g. -95.
		int gondolaAngle = (int)gondola.Angle % 360;
		foreach (ExitInfo info in exitInfos)
		{
			if (info.minAngle <= gondolaAngle && gondolaAngle <= info.maxAngle)
			{
				return info;
			}
		}
		return null;
	}

	FerrisGondola _GetEmptyGondola()
	{
		foreach (FerrisGondola gondola in gondolas)
		{
			if (!gondola.IsEmpty())
			{
				continue;
			}
			float gondolaAngle = gondola.Angle;
			// The boarding window is checked on the raw gondola angle, with no wrapping.
			if (gondolaAngle < minGetOnAngle || maxGetOnAngle < gondolaAngle)
			{
				continue;
			}
			return gondola;
		}
		return null;
	}

	/// <summary>Weighted draw where index i gives i + 1 laps.</summary>
	int _GetRandomLaps()
	{
		int total = 0;
		foreach (int v in lapRatio)
		{
			total += v;
		}
		// Weighted draw. With lapRatio {2, 1}, the total is 3; a roll of 0 or 1 gives 1 lap, and a
		// roll of 2 gives 2 laps. An empty array or all-zero weights fall through to Length + 1.
		int random = Random.Range(0, total);
		for (int i = 0; i < lapRatio.Length; i++)
		{
			if (random < lapRatio[i])
			{
				return i + 1;
			}
			random -= lapRatio[i];
		}
		return lapRatio.Length + 1;
	}

	IEnumerator Routine()
	{
		while (true)
		{
			int total = 0;
			foreach (WaitInfo info in waitInfos)
			{
				total += info.ratio;
			}
			// The layout is drawn by the same weighted method, using each WaitInfo.ratio.
			int random = Random.Range(0, total);
			for (int i = 0; i < waitInfos.Length; i++)
			{
				if (random < waitInfos[i].ratio)
				{
					currentWaitInfo = waitInfos[i];
					break;
				}
				random -= waitInfos[i].ratio;
			}
			acceptable = true;
			// && binds tighter than ||, so the loop ends once someone is waiting and the layout is
			// either full or past its deadline.
			while (waitChara.Count == 0 || waitChara.Count < currentWaitInfo.points.Length && GameController.GetNowTime() < waitLimitTime)
			{
				yield return null;
			}
			// From here on, Accept refuses and IsBusy is true until the next layout is drawn.
			acceptable = false;
			FerrisGondola gondola = null;
			while ((gondola = _GetEmptyGondola()) == null)
			{
				// If every rider cancelled while waiting for a gondola, the loop stops with
				// gondola null and boarding is skipped below.
				if (waitChara.Count == 0)
				{
					break;
				}
				yield return null;
			}
			if (waitChara.Count > 0)
			{
				int finishedGetOn = 0;
				// The laps are set on the gondola before anyone boards.
				gondola.SetGetOffLaps(_GetRandomLaps());
				foreach (CharacterState_Decoparts_Ferris chara in waitChara)
				{
					chara.GetOn(gondola, () => { ++finishedGetOn; });
				}
				// waitChara is cleared only after each rider's callback has fired, so
				// GetOtherWaitChara still lists the boarding group until then.
				while (finishedGetOn < waitChara.Count)
				{
					yield return null;
				}
				waitChara.Clear();
			}
		}
	}

	protected override void Update()
	{
		base.Update();
		// While the object manager reports it is not fixed, the wheel holds its angle and the
		// rider flags read false.
		if (objManager != null && !objManager.IsFixed())
		{
			ExistGladChara = false;
			onChara = false;
			ferrisView.SetRotate(angle);
			return;
		}
		ExistGladChara = gondolas != null && gondolas.Any(g => g != null && g.ExistGladChara);
		onChara = gondolas != null && gondolas.Any(g => g != null && g.OnChara);
		angle += angularSpeed * Time.deltaTime;
		// Advances angularSpeed degrees per second and wraps into [0, 360). For example, 30 over
		// 0.5 s adds 15.
		angle %= 360f;
		ferrisView.SetRotate(angle);
	}
}
