/*
 * Grants a nearby character one of the gramophone's entry points and packages the fixed sleep,
 * crouch and listen points and their rates into a RoutineParam for CreateParam. Occupancy is a
 * bitmask with one bit per entry point: IsUsable sets the bit, the param hands it back as useFlag,
 * and Finish or OnMoving clear it while also stopping the gramophone animation and the BGM. The
 * animation helpers act only for the DEFAULT type; a SEASHELL instance gets only the scale reset.
 */
using UnityEngine;
using System.Collections;

public class GramoPhone : DecopartsManager {

	public class RoutineParam {
		public Vector3 entryPoint;
		public Vector3 sleepPoint;
		public Vector3 crouchPoint;
		public Vector3 listenPoint;
		public int sleepRate;
		public int crouchRate;
		public int listenRate;
		
		public int useFlag;
		public bool localListenning;
	};
	
	public enum GramoPhoneType {
		DEFAULT,
		SEASHELL
	}
	
	[SerializeField] private bool simultaneousUse = false;
	
	/// <summary>
	/// Bit i of used matches index i here, so this array's length sets the full-occupancy mask
	/// checked by IsAllBusy.
	/// </summary>
	[SerializeField] private Vector3[] m_EntryPoints = null;
	[SerializeField] private Vector3 m_SleepPoint;
	/// <summary>
	/// Default rates are 30, 30 and 40; each param receives them unchanged.
	/// </summary>
	[SerializeField] private int m_SleepRate = 30;
	[SerializeField] private Vector3 m_CrouchPoint;
	[SerializeField] private int m_CrouchRate = 30;
	[SerializeField] private Vector3 m_ListenPoint;
	[SerializeField] private int m_ListenRate = 40;
	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_GramoPhone;

	[SerializeField] private exSprite m_GramoPhone = null;
	
	private int m_EnteringCount = 0;

	private Animation m_GramoPhoneAnimation = null;
	[SerializeField] private bool localListenning = false;
	[SerializeField] private GramoPhoneType m_GramoPhoneType = GramoPhoneType.DEFAULT;
	private int used = 0;


	#region override methods
	
	public override Vector3[] GetEntryPoints() {
		return RevisionTurn(m_EntryPoints);
	}
	
	// Override.
	public override bool IsBusy() {
		return !(used == 0);
	}

	public override bool IsAllBusy() {
		return !simultaneousUse && used != 0
			|| simultaneousUse && used == ((1 << m_EntryPoints.Length) - 1);
	}
	
	/// <summary>
	/// Without simultaneous use one occupant counts as playing; with it, only a full house does.
	/// </summary>
	public override bool IsPlayingAnimation() {
		return !simultaneousUse ? IsBusy() : IsAllBusy();
	}
	
	public override bool IsBusyByEntryPoint( int entryPointIndex ) {
		if ( simultaneousUse ) {
			return !((1 << entryPointIndex & used) == 0);
		} else {
			return !(used == 0);
		}
	}
	
	// Override.
	protected override void Awake()
	{
		base.Awake();
		
		m_GramoPhoneAnimation = this.gameObject.GetComponent<Animation>();
		used = 0;
	}

	#endregion


	/// <summary>
	/// Clears the caller's bit and silences the gramophone; with simultaneous use the animation and
	/// BGM stop even if other bits remain set.
	/// </summary>
	public void Finish(int useFlag, bool isReauestingAbort) {
		used &= ~useFlag;
		this.StopGramoPhoneAnimation();
		this.StopBGM();
	}

	// When "GramoPhone" is moving to the other point.	(But this is super exceptional case)
	public void OnMoving(int useFlag) {
		used &= ~useFlag;
		this.StopGramoPhoneAnimation();
		StopBGM();
	}
	
	public void PlayBGM() {
		PlayBGM(true);
	}
	
	public void StopBGM() {
		base.StopBGM();
	}

