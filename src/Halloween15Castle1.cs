/*
 * Lets characters act at a castle decoration: look out of the window, go inside, or ride on it.
 * IsUsable gives a character the first free entry slot near it. It marks the slot in a shared bit
 * mask, counts it, and returns a route built from a serialized template. Characters then call
 * OpenDoor/CloseDoor, OpenWindow, SetLight and SetSmog during the routine, and call Finish with
 * the same mask when they leave. A static list of live instances lets GetRandomDecoHouse pick a
 * castle that is placed and has a free slot.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;


public class Halloween15Castle1 : DecopartsManager
{
	/// <summary>
	/// One entry point per action slot, indexed like the slots in IsUsable. IsUsable reads the
	/// first three, and IsAllBusy builds its mask from the count of this list.
	/// </summary>
	[SerializeField] private List<Vector3> m_EntryPoints;

	// -------------------------------------
	[SerializeField] static int MAX_ENTERING_AND_WINDOW_COUNT = 1;
	/// <summary>
	/// Route template for the window slot. IsUsable clones it and shifts the clone by that slot's
	/// offset, so the serialized copy is never changed.
	/// </summary>
	[System.Serializable]
	public class EnteringAndWindow : System.ICloneable {
		public List<Vector3> toDoorPoints;
		public List<Vector3> thresholdPoints;
		public Vector3 stayPoint;
		public Vector3 windowFromPoint;
		public Vector3 windowThresholdPoint;
		public Vector3 windowToPoint;
		public bool isLieProne;
		public int minViewSec = 10;
		public int maxViewSec = 30;
		
		/// <summary>
		/// MemberwiseClone is shallow, so the clone shares the template's lists. IsUsable replaces
		/// them with new lists from AdjustPosList before any change, which keeps the template
		/// intact.
		/// </summary>
		public object Clone()
		{
			return this.MemberwiseClone();
		}
	}
	[SerializeField]EnteringAndWindow m_EnteringAndWindowParam;

	// -------------------------------------

	[SerializeField] static int MAX_ENTERING_COUNT = 2;
	[System.Serializable]
	public class Entering : System.ICloneable {
		public List<Vector3> toDoorPoints;
		public List<Vector3> thresholdPoints;
		public Vector3 stayPoint;
		public int minStaySec = 3;
		public int maxStaySec = 5;
		
		public object Clone()
		{
			return this.MemberwiseClone();
		}
	}
	[SerializeField]Entering m_EnteringParam;

	// -------------------------------------
	
	[SerializeField] static int MAX_RIDING_COUNT = 0;
	[System.Serializable]
	public class Riding : System.ICloneable {
		public Vector3[] landingPoints;
		public Vector3 sleepPoint;
		public int minSleepSec = 10;
		public int maxSleepSec = 30;
		
		public object Clone()
		{
			return this.MemberwiseClone();
		}
	}
	[SerializeField]Riding m_RidingParam;

	// -------------------------------------

	public class RoutineParam {
		public int index;
		public int useMask;
		public Vector3 entryPoint;
		public ActionType actionType;
		public EnteringAndWindow enteringAndWindowParams;
		public Entering enteringParams;
		public Riding ridingParams;
	}

	public enum ActionType {
		RIDE = 0,
		WINDOW = 1,
		ENTERING = 2,
	}
	
	// -------------------------------------
	static int MAX_ACTION_COUNT = MAX_ENTERING_AND_WINDOW_COUNT + MAX_ENTERING_COUNT + MAX_RIDING_COUNT;
	
	/// <summary>
	/// Z offset per slot, read by AdjustPos. With one window, two entering and zero riding slots,
	/// MAX_ACTION_COUNT is 3.
	/// </summary>
	[SerializeField] float[] offsetOfEachChara = new float[MAX_ACTION_COUNT];

	[SerializeField] List<GameObject> m_CloseDoorObjects;
	[SerializeField] List<GameObject> m_OpenDoorObjects;
	[SerializeField] List<GameObject> m_LightOnObjects;
	[SerializeField] List<GameObject> m_LightOffObjects;
	[SerializeField] List<ParticleEmitter> m_SmokeParticles;
	[SerializeField] List<GameObject> m_CloseWindowObjects;
	[SerializeField] List<GameObject> m_OpenWindowObjects;
	[SerializeField] List<string> m_PhenomAnimationNames;
	[SerializeField] List<string> m_FeverAnimationNames;
	[SerializeField] List<Animation> tapAnimations;// タップ時のアニメーション
	[SerializeField] List<GameObject> m_PhenomObjects;

	/// <summary>
	/// Counts characters that have asked for the door to be open. The door shows closed again only
	/// when the count returns to zero.
	/// </summary>
	int m_OpenDoorRequestCount;

	/// <summary>
	/// Counts routines started by IsUsable and not yet ended by Finish, of every action type.
	/// Lights and smoke are turned off only while it is zero.
	/// </summary>
	int m_EnteringCount;

	/// <summary>
	/// Nested lock requests. Animations stay locked while more than zero are outstanding.
	/// </summary>
	int m_LockRequestCount=0;

	[SerializeField]
	float m_ExitRoomInterval = 1.0f;
	/// <summary>
	/// Time.time of the last exit allowed by CanExitRoom.
	/// </summary>
	float m_LastExitTime;

	/// <summary>
	/// Bit i is set while slot i is in use, e.g. slots 0 and 2 taken gives 0b101 = 5.
	/// </summary>
	int m_UseMask;

	protected override void Awake ()
	{
		base.Awake (); 
		
		m_UseMask = 0;
		m_EnteringCount = 0;
		
		// Registers the instance so GetRandomDecoHouse can find it; OnDestroy removes it again.
		decoHouses.Add( this );

		decoAnimation = GetComponent<Animation>();
	}
	
	void OnDestroy()
	{
		decoHouses.Remove( this );
	}
	
	static List<Halloween15Castle1> decoHouses = new List<Halloween15Castle1>();
	public static Halloween15Castle1 GetRandomDecoHouse()
	{
		if( decoHouses.Count == 0 ) {
			return null;
		}
		
		// Skips entries whose object is destroyed (Unity's null comparison), whose objManager is
		// missing or not fixed, and castles with every slot taken.
		Halloween15Castle1 [] availDecoHouses = decoHouses.Where( house => {
			if (house == null) {
				return false;
			}
			if (house.objManager == null) {
				return false;
			}
			if( !house.objManager.IsFixed() ) {
				return false;
			}
			return !house.IsAllBusy();
		} ).ToArray();
		
		if( 0 < availDecoHouses.Length ) {
			return availDecoHouses[ Random.Range( 0, availDecoHouses.Length ) ];
		}
		
		return null;
	}

	/// <summary>
	/// Scans slots in index order and takes the first free one whose entry point is within range.
	/// Slot 0 becomes WINDOW, slots 1–2 become ENTERING, and RIDE is unreachable while
	/// MAX_RIDING_COUNT is 0. It returns null if the castle is full or no free slot is close
	/// enough.
	/// </summary>
	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		if( IsAllBusy() ) {
			return null;
		}

		// Character offset from this castle; it is compared with the entry point after
		// RevisionTurn, so both are in the same frame.
		Vector3 charaDeltaPos = chara.transform.localPosition - transform.localPosition;

		for( int i = 0; i < MAX_ACTION_COUNT; i++ ) {
			if( IsBusyByEntryPoint( i ) ) {
				continue;
			}
			
			Vector3 entryPos = RevisionTurn( m_EntryPoints[ i ] );
			// Squared lengths avoid a square root, so ENTRY_DISTANCE_LIMIT_SQR must hold the
			// squared distance.
			if( ENTRY_DISTANCE_LIMIT_SQR < ( entryPos - charaDeltaPos ).sqrMagnitude ) {
				continue;
			}
			
			RoutineParam param = new RoutineParam();
			// The mask goes to the character, which must pass it back to Finish to free exactly
			// this slot.
			param.useMask = 1 << i;
			param.entryPoint = TransformPoint( m_EntryPoints[ i ] );
			if(  i < MAX_ENTERING_AND_WINDOW_COUNT ) {
				param.actionType = ActionType.WINDOW;
			
				param.enteringAndWindowParams = (EnteringAndWindow)m_EnteringAndWindowParam.Clone();
				// Offsets are added before TransformPoint, in the same coordinates as the
				// serialized points. For example, offset 0.5 for slot 0 turns a stay point z of 2
				// into 2.5 before conversion.
				param.enteringAndWindowParams.toDoorPoints = AdjustPosList( param.enteringAndWindowParams.toDoorPoints, i );
				param.enteringAndWindowParams.thresholdPoints = AdjustPosList( param.enteringAndWindowParams.thresholdPoints, i );
				param.enteringAndWindowParams.stayPoint = AdjustPos( param.enteringAndWindowParams.stayPoint, i );
				param.enteringAndWindowParams.windowFromPoint = AdjustPos( param.enteringAndWindowParams.windowFromPoint, i );
				param.enteringAndWindowParams.windowThresholdPoint = AdjustPos( param.enteringAndWindowParams.windowThresholdPoint, i );
				param.enteringAndWindowParams.windowToPoint = AdjustPos( param.enteringAndWindowParams.windowToPoint, i );
				param.enteringAndWindowParams.toDoorPoints = TransformPointList( param.enteringAndWindowParams.toDoorPoints );
				param.enteringAndWindowParams.thresholdPoints = TransformPointList( param.enteringAndWindowParams.thresholdPoints );
				param.enteringAndWindowParams.stayPoint = TransformPoint( param.enteringAndWindowParams.stayPoint );
				param.enteringAndWindowParams.windowFromPoint = TransformPoint( param.enteringAndWindowParams.windowFromPoint );
				param.enteringAndWindowParams.windowThresholdPoint = TransformPoint( param.enteringAndWindowParams.windowThresholdPoint );
				param.enteringAndWindowParams.windowToPoint = TransformPoint( param.enteringAndWindowParams.windowToPoint );
			} 
			else if( i < MAX_ENTERING_AND_WINDOW_COUNT + MAX_ENTERING_COUNT ) {
					param.actionType = ActionType.ENTERING;

					param.enteringParams = (Entering)m_EnteringParam.Clone();

					param.enteringParams.toDoorPoints = AdjustPosList( param.enteringParams.toDoorPoints, i );
					param.enteringParams.thresholdPoints = AdjustPosList( param.enteringParams.thresholdPoints, i );
					param.enteringParams.stayPoint = AdjustPos( param.enteringParams.stayPoint, i );
					
					param.enteringParams.toDoorPoints = TransformPointList( param.enteringParams.toDoorPoints );
					param.enteringParams.thresholdPoints = TransformPointList( param.enteringParams.thresholdPoints );
					param.enteringParams.stayPoint = TransformPoint( param.enteringParams.stayPoint );
			} 
			else if( i < MAX_ENTERING_AND_WINDOW_COUNT + MAX_ENTERING_COUNT + MAX_RIDING_COUNT ) {
					param.actionType = ActionType.RIDE;
					
					param.ridingParams = (Riding)m_RidingParam.Clone();
					
					param.ridingParams.landingPoints = AdjustPosArray( param.ridingParams.landingPoints, i );
					param.ridingParams.sleepPoint = AdjustPos( param.ridingParams.sleepPoint, i );

					param.ridingParams.landingPoints = TransformPoint( param.ridingParams.landingPoints );
					param.ridingParams.sleepPoint = TransformPoint( param.ridingParams.sleepPoint );
			}
			
			// The slot is claimed only once a route is built. A caller that gets null has reserved
			// nothing.
			m_UseMask |= param.useMask;
			++m_EnteringCount;
			
			return CreateParam( CharacterState.Decoparts_Halloween15Castle1, param );
		}
		
		return null;
	}

	/// <summary>
	/// Reverses IsUsable. SetLight(false) and SetSmog(false) act only once no routine remains, so
	/// one of two characters leaving keeps the light on.
	/// </summary>
	public void Finish( int useMask )
	{
		m_UseMask &= ~useMask;
		--m_EnteringCount;
		SetLight( false );
		SetSmog( false );
	}

	public override Vector3 [] GetEntryPoints()
	{
		return RevisionTurn( m_EntryPoints.ToArray() );
	}

	public override bool IsBusy()
	{
		return ( m_UseMask != 0 );
	}

	public override bool IsAllBusy()
	{
		// With three entry points this is (1 << 3) - 1 = 7, so the castle is full only when bits
		// 0, 1 and 2 are all set.
		int useMask = ( 1 << m_EntryPoints.Count ) - 1;
		return ( m_UseMask & useMask ) == useMask;
	}

	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		return ( m_UseMask & ( 1 << entryPointIndex ) ) != 0;
	}

	public override bool IsPlayingAnimation(){
		return IsAllBusy();
	}

	public void PlayPhenomAnimation()
	{
		if( decoAnimation != null
		   && 0<m_PhenomAnimationNames.Count ) {
			if( decoAnimation.isPlaying)
			{
				decoAnimation.Stop();
			}
			// Picks one of the first two phenom names at even odds. The "___turn" variant is used
			// when the castle is turned.
			if( 0.5f < Random.value ) {
				if( IsTurned() ) {
					decoAnimation.Play( m_PhenomAnimationNames[0] + "___turn" );
				} else {
					decoAnimation.Play( m_PhenomAnimationNames[0] );
				}
			} else {
				if( IsTurned() ) {
					decoAnimation.Play( m_PhenomAnimationNames[1] + "___turn" );
				} else {
					decoAnimation.Play( m_PhenomAnimationNames[1] );
				}
			}
		}
	}

	public void PlayFeverAnimation()
	{
		if( decoAnimation != null
		   && 0<m_FeverAnimationNames.Count ) {
			if( decoAnimation.isPlaying)
			{
				decoAnimation.Stop();
			}
			
			if( IsTurned() ) {
				decoAnimation.Play( m_FeverAnimationNames[0] + "___turn" );
			} else {
				decoAnimation.Play( m_FeverAnimationNames[0] );
			}
		}
	}
	
	public override bool IsAnimationEnable() 
	{ 
		return ( !IsBusy() );
	}
	
	/// <summary>
	/// Calls must pair up; each unlock cancels one lock.
	/// </summary>
	public void RequestLockAnimation( bool isLock )
	{
		if( isLock ) {
			m_LockRequestCount++;
		} else {
			m_LockRequestCount--;
		}
	}
	
	
	/// <summary>
	/// An index past the offset array adds nothing, e.g. index 3 with three offsets keeps z
	/// unchanged.
	/// </summary>
	Vector3 AdjustPos( Vector3 pos, int index )
	{
		float offset = 0.0f;
		if( index < offsetOfEachChara.Length ) {
			offset = offsetOfEachChara.ElementAtOrDefault( index );
		}
		pos.z += offset;
		return pos;
	}
	
	/// <summary>
	/// Builds a new list rather than editing posList, since posList may be the template's list
	/// shared through the shallow clone.
	/// </summary>
	List<Vector3> AdjustPosList( List<Vector3> posList, int index )
	{
		List<Vector3> adjustPosList = new List<Vector3>();
		foreach( Vector3 pos in posList ) {
			adjustPosList.Add( AdjustPos( pos, index ) );
		}
		return adjustPosList;
	}
	
	Vector3 [] AdjustPosArray( Vector3 [] array, int index )
	{
		Vector3 [] adjustPosArray = new Vector3[ array.Length ];
		for( int i = 0; i < array.Length; i++ ) {
			adjustPosArray[ i ] = AdjustPos( array[ i ], index );
		}
		return adjustPosArray;
	}
	
	/// <summary>
	/// Each call adds one request. Two characters opening gives 2, the first CloseDoor leaves 1 and
	/// the door open, and the second closes it.
	/// </summary>
	public void OpenDoor()
	{
		m_CloseDoorObjects.ForEach( o => o.SetActive( false ) );
		m_OpenDoorObjects.ForEach( o => o.SetActive( true ) );
		
		m_OpenDoorRequestCount++;
	}

	public void CloseDoor()
	{
		m_OpenDoorRequestCount--;

		if( m_OpenDoorRequestCount == 0 ) {
			m_CloseDoorObjects.ForEach( o => o.SetActive( true ) );
			m_OpenDoorObjects.ForEach( o => o.SetActive( false ) );
		}
	}
	/// <summary>
	/// Drops all door requests and forces door, light and smoke off, whatever m_EnteringCount says.
	/// </summary>
	public void ResetDoor()
	{
		m_OpenDoorRequestCount = 0;
		
		m_CloseDoorObjects.ForEach( o => o.SetActive( true ) );
		m_OpenDoorObjects.ForEach( o => o.SetActive( false ) );
		
		SetLightForce( false );
		SetSmogForce( false );
	}
	public void ResetPhenomObject()
	{
		if ( m_PhenomObjects.Count > 0 ) {
			m_PhenomObjects.ForEach( o => o.SetActive( false ) );
		}
		if( decoAnimation.isPlaying )
		{
			decoAnimation.Stop();
		}
	}

	public void OpenWindow()
	{
		m_CloseWindowObjects.ForEach( o => o.SetActive( false ) );
		m_OpenWindowObjects.ForEach( o => o.SetActive( true ) );
	}
	
	public void CloseWindow()
	{
		m_CloseWindowObjects.ForEach( o => o.SetActive( true ) );
		m_OpenWindowObjects.ForEach( o => o.SetActive( false ) );
	}

	/// <summary>
	/// Turning on always applies. Turning off is ignored while any routine is still counted.
	/// </summary>
	public void SetLight( bool isEnable )
	{
		if( isEnable ) {
			m_LightOnObjects.ForEach( o => o.SetActive( true ) );
			m_LightOffObjects.ForEach( o => o.SetActive( false ) );
		} else if( !isEnable && m_EnteringCount == 0 ) {
			m_LightOnObjects.ForEach( o => o.SetActive( false ) );
			m_LightOffObjects.ForEach( o => o.SetActive( true ) );
		}
	}

	void SetLightForce( bool isEnable )
	{
		m_LightOnObjects.ForEach( o => o.SetActive( isEnable ) );
		m_LightOffObjects.ForEach( o => o.SetActive( !isEnable ) );
	}

	/// <summary>
	/// Same rule as SetLight: emission stops only when m_EnteringCount is zero.
	/// </summary>
	public void SetSmog( bool isEnable )
	{
		m_SmokeParticles.ForEach( smoke => {
			if( isEnable ) {
				smoke.emit = true;
			} else if( !isEnable && m_EnteringCount == 0) {
				smoke.emit = false;
			}
		} );
	}

	void SetSmogForce( bool isEnable )
	{
		m_SmokeParticles.ForEach( smoke => {
			smoke.emit = isEnable;
		} );
	}

	/// <summary>
	/// Lets at most one exit through per interval. With an interval of 1.0 and a last exit at 5.0,
	/// a call at 5.6 returns false and one at 6.2 returns true and records 6.2. Failed calls do not
	/// move the timestamp.
	/// </summary>
	public bool CanExitRoom()
	{
		if( ( Time.time - m_LastExitTime ) > m_ExitRoomInterval ) {
			m_LastExitTime = Time.time;
			return true;
		}
		return false;
	}

	// Animation用 s
	Animation decoAnimation;
	public override void TapAction()
	{
		base.TapAction();
		
		if( tapAnimations != null && 0 < tapAnimations.Count )
		{
			// Stops a playing tap animation first so every tap restarts it from the beginning.
			for( int i = 0; i < tapAnimations.Count; i++ ) {
				if( tapAnimations[i].isPlaying )
				{
					tapAnimations[i].Stop();
				}
				tapAnimations[i].Play();
			}
		}
	}
	
	public void PlayTapAnimation()
	{
		if(IsAnimating() == false && IsLockingAnimation() == false)
		{
			if(GetComponent<Animation>().GetClip("DecopartsTap") != null) 
			{
				GetComponent<Animation>().Play("DecopartsTap");
			}
			if(GetComponent<Animation>().GetClip("DecopartsTap2") != null) 
			{
				GetComponent<Animation>().Play("DecopartsTap2");
			}
		}
	}
	
	public void PlayAnimation(){
		if(IsAnimating() == false && IsLockingAnimation() == false)
		{
			// Random.Range with ints excludes the upper bound. With 4 clips, number is 0, 1 or 2,
			// giving "DecoHouse0" to "DecoHouse2".
			int number = Random.Range(0, GetComponent<Animation>().GetClipCount()-1);
			GetComponent<Animation>().Play("DecoHouse"+ number);
		}
	}

	public bool IsAnimating()
	{
		return decoAnimation.isPlaying;
	}
	
	private bool IsLockingAnimation()
	{
		return ( 0 < m_LockRequestCount );
	}
	// Animation用 e

	private bool _IsXmas2015GlitterCastle() {
		return gameObject.name.ToString () == "XMAS2015GLITTERCASTLE";
	}

}
