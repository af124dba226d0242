/*
 * Runs a house decoration that characters reach through a door. Each entry point index is a bit in
 * used. IsUsable claims the first free entry that is close enough and returns world-space entry,
 * middle and action points plus timing settings, and Finish clears that bit. Without
 * simultaneousUse, one visitor blocks the whole house; with it, each entry point is tracked
 * separately. The OpenDoor and CloseDoor coroutines share a request count, so the door closes only
 * when the last opener closes it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OkinawaHouse : DecopartsManager
{
	public enum ActionType
	{
		SIT,
		IN_HOUSE,
		OUT_HOUSE
	}

	public class RoutineParam
	{
		public Vector3 entryPoint;

		public Vector3 middlePoint;

		public Vector3 actionPoint;

		public ActionType actionType;

		public float actionTime;

		public float actionStartTiming;

		public int useFlag;

		public float minActionTime;

		public float maxActionTime;

		public float minPlayTime;

		public float maxPlayTime;

		public float poseProbability;

		public Vector3[] floorPosition;
	}

	[SerializeField]
	private CharacterState currentState = CharacterState.Decoparts_OkinawaHouse;

	[SerializeField]
	private Vector3[] entryPoints;

	[SerializeField]
	private Vector3[] middlePoints;

	[SerializeField]
	private Vector3[] actionPoints;

	[SerializeField]
	private Vector3[] floorRoutePoints;

	[SerializeField]
	private float minActionTime = 5f;

	[SerializeField]
	private float maxActionTime = 10f;

	[SerializeField]
	private float minPlayTime = 3f;

	[SerializeField]
	private float maxPlayTime = 10f;

	[SerializeField]
	private float poseProbability = 0.1f;

	[SerializeField]
	private ActionType[] ActionTypes;

	[SerializeField]
	private bool simultaneousUse;

	[SerializeField]
	private float sitTimes;

	[SerializeField]
	private float sitStartTimings;

	[SerializeField]
	private GameObject _door;

	private int used;

	[SerializeField]
	protected List<SoundManager.SE> tapSE;

	[SerializeField]
	protected List<SoundManager.SE> actionSE;

	private Animation _doorAnimation;

	private int _doorRequestCount;

	private readonly string _openAnime = "OkinawaHouse_Door_Open";

	private readonly string _closeAnime = "OkinawaHouse_Door_Close";

	private readonly string _turn = "_Turn";

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return used != 0;
	}

	public override bool IsAllBusy()
	{
		// Without simultaneousUse, any claimed bit fills the house; with it, every entry bit must
		// be set, e.g. 2 entries need used == 0b11.
		return (!simultaneousUse && used != 0) || (simultaneousUse && used == (1 << entryPoints.Length) - 1);
	}

	public override bool IsPlayingAnimation()
	{
		return (!simultaneousUse) ? IsBusy() : IsAllBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if (simultaneousUse)
		{
			return (0x1 << entryPointIndex & used) != 0;
		}
		return used != 0;
	}

	protected override void Awake()
	{
		base.Awake();
		used = 0;
		// Caches the door Animation and sets both clips to play once, so IsPlaying turns false
		// when a clip ends, which OpenDoor waits on.
		if (_doorAnimation == null)
		{
			_doorAnimation = _door.GetComponent<Animation>();
			_doorAnimation[_openAnime].wrapMode = WrapMode.Once;
			_doorAnimation[_closeAnime].wrapMode = WrapMode.Once;
		}
	}

	public override void TapAction()
	{
		if (tapSE.Count != 0)
		{
			// Integer Random.Range excludes its max, so any index of the list can be picked.
			int index = Random.Range(0, tapSE.Count);
			EL_Singleton<SoundManager>.GetInstance().Play(tapSE[index]);
		}
	}

	public void PlaySE()
	{
		if (actionSE.Count != 0)
		{
			int index = Random.Range(0, actionSE.Count);
			EL_Singleton<SoundManager>.GetInstance().Play(actionSE[index]);
		}
	}

	public List<Vector3> GetFloorPosition()
	{
		// Copies the route points and replaces each copy with its TransformPoint result, leaving
		// the serialized array unchanged.
		List<Vector3> list = new List<Vector3>(floorRoutePoints);
		for (int i = 0; i < list.Count; i++)
		{
			list[i] = TransformPoint(floorRoutePoints[i]);
		}
		return list;
	}

	public void ResetDoor()
	{
	}

	public IEnumerator OpenDoor()
	{
		string _animeName = _openAnime;
		// When the object is turned, the clip name gets _Turn appended, e.g.
		// OkinawaHouse_Door_Open_Turn.
		if (objManager.HasTurned)
		{
			_animeName += _turn;
		}
		// Every call is counted, so each CloseDoor is matched; a call made while a clip is
		// playing just waits.
		_doorRequestCount++;
		// The clip starts only when nothing is playing; if the close clip is still running, the
		// wait loop below ends at once and the open clip is never started.
		if (!_doorAnimation.isPlaying)
		{
			_doorAnimation.Play(_animeName);
			yield return null;
		}
		// Also waits out an open clip that an earlier call started.
		while (_doorAnimation.IsPlaying(_animeName))
		{
			yield return null;
		}
		yield return null;
	}

	public IEnumerator CloseDoor()
	{
		_doorRequestCount--;
		// Only the call that brings the count to zero plays the close clip. It is skipped if any
		// clip is still playing, and this coroutine does not wait for the clip to finish.
		if (_doorRequestCount == 0)
		{
			string _animeName = _closeAnime;
			if (objManager.HasTurned)
			{
				_animeName += _turn;
			}
			if (!_doorAnimation.isPlaying)
			{
				_doorAnimation.Play(_animeName);
				yield return null;
			}
		}
		yield return null;
	}

	public void Finish(int useFlag)
	{
		used &= ~useFlag;
	}

	protected override Param IsUsable(Character chara)
	{
		// A house that is not shared accepts nobody while any bit is set.
		if (!simultaneousUse && used != 0)
		{
			return null;
		}
		Vector3 charaOffset = chara.transform.localPosition - base.transform.localPosition;
		for (int i = 0; i < entryPoints.Length; i++)
		{
			Vector3 entryOffset = RevisionTurn(entryPoints[i]);
			int bit = 1 << i;
			// Distance is tested on RevisionTurn offsets, the same values GetEntryPoints returns.
			if ((bit & used) != 0 || (entryOffset - charaOffset).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			// The bit is claimed before the parameters are built, and stays set until Finish
			// receives useFlag.
			used |= bit;
			RoutineParam routineParam = new RoutineParam();
			// The routine gets points converted by TransformPoint, unlike the offsets used in the
			// distance test.
			routineParam.entryPoint = TransformPoint(entryPoints[i]);
			routineParam.middlePoint = TransformPoint(middlePoints[i]);
			routineParam.actionPoint = TransformPoint(actionPoints[i]);
			// middlePoints, actionPoints and ActionTypes are indexed by the entry index, so each
			// needs at least as many elements as entryPoints.
			routineParam.actionType = ActionTypes[i];
			// Every entry gets the same single sitTimes and sitStartTimings values.
			routineParam.actionTime = sitTimes;
			routineParam.actionStartTiming = sitStartTimings;
			routineParam.useFlag = bit;
			routineParam.minActionTime = minActionTime;
			routineParam.maxActionTime = maxActionTime;
			routineParam.minPlayTime = minPlayTime;
			routineParam.maxPlayTime = maxPlayTime;
			routineParam.poseProbability = poseProbability;
			// Passes the serialized local route points as they are; GetFloorPosition returns the
			// transformed copies.
			routineParam.floorPosition = floorRoutePoints;
			return CreateParam(currentState, routineParam);
		}
		return null;
	}
}
