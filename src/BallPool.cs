/*
 * Lets characters into a pool decoration while counting occupants in m_EnteringCount. IsUsable
 * admits a character only while the count is below m_MaxEnteringCount and the character is close
 * to the entry point; it then raises the count, picks a dive or a jump routine at random and wraps
 * its RoutineParam with changeState through CreateParam. Finish lowers the count again; until it
 * is called the slot stays taken. The busy queries all derive from that count.
 */
using System;
using UnityEngine;

public class BallPool : DecopartsManager
{
	public enum ActionType
	{
		Jump,
		Dive,
	}

	/// <summary>
	/// Only the fields of the chosen ActionType are filled; the rest keep their defaults.
	/// </summary>
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 jumpPoint;
		public Vector3 stayPoint;
		public Vector3 exitPoint;

		public float thresholdPointReachTime;
		public float sitTime;
		public float stayPointReachTime;
		public float stayAnimTime;
		public GameObject particle;
		public Vector3 particlePoint;
		public Vector3 jumpPointHigh;

		public int jumpCountMax;
		public int jumpCountMin;
		public int termCountMin;
		public int termCountMax;

		//ダイブパラメータ
		public float actionStartTiming;           //ダイブ開始タイミング
		public float action2StartTiming;          //アニメーション切り替えタイミング
		public float diveJumpHeight;              //着地点パラメータ
		public Vector3 diveLandingOffset;         //着地点オフセット

		public ActionType actionType;

		//ダイブパラメータ
		public float actionTime;                //ダイブ時間
		public Vector3 actionPoint;             //ダイブ中間位置
		public float situpTime;               //スワン時間

		public float minSitTime;				//座っている時間
		public float maxSitTime;				//座っている時間

	}

	[SerializeField]
	private Vector3 m_EntryPoint;
	[SerializeField]
	private Vector3 m_JumpPoint;
	[SerializeField]
	private Vector3 m_ExitPoint;
	[SerializeField]
	private float m_ThresholdPointReachTime = 0.05f;
	[SerializeField]
	private float m_SitTime = 0.05f;
	[SerializeField]
	private GameObject m_BallParticle;
	[SerializeField]
	private Vector3 m_ParticlePoint;
	[SerializeField]
	private Vector3 m_JumpPositionHigh;
	/// <summary>
	/// Capacity; at 0 or below IsAllBusy is always true and IsUsable admits no one.
	/// </summary>
	[SerializeField]
	private int m_MaxEnteringCount = 1;
	[SerializeField]
	private int m_JumpCountMAX = 3;
	[SerializeField]
	private int m_JumpCountMIN = 3;
	[SerializeField]
	private int m_TermCountMIN = 1;
	[SerializeField]
	private int m_TermCountMAX = 4;

	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_PlasticPool;

	private int m_EnteringCount;
	private int m_LockRequestCount;
	private float m_LastExitTime;

	/// <summary>
	/// Chance of a dive in percent: 30 gives about three dives in ten, 0 or less gives none.
	/// </summary>
	[SerializeField]
	float diveParsent;
	[SerializeField]
	float diveTime;
	[SerializeField]
	float diveStartTiming;
	[SerializeField]
	float diveJumpHeight;
	[SerializeField]
	float diveAnimeSwitchTiming;
	[SerializeField]
	float diveSitupTime;
	[SerializeField]
	float minSitTime = 5f;
	[SerializeField]
	float maxSitTime = 10f;
	[SerializeField]
	Vector3 diveLandingOffset;

	[SerializeField]
	public Vector3 divePoint;

	public override Vector3[] GetEntryPoints()
	{
		// A single entry point, passed through RevisionTurn like the routine points.
		return RevisionTurn(new[] { m_EntryPoint });
	}

	public override bool IsBusy()
	{
		return m_EnteringCount > 0;
	}

	public override bool IsAllBusy()
	{
		return m_EnteringCount >= m_MaxEnteringCount;
	}

	/// <summary>
	/// Ignores the index because the pool has one entry point; reports whether capacity is reached.
	/// </summary>
	public override bool IsBusyByEntryPoint(int i)
	{
		return IsAllBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish()
	{
		// Pairs with the increment in IsUsable.
		m_EnteringCount--;
	}

	protected override void Awake()
	{
		base.Awake();
		// Starts empty after the base setup.
		m_EnteringCount = 0;
	}

	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			return null;
		}

		// Both positions are local, so the character and the pool are compared in their parent's
		// space.
		var pos = chara.transform.localPosition - transform.localPosition;
		var entryPoint = RevisionTurn(m_EntryPoint);
		if (0 < m_MaxEnteringCount)
		{
			var d = (entryPoint - pos).sqrMagnitude;
			// Squared distances are compared, avoiding a square root.
			if (d > ENTRY_DISTANCE_LIMIT_SQR)
			{
				return null;
			}

			// Counted before the routine starts, so a second caller sees the slot taken at once.
			m_EnteringCount++;

			bool bDive = UnityEngine.Random.Range(0f, 100f) < diveParsent;

			var param = new RoutineParam();
			param.entryPoint = entryPoint;
			param.jumpPoint = RevisionTurn(m_JumpPoint);
			param.exitPoint = RevisionTurn(m_ExitPoint);


			// Dive routine: timing, mid point, landing and sit time range; jump settings stay
			// unset.
			if (bDive)
			{
				// ダイブ
				param.actionStartTiming = diveStartTiming;
				param.actionTime = diveTime;
				param.actionPoint = RevisionTurn(divePoint);
				param.situpTime = diveSitupTime;

				param.action2StartTiming = diveAnimeSwitchTiming;
				param.diveJumpHeight = diveJumpHeight;
				param.diveLandingOffset = diveLandingOffset;
				param.minSitTime = minSitTime;
				param.maxSitTime = maxSitTime;

				param.particle = m_BallParticle;
				param.particlePoint = m_ParticlePoint;
				param.actionType = ActionType.Dive;
			}
			else
			{
				// 威嚇ジャンプダイブ

				param.thresholdPointReachTime = m_ThresholdPointReachTime;
				param.sitTime = m_SitTime;
				param.particle = m_BallParticle;
				param.particlePoint = m_ParticlePoint;
				param.jumpPointHigh = m_JumpPositionHigh;
				param.jumpCountMax = m_JumpCountMAX;
				param.jumpCountMin = m_JumpCountMIN;
				param.termCountMax = m_TermCountMAX;
				param.termCountMin = m_TermCountMIN;

				param.actionType = ActionType.Jump;
			}

			return CreateParam(changeState, param);
		}
		return null;
	}

	public bool IsAnimating()
	{
		// Needs an Animation component on this object.
		return this.GetComponent<Animation>().isPlaying;
	}

	public void PlaySE() {
		// The sound is skipped when no camera sees the renderer.
		var isVisible = this.GetComponent<Renderer>().isVisible;

		if(isVisible) {
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.BallPool, -1);
		}
	}
}
