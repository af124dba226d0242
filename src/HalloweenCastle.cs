/*
 * Runs a decoration that several characters can use at once, up to capacity, tracked with Assign
 * and Release. IsUsable hands a near enough character the entry point converted by TransformPoint.
 * Door visuals are reference counted: the first OpenDoor shows the open objects, and CloseDoor
 * shows the closed ones again when the count returns to zero. Once objManager is fixed, Update
 * plays a random gimmick object's default clip at random intervals; before that it keeps doors
 * closed.
 */
using UnityEngine;
using System;

public class HalloweenCastle : DecopartsManager
{
	[System.Serializable]
	public class Route
	{
		public string routeName;
		public Action[] actions;
		public int nextRoutes;
		public bool returnRoute;
		public bool disableHistory;

		[NonSerialized]
		public long lastUseTime;
	}

	[System.Serializable]
	public class Action
	{
		public Vector3 point;
		public ActionType type;
		public Vector3 paramPoint;
		public float paramFloat1;
		public float paramFloat2;
		public float randomPosition = 0.0f;
		public GimikType gimik;
	}

	/// <summary>
	/// Each value is a separate bit, so values can be combined with bitwise OR.
	/// </summary>
	public enum ActionType
	{
		Walk		= 1 << 0,
		Run			= 1 << 1,
		Jump		= 1 << 2,
		LookAround	= 1 << 3,
		LookAt		= 1 << 4,
		OpenDoor	= 1 << 5,
		CloseDoor	= 1 << 6,
		Wait		= 1 << 7,
		Escape		= 1 << 8,
		Sleep		= 1 << 9,
	}

	public enum GimikType
	{
		None,
		Cat,
		Pumpkin,
	}

	[SerializeField] public Vector3 entryPoint;
	[SerializeField] public Vector3 relayPoint;

	[SerializeField] public int relayRouteMask;
	[SerializeField] public int exitParsent = 20;

	[SerializeField] public Route[] routes;
	[SerializeField] private GameObject m_CatObject;

	[SerializeField] private GameObject[] openDoorObjects;
	[SerializeField] private GameObject[] closeDoorObjects;
	private int doorCount;
	[SerializeField] private float minAutoGimikAnimeInterval = 3.0f;
	[SerializeField] private float maxAutoGimikAnimeInterval = 8.0f;
	[SerializeField]
	private GameObject[] gimikObject;
	[SerializeField]
	private AnimationClip[] astonishAnime;
	[SerializeField]
	private AnimationClip[] defaultAnime;
	private float autoGimikAnimeInterval;
	[SerializeField] private int capacity = 4;
	private int catCount;

	public class RoutineParam
	{
		public Vector3 entryPoint;
	}

	public override Vector3[] GetEntryPoints()
	{
		return new Vector3[]{ RevisionTurn( entryPoint ) };
	}

	/// <summary>
	/// Busy with any assigned user; fully busy once catCount reaches capacity (default 4).
	/// </summary>
	public override bool IsBusy() { return catCount != 0; }
	public override bool IsAllBusy() { return capacity <= catCount; }
	public override bool IsPlayingAnimation() { return false; }
	public override bool IsBusyByEntryPoint( int entryPointIndex ) { return false; }
	public override bool IsAnimationEnable() { return catCount == 0; }

	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			return null;
		}

		Vector3 diff = chara.transform.localPosition;
		Vector3 entry = TransformPoint( entryPoint );
		if ((entry - diff).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
		{
			return null;
		}

		RoutineParam param = new RoutineParam();
		param.entryPoint = entry;
		return CreateParam( CharacterState.Decoparts_HalloweenCastle, param );
	}

	void Start ()
	{
		_ResetDoorState ();
	}

	protected override void Update ()
	{
		base.Update ();
		// Until fixed, the door counter is zeroed and doors forced closed every frame, and the
		// gimmick timer does not advance.
		if ( !objManager.IsFixed () ) {
			_ResetDoorState ();
			return;
		}
		_UpdateGimik ();
	}

	private void _SetDoorObjects (bool open)
	{
		foreach (GameObject go in openDoorObjects) {
			go.SetActive (open);
		}

		foreach (GameObject go in closeDoorObjects) {
			go.SetActive (!open);
		}
	}

	private void _ResetDoorState ()
	{
		doorCount = 0;
		_SetDoorObjects (false);
	}

	public void OpenDoor ()
	{
		// Post-increment means only the 0 to 1 step opens the doors; with two openers, one
		// CloseDoor leaves count 1 and the doors open.
		if ((doorCount++) == 0) {
			_SetDoorObjects (true);
		}
	}

	public void CloseDoor ()
	{
		if ((--doorCount) == 0) {
			_SetDoorObjects (false);
		}
	}

	public void PlayGimik (GimikType type)
	{
		// None is 0 and has no object, so Cat maps to index 0 and Pumpkin to 1; gimikObject and
		// astonishAnime must follow that order.
		int index = (int)type - 1; // MEMO : Noneは除く所から
		gimikObject[index].GetComponent<Animation>().Play(astonishAnime[index].name);
	}

	private void _UpdateGimik ()
	{
		// The interval starts at 0, so the first fixed frame triggers at once.
		autoGimikAnimeInterval -= Time.deltaTime;
		if (autoGimikAnimeInterval > 0.0f)
		{
			return;
		}
		autoGimikAnimeInterval = UnityEngine.Random.Range( minAutoGimikAnimeInterval, maxAutoGimikAnimeInterval );
		var gimikIndex = UnityEngine.Random.Range( 0, gimikObject.Length );
		var anime = gimikObject[gimikIndex].GetComponent<Animation>();
		// A gimmick already playing is skipped, but the interval is still rerolled.
		if (anime != null && !anime.isPlaying)
		{
			anime.Play( defaultAnime[gimikIndex].name );
		}
	}

	private void _UpdateCat()
	{
		Vector3 scl = new Vector3 (IsTurned () ? -1.0f : 1.0f, 1.0f, 1.0f);
		m_CatObject.transform.localScale = scl;
		var t = m_CatObject.transform.FindChild ("catTail");
		if (t != null) {
			t.localScale = scl;
		}
	}

	public void Assign ()
	{
		++catCount;
	}

	public void Release ()
	{
		--catCount;
	}
}
