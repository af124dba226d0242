/*
 * Manages a bath decoration whose lid fades in and out. Slots are bits in sits: IsUsable reserves
 * the first free slot whose entry point is near the character and passes its turned points and
 * timings to the character state, and Finish releases it. PlayLidOpenAnimation and
 * PlayLidCloseAnimation only set a flag that Update follows to fade the lid out or back in. Clear
 * resets the lid and records its position for LidSetDefault.
 */
using UnityEngine;

public class DiveFuta : DecopartsManager {
	public class RoutineParam {
		public Vector3 entryPoint;
		public Vector3 jumpPoint;
		public Vector3 sitPoint;
		public Vector3 playPoint;
		public Vector3 exitPoint;
		public bool bath;
		public float sitStartTiming;
		public float sitTime;
		public float actionMinTime;
		public float actionMaxTime;
		public float closeMinTime;
		public float closeMaxTime;
		public int index;
		public int useMask;
	}
	CharacterState changeState = CharacterState.Decoparts_DiveFuta;

	[SerializeField]float m_ActionMinTime = 30.0f;
	[SerializeField]float m_ActionMaxTime = 60.0f;
	[SerializeField]float m_SitTime = 0.8f;
	[SerializeField]float m_SitStartTiming = 0.7f;

	[SerializeField]int m_CloseMinTime = 10;
	[SerializeField]int m_CloseMaxTime = 20;

	[SerializeField]Vector3[] m_EntryPoints;
	[SerializeField]Vector3[] m_JumpPoints;
	[SerializeField]Vector3[] m_SitPoints;
	[SerializeField]Vector3 m_PlayPoint;
	[SerializeField]Vector3[] m_ExitPoints;

	[SerializeField]exSprite m_GoemonLid;
	[SerializeField]exSprite m_GoemonBath;

	bool m_ColorFlag;
	float m_ColorTime = 1f;
	Color ColorAlpha = new Color(1f,1f,1f,0f);
	Color ColorDef = new Color(1f,1f,1f,1f);

	int sits;
	
	Vector3 m_LidDefaultPosition;

	protected override void Update()
	{
		base.Update();
		// m_ColorTime moves between 0 and 1 over one second and serves directly as the lerp
		// weight, so at 0.25 the lid alpha is 0.25. Only alpha changes; the lid's RGB is kept.
		if (m_ColorFlag) {
			m_ColorTime -= Time.deltaTime;
			if (m_ColorTime < 0) {
				m_ColorTime = 0;
			}
			Color alphaColor = m_GoemonLid.color;
			Color defColor = m_GoemonLid.color;
			alphaColor.a = ColorAlpha.a;
			defColor.a = ColorDef.a;
			m_GoemonLid.color = Color.Lerp (alphaColor, defColor , m_ColorTime / 1.0f);
		}
		else {
			m_ColorTime += Time.deltaTime;
			if (m_ColorTime > 1) {
				m_ColorTime = 1;
			}
			Color alphaColor = m_GoemonLid.color;
			Color defColor = m_GoemonLid.color;
			alphaColor.a = ColorAlpha.a;
			defColor.a = ColorDef.a;
			m_GoemonLid.color = Color.Lerp (alphaColor, defColor , m_ColorTime / 1.0f);
		}
	}

	public override Vector3[] GetEntryPoints() {
		return RevisionTurn (m_EntryPoints);
	}
	
	public override bool IsBusy() {
		return sits != 0; 
	}
	public override bool IsAllBusy() {
		// With two sit points, check is 0b11.
		int check = (1 << m_SitPoints.Length) - 1;
		return (sits & check) == check; 
	}
	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		return (sits & (1 << entryPointIndex)) != 0; 
	}
	public override bool IsPlayingAnimation() {
		return IsAllBusy();
	}
	public void Finish(int useMask) {
		// Clear afterwards sets sits to zero, so every slot is freed, not only the bits in
		// useMask.
		sits &= ~useMask;
		Clear();
	}
	void Clear()
	{
		m_ColorFlag = false;
		m_ColorTime = 1f;
		PlayLidCloseAnimation();
		if (m_GoemonLid != null) {
			m_GoemonLid.color = ColorDef;
		}
		sits = 0;
		// The captured position is the one LidSetDefault restores, so it reflects wherever the lid
		// sits when Clear runs from Awake or Finish.
		m_LidDefaultPosition = m_GoemonLid.transform.localPosition;
	}

	public void PlayLidOpenAnimation()
	{
		m_ColorFlag = true;
	}
	
	public void PlayLidCloseAnimation()
	{
		m_ColorFlag = false;
	}

	protected override void Awake() {
		base.Awake ();
		Clear();
	}

	protected override Param IsUsable(Character chara) {
		if (IsAllBusy ()) {
			return null; 
		}

		// Character position relative to this object, compared below with each turned entry point.
		Vector3 offset = chara.transform.localPosition - this.transform.localPosition;

		for (int i = 0; i < m_EntryPoints.Length; i++) {
			
			Vector3 entry = RevisionTurn (m_EntryPoints [i]);
			Vector3 exit = RevisionTurn (m_ExitPoints [i]);

			int currentIndexMask = 1 << i;

			if ((sits & currentIndexMask) != 0) {
				continue; 
			}

			// Squared distances avoid a square root; slots whose entry is too far from the
			// character are skipped.
			if ((entry - offset).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}
			
			RoutineParam param = new RoutineParam ();			
			param.entryPoint = entry;
			param.exitPoint = exit;
			param.sitStartTiming = m_SitStartTiming;
			param.sitTime = m_SitTime;
			param.jumpPoint = RevisionTurn (m_JumpPoints [i]);
			param.sitPoint = RevisionTurn (m_SitPoints [i]);
			param.useMask = currentIndexMask;
			param.actionMinTime = m_ActionMinTime;
			param.actionMaxTime = m_ActionMaxTime;
			param.closeMinTime = m_CloseMinTime;
			param.closeMaxTime = m_CloseMaxTime;
			param.index = i;
			sits |= param.useMask;

			return CreateParam (changeState, param); 
		}

		return null; 
	}

	public bool IsAnimating() {
		return GetComponent<Animation>().isPlaying;
	}

	/*! ふたの位置をリセットする
	@param なし
	@retval なし
	*/
	public void LidSetDefault()
	{
		m_GoemonLid.transform.localPosition = m_LidDefaultPosition;
		m_GoemonLid.transform.rotation = Quaternion.Euler(Vector3.zero);
	}
}
