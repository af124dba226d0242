/*
 * Drives an event reward decoration whose look and availability follow a reward state that is read
 * from NamekoEventUtil each time it is needed. Update compares that state with the one seen on the
 * previous frame. On entering LEVEL5 it resets both characters to their idle points and shows
 * them, and on entering LEVEL4 it hides them and stops the smoke. While the state is LEVEL5 and
 * m_IsUsing is clear, one nearby character can claim the decoration through IsUsable, and it stays
 * claimed until Finish or Initialize clears the flag. GetNextAction draws weighted random actions
 * from m_ActionParamList.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using System.Collections.Generic;
using System;

public class NamekoEventReward : DecopartsManager {
	[Serializable]
	public class RoutineParam
	{
	}

	/// <summary>
	/// Handles to one character's object, sprite, animation and transform; game is what the reset
	/// and play methods show or hide.
	/// </summary>
	[Serializable]
	public class NamekoCharacter {
		public GameObject game;
		public exSprite spriteAnime;
		public Animation anime;
		public CollaborationCharacter character;
		public Transform transform;
		public float animeDelay;
	}

	[Serializable]
	public class CatPos {
		public DecopartsManager m_Decoparts;
		public List<Vector3> m_WaitPointList = new List<Vector3>();
		public List<Vector3> m_SitPointList  = new List<Vector3>();
		public List<Vector3> m_DancePointList  = new List<Vector3>();
		public List<Vector3> m_HousePointList  = new List<Vector3>();

		/// <summary>
		/// Each read passes the stored local points through m_Decoparts.TransformPointList, so
		/// m_Decoparts must be assigned and the result follows the decoration's current placement.
		/// </summary>
		public List<Vector3> WaitPointList {
			get {
				return m_Decoparts.TransformPointList( m_WaitPointList );
			}
		}
		public List<Vector3> SitPointList {
			get {
				return m_Decoparts.TransformPointList( m_SitPointList );
			}
		}
		public List<Vector3> DancePointList {
			get {
				return m_Decoparts.TransformPointList( m_DancePointList );
			}
		}
		public List<Vector3> HousePointList {
			get {
				return m_Decoparts.TransformPointList( m_HousePointList );
			}
		}
	}

	/// <summary>
	/// Same layout as CatPos plus m_NoneWorkingPointList, whose first entry is where NamekokunReset
	/// parks the character in LEVEL5.
	/// </summary>
	[Serializable]
	public class NamekoPos {
		public DecopartsManager m_Decoparts;
		public List<Vector3> m_NoneWorkingPointList = new List<Vector3>();
		public List<Vector3> m_WaitPointList = new List<Vector3>();
		public List<Vector3> m_SitPointList  = new List<Vector3>();
		public List<Vector3> m_DancePointList  = new List<Vector3>();
		public List<Vector3> m_HousePointList  = new List<Vector3>();

		public List<Vector3> NoneWorkingPointList {
			get {
				return m_Decoparts.TransformPointList( m_NoneWorkingPointList );
			}
		}
		public List<Vector3> WaitPointList {
			get {
				return m_Decoparts.TransformPointList( m_WaitPointList );
			}
		}
		public List<Vector3> SitPointList {
			get {
				return m_Decoparts.TransformPointList( m_SitPointList );
			}
		}
		public List<Vector3> DancePointList {
			get {
				return m_Decoparts.TransformPointList( m_DancePointList );
			}
		}
		public List<Vector3> HousePointList {
			get {
				return m_Decoparts.TransformPointList( m_HousePointList );
			}
		}
	}

	/// <summary>
	/// Same layout as NamekoPos; PeroReset parks the character at the first m_NoneWorkingPointList
	/// entry.
	/// </summary>
	[Serializable]
	public class PeroPos {
		public DecopartsManager m_Decoparts;
		public List<Vector3> m_NoneWorkingPointList = new List<Vector3>();
		public List<Vector3> m_WaitPointList = new List<Vector3>();
		public List<Vector3> m_SitPointList  = new List<Vector3>();
		public List<Vector3> m_DancePointList  = new List<Vector3>();
		public List<Vector3> m_HousePointList  = new List<Vector3>();
		
		public List<Vector3> NoneWorkingPointList {
			get {
				return m_Decoparts.TransformPointList( m_NoneWorkingPointList );
			}
		}
		public List<Vector3> WaitPointList {
			get {
				return m_Decoparts.TransformPointList( m_WaitPointList );
			}
		}
		public List<Vector3> SitPointList {
			get {
				return m_Decoparts.TransformPointList( m_SitPointList );
			}
		}
		public List<Vector3> DancePointList {
			get {
				return m_Decoparts.TransformPointList( m_DancePointList );
			}
		}
		public List<Vector3> HousePointList {
			get {
				return m_Decoparts.TransformPointList( m_HousePointList );
			}
		}
	}

	/// <summary>
	/// SIT, DANCE and HOUSE are 0 to 2 and double as indexes into m_ActionParamList in
	/// GetActionParam, while WAIT and NONE are negative.
	/// </summary>
	public enum ACTION_TYPE {
		NONE = -2,
		WAIT = 	-1,
		SIT  = 	0,
		DANCE = 1,
		HOUSE = 2,
		MAX = 3,
	}
	[Serializable] public class ActionParam {
		public ACTION_TYPE actionType;
		/// <summary>
		/// Weight of this action; GetNextAction gives it one slot per whole unit, rounded up.
		/// </summary>
		public float actionPercent;
		public float minActionTime;
		public float maxActionTime;
	}
	[SerializeField] public Vector3				m_EntryPoint     = Vector3.zero;

	/// <summary>
	/// Set by IsUsable when a character claims the decoration; every busy check reads it.
	/// </summary>
	private bool m_IsUsing = false;
	
	/// <summary>
	/// State seen on the previous Update, used to spot the frame on which the state changes.
	/// </summary>
	private NamekoEventUtil.STATE m_PrevState;
	/// <summary>
	/// Read from NamekoEventUtil on each access rather than stored.
	/// </summary>
	private NamekoEventUtil.STATE m_NowState {
		get {
			return NamekoEventUtil.GetRewardState();
		}
	}
	private NamekoEventUtil.STATE LEVEL4 {
		get {
			return NamekoEventUtil.STATE.LEVEL4;
		}
	}
	private NamekoEventUtil.STATE LEVEL5 {
		get {
			return NamekoEventUtil.STATE.LEVEL5;
		}
	}

	[SerializeField]
	private Transform m_SmokePos;
	private ParticleEmitter m_SmokeParticle;
	[SerializeField]
	public NamekoCharacter m_NamekoKun = null;
	[SerializeField]
	public NamekoCharacter m_Pero = null;
	
	public CatPos m_CatPos;
	public NamekoPos m_NamekoPos;
	public PeroPos m_PeroPos;

	[SerializeField]
	public List<ActionParam> m_ActionParamList;
	/// <summary>
	/// Maps slot index to action; it is built on the first GetNextAction call and never rebuilt, so
	/// later edits to m_ActionParamList do not reach it.
	/// </summary>
	private Dictionary<int, ACTION_TYPE> m_CachedActionPer;
	/// <summary>Sounds a tap plays, one picked at random.</summary>
	[SerializeField]
	private List<SoundManager.SE> m_tapSEList;
	
	/// <summary>
	/// The single entry point is offered only while the decoration is free and the state is LEVEL5;
	/// otherwise the result is null.
	/// </summary>
	public override Vector3[] GetEntryPoints ()
	{
		if (this.m_IsUsing)
		{
			return null;
		}
		if (this.m_NowState != LEVEL5) {
			return null;
		}
		return this.RevisionTurn( new Vector3[]{ this.m_EntryPoint } );
	}

	/// <summary>
	/// Uses TransformPoint, not the RevisionTurn that GetEntryPoints applies.
	/// </summary>
	public Vector3 GetEntryPoint ()
	{
		return this.TransformPoint (this.m_EntryPoint);
	}
	
	public ObjectManager GetObjectManager ()
	{
		return this.objManager;
	}
	
	public override bool IsBusy ()
	{
		return this.m_IsUsing;
	}
	
	public override bool IsAllBusy ()
	{
		return this.IsBusy ();
	}
	
	public override bool IsBusyByEntryPoint (int entryPointIndex)
	{
		return this.IsBusy ();
	}
	public override bool IsPlayingAnimation ()
	{
		return this.IsAllBusy ();
	}
	public void Finish ()
	{
		this.m_IsUsing = false;
	}

	/// <summary>
	/// If the state is LEVEL4 at this point, EnableSmoke creates no smoke emitter.
	/// </summary>
	protected override void Awake ()
	{
		base.Awake ();
		
		this.EnableSmoke ();
		this.Initialize ();
	}
	
	protected override void Update ()
	{
		base.Update ();
		
		// While the object manager reports the placement as not fixed, this runs every frame,
		// clearing m_IsUsing and resetting the characters.
		if (this.objManager != null && !this.objManager.IsFixed ())
		{
			this.Initialize ();
		}
		
		// Runs only on the frame the state becomes LEVEL5; the resets read the new state, so both
		// characters are placed at their idle points before being shown.
		if (m_PrevState != LEVEL5 && m_NowState == LEVEL5) {
			ObjectReset();
			NamekokunPlay(ACTION_TYPE.WAIT);
			PeroPlay();
		}
		// On entering LEVEL4 the resets hide both characters and stop the smoke.
		if (m_PrevState != LEVEL4 && m_NowState == LEVEL4) {
			ObjectReset();
		}
		m_PrevState = m_NowState;
	}

	protected override void OnChangePosition()
	{
		this.Initialize ();
	}
	
	protected override void OnChangeTurn()
	{
		this.Initialize ();
	}
	
	public override void OnObjectTurn ()
	{
	}
	
	void Initialize()
	{
		this.m_IsUsing = false;
		this.ObjectReset ();
	}
	
	protected override DecopartsManager.Param IsUsable (Character chara)
	{
		if (this.IsAllBusy ())
		{
			return null;
		}
		
		if (this.m_NowState != LEVEL5)
		{
			return null;
		}
		
		Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;
		
		// All three axes count toward this distance check.
		if ((this.RevisionTurn (this.m_EntryPoint) - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) 
		{
			return null;
		}

		// Claimed before returning, so a second character asking later is refused by IsAllBusy.
		this.m_IsUsing = true;
		
		Param param = new Param (this, this, CharacterState.EventBreedNameko_Free);
		return this.CreateParam (CharacterState.EventBreedNameko_Free, param);
	}
	
	public override bool IsAnimationEnable()
	{
		return !this.IsBusy ();
	}
	
	public void PlayTapAnimation()
	{
		if (this.m_IsUsing) {
			return;
		}
		if (this.m_NowState != LEVEL5)
		{
			return;
		}
		
		this.GetComponent<Animation>().Play("DecopartsTap");
	}
	
	public override void TapAction ()
	{
		// Random.Range with int arguments excludes the upper bound, so the index stays inside the
		// list; in LEVEL4 no sound plays.
		if (m_tapSEList != null && 0 < m_tapSEList.Count && this.m_NowState != LEVEL4) {
			EL_Singleton<SoundManager>.GetInstance().Play (this.m_tapSEList [UnityEngine.Random.Range (0, this.m_tapSEList.Count)]);
		}
	}

	public ACTION_TYPE GetNextAction (ACTION_TYPE prevActionType) {
		if (m_CachedActionPer == null) {
			m_CachedActionPer = new Dictionary<int, ACTION_TYPE>();
			int totalIndex = 0;
			m_ActionParamList.ForEach(o => {
				// Weight 30 adds 30 slots, weight 2.5 adds 3 (i = 0, 1, 2), weight 0 adds none.
				// With SIT 50, DANCE 30 and HOUSE 20, keys 0–49 are SIT, 50–79 DANCE and 80–99
				// HOUSE.
				for (int i = 0; i < o.actionPercent; i++) {
					m_CachedActionPer.Add(totalIndex, o.actionType);
					totalIndex++;
				}
			});
		}

		int nextActionIndex = 0;
		bool hasOther = false;
		// This scan proves at least one slot can differ before the redraw loop starts; an empty
		// cache also leaves hasOther false.
		foreach (var type in m_CachedActionPer.Values) {
			if (type != prevActionType) { hasOther = true; break; }
		}

		// Redraws until the result differs from prevActionType; if no slot holds another type,
		// prevActionType is returned.
		if (!hasOther) {
			return prevActionType;
		}
		// Drawing over all slots and skipping the previous type keeps the remaining weights in
		// proportion; in the example above, after SIT the draw gives DANCE and HOUSE at 30:20.
		do {
			nextActionIndex = UnityEngine.Random.Range(0, m_CachedActionPer.Count);
		} while (m_CachedActionPer[nextActionIndex] == prevActionType);

		return m_CachedActionPer[nextActionIndex];
	}

	public void ObjectReset() {
		NamekokunReset ();
		PeroReset ();
		SmokeReset ();
	}
	
	/// <summary>
	/// Relies on m_ActionParamList being ordered SIT, DANCE, HOUSE; WAIT or NONE give a negative
	/// index, which the list rejects with an exception.
	/// </summary>
	public ActionParam GetActionParam(ACTION_TYPE actionType ) {
		return this.m_ActionParamList[(int)actionType];
	}
	
	public void NamekokunReset() {
		if (m_NowState == LEVEL4) {
			m_NamekoKun.game.SetActive (false);
		} else if (m_NowState == LEVEL5) {
			m_NamekoKun.character.StopAnimation();
			m_NamekoKun.character.SetDefaultDirection();
			m_NamekoKun.character.SetAnimeType(CollaborationCharacter.AnimeType.NONEWORKING);
			// Needs at least one none-working point, and TurnPosition mirrors that point when the
			// decoration is turned.
			m_NamekoKun.transform.localPosition = TurnPosition(m_NamekoPos.m_NoneWorkingPointList[0]);
		} else {
			m_NamekoKun.game.SetActive (true);
		}
	}
	
	/// <summary>
	/// The action type is not used; this only shows the character.
	/// </summary>
	public void NamekokunPlay(ACTION_TYPE type) {
		m_NamekoKun.game.SetActive (true);
	}
	
	public void PeroReset() {
		if (m_NowState == LEVEL4) {
			m_Pero.game.SetActive (false);
		} else if (m_NowState == LEVEL5) {
			m_Pero.character.StopAnimation();
			m_Pero.character.SetDefaultDirection();
			m_Pero.character.SetAnimeType(CollaborationCharacter.AnimeType.NONEWORKING);
			m_Pero.transform.localPosition = TurnPosition(m_PeroPos.m_NoneWorkingPointList[0]);
		} else {
			m_Pero.game.SetActive (true);
		}
	}

	public void PeroPlay() {
		m_Pero.game.SetActive (true);
	}

	/// <summary>
	/// Outside LEVEL4 this loads one smoke emitter, puts it under m_SmokePos at zero offset and
	/// unit scale, and sets it emitting; the null check stops a second one being made.
	/// </summary>
	public void EnableSmoke() {
		if (m_NowState == LEVEL4) {
		} else {
			if (m_SmokeParticle == null) {
				m_SmokeParticle = ((GameObject)GameObject.Instantiate(Resources.Load("Smoke/Smoke"))).GetComponent<ParticleEmitter>();
				m_SmokeParticle.transform.parent = m_SmokePos;
				m_SmokeParticle.transform.localPosition = Vector3.zero;
				m_SmokeParticle.transform.localScale = Vector3.one;
				m_SmokeParticle.emit = true;
			}
		}
	}

	/// <summary>
	/// Stops emission in LEVEL4; in other states the emitter is left unchanged.
	/// </summary>
	public void SmokeReset() {
		if (m_NowState == LEVEL4) {
			if (m_SmokeParticle != null) {
				m_SmokeParticle.emit = false;
			}
		}
	}
	
	/// <summary>
	/// Mirrors x when turned, so (2, 1, 0) becomes (-2, 1, 0) while y and z stay the same.
	/// </summary>
	private Vector3 TurnPosition(Vector3 p) {
		return IsTurned() ? new Vector3(p.x * -1f, p.y, p.z) : p;
	}

}
