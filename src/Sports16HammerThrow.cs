/*
 * Runs a hammer-throw decoration with several entry points. Each entry point is claimed by one
 * character at a time through a bit in m_UsedMask and released by Finish. The entry index chosen
 * in IsUsable becomes the character's action Type. The character in slot 0 registers as the
 * target, so others can read its state and position. StartHammerAnimation flies the hammer sprite
 * along a randomized arc in a coroutine and reports the reaction tied to the chosen landing point.
 * Awake, and Update while the object isn't fixed, put the hammer back at its first end point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Sports16HammerThrow : DecopartsManager {
	/// <summary>
	/// IsUsable casts the entry point index to this type, so the enum order follows
	/// m_EntryPointList order.
	/// </summary>
	public enum Type {
		TARGET1,
		AUDIENCE1,
		AUDIENCE_BACK1,
		AUDIENCE_BACK2,
		AUDIENCE_BACK3,
	};

	[SerializeField]public List<Vector3> m_EntryPointList = new List<Vector3>();
	[SerializeField]public List<Vector3> m_ExitPointList = new List<Vector3>();

	[System.Serializable]
	public class HammerParams {
		public exSprite						m_Hammer;
		public ParticleSystem				m_Particle;
		public Vector3						m_StartPoint;
		/// <summary>
		/// m_HeightRange and m_AirTimeRange are read as a minimum at index 0 and a maximum at index
		/// 1.
		/// </summary>
		public List<float>					m_HeightRange;
		public List<float>					m_AirTimeRange;
		/// <summary>
		/// m_EndPoint and m_EndReaction are read with the same random index, so their lengths must
		/// match. m_EndPoint[0] is also the hammer's rest position.
		/// </summary>
		public List<Vector3>				m_EndPoint;
		public List<CharaAnime>				m_EndReaction;
	};
	[SerializeField]
	private HammerParams					m_HammerParams;

	[System.Serializable]
	public class TargetParams {
		public int						m_TurnCountMin;
		public int						m_TurnCountMax;
		public List<Vector3>			m_InPointList = new List<Vector3>();
		public List<Vector3>			m_OutPointList = new List<Vector3>();

		public float					audienceWaitTime = 10f;
	};
	[SerializeField]
	public TargetParams						m_TargetParams;

	[System.Serializable]
	public class AudienceParams {
		public List<Vector3>			m_CheckPointList = new List<Vector3>();
		public List<Vector3>			m_WaitPointList = new List<Vector3>();
	};
	[SerializeField]
	public AudienceParams					m_AudienceParams;

	/// <summary>
	/// Bit i is set while entry point i is in use.
	/// </summary>
	private int						m_UsedMask;

	public class RoutineParam {
		public int						index;
		public int						useMask;
		public Type						actionType;
	};

	/// <summary>
	/// Each access builds a new converted list through TransformPointList.
	/// </summary>
	public List<Vector3> EntryPointList { get { return TransformPointList(m_EntryPointList); } }
	public List<Vector3> ExitPointList { get { return TransformPointList(m_ExitPointList); } }
	public List<Vector3> InPointList { get { return TransformPointList(m_TargetParams.m_InPointList); } }
	public List<Vector3> OutPointList { get { return TransformPointList(m_TargetParams.m_OutPointList); } }
	public List<Vector3> CheckPointList { get { return TransformPointList(m_AudienceParams.m_CheckPointList); } }
	public List<Vector3> WaitPointList { get { return TransformPointList(m_AudienceParams.m_WaitPointList); } }

	[HideInInspector]
	public CharacterState_Decoparts_Sports16HammerThrow		m_TargetCharacter;
	private IEnumerator										m_HammerAnimation;

	public override Vector3[] GetEntryPoints() { return RevisionTurn(m_EntryPointList.ToArray()); }

	public override bool IsBusy() { return m_UsedMask != 0; }

	public override bool IsAllBusy()
	{
		// With three entry points, used is 7 (binary 111), and the object counts as all busy only
		// when all three bits are set.
		int used = (1 << m_EntryPointList.Count) - 1;
		return (m_UsedMask & used) == used;
	}

	public override bool IsBusyByEntryPoint( int entryPointIndex ) { return (m_UsedMask & (1 << entryPointIndex)) != 0; }

	public override bool IsPlayingAnimation() { return IsAllBusy(); }

	protected override DecopartsManager.Param IsUsable( Character chara ) {
		if ( IsAllBusy() ) { return null; }

		Vector3 localPosition = chara.transform.localPosition - transform.localPosition;

		// The first free entry point within ENTRY_DISTANCE_LIMIT_SQR wins, so lower indexes take
		// priority.
		for ( int i = 0; i < m_EntryPointList.Count; ++i ) {
			if ( IsBusyByEntryPoint( i ) ) { continue; }

			Vector3 entryPoint = RevisionTurn( m_EntryPointList[i] );
			if ( (entryPoint - localPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) { continue; }

			RoutineParam param = new RoutineParam();
			param.index			= i;
			param.actionType	= (Type)i;
			// The caller must pass this mask back to Finish to free the entry point.
			param.useMask		= 1 << i;
			m_UsedMask |= param.useMask;

			return CreateParam( CharacterState.Decoparts_Sports16HammerThrow, param );
		}
		return null;
	}

	protected override void Awake() {
		base.Awake();
		m_UsedMask = 0;
		Resethammer();
		m_HammerParams.m_Particle.Stop( );
	}

	public void Update() {
		base.Update();

		// While objManager reports the object as not fixed, each frame cancels the flight and puts
		// the hammer back at rest.
		if ( objManager != null ) {
			if ( objManager.IsFixed() == false ) {
				StopHammerAnimation();
				Resethammer();
				return;
			}
		}
	}

	public void RegisterTarget( CharacterState_Decoparts_Sports16HammerThrow chara, int index ) {
		// Only slot 0, the TARGET1 entry, is tracked; other indexes are ignored.
		if ( index == 0 ) {
			m_TargetCharacter = chara;
		}
	}

	public void UnregisterTarget( CharacterState_Decoparts_Sports16HammerThrow chara, int index ) {
		if ( index == 0 ) {
			m_TargetCharacter = null;
		}
	}

	public bool IsTargetExist() { return m_TargetCharacter != null; }

	public bool IsTargetStateOver( CharacterState_Decoparts_Sports16HammerThrow.TargetState state ) {
		if ( m_TargetCharacter == null ) { return true; }	// 登録されていません = state を超えている

		// Depends on TargetState order: the result is true once the target's state is at or past
		// the given one.
		return state <= m_TargetCharacter.m_TargetState;
	}

	public Vector3 GetTargetPosition() {
		// Requires a registered target, so check IsTargetExist first.
		return m_TargetCharacter.character.transform.localPosition;
	}

	public void Finish( int useMask )
	{
		// Clears only the bits in useMask and leaves the other entry points claimed.
		m_UsedMask &= ~useMask;
	}
	
	//------------------------------------------------------table base

	public Vector3 GetHammerPosition() {
		// Adds the hammer's and this object's local positions, which gives the hammer in the same
		// frame as character local positions.
		return m_HammerParams.m_Hammer.transform.localPosition + this.transform.localPosition;
	}

	public void HideHammer() {
		m_HammerParams.m_Hammer.gameObject.SetActive( false );
	}

	public void Resethammer() {
		m_HammerParams.m_Hammer.transform.localPosition = RevisionTurn( m_HammerParams.m_EndPoint[0] );
		m_HammerParams.m_Hammer.transform.localRotation = Quaternion.Euler( Vector3.zero );
		m_HammerParams.m_Hammer.gameObject.SetActive( true );
		m_HammerParams.m_Particle.Stop( );
	}

	public void StartHammerAnimation( System.Action<CharaAnime> onComplete ) {
		// Stopping first keeps at most one flight coroutine running and m_HammerAnimation pointing
		// at it.
		StopHammerAnimation();

		m_HammerAnimation = _HammerAnimation( onComplete );
		StartCoroutine( m_HammerAnimation );
	}

	public void StopHammerAnimation() {
		if ( m_HammerAnimation != null ) {
			StopCoroutine( m_HammerAnimation );
			m_HammerAnimation = null;
		}
	}

	private IEnumerator _HammerAnimation( System.Action<CharaAnime> onComplete )
	{
		exSprite hammer				= m_HammerParams.m_Hammer;
		Vector3 startPoint			= RevisionTurn( m_HammerParams.m_StartPoint );
		int endPointIndex			= Random.Range( 0, m_HammerParams.m_EndPoint.Count );
		Vector3 endPoint			= RevisionTurn( m_HammerParams.m_EndPoint[endPointIndex] );
		float height				= Random.Range( m_HammerParams.m_HeightRange[0], m_HammerParams.m_HeightRange[1] );
		float airTime				= Random.Range( m_HammerParams.m_AirTimeRange[0], m_HammerParams.m_AirTimeRange[1] );
		// The control point is the midpoint of start and end, raised along Character.JumpVector by
		// the random height.
		Bezier2 bezier				= new Bezier2( startPoint, (startPoint + endPoint) * 0.5f + Character.JumpVector * height, endPoint );

		m_HammerParams.m_Hammer.gameObject.SetActive( true );
		m_HammerParams.m_Particle.Stop( );
		m_HammerParams.m_Hammer.transform.localPosition = startPoint;

		Vector3 before = startPoint;
		float nowTime			= 0f;
		float maxTime			= airTime;
		// With airTime 1.5, after 0.75 seconds the curve parameter is 0.5. The clamp holds the
		// last frame at 1 when deltaTime overshoots.
		while ( nowTime < maxTime ) {
			nowTime += Time.deltaTime;
			m_HammerParams.m_Hammer.transform.localPosition = bezier.GetPointAtTime( Mathf.Clamp01( nowTime / maxTime ) );
			// The tilt depends on whether the hammer moved down since the last frame, and it is
			// mirrored when IsTurned.
			if ( m_HammerParams.m_Hammer.transform.localPosition.y < before.y ) {
				m_HammerParams.m_Hammer.transform.localRotation = Quaternion.Euler( new Vector3( 0,0,IsTurned() ? 45 : -45 ) );
			}
			else {
				m_HammerParams.m_Hammer.transform.localRotation = Quaternion.Euler( new Vector3( 0,0,IsTurned() ? -45 : 45 ) );
			}
			before = m_HammerParams.m_Hammer.transform.localPosition;
			yield return null;
		}
		// After the flight the hammer is snapped to the exact end point and levelled, the particle
		// plays, and the callback gets the reaction for the same end index.
		m_HammerParams.m_Particle.Play( );
		m_HammerParams.m_Hammer.transform.localPosition = endPoint;
		m_HammerParams.m_Hammer.transform.localRotation = Quaternion.Euler( Vector3.zero );
		onComplete.Invoke( m_HammerParams.m_EndReaction[endPointIndex]  );
		yield return null;
	}

}
