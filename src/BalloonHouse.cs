/*
 * Runs a balloon house that characters walk into. IsUsable admits a nearby character while the
 * count of entering characters is below its cap, and hands it world-space entry, threshold and
 * wait points; Finish resets the count afterwards. Between those calls the character's routine
 * drives the house through the door, light, lift and swing calls. ResetAll returns every moved
 * part to its rest pose. Lift and tap clips share one lazily fetched Animation, while the swing
 * runs on its own Animation.
 */
using UnityEngine;
using System.Collections;

public class BalloonHouse : DecopartsManager {

	/// <summary>
	/// Route points handed to the character, each already converted by TransformPoint in IsUsable.
	/// </summary>
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3[] thresholdPoint;
		public Vector3 waitPoint;
	}

	[SerializeField]
	protected Vector3 m_EntryPoint;
	[SerializeField]
	protected Vector3[] m_ThresholdPoint;
	[SerializeField]
	protected Vector3 m_WaitPoint;

	[SerializeField]
	protected int m_MaxEnteringCount = 1;
	/// <summary>
	/// Characters admitted since the last Finish; every busy check compares it with
	/// m_MaxEnteringCount, so with the default cap of 1 a single admitted character makes the house
	/// fully busy.
	/// </summary>
	int m_EnteringCount;

	[SerializeField]
	public Transform m_BalloonObjects;
	[SerializeField]
	public exSprite m_Shadow;
	[SerializeField]
	public float m_CharaOffsetY = 2.0f;

	[SerializeField]
	private Animation m_SwingAnimation;
	[SerializeField]
	public float m_SwingStartTime = 3.0f;
	[SerializeField]
	public float m_SwingStopTime = 7.0f;
	private bool m_IsSwinging;

	[SerializeField]
	private GameObject m_OpenDoor;
	[SerializeField]
	private GameObject m_CloseDoor;
	[SerializeField]
	private GameObject m_Light;

	private Vector3 m_BalloonDefaultLocalPosition = new Vector3(0f, 0f, 0f);
	private Vector2 m_ShadowDefaultScale = new Vector2(0.027f, 0.027f);

	private Animation m_LiftAnimation;
	private AnimationState m_BalloonSwingAnimationState;

	private static string ANIM_BALLOON_LIFT = "BalloonHouseAnimation";
	private static string ANIM_BALLOON_SWING = "BalloonSwing";

	private Animation GetLiftAnimation()
	{
		if (m_LiftAnimation == null) {
			m_LiftAnimation = GetComponent<Animation>();
		}
		return m_LiftAnimation;
	}

	public override Vector3[] GetEntryPoints ()
	{
		return RevisionTurn (new Vector3[] { m_EntryPoint });
	}

	public override bool IsBusy ()
	{
		return m_EnteringCount > 0;
	}

	public override bool IsAllBusy ()
	{
		return m_EnteringCount >= m_MaxEnteringCount;
	}

	public override bool IsBusyByEntryPoint (int i)
	{
		return IsAllBusy ();
	}

	public override bool IsPlayingAnimation ()
	{
		return IsAllBusy();
	}

	/// <summary>
	/// Sets the count straight to zero rather than decrementing, so one call frees every slot at
	/// once.
	/// </summary>
	public void Finish ()
	{
		m_EnteringCount = 0;
	}

	protected override void Awake ()
	{
		base.Awake ();
		// Caches the swing state by name, so m_SwingAnimation must hold a clip named BalloonSwing
		// for _StopSwingAnimation to read.
		m_BalloonSwingAnimationState = m_SwingAnimation [ANIM_BALLOON_SWING];
		m_EnteringCount = 0;
	}

	protected override DecopartsManager.Param IsUsable (Character chara)
	{
		if (IsAllBusy()) {
			return null;
		}

		Vector3 charaPoint = chara.transform.localPosition - this.transform.localPosition;
		Vector3 entributePoint = RevisionTurn (m_EntryPoint);
		// A cap of zero or less never admits anyone; otherwise the character must be within the
		// entry distance of the turned entry point before a slot is taken.
		if (0 < m_MaxEnteringCount) {
			if ((entributePoint - charaPoint).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				return null;
			}
			if (m_MaxEnteringCount <= m_EnteringCount) {
				return null;
			}
			++m_EnteringCount;
			RoutineParam param = new RoutineParam ();
			param.entryPoint = TransformPoint (m_EntryPoint);
			param.thresholdPoint = TransformPoint (m_ThresholdPoint);
			param.waitPoint = TransformPoint (m_WaitPoint);

			return CreateParam (CharacterState.Decoparts_BalloonHouse, param);
		}
		return null;
	}

	public void PlayTapAnimation()
	{
		if (!IsAnimating ()) {
			// When both tap clips exist, both Play calls run, and under Animation's default play
			// mode the second call stops the first in the same layer.
			if (GetLiftAnimation ().GetClip ("DecopartsTap") != null) {
				GetLiftAnimation ().Play ("DecopartsTap");
			}
			if (GetLiftAnimation ().GetClip ("DecopartsTap2") != null) {
				GetLiftAnimation ().Play ("DecopartsTap2");
			}
		}
	}

	public virtual void PlayAnimation() { }

	public void PlayLiftAnimation()
	{
		GetLiftAnimation ().Play (ANIM_BALLOON_LIFT);
	}

	public bool IsPlayingLiftAnimation()
	{
		return GetLiftAnimation ().IsPlaying (ANIM_BALLOON_LIFT);
	}

	public void PlaySwingAnimation()
	{
		m_IsSwinging = true;
		m_SwingAnimation.Play (ANIM_BALLOON_SWING);
	}

	public bool IsPlayingSwingAnimation()
	{
		return m_SwingAnimation.IsPlaying (ANIM_BALLOON_SWING);
	}

	public void StopSwingAnimation()
	{
		// The flag keeps repeated calls from stacking more stop coroutines while one is already
		// waiting.
		if (m_IsSwinging) {
			m_IsSwinging = false;
			StartCoroutine (_StopSwingAnimation ());
		}
	}
	private IEnumerator _StopSwingAnimation()
	{
		// Records the current loop index: at normalizedTime 2.4 it is 2, and the clip stops once
		// the value reaches 3.0, so the swing ends at a cycle boundary instead of mid-swing.
		float startCycle = Mathf.Floor (m_BalloonSwingAnimationState.normalizedTime);
		while (true) {
			// A new cycle starting, or the clip being rewound to zero, means the neutral pose.
			if (Mathf.Floor (m_BalloonSwingAnimationState.normalizedTime) > startCycle || m_BalloonSwingAnimationState.time == 0) {
				m_SwingAnimation.Stop (ANIM_BALLOON_SWING);
				break;
			}
			yield return null;
		}
		yield return null;
	}
	public bool IsAnimating()
	{
		return GetLiftAnimation ().isPlaying;
	}

	public void LightUp()
	{
		m_Light.SetActive (true);
	}

	public void LightDown()
	{
		m_Light.SetActive (false);
	}

	public void OpenDoor()
	{
		m_OpenDoor.SetActive (true);
		m_CloseDoor.SetActive (false);
	}

	public void CloseDoor()
	{
		m_OpenDoor.SetActive (false);
		m_CloseDoor.SetActive (true);
	}

	public void ResetAll()
	{
		GetLiftAnimation ().Stop (ANIM_BALLOON_LIFT);
		m_IsSwinging = false;
		m_SwingAnimation.Stop (ANIM_BALLOON_SWING);
		// Sets the Base child's world rotation back to identity, removing any tilt that was left
		// when the swing was stopped.
		m_SwingAnimation.transform.FindChild ("Base").rotation = Quaternion.Euler (Vector3.zero);
		m_BalloonObjects.localPosition = m_BalloonDefaultLocalPosition;

		m_Shadow.scale = m_ShadowDefaultScale;

		exSprite sprite = this.GetComponent<exSprite> ();
		if (sprite != null) {
			sprite.offset = new Vector2 (0f, 1f);
		}
	}
}
