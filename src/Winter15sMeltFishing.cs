/*
 * Runs a fishing decoration where each character takes one entry point. Each entry point is
 * paired, by index, with threshold, middle and stay points, an action type and reach times.
 * Claimed entries are held in the bitmask used; unless simultaneousUse is set, a single user makes
 * the whole decoration busy. The character routine drives the rod sprites, the fish animation, the
 * pond anchor sprites and the splash ripples through the public methods. Awake captures the
 * starting rod and anchor values, which Reset and VisibleRodClearPosition restore.
 */
using UnityEngine;
using System.Collections;

public class Winter15sMeltFishing : DecopartsManager {
	public PondAmplitude BoardAmplitude { get { return m_BoardAmplitude; } }
	
	public bool HasDecopartsPond() {
		return m_BoardAmplitude != null;
	}
	
	// ACTORとして入ったキャラ
	public Character Actor {
		get { return m_Actor; }
		set { m_Actor = value; }
	}
	
	public bool Fishing { get; set; }
	
	public FishingRod[] FishRod { get { return m_Rod; } }
	
	public enum ActionType {
		ACTOR = 0,
		VISITOR = 1,
		POND_ACTOR = 2,
		POND_VISITOR = 3,
	}
	
	/// <summary>
	/// Per-use data passed to the character state. useFlag is the bit that Finish must later
	/// release.
	/// </summary>
	[System.Serializable]
	public class RoutineParam {
		public Vector3 entryPoint;
		public Vector3 thresholdPoint;
		public Vector3 stayPoint;
		public Vector3 middlePoint;
        public ActionType actionType;
        public float thresholdPointReachTime;
        public float stayPointReachTime;
        public int index = 0;
		public int useFlag;
        public bool Playing = false;
	}

	// ActionType用
	public Vector3[] m_EntryPoint;
	/// <summary>
	/// IsUsable reads this array and the others below it at the same index as m_EntryPoint, so each
	/// must be at least as long as m_EntryPoint.
	/// </summary>
	public Vector3[] m_ThresholdPoint;
	public Vector3[] m_MiddlePoint;
	public Vector3[] m_StayPoint;
	public ActionType[] m_ActionType;
	public float TumblePercent = 40;
	public float FishEndTime = 1f;
	public float WaitTime = 0.6f;
	public float[] m_ThresholdPointReachTime;
	public float[] m_StayPointReachTime;

	public CharacterState changeState = CharacterState.Decoparts_MeltFishing;

	[System.Serializable]
	public class FishingRod {
		public exSprite Sprite;				// exSpriteをアタッチ
		public exSpriteAnimation Animation;						// 使用するFishing用のアニメーションを持つFishingのContainerGameObjectをアタッチ
		public GameObject Go;
		public Vector3 StartPosition;
		public Vector3 TurnMoveOffset;
		public Vector3 MoveOffset;
		public Vector2 BaseScale;		// 進行方向設定用
		public Vector2 TurnBaseScale;	// 進行方向設定用
		public Vector2 BaseOffset;		// 進行方向設定用 先端用設定項目のため使ってないかも
		public Vector2 TurnBaseOffset;	// 進行方向設定用 先端用設定項目のため使ってないかも
		public Vector2 BeginScale;		// Anim開始時のScale
		public Vector2 TurnBeginScale;	// 進行方向設定用
		public Vector2 BeginOffset;		// Anim開始時のOffset
		public Vector2 TurnBeginOffset;	// 進行方向設定用
	}
	
	[SerializeField]
	private FishingRod[] m_Rod;
	[SerializeField]
	private GameObject m_RodInit;
	[SerializeField]
	private Vector3 m_RodOffset;
	[SerializeField]
	private FishingRod m_Fish;
	private int m_EnteringCount; // 何人糸垂らしたか

	[SerializeField]
	private float m_MinPlayTime = 10;
	[SerializeField]
	private float m_MaxPlayTime = 30;
	[SerializeField]
	private float m_FadeTime = 2;

	/// <summary>
	/// When false, the first user makes every entry point busy. When true, each entry point has its
	/// own bit in used.
	/// </summary>
	[SerializeField]
	private bool simultaneousUse = false;

	private int used = 0;
	
	[SerializeField]
	private Character m_Actor;
	
