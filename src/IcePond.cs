/*
 * Lets characters claim entry spots on an ice pond, where spot 0 leads to a sit routine and every
 * other spot leads to a skate routine. m_Used holds one bit per claimed spot: IsUsable sets it,
 * Finish clears it with the useFlag it handed out, and the IsBusy queries read it. The decoration
 * counts as playing an animation only while every spot is taken.
 */
using UnityEngine;

public class IcePond : DecopartsManager {
	public class RoutineParam {
		public int index;
		public int useFlag;
		public bool isSkateMode;
		public Vector3 entryPoint;
		public Vector3 exitPoint;
		public Vector3 sitFromPoint;
		public Vector3 sitToPoint;
		public Vector3 skateFromPoint;
		public Vector3 skateToPoint;
		public Vector3 tumbleModeOffset;
		public Vector3 slipModeOffset;
		public float minActionTime;
		public float maxActionTime;
	}

	[SerializeField]
	private bool m_DebugShowSitMode;

	[SerializeField]
	private bool m_DebugShowSkate1Mode;

	[SerializeField]
	private bool m_DebugShowSkate2Mode;

	[SerializeField]
	private bool m_DebugShowSkate3Mode;

	[SerializeField]
	private bool m_DebugShowSlipModeOffset;

	[SerializeField]
	private Vector3[] m_EntryPoint;

	[SerializeField]
	private Vector3[] m_ExitPoint;

	[SerializeField]
	private Vector3 m_SitFromPoint;

	[SerializeField]
	private Vector3 m_SitToPoint;

	[SerializeField]
	private Vector3[] m_SkateFromPoints;

	[SerializeField]
	private Vector3[] m_SkateToPoints;

	[SerializeField]
	private Vector3 m_TumbleModeOffset;

	[SerializeField]
	private Vector3 m_SlipModeOffset;

	[SerializeField]
	private float[] m_MinActionTimes;

	[SerializeField]
	private float[] m_MaxActionTimes;

	private int m_Used;

	public override Vector3[] GetEntryPoints() {
		return RevisionTurn(m_EntryPoint);
	}

	public override bool IsBusy() {
		return 0 != m_Used;
	}

	public override bool IsAllBusy() {
		// This is the full mask of n ones; with 3 entry points, (1 << 3) - 1 = 7, so all three
		// bits must be set.
		return ((1 << m_EntryPoint.Length) - 1) == m_Used;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		return 0 != (((1 << entryPointIndex) & m_Used));
	}

	public override bool IsPlayingAnimation() {
		return IsAllBusy();
	}

	public void Finish(int useFlag) {
		m_Used &= ~useFlag;
	}
	protected override void Awake() {
		base.Awake();
		m_Used = 0;
	}

	protected override Param IsUsable(Character chara) {
		// When every spot is claimed, this returns early and skips the distance checks.
		if(IsAllBusy()) {
			return null;
		}
		Vector3 point = chara.transform.localPosition - transform.localPosition;
		for(int i=0; i<m_EntryPoint.Length; ++i) {
			int bit = 1 << i;
			if(0 != (bit & m_Used)) {
				continue;
			}
			// The point is already turned, and the distance check uses all three axes against
			// ENTRY_DISTANCE_LIMIT_SQR.
			Vector3 entryPoint = GetEntryPoints()[i];
			if((entryPoint - point).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}
			m_Used |= bit;
			var param = new RoutineParam();
			param.index = i;
			param.useFlag = bit;
			param.entryPoint = entryPoint;
			param.exitPoint = RevisionTurn(m_ExitPoint[i]);
			// The skate arrays are offset by one because spot 0 has no entry in them; spot 2 reads
			// m_SkateFromPoints[1] and m_SkateToPoints[1].
			if(i == 0) {
				param.isSkateMode = false;
				param.sitFromPoint = RevisionTurn(m_SitFromPoint);
				param.sitToPoint = RevisionTurn(m_SitToPoint);
			} else {
				param.isSkateMode = true;
				param.skateFromPoint = RevisionTurn(m_SkateFromPoints[i-1]);
				param.skateToPoint = RevisionTurn(m_SkateToPoints[i-1]);
				param.tumbleModeOffset = RevisionTurn(m_TumbleModeOffset);
				param.slipModeOffset = RevisionTurn(m_SlipModeOffset);
			}
			// Action time bounds are set per spot, so both arrays need one entry for each entry
			// point, spot 0 included.
			param.minActionTime = m_MinActionTimes[i];
			param.maxActionTime = m_MaxActionTimes[i];
			return CreateParam(CharacterState.Decoparts_IcePond, param);
		}
		return null;
	}

	/// <summary>
	/// 再生中か
	/// </summary>
	public bool IsAnimating() {
		return GetComponent<Animation>().isPlaying;
	}
}
