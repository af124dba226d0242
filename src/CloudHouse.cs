/*
 * Runs a cloud-house decoration where characters either enter the house or ride it, up to
 * m_MaxEnteringCount and m_MaxRidingCount at a time. IsUsable picks the action at random, raises
 * the matching counter and hands out a RoutineParam of positions turned to the object's facing.
 * Finish and FinishRiding lower the counters again. Door requests make Update fade a sprite out
 * and back in, and counted lock requests hold back the tap and house animations.
 */
using UnityEngine;

public class CloudHouse : DecopartsManager {

	private enum ActionType
	{
		ENTER,
		RIDE,
		NONE
    }

	private enum VisiableState
	{
		Visiable,
		Invisiable
	}

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 thresholdPoint;
		public Vector3 stayPoint;
		public Vector3 stepPoint;		//	コマ割りするルート情報
		public Vector3 sitPoint;

		public float stayAnimTime;
		public float jumpSpeed;
		public float jumpHeight;
		public float lookAroundMinTime;
		public float lookAroundMaxTime;
		public float sitParsent;
        public float minSitTime;
        public float maxSitTime;

		public int minStayCount;
		public int maxStayCount;
    };

	readonly string TAP_ANIMATION	= "DecopartsTap";
	readonly string TAP_ANIMATION2  = "DecopartsTap2";
	readonly string HOUSE_ANIMATION = "DecoTreeHouse3";

	[SerializeField] private Vector3 m_EntryPoint;
	[SerializeField] private Vector3 m_ThresholdPoint;
	[SerializeField] private Vector3 m_LandingPoint;
	[SerializeField] private Vector3 m_JumpPoint;
	[SerializeField] private Vector3[] m_StayPoints;
	[SerializeField] private Vector3[] m_Stairs;
	[SerializeField] private GameObject m_CloseDoorObject;

	[SerializeField] private Vector3 m_StepPoint;
	[SerializeField] private Vector3 m_SitPoint;
	[SerializeField] private float m_StayAnimTime = 0.8f;
	[SerializeField] private float m_JumpSpeed = 0.8f;
	[SerializeField] private float m_JumpHeight = 0.8f;
	[SerializeField] private float m_LookAroundMinTime = 1.5f;
	[SerializeField] private float m_LookAroundMaxTime = 5f;
	[SerializeField] private float m_SitParsent = 0.5f;
	[SerializeField] private float m_MinSitTime = 5f;
	[SerializeField] private float m_MaxSitTime;

	[SerializeField] private float m_param1;
	[SerializeField] private float m_param2;
	[SerializeField] private float m_param3;
	[SerializeField] private float m_param4;
	[SerializeField] private float m_param5;
	[SerializeField] private float m_param6;

	[SerializeField] private exSprite invisiableSprite;

	[SerializeField] private int m_MaxEnteringCount = 2;
	[SerializeField] private int m_MinStayCount = 3;
	[SerializeField] private int m_MaxStayCount = 4;
	[SerializeField] private int m_MaxRidingCount = 1;
	[SerializeField] private float m_ExitRoomInterval = 1f;
	[SerializeField] private int m_enterProbability = 50;

	//	entering means the character is IN the room object.
	private int m_OpenDoorRequestCount;
	private int m_EnteringCount;
	private int m_RidingCount;

	/// <summary>
	/// Net lock count; while it is above zero, PlayTapAnimation and PlayAnimation do nothing.
	/// </summary>
	private int m_LockRequestCount;
	private float m_LastExitTime;

	public float Param1 {
		get { return m_param1; }
	}
	public float Param2 {
		get { return m_param2; }
	}
	public float Param3 {
		get { return m_param3; }
	}
	public float Param4 {
		get { return m_param4; }
	}
	public float Param5 {
		get { return m_param5; }
	}
	public float Param6 {
		get { return m_param6; }
	}

	public bool Jumping = false;
	private VisiableState state = VisiableState.Visiable;
	private Color defaultColor;
	private Color targetColor;

	public float time = 0f;
	/// <summary>
	/// Cached by m_Animation on first use, taken from this object or its children.
	/// </summary>
	private new Animation animation;
	public Animation m_Animation {
		get {
			if (animation != null)
				return animation;
			
			animation = GetComponentInChildren<Animation>();
			return animation;
		}
	}

	public override Vector3[] GetEntryPoints() {
		return RevisionTurn(new Vector3[] { m_EntryPoint });
	}

	public override bool IsBusy() {
		return m_EnteringCount > 0 || m_RidingCount > 0;
	}

	public override bool IsAllBusy() {
		// Fully busy only when both the entering and the riding slots are full; one free kind of
		// slot still lets IsUsable take a character.
		return m_EnteringCount >= m_MaxEnteringCount && !(m_RidingCount < m_MaxRidingCount);
	}

	public override bool IsBusyByEntryPoint(int i) {
		return IsAllBusy();
	}

	public override bool IsPlayingAnimation() {
		return IsAllBusy();
	}

	/// <summary>
	/// Each call undoes one ENTER claim from IsUsable, as FinishRiding does for RIDE; calls must
	/// match claims for the counts to stay right.
	/// </summary>
	public void Finish() {
		m_EnteringCount--;
	}

	public void FinishRiding() {
		m_RidingCount--;
	}

	protected override void Awake() {
		base.Awake();
		m_EnteringCount = 0;
		m_RidingCount = 0;
		time = 0f;
		var spriteColor = invisiableSprite.color;
		state = VisiableState.Visiable;
		defaultColor = spriteColor;
		// targetColor keeps the sprite's tint with alpha 0, the fully faded end used by _SetColor.
		spriteColor.a *= 0f;
		targetColor = spriteColor;
	}

	public Vector3[] getStairsPos() {
		Vector3[] stairPosArray = new Vector3[m_Stairs.Length];
		for (int i=0 ; i < stairPosArray.Length ; ++i) {
			stairPosArray[i] = TransformPoint(m_Stairs[i]);
		}
		return stairPosArray;
	}

	public Vector3 getLandingPosition () {
		return TransformPoint(m_LandingPoint);
	}

	public Vector3 getJumpPosition () {
		return TransformPoint(m_JumpPoint);
	}

	protected override Param IsUsable(Character chara) {

		if (IsAllBusy()) {
			return null;
		}

		Vector3 delta = chara.transform.localPosition - transform.localPosition;
		var entryPoint = RevisionTurn(m_EntryPoint);

        // Each pass may claim one slot; the entering count picks the stay point, so m_StayPoints
        // needs m_MaxEnteringCount items.
        for (int i = 0; i < m_MaxEnteringCount; ++i) {
			
			if ((entryPoint - delta).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) return null;

            ActionType type = SelectActionType();
            if (type == ActionType.ENTER) {
                m_EnteringCount++;
            }
			else if (type == ActionType.RIDE) {
                m_RidingCount++;
            }
            else {
                continue;
            }
			
            var param = new RoutineParam();
            param.entryPoint = entryPoint;
            param.thresholdPoint = RevisionTurn(m_ThresholdPoint);
            // Uses the count after the increment: the first entrant gets m_StayPoints[0] and the
            // second [1]. A rider takes the slot of the latest entrant, or [0] when nobody has
            // entered.
            param.stayPoint = RevisionTurn(m_StayPoints[Mathf.Max(m_EnteringCount - 1, 0)]);
            param.stayAnimTime = m_StayAnimTime;
            param.jumpSpeed = m_JumpSpeed;
            param.jumpHeight = m_JumpHeight;
            param.minStayCount = m_MinStayCount;
            param.maxStayCount = m_MaxStayCount;
            param.stepPoint = RevisionTurn(m_StepPoint);
            param.sitPoint = RevisionTurn(m_SitPoint);
            param.lookAroundMinTime = m_LookAroundMinTime;
            param.lookAroundMaxTime = m_LookAroundMaxTime;
            param.sitParsent = m_SitParsent;
            param.minSitTime = m_MinSitTime;
            param.maxSitTime = m_MaxSitTime;

            return CreateParam(ChangeState(type), param);
        }

        return null;
    }

	public void RequestLockAnimation(bool isLock)
	{
		if (isLock)
			m_LockRequestCount++;
		else
			m_LockRequestCount--;
	}

	public void OpenDoor()
	{
		state = VisiableState.Invisiable;
		// time 1 with state Invisiable makes Update fade the sprite toward transparent from full
		// color.
		time = 1f;
	}

	public void CloseDoor()
	{
		if (m_OpenDoorRequestCount == 0) {
			state = VisiableState.Visiable;
			time = 0f;
		}
	}

	public void RequestOpenDoor(bool open)
	{
		if (open == true) {
			m_OpenDoorRequestCount++;
		}
		else {
			m_OpenDoorRequestCount--;
		}
	}

	public void ResetDoor()
	{
		m_OpenDoorRequestCount = 0;
	}

	/// <summary>
	/// Allows at most one exit per m_ExitRoomInterval seconds and records the time on success, e.g.
	/// with interval 1, calls at 5.0 and 5.5 seconds give true then false.
	/// </summary>
	public bool CanExitRoom()
	{
		if (Time.time - m_LastExitTime > m_ExitRoomInterval)
		{
			m_LastExitTime = Time.time;
			return true;
		}

		return false;
	}

	public void PlayTapAnimation()
	{
		if (IsAnimating() == false && IsLockingAnimation() == false)
		{
			if (m_Animation.GetClip(TAP_ANIMATION) != null)
				m_Animation.Play(TAP_ANIMATION);
			if (m_Animation.GetClip(TAP_ANIMATION2) != null)
				m_Animation.Play(TAP_ANIMATION2);
		}
	}

	public bool IsAnimating()
	{
		return m_Animation.isPlaying;
	}

	private bool IsLockingAnimation()
	{
		return m_LockRequestCount > 0;
	}

	private ActionType SelectActionType()
	{
		ActionType type = ActionType.NONE;
		var rate = UnityEngine.Random.Range(0, 100);
		// The first entrant always enters. Later characters enter with an m_enterProbability
		// percent chance while room remains; otherwise they ride if a ride slot is free, else
		// enter if possible, else get NONE. Example: entering 1 of 2, riding 0 of 1, a roll of 70
		// against 50 gives RIDE.
		if ((m_EnteringCount == 0 || rate < m_enterProbability) && m_EnteringCount < m_MaxEnteringCount)
		{
			type = ActionType.ENTER;
		}
		else if (m_RidingCount < m_MaxRidingCount) {
			type = ActionType.RIDE;
		}
		else if (m_EnteringCount < m_MaxEnteringCount)
		{
			type = ActionType.ENTER;
		}

		return type;
	}

	private CharacterState ChangeState(ActionType type) {
		return type == ActionType.ENTER ? CharacterState.Decoparts_EnterCloudHouse : CharacterState.Decoparts_RideCloudHouse;
	}

	private void _SetDefaultColor () {
		invisiableSprite.color = defaultColor;
	}

	private void _SetColor(float timer) {
		// Lerps from the faded color at 0 to the default color at 1.
		invisiableSprite.color = Color.Lerp(targetColor, defaultColor, timer);
	}

	protected override void Update() {
		base.Update();

		// シーンチェンジ時のエラー対策
		if (objManager.IsFixed() == false)
		{
			_SetDefaultColor();
			state = VisiableState.Visiable;

			return;
		}

		float deltaTime = Time.deltaTime;
		// Each frame moves time by 0.1 plus a hundredth of the frame time, so a full fade takes
		// about ten frames. After Clamp01, time stays in range, so this branch runs every frame
		// and holds the end color.
		if (time <= 1f && time >= 0f) {
			if (state == VisiableState.Invisiable) {
				time -= 0.1f + (deltaTime / 100f);
			}
			else {
				time += 0.1f + (deltaTime / 100f);
			}
			time = Mathf.Clamp01(time);
			_SetColor(time);
		}
	}

	public void PlayAnimation()
	{
		// Plays only while someone is inside or riding, the house is not already animating, and no
		// lock is held.
		if (IsBusy() && IsAnimating() == false && IsLockingAnimation() == false)
		{
			m_Animation.Play(HOUSE_ANIMATION);
		}
	}
}
