/*
 * Runs a Ferris wheel decoration. A coroutine picks a weighted waiting layout and lets characters
 * queue through Accept until the layout is full or a deadline passes. It then waits for an empty
 * gondola inside the boarding angle window and boards the whole group at once. Update spins the
 * wheel and hands the angle to DeptFerrisView, which places the gondolas; gondolas ask
 * EnabledGetOff whether their angle lets riders leave. waitChara is the list that Accept fills and
 * Routine clears, while entry points and usability come from the QueueSystem on the same object.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class DeptFerris : DecopartsManager {
	[System.Serializable]
	public class WaitInfo{
		public int ratio;
		public Vector3[] points;
	}
	[SerializeField]public Vector3[] pointsOnGondora;
	[SerializeField]public Character.DIRECTION[] sitDirection;
	QueueSystem queue;
	public float waitActionInterval = 1.5f;
	public int minWaitTime = 3;
	public int maxWaitTime = 5;
	public float actionIntervalOnGondola = 1f;
	[SerializeField]public Vector3[] returnPath;
	public WaitInfo[] waitInfos;
	public bool acceptable = false;
	[SerializeField]float angularSpeed = 30f;
	float angle;
	DeptFerrisView deptFerrisView;
	DeptFerrisGondola[] gondolas;
	[SerializeField]public float minSitTime = 10f;
	[SerializeField]public float maxSitTime = 20f;
	[SerializeField]public Vector3 sitdownOffset;
	System.Collections.Generic.List<CharacterState_Decoparts_DeptFerris> waitChara = 
		new System.Collections.Generic.List<CharacterState_Decoparts_DeptFerris>();
	WaitInfo currentWaitInfo;
	long waitLimitTime;
	public enum ActionType{
		Glad,
		Turn,
		Move,
		Sit,
	}
	[System.Serializable]
	public class Action{
		public int ratio;
		public ActionType type;
	}
	[System.Serializable]
	public class RoutineParam{
		public Vector3 entryPoint;
		public Vector3 sitStartPoint;
		public int index;
	}
	[SerializeField]public Action[] actions;
	bool onChara;
	public override Vector3[] GetEntryPoints() {
		return queue.GetEntryPoints ();
	}
	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		return queue.IsBusyByEntryPoint (entryPointIndex);
	}

	public override bool UsedQueueSystem() {
		return true;
	}

	protected override Param IsUsable(Character chara) {
		return queue.IsUsable (chara);
	}

    public override bool AcceptableFromQueue()
    {
        return acceptable;
    }
	public override bool IsBusy() {
		return false; 
	}
	public override bool IsAllBusy() {
		return false; 
	}
	public override bool IsPlayingAnimation() {
		return false;
	}
	public override bool IsAnimationEnable() {
		return !onChara; 
	}

	public Vector3[] GetReturnPath() {
		return TransformPoint (returnPath); 
	}
	protected override void Awake() {
		base.Awake ();
		queue = GetComponent <QueueSystem> ();
		deptFerrisView = GetComponent <DeptFerrisView> ();
	}
	private void Start() {
		gondolas = deptFerrisView.GetGondolas ();
		StartCoroutine (Routine());
	}
	/// <summary>
	/// Hands out wait points in order, so the Nth waiter stands at points[N]. Each acceptance moves
	/// waitLimitTime to a fresh random delay, so the group leaves only after a quiet spell. The
	/// call fails before Routine has picked a layout or once every point is taken.
	/// </summary>
	public bool Accept(CharacterState_Decoparts_DeptFerris chara, out Vector3 waitPosition) {
		if (currentWaitInfo == null || waitChara.Count >= currentWaitInfo.points.Length) {
			waitPosition = Vector3.zero; 
			return false;
		}
		waitPosition = TransformPoint (currentWaitInfo.points[waitChara.Count]);
		waitChara.Add (chara);
		waitLimitTime = GameController.GetAfterTime (Random.Range (minWaitTime, maxWaitTime));
		return true;
	}
	public void CancelGetOn(CharacterState_Decoparts_DeptFerris chara) {
		waitChara.Remove (chara);
	}
	public CharacterState_Decoparts_DeptFerris[] GetOtherWaitChara(CharacterState_Decoparts_DeptFerris chara) {
		return waitChara.Where (c => c != chara).ToArray ();
	}
	
	[SerializeField]float minGetOnAngle = -100f;
	[SerializeField]float maxGetOnAngle =  -90f;

	[SerializeField]float minGetOffAngle = 260f;
	[SerializeField]float maxGetOffAngle = 265f;
	/// <summary>
	/// A null gondola counts as allowed, so characters not on a gondola can always leave.
	/// </summary>
	public bool EnabledGetOff(DeptFerrisGondola gondola) {
		if (gondola == null) {
			return true; 
		}
		float angle = gondola.Angle;
		return minGetOffAngle <= angle && angle <= maxGetOffAngle;
	}
	DeptFerrisGondola _GetEmptyGondola() {
		foreach (var gondola in gondolas) {
			if (gondola.IsEmpty() == false) {
				continue;
			}

			float angle = gondola.Angle;
			if (angle < minGetOnAngle || maxGetOnAngle < angle) {
				continue;
			}
			return gondola;
		}
		return null;
	}
	public int[] lapRatio;
	/// <summary>
	/// Weighted draw of a lap count. With lapRatio {2, 1} the total is 3: draws 0 or 1 give one lap
	/// and draw 2 gives two laps. The fallback is reached only when no weight catches the draw,
	/// such as when all weights are zero.
	/// </summary>
	int _GetRandomLaps() {
		int ratio = 0;
		foreach (int v in lapRatio) {
			ratio += v; 
		}
		int random = Random.Range (0, ratio);
		for (int i=0; i< lapRatio.Length; i++) {
			if (random < lapRatio[i]) {
				return i + 1; 
			}
			random -= lapRatio[i];
		}
		return lapRatio.Length + 1;
	}
	System.Collections.IEnumerator Routine() {
		while (true) {
			int total = 0;
			foreach (var info in waitInfos) {
				total += info.ratio;
			}
			int random = Random.Range (0, total);
			for (int i = 0; i < waitInfos.Length; i++) {
				if (random < waitInfos [i].ratio) {
					currentWaitInfo = waitInfos [i];
					break;
				}
				random -= waitInfos [i].ratio;
			}
			acceptable = true;
			// && binds tighter than ||, so the loop holds while nobody waits, or while the layout
			// still has free points and the deadline has not passed.
			while (waitChara.Count == 0 || waitChara.Count < currentWaitInfo.points.Length && GameController.GetNowTime () < waitLimitTime) {
				yield return null;
			}
			// Closing acceptance before the gondola search keeps the boarding group fixed. A
			// waiter may still cancel, and an emptied list ends the search.
			acceptable = false;
			DeptFerrisGondola gondola = null;
			while ((gondola = _GetEmptyGondola ()) == null) {
				if (waitChara.Count == 0) {
					break; 
				}
				yield return null; 
			}
			if (waitChara.Count > 0) {
				int finishedGetOn = 0;
				gondola.SetGetOffLaps (_GetRandomLaps ());
				foreach (var chara in waitChara) {
					chara.GetOn (gondola, ()=>{ ++finishedGetOn;} );
				}
				// Each GetOn callback bumps the counter, so the list is cleared only after every
				// waiter reports it has finished boarding.
				while (finishedGetOn < waitChara.Count) {
					yield return null; 
				}
				waitChara.Clear ();
			}
		}
	}
	public bool ExistGladChara { get; private set; }
	protected override void Update() {
		base.Update ();
		// While the object is not fixed in place, the wheel is redrawn at its current angle
		// without turning, and both flags read false.
		if (objManager.IsFixed () == false) {
			ExistGladChara = false;
			onChara = false;
			deptFerrisView.SetRotate (angle);
			return;
		}
		{
			bool exist = false;
			foreach (var gondola in gondolas) {
				exist |= gondola.ExistGladChara;
				if (exist) {
					break; 
				}
			}
			ExistGladChara = exist;
		}
		{
			bool exist = false;
			foreach (var gondola in gondolas) {
				exist |= gondola.OnChara;
				if (exist) {
					break; 
				}
			}
			onChara = exist;

		}
		// At the default 30 degrees per second and 60 frames a second, the wheel turns 0.5 degrees
		// a frame.
		angle += angularSpeed * Time.deltaTime;
		angle %= 360f;
		deptFerrisView.SetRotate (angle);
	}
	[System.Serializable]
	public class ExitInfo{
		public bool front;
		public bool left;
		public int minAngle;
		public int maxAngle;
		public Vector3[] exitPoints;
	}
	[SerializeField]public ExitInfo[] exitInfos;
	public ExitInfo GetExitPoints(DeptFerrisGondola gondola) {
		// The angle is truncated to an int before the range test. The first ExitInfo whose
		// inclusive range covers it wins, and null means no range matched.
		int angle = (int)gondola.Angle % 360;
		foreach (var info in exitInfos) {
			if (info.minAngle <= angle && angle <= info.maxAngle) {
				return info; 
			}
		}
		return null;
	}
}