	protected override DecopartsManager.Param IsUsable( Character chara ) {
		
		if ( !simultaneousUse && used != 0 ) {
			return null;
		}
		
		Vector3 localPos = chara.transform.localPosition - this.transform.localPosition;
		// Takes the first free entry point within range and returns at once; when simultaneousUse
		// is off, the early return above means used is zero here.
		for ( int i = 0; i < m_EntryPoints.Length; ++i ) {
			Vector3 entryPoint = RevisionTurn( m_EntryPoints[ i ] );
			int useBit = ( 1 << i );
			
			if ( ( useBit & used ) != 0 ) {
				continue;
			}
			
			if ( ( entryPoint - localPos ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) {
				continue;
			}
			
			used |= useBit;

			RoutineParam param = new RoutineParam();
			
			// Every point is passed through RevisionTurn, as the entry point used for the distance
			// test was.
			param.entryPoint	= RevisionTurn( m_EntryPoints[ i ] );
			param.sleepPoint	= RevisionTurn( m_SleepPoint );
			param.crouchPoint	= RevisionTurn( m_CrouchPoint );
			param.listenPoint	= RevisionTurn( m_ListenPoint );
			param.sleepRate		= m_SleepRate;
			param.crouchRate	= m_CrouchRate;
			param.listenRate	= m_ListenRate;
			param.localListenning = localListenning;
			param.useFlag = useBit;

			
			return CreateParam(changeState, param);
		}

		return null;
	}
	
	/// <summary>
	/// Coroutine that pulses the first exSprite found by GetComponentInChildren, which also checks
	/// this object, around a base scale of 0.03 until length seconds of frame time have passed; the
	/// last pulsed scale is left in place.
	/// </summary>
	public IEnumerator SpeakerAnimation(float length) {
		exSprite speaker = GetComponentInChildren<exSprite>();
		
		Vector2 offset = new Vector2(0.03f, 0.03f);
		
		float t = 0.0f;
		
		const float Fs = 0.33f;
		
		while (length > 0.0f) {
			length -= Time.deltaTime;
			t += Time.deltaTime;
			
			// A 0.05 amplitude sine with period Fs = 0.33 s, so the scale swings between -0.02 and
			// 0.08 about three times a second.
			float f = 0.05f * Mathf.Sin(2.0f * Mathf.PI * t / Fs);
			speaker.scale = offset + new Vector2(f, f);
			
			yield return null;
		}
	}
	
	public void PlayGramoPhoneAnimation() {
		// The turned clip plays when objManager.HasTurned; SEASHELL gramophones play nothing here.
		if ( objManager.HasTurned ) {
			if ( m_GramoPhoneType == GramoPhoneType.DEFAULT ) {
				m_GramoPhoneAnimation.Play("GramoPhone___turn");
			}
		} else {
			if ( m_GramoPhoneType == GramoPhoneType.DEFAULT ) {
				m_GramoPhoneAnimation.Play("GramoPhone");
			}
		}
	}
	
	public void StopGramoPhoneAnimation() {
		if ( m_GramoPhoneType == GramoPhoneType.DEFAULT ) {
			// Stops whichever of the two clips is running, then resets the sprite scale for every
			// type.
			if ( m_GramoPhoneAnimation.IsPlaying("GramoPhone") ) {
				m_GramoPhoneAnimation.Stop("GramoPhone");
			} else if ( m_GramoPhoneAnimation.IsPlaying("GramoPhone___turn") ) {
				m_GramoPhoneAnimation.Stop("GramoPhone___turn");
			}
		}
		
		SetGramoPhoneDafaultScale();
	}

	public bool IsPlayingGramoPhoneAnimation() {
		if ( m_GramoPhoneType == GramoPhoneType.DEFAULT ) {
			if ( objManager.HasTurned ) {
				if ( m_GramoPhoneAnimation.IsPlaying("GramoPhone___turn") ) {
					return true;
				}
			} else {
				if ( m_GramoPhoneAnimation.IsPlaying("GramoPhone") ) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// A negative x scale mirrors the sprite horizontally when the object has turned.
	/// </summary>
	public void SetGramoPhoneDafaultScale() {
		if ( objManager.HasTurned ) {
			m_GramoPhone.scale = new Vector2(-0.03f, 0.03f);
		} else {
			m_GramoPhone.scale = new Vector2(0.03f, 0.03f);
		}
	}

}
