/*
 * Runs a small house that characters walk into through indexed entry points: entry 0 gives an
 * ENTERING routine and entry 1 gives a SIT routine. IsUsable reserves the entry's bit in
 * m_UseMask, raises m_EnteringCount and returns a RoutineParam through CreateParam. Finish undoes
 * both. The door is opened and closed by coroutines that count requests. Lights and smoke are
 * switched on freely but only switched off once the room is empty. A static list of every live
 * instance lets GetRandomDecoHouse pick a fixed house that still has a free entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class TeaRoom : DecopartsManager
{
	public enum ActionType
	{
		RIDE,
		SIT,
		ENTERING,
	}


	[System.Serializable]
	public class Sitting : System.ICloneable
	{
		public Vector3 thresholdPoint;			// 閾値
		public Vector3 sitPoint;                // 座る場所
		public Vector3 windowFromPoint;		    // 窓の外を見る場所
		public Vector3 windowThresholdPoint;	// 窓の平らっぽいところ
		public Vector3 windowToPoint;			// ここに降りる。
		public int     minViewSec    = 10;      // 景色見てる最小時間
		public int     maxViewSec    = 30;      // 景色見てる最大時間

		/// <summary>
		/// MemberwiseClone copies the fields; they are all Vector3, int or float values, so
		/// IsUsable can convert the copy's points without changing the serialized template.
		/// </summary>
		public object Clone()
        {
			return base.MemberwiseClone();
        }
	}
	[System.Serializable]
	public class Entering : System.ICloneable
	{
		public Vector3 thresholdPoint;		    // 閾値
		public Vector3 stayPoint;               // 佇む場所
		public Vector3 teaPoint;                // ティーパックへ移動する場所
		public int     minStaySec           = 3;	// 佇む最小時間
		public int     maxStaySec           = 5;    // 佇む最大時間
		public float   sitTime              = 0.1f; // 座る時間

		public object Clone()
		{
			return base.MemberwiseClone();
		}
	}
	[System.Serializable]
	public class Riding : System.ICloneable
	{
		public Vector3 thresholdPoint;			// 閾値
		public Vector3 stayPoint;               // 佇む場所
		public Vector3 teaPoint;                // ティーパックへ移動する場所
		public int     minSleepSec           = 10;	// 佇む最小時間
		public int     maxSleepSec           = 30;	// 佇む最大時間
		public float   sitTime               = 0.1f;// 座る時間

		public object Clone()
		{
			return base.MemberwiseClone();
		}
	}

	public class RoutineParam
	{
		public int                   index;
		/// <summary>
		/// One bit per entry point, matching the bit set in m_UseMask; it is passed back to Finish.
		/// </summary>
		public int                   useMask;
		public Vector3               entryPoint;
		public ActionType            actionType;
		public Sitting               sittingParams;
		public Entering              enteringParams;
		public Riding                ridingParams;
	}

	/// <summary>
	/// Minimum number of seconds between two true results from CanExitRoom.
	/// </summary>
	[SerializeField] private float m_ExitRoomInterval	= 1f;	// 部屋の退出間隔の強制値.
	[SerializeField]private List<Vector3> m_EntryPoints;	// 入口
	[SerializeField]private Sitting 	  m_SittingParam;	// 窓を見る動き
	[SerializeField]private Entering 	  m_EnteringParam;	// 佇む動き
	[SerializeField]private Riding 		  m_RidingParam;	// くるくる動き

	[SerializeField]private List<GameObject> m_CloseDoorObjects;			// 閉じたドア
	[SerializeField]private List<GameObject> m_OpenDoorObjects;				// 開いたドア
	[SerializeField]private List<GameObject> m_LightOnObjects;				// 電気ついてるやつ
	[SerializeField]private List<GameObject> m_LightOffObjects;				// 電気消えてるやつ
	[SerializeField]private List<ParticleEmitter> m_SmokeParticles;			// 伏線くんの煙
	[SerializeField]private List<GameObject> m_CloseWindowObjects;			// 窓を閉じたとき
	[SerializeField]private List<GameObject> m_OpenWindowObjects;			// 窓を開けたとき
	[SerializeField]private Animation		 m_DoorAnimation;				// ドアを開け閉めするアニメーション

	/// <summary>
	/// Incremented by OpenDoor and decremented by CloseDoor; the close clip plays only when this
	/// returns to zero.
	/// </summary>
	private int m_OpenDoorRequestCount = 0;									// ドアを開けるリクエストカウント

	private readonly string DOOR_ANIME_NAME = "_Door";
	private readonly string DOOR_OPEN       = "_Open";
	private readonly string DOOR_CLOSE      = "_Close";
	private readonly string DOOR_TURN       = "___turn";

	/// <summary>
	/// Raised in IsUsable and lowered in Finish; SetLight and SetSmog only switch off when it is
	/// zero.
	/// </summary>
	private int    m_EnteringCount = 0;		// 部屋に入っている人数
	/// <summary>
	/// While above zero, PlayTapAnimation and PlayAnimation do nothing.
	/// </summary>
	private int    m_LockRequestCount = 0;	// 伏線家がどこかに行くのをロックする。
	private float  m_LastExitTime = 0f;		// 伏線くんに乗ったキャラが一番最後に落っこちた時間

	#region static private

	[SerializeField] static int MAX_SITTING_COUNT  = 1;
	[SerializeField] static int MAX_ENTERING_COUNT = 1;
	[SerializeField] static int MAX_RIDING_COUNT   = 0;

	static int	            MAX_ACTION_COUNT   = MAX_SITTING_COUNT + MAX_ENTERING_COUNT + MAX_RIDING_COUNT;

	/// <summary>
	/// Shared by every instance: Awake adds each house and OnDestroy removes it, so
	/// GetRandomDecoHouse sees only live ones.
	/// </summary>
	static List<TeaRoom>	decoHouses = new List<TeaRoom>();
	#endregion
	
	int							m_UseMask = 0;
	#region IDecopartsEntryPoisints interface methods

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( m_EntryPoints.ToArray() );	// 入口の位置を返します
	}

	#endregion

	#region IDecopartsAction interface methods

	public override bool IsBusy()
	{
		return m_UseMask != 0;
	}

	public override bool IsAllBusy()
	{
		// With two entry points a is 3, so IsAllBusy becomes true once both bits are set.
		int a = ( 1 << m_EntryPoints.Count ) - 1;
		return ( m_UseMask & a ) == a;
	}

	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		return ( m_UseMask & ( 1 << entryPointIndex ) ) != 0;
	}
	
	#endregion
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}
	#region House private methods

	public void Finish( int useMask )
	{
		// Only clears the given bits, so a caller must pass the useMask it received.
		m_UseMask &= ~useMask;
		m_EnteringCount--;
		// These switch off only when the count has fallen to zero: with two characters inside, the
		// first Finish leaves the count at 1 and the lights and smoke on.
		SetLight( false );
		SetSmog( false );
	}


	#endregion

	#region Monobehaviour default methods

	protected override void Awake()
	{
		base.Awake();

		m_UseMask = 0;
		m_EnteringCount = 0;
		decoHouses.Add( this );
	}
	void OnDestroy()
	{
		decoHouses.Remove( this );
	}
    #endregion

    #region House Static public methods

    public static TeaRoom GetRandomDecoHouse()
    {
        if( decoHouses.Count == 0 )
        {
            return null;
        }

        // The null test also drops destroyed objects, which Unity compares equal to null; a house
        // must be fixed in place and have at least one free entry.
        TeaRoom[] a = decoHouses.Where( house => house != null && house.objManager != null && house.objManager.IsFixed() &&
                                        !house.IsAllBusy() ).ToArray();

        if( a.Length <= 0 )
        {
            return null;
        }

        return a[UnityEngine.Random.Range( 0, a.Length )];
    }
	
	#endregion
	protected override Param IsUsable( Character chara )
	{
		if ( IsAllBusy() )
		{
			return null;
		}
		Vector3 v = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < m_EntryPoints.Count; i++)
		{
			// IsBusyByEntryPoint is used here, so an entry already handed out is skipped until
			// Finish clears its bit.
			if (IsBusyByEntryPoint(i))
			{
				continue;
			}
			Vector3 entryPoint = RevisionTurn(m_EntryPoints[i]);
			// Distance is tested against the RevisionTurn point, while the point stored in the
			// param comes from TransformPoint.
			if ((entryPoint - v).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			RoutineParam param = new RoutineParam();
			param.useMask = 1 << i;
			param.entryPoint = TransformPoint( m_EntryPoints[i] );
			switch( i )
			{
				case 0:
					param.actionType      = ActionType.ENTERING;
					// The template is cloned before its points are converted, so m_EnteringParam
					// keeps its local values for the next call.
					param.enteringParams  = (Entering)m_EnteringParam.Clone();
					//変換
					param.enteringParams.thresholdPoint  = TransformPoint( param.enteringParams.thresholdPoint );
					param.enteringParams.stayPoint      = TransformPoint( param.enteringParams.stayPoint );
					param.enteringParams.teaPoint       = TransformPoint( param.enteringParams.teaPoint );
					break;
				case 1:
					param.actionType      = ActionType.SIT;
					param.sittingParams   = (Sitting)m_SittingParam.Clone();
					//変換
					param.sittingParams.thresholdPoint        = TransformPoint( param.sittingParams.thresholdPoint );
					param.sittingParams.sitPoint              = TransformPoint( param.sittingParams.sitPoint );
					break;
			}

			m_UseMask |= param.useMask;
			// Raised together with the mask bit; Finish lowers both, so every reservation must
			// reach Finish exactly once.
			m_EnteringCount++;
			return CreateParam(CharacterState.Decoparts_TeaRoom, param);
		}
		return null;
	}

	#region Variable operation.

	/// <summary> [Virtual method] Play only of animations. </summary>
	public override bool IsAnimationEnable()
	{
		// Idle animations are allowed only while no entry is reserved.
		return !IsBusy();
	}

	/// <summary> ロックのリクエストをする </summary>
	public void RequestLockAnimation( bool isLock )
	{
		// Each true call must be matched by a later false call, or the lock stays on.
		if( isLock ) m_LockRequestCount++;
		else  		 m_LockRequestCount--;
	}

	/// <summary> Door操作 </summary>
	public IEnumerator OpenDoor()
	{
		// For an object named House, the name is House_Door_Open, with ___turn appended when the
		// part has turned.
		var doorAnimationName = this.transform.name + DOOR_ANIME_NAME + DOOR_OPEN;
		
		if( this.objManager.HasTurned )
		{
			doorAnimationName += DOOR_TURN;
		}
		
		// Every call is counted, so each CloseDoor is matched; a call made while the door is
		// animating just waits.
		m_OpenDoorRequestCount++;
		// Only starts the clip when no door clip is running; the loop below then waits while the
		// open clip is playing.
		if( !m_DoorAnimation.isPlaying )
		{
			m_DoorAnimation.Play( doorAnimationName );
			yield return null;
		}
		while( m_DoorAnimation.IsPlaying( doorAnimationName ) )
		{
			yield return null;
		}
		yield return null;
	}

	public IEnumerator CloseDoor()
	{
		m_OpenDoorRequestCount--;
		
		// Counting means only the last matching CloseDoor closes the door: after two OpenDoor
		// calls, the first CloseDoor leaves the count at 1 and plays nothing.
		if( m_OpenDoorRequestCount == 0 )
		{
			var doorAnimationName = this.transform.name + DOOR_ANIME_NAME + DOOR_CLOSE;
			
			if( this.objManager.HasTurned )
			{
				doorAnimationName += DOOR_TURN;
			}
			
			// If another door clip is still running, no close clip is played.
			if( !m_DoorAnimation.isPlaying  )
			{
				m_DoorAnimation.Play( doorAnimationName );
				yield return null;
			}
		}
		
		yield return null;
	}

	/// <summary> Doorをリセット </summary>
	public void ResetDoor()
	{
		// Clears the request count and uses the Force variants, so lights and smoke go off even
		// while m_EnteringCount is above zero.
		m_OpenDoorRequestCount = 0;
		m_DoorAnimation.Stop();
		m_DoorAnimation.transform.localPosition = Vector3.zero;
		SetLightForce( false );
		SetSmogForce( false );
	}
	
	/// <summary> 窓を開く </summary>
	public void OpenWindow()
	{
		m_CloseWindowObjects.ForEach( o => o.SetActive(false) );
		m_OpenWindowObjects.ForEach( o => o.SetActive(true) );
	}
	
	/// <summary> 窓を閉じる </summary>
	public void CloseWindow()
	{
		m_CloseWindowObjects.ForEach( o => o.SetActive(true) );
		m_OpenWindowObjects.ForEach( o => o.SetActive(false) );
	}
	
	/// <summary> 電気の制御 </summary>
	public void SetLight( bool isEnable )
	{
		if( isEnable )
		{
			m_LightOnObjects.ForEach( o => o.SetActive(true) );
			m_LightOffObjects.ForEach( o => o.SetActive(false) );
			
		}
		else if( !isEnable && m_EnteringCount == 0 )
		{
			m_LightOnObjects.ForEach( o => o.SetActive(false) );
			m_LightOffObjects.ForEach( o => o.SetActive(true) );
		}
	}
	private void SetLightForce( bool isEnable )
	{
		m_LightOnObjects.ForEach( o => o.SetActive(isEnable) );
		m_LightOffObjects.ForEach( o => o.SetActive(!isEnable) );
	}
	
	/// <summary> 煙の制御 </summary>
	public void SetSmog( bool isEnable )
	{
		m_SmokeParticles.ForEach( smoke => 
		{
			if( isEnable )
			{
				smoke.emit = true;
			}
			else if( !isEnable && m_EnteringCount == 0 )
			{
				smoke.emit = false;
			}
		});
	}

	private void SetSmogForce( bool isEnable )
	{
		m_SmokeParticles.ForEach( smoke =>
		{
			smoke.emit = isEnable;
		});
	}

	/// <summary> Called after the end of the routine. </summary>
	public bool CanExitRoom()
	{
		// Records the time of each accepted exit: with an interval of 1 and a last exit at 10.0, a
		// call at 10.5 returns false, and a call at 11.2 returns true and stores 11.2.
		if( UnityEngine.Time.time - m_LastExitTime > m_ExitRoomInterval )
		{
			m_LastExitTime = UnityEngine.Time.time;
			return true;
		}
		return false;
	}
	
	public void PlayTapAnimation()
	{
		// Tap clips play only while no clip is running and no lock request is outstanding.
		if( !IsAnimating() && !IsLockingAnimation() )
		{
			if( this.GetComponent<Animation>().GetClip( "DecopartsTap" ) != null )
			{
				this.GetComponent<Animation>().Play( "DecopartsTap" );
			}
			if( this.GetComponent<Animation>().GetClip( "DecopartsTap2" ) != null )
			{
				this.GetComponent<Animation>().Play( "DecopartsTap2" );
			}
		}
	}
	
	public void PlayAnimation()
	{
		if( !IsAnimating() && !IsLockingAnimation() )
		{
			// The integer form of Random.Range excludes its upper bound: with four clips, index is
			// 0, 1 or 2, giving clip names DecoHouse0 to DecoHouse2.
			var index = UnityEngine.Random.Range( 0, this.GetComponent<Animation>().GetClipCount() - 1 );
			this.GetComponent<Animation>().Play( "DecoHouse" + index );
		}
	}
	
	public bool IsAnimating()
	{
		return this.GetComponent<Animation>().isPlaying;
	}

	private bool IsLockingAnimation()
	{
		return m_LockRequestCount > 0;
	}

	#endregion		
}