	// 池振動用（2015winter）
	public Vector3 AmplitudeOffset;
	[SerializeField]
	private PondAmplitude m_BoardAmplitude;
	[SerializeField]
	private Vector3 m_PondRodOffset;
	[System.Serializable]
	public class RascalPondData {
		public exSprite Sprite;
		public Vector2 InitScale;
		public Vector2 MoveScale;
		public Vector2 InitOffset;
		public Vector2 MoveOffset;
	}
	[SerializeField]
	private RascalPondData[] m_AnchorData;
	[SerializeField]
	private GameObject m_SplashPrefab;
	[SerializeField]
	private Vector3[] m_SplashPosition;
	[SerializeField]
	private bool enableSplashPosition;
	public Vector3 CenterPoint = new Vector3(0f, 2f, 0f);
	
	public override Vector3[] GetEntryPoints() {
		// 反転を考慮する
		return RevisionTurn(m_EntryPoint);
	}
	
	public override bool IsBusy() {
		return used != 0;
	}
	public override bool IsAllBusy() {
		// With simultaneousUse and three entry points, all are busy only when used == (1 << 3) - 1
		// = 7.
		return (!simultaneousUse && used != 0) || (simultaneousUse && used == (1 << m_EntryPoint.Length) - 1);
	}
	public override bool IsPlayingAnimation() {
		return simultaneousUse ? IsAllBusy() : IsBusy();
	}
	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		if (simultaneousUse) {
			return ((1 << entryPointIndex) & used) != 0;
		}
		else {
			return used != 0;
		}
	}
	
	/// <summary>
	/// pIndex is not read; only the bits in pUseFlag are cleared.
	/// </summary>
	public void Finish(int pUseFlag, int pIndex) {
		used &= ~pUseFlag;
	}
	
	/// <summary>
	/// Rod positions, scales and offsets are recorded from the scene here, before anything moves
	/// them, because ResetRodPosition and VisibleRodClearPosition restore these values.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		
		// 竿の初期位置を記録する
		SetRodPosition();
        Fishing = false;
		used = 0;
		// 池振動用
		_SetAnchorData();
	}
	
	/// <summary>
	/// Stops the rod and fish animations, hides the rods and returns them to their start. Without a
	/// pond, the line object is hidden. With a pond, the anchors are restored and the line is shown
	/// if it was inactive.
	/// </summary>
	public void Reset() {
		Fishing = false;
		Actor = null;
		RodAnime(false);
		VisibleRod(false);
		FishAnime(false);
		ResetRodPosition();
		// 池による上下あり or なしのデコパーツ
		if (!HasDecopartsPond()) {
			VisibleRodInit(false);
		}
		else {
			VisibleRodClearPosition();
		}
		// 池ありで糸が非表示なら表示する
		if (HasDecopartsPond()) {
			if (m_RodInit.activeSelf == false) {
				VisibleRodInit(true);
			}
		}
	}
	
    public float GetPlayTime()
    {
        return Random.Range(m_MinPlayTime, m_MaxPlayTime);
    }
	
	/// <summary>
	/// Applies RevisionTurn to the object's position plus CenterPoint; the default (0, 2, 0) is two
	/// units up.
	/// </summary>
	public Vector3 GetCenterPoint() {
		return this.RevisionTurn(this.transform.localPosition + this.CenterPoint);
	}
	
	/// <summary>
	/// The turned copies mirror only x: a MoveOffset of (0.5, 0.2, 0) becomes a TurnMoveOffset of
	/// (-0.5, 0.2, 0), and scale and offset are mirrored the same way.
	/// </summary>
	private void SetRodPosition() {
		for (int i = 0; i < m_Rod.Length; i++) {
			m_Rod[i].StartPosition = m_Rod[i].Go.transform.localPosition;
			Vector3 turnMove = m_Rod[i].MoveOffset;
			turnMove.x = turnMove.x * -1;
			m_Rod[i].TurnMoveOffset = turnMove;
			m_Rod[i].BaseScale = m_Rod[i].Sprite.scale;
			m_Rod[i].BaseOffset = m_Rod[i].Sprite.offset;
			Vector2 turnBaseScale = m_Rod[i].BaseScale;
			turnBaseScale.x = turnBaseScale.x * -1;
			m_Rod[i].TurnBaseScale = turnBaseScale;
			Vector2 turnBaseOffset = m_Rod[i].BaseOffset;
			turnBaseOffset.x = turnBaseOffset.x * -1;
			m_Rod[i].TurnBaseOffset = turnBaseOffset;
		}
	}

	/// <summary>
	/// Restores the unturned base scale and offset, not the turned copies.
	/// </summary>
	public void ResetRodPosition() {
		for (int i = 0; i < m_Rod.Length; i++) {
			m_Rod[i].Go.transform.localPosition = m_Rod[i].StartPosition;
			m_Rod[i].Sprite.scale = m_Rod[i].BaseScale;
			m_Rod[i].Sprite.offset = m_Rod[i].BaseOffset;
		}
	}
	
	/// <summary>
	/// The clip name is this object's name, an underscore, and the fish object's name. The frame is
	/// set before the sprite is enabled, and the clip plays only when showing.
	/// </summary>
	public void FishAnime(bool pVisible) {
		if (m_Fish != null) {
			m_Fish.Animation.SetFrame(this.gameObject.name.ToString() + "_" + m_Fish.Go.name.ToString(), -1);
			m_Fish.Sprite.enabled = pVisible;
			if (pVisible) {
				m_Fish.Animation.Play(this.gameObject.name.ToString() + "_" + m_Fish.Go.name.ToString());
			}
		}
	}
	
	// 池振動用
	private void _SetAnchorData() {
		// Anchor start values are captured only when a pond is present.
		if(HasDecopartsPond() && m_AnchorData.Length > 0) {
			for (int i = 0; i < m_AnchorData.Length; ++i) {
			exSprite sprite = m_AnchorData[i].Sprite;
				m_AnchorData[i].InitScale = sprite.scale;
				m_AnchorData[i].InitOffset = sprite.offset;
			}
		}
	}
	
	// 池用デコ
	public void RippeCreate() {
		// Clones the splash prefab as a child at each turned position, with no rotation. The
		// ripple sound plays once after all clones, and only when a prefab is set.
		if (m_SplashPrefab != null) {
			foreach(Vector3 pos in m_SplashPosition) {
				var go = DecopartsUtil.PrefabController.CloneAsChildren(
					m_SplashPrefab, this.transform, DecopartsUtil.CloneMode.FollowParent);
				go.transform.localPosition = RevisionTurn(pos);
				go.transform.rotation = Quaternion.identity;
				go.SetActive(true);
			}
			// 波紋サウンド
			SoundManager soundManager = EL_Singleton<SoundManager>.GetInstance();
			soundManager.Play(SoundManager.SE.Ripple, -1);
		}
	}
	
	public bool HasAmplitude() {
		// 対象が存在しなかった場合の対応
		return this.m_BoardAmplitude != null;
	}
	
	// 糸の部分
	public void VisibleRodInit(bool pVisible) {
		if (m_RodInit != null) {
			m_RodInit.SetActive(pVisible);
		}
	}
	
	/// <summary>
	/// Anchors are flipped only when the decoration is turned. VisibleRodClearPosition calls this
	/// after restoring the unflipped start scale.
	/// </summary>
	public void VisibleRodFlipH() {
		if(m_AnchorData.Length > 0) {
			for (int i = 0; i < m_AnchorData.Length; ++i) {
				if (IsTurned()) {
					m_AnchorData[i].Sprite.HFlip();
				}
			}
		}
	}
	
	/// <summary>
	/// Moves the line object to the turned pond offset and puts each anchor sprite at its move
	/// scale and offset.
	/// </summary>
	public void VisibleRodSetPosition() {
		m_RodInit.transform.localPosition = RevisionTurn(m_PondRodOffset);
		if(m_AnchorData.Length > 0) {
			for (int i = 0; i < m_AnchorData.Length; ++i) {
				m_AnchorData[i].Sprite.scale = m_AnchorData[i].MoveScale;
				m_AnchorData[i].Sprite.offset = m_AnchorData[i].MoveOffset;
			}
		}
	}
	
	public void VisibleRodClearPosition() {
		m_RodInit.transform.localPosition = Vector3.zero;
		if(m_AnchorData.Length > 0) {
			for (int i = 0; i < m_AnchorData.Length; ++i) {
				m_AnchorData[i].Sprite.scale = m_AnchorData[i].InitScale;
				m_AnchorData[i].Sprite.offset = m_AnchorData[i].InitOffset;
			}
		}
		VisibleRodFlipH();
	}
	
	// 竿の部分
	public void Fade(bool pVisible) {
		if (m_Rod != null && m_Rod.Length > 0) {
			StartCoroutine(_Fade(pVisible));
		}
	}
	/// <summary>
	/// Alpha follows _t / m_FadeTime; with m_FadeTime 2, it reaches 0.5 after one second. Fading in
	/// enables the sprites on every step, while fading out disables them only after the loop ends.
	/// </summary>
	private IEnumerator _Fade(bool pVisible) {
		for (float _t = 0; _t < m_FadeTime; _t += Time.deltaTime) {
			for (int i = 0; i < m_Rod.Length; i++) {
				if (pVisible) {
					m_Rod[i].Sprite.enabled = pVisible;
					m_Rod[i].Sprite.color = Color.Lerp(new Color(1,1,1,0), Color.white, _t / m_FadeTime);
				}
				else {
					m_Rod[i].Sprite.color = Color.Lerp(Color.white, new Color(1,1,1,0), _t / m_FadeTime);
				}
			}
			yield return null;
		}
		for (int i = 0; i < m_Rod.Length; i++) {
			if (!pVisible) {
				m_Rod[i].Sprite.enabled = pVisible;
			}
		}
		yield return null;
	}
	public void VisibleRod(bool pVisible) {
		if (m_Rod != null && m_Rod.Length > 0) {
			for (int i = 0; i < m_Rod.Length; i++) {
				m_Rod[i].Sprite.enabled = pVisible;
			}
		}
	}

    /// <summary>
    /// pIndex must be a valid index into m_Rod.
    /// </summary>
    public void VisibleTargetHideRod(bool pVisible, int pIndex) {
        if (m_Rod != null && m_Rod.Length > 0) {
            m_Rod[pIndex].Sprite.enabled = pVisible;
        }
    }
	
	/// <summary>
	/// Each rod's clip is named from this object's name and the rod object's name. The callback
	/// runs once after all rods, and only if there are any rods.
	/// </summary>
	public void RodAnime(bool playing, System.Action pCallback = null) {
		if (m_Rod != null && m_Rod.Length > 0) {
			for (int i = 0; i < m_Rod.Length; i++) {
				m_Rod[i].Animation.SetFrame(this.gameObject.name.ToString() + "_" + m_Rod[i].Go.name.ToString(), -1);
				if (playing) {
					m_Rod[i].Animation.Play(this.gameObject.name.ToString() + "_" + m_Rod[i].Go.name.ToString());					
				}
			}
            if (pCallback != null) {
                pCallback();
            }
		}
	}
	
	protected override Param IsUsable(Character chara) {
        // In single-use mode, any existing user makes this return early.
        if(IsAllBusy()) {
			return null;
		}
        Vector3 diff = chara.transform.localPosition - this.transform.localPosition;
        for(int index=0; index<m_EntryPoint.Length; ++index) {
            Vector3 entryPoint = RevisionTurn(m_EntryPoint[index]);
			int entryMask = 1 << index;

			// 使用中なのでだめ
			if( (entryMask & used) != 0 ) {
				continue;
			}
			// 近いところだけ（entryPointのランダムが大きくなるとやられる）
			if( (entryPoint - diff).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}
			
			// 使用
			used |= entryMask;
			
			RoutineParam param = new RoutineParam();
			param.entryPoint = RevisionTurn(m_EntryPoint[index]);
			param.thresholdPoint = RevisionTurn(m_ThresholdPoint[index]);
			param.stayPoint = RevisionTurn(m_StayPoint[index]);
			param.middlePoint = RevisionTurn(m_MiddlePoint[index]);
			param.actionType = m_ActionType[index];
			param.useFlag = entryMask;
			param.index = index;
            param.Playing = true;
            param.thresholdPointReachTime = m_ThresholdPointReachTime[index];
            param.stayPointReachTime = m_StayPointReachTime[index];
            // Only an ACTOR entry records the character as Actor. Reset clears it again.
            if (param.actionType == ActionType.ACTOR) {
                Actor = chara;
            }
			return CreateParam(changeState, param);
		}
		return null;
	}
}
