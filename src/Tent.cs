/*
 * Lets up to m_MaxEnteringCount characters through the tent's single entry point, tracked only by
 * the counter m_EnteringCount. IsUsable checks capacity and the character's distance to the entry.
 * It then raises the counter and fills a RoutineParam with every path point and timing, returned
 * through CreateParam with changeState. Finish lowers the counter again. The door methods only
 * swap which of the two door objects is active.
 */
using UnityEngine;

public class Tent : DecopartsManager {

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 thresholdPoint;
		public Vector3 slidingEndPoint;
		public Vector3 stayPoint;
		public Vector3 tentExitPoint;
		public Vector3 exitPoint;
		public Vector3 crouchPoint;
		public float thresholdPointReachTime;
		public float stayPointReachTime;
		public float stayAnimTime;
		public float crouchTime;
		public float crouchWaitTime;
	}

	[SerializeField] private Vector3 m_EntryPoint;	// 入口
	[SerializeField] private Vector3 m_ThresholdPoint;
	[SerializeField] private Vector3 m_SlidingEndPoint;
	[SerializeField] private Vector3 m_StayPoint;
	[SerializeField] private Vector3 m_TentExitPoint;
	[SerializeField] private Vector3 m_CrouchPoint;
	[SerializeField] private Vector3 m_ExitPoint;

	[SerializeField] private GameObject m_CloseDoorObject;
	[SerializeField] private GameObject m_OpenDoorObject;

	[SerializeField] private float m_ThresholdPointReachTime = 0.05f;
	[SerializeField] private float m_CrouchTime = 0.05f;
	[SerializeField] private float m_CrouchWaitTime = 0.05f;
	[SerializeField] private float m_StayAnimTime = 2f;
	[SerializeField] private int   m_MaxEnteringCount = 1;
	
	/// <summary>
	/// Raised in IsUsable and lowered in Finish; each successful IsUsable must be followed by
	/// exactly one Finish, or the tent stays full or opens a spare slot.
	/// </summary>
	private int    m_EnteringCount = 0;
	//**Page change
	[SerializeField]private CharacterState changeState = CharacterState.Decoparts_Tent;
	
	#region IDecopartsEntryPoisints interface methods

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( new Vector3[]{ m_EntryPoint } );	// 入口の位置を返します
	}

	#endregion

	#region IDecopartsAction interface methods

	public override bool IsBusy()
	{
		return m_EnteringCount > 0;
	}

	public override bool IsAllBusy()
	{
		// With the default capacity of 1, a single character inside makes this true.
		return m_EnteringCount >= m_MaxEnteringCount;
	}

	public override bool IsBusyByEntryPoint( int i )
	{
		// The tent has only one entry point, so the index is ignored and the answer is the overall
		// capacity check.
		return IsAllBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	#endregion

	#region TeaBase private methods

	public void Finish()
	{
		m_EnteringCount--;
	}

	#endregion

	#region Monobehaviour default methods

	protected override void Awake()
	{
		base.Awake();
		
		m_EnteringCount = 0;
	}
	#endregion

	protected override Param IsUsable( Character chara )
	{
		if( IsAllBusy() )
		{
			return null;
		}
		// The character's offset from the tent, compared with the entry point in the same local
		// space.
		Vector3 v = chara.transform.localPosition - transform.localPosition;

		Vector3 entryPoint = RevisionTurn( m_EntryPoint );
		if( 0 < m_MaxEnteringCount )
		{
			//入口から行けるか判定
			if( ( entryPoint - v ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
			{
				return null;
			}
			// The slot is taken before the routine starts, so a second character is refused while
			// the first is still walking in.
			m_EnteringCount++;

			RoutineParam param = new RoutineParam();
			param.entryPoint				= entryPoint;
			param.thresholdPoint			= RevisionTurn( m_ThresholdPoint );
			param.slidingEndPoint			= RevisionTurn( m_SlidingEndPoint );
			param.stayPoint					= RevisionTurn( m_StayPoint );
			param.exitPoint					= RevisionTurn( m_ExitPoint );
			param.tentExitPoint				= RevisionTurn( m_TentExitPoint );
			param.crouchPoint				= RevisionTurn( m_CrouchPoint );
			param.thresholdPointReachTime	= m_ThresholdPointReachTime;
			param.stayAnimTime				= m_StayAnimTime;
			param.crouchTime				= m_CrouchTime;
			param.crouchWaitTime			= m_CrouchWaitTime;

			return CreateParam(changeState, param);
		}
		return null;
	}

	public void OpenDoor()
	{
		// Exactly one of the two door objects is active after each door call.
		m_CloseDoorObject.SetActive( false );
		m_OpenDoorObject.SetActive( true );
	}

	public void CloseDoor()
	{
		m_CloseDoorObject.SetActive( true );
		m_OpenDoorObject.SetActive( false );
	}

	public void ResetDoor()
	{
		m_CloseDoorObject.SetActive( false );
		m_OpenDoorObject.SetActive( true );
	}
	
	public bool IsAnimating()
	{
		return this.GetComponent<Animation>().isPlaying;
	}


}
