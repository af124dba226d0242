/*
 * Runs a single-entry flower ride that admits up to m_MaxEnteringCount riders by counting them in
 * m_EnteringCount. IsUsable checks capacity and distance, raises the count and sends the rider
 * into Decoparts_Spring16RideFlower. It passes the rotated entry, jump and exit points and the
 * swing Animation, and Finish lowers the count when a rider leaves.
 */
using UnityEngine;
using Announcement;

public class Spring16RideFlower : DecopartsManager {

	[SerializeField]
	private Vector3 m_EntryPoint;
	[SerializeField]
	private Vector3 m_JumpPoint;
	[SerializeField]
	private Vector3 m_ExitPoint;
	[SerializeField]
	private Animation LideAnimation;

    [SerializeField]
    private int m_MaxEnteringCount = 1;

	public class RoutineParam {
		public Vector3 entryPoint;
		public Vector3 jumpPoint;
		public Vector3 exitPoint;
		public Animation swingAnimation;
		public int jumpRate;
	}

	private int m_EnteringCount;
	private int m_LockRequestCount;
	private float m_LastExitTime;

    Vector3 LidDefaultLocalPosition = new Vector3(0.0f, 1.5f, -0.08f);

	public override Vector3[] GetEntryPoints() {
        return RevisionTurn(new Vector3[] { m_EntryPoint });
	}

	public override bool IsBusy() {
		return m_EnteringCount > 0;
	}

	public override bool IsAllBusy() {
        return m_EnteringCount >= m_MaxEnteringCount;
	}

	public override bool IsBusyByEntryPoint(int i) {
		// There is one entry point, so any index reports the overall capacity.
		return this.IsAllBusy();
	}

	public override bool IsPlayingAnimation() {
		return this.IsAllBusy();
	}

	public void Finish() {
        // Must be called once per admitted rider to keep the count matching the riders present.
        this.m_EnteringCount--;
	}

	protected override void Awake() {
		base.Awake();
		this.m_EnteringCount = 0;
	}

	protected override DecopartsManager.Param IsUsable(Character chara) {
		if (this.IsAllBusy()) {
			return null;
		}
		Vector3 offset = chara.transform.localPosition - base.transform.localPosition;
        Vector3 entryPoint = this.RevisionTurn(this.m_EntryPoint);
        if (0 < m_MaxEnteringCount)
        {
            if ((entryPoint - offset).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                return null;
            }
            // The count rises only after the distance check passes.
            this.m_EnteringCount++;
            var routineParam = new RoutineParam();
            routineParam.entryPoint = entryPoint;
            routineParam.jumpPoint = this.RevisionTurn(this.m_JumpPoint);
            routineParam.exitPoint = this.RevisionTurn(this.m_ExitPoint);
            routineParam.swingAnimation = this.LideAnimation;
            return base.CreateParam(CharacterState.Decoparts_Spring16RideFlower, routineParam);
        }
        return null;
	}

	public bool IsAnimating() {
        // Queries the Animation on this GameObject, not LideAnimation.
        return GetComponent<Animation>().isPlaying;
	}
}
