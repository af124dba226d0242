/// <summary>
/// Drives one of two riders on a shared swinging board. Outside sleeping mode, the rider registers
/// with the board and waits in _Wait for a partner. It then sits at a seat offset chosen by
/// characterIndex and, once the partner's public m_IsSitting is true, runs the same substepped
/// swing simulation as the single-seat state, without flying. Only characterIndex 0 applies its
/// angle to the board and passes it to the partner through SyncAngle. Sleeping mode skips the
/// partner logic and lets index 0 sleep in the seat while it swings.
/// </summary>
public class CharacterState_Decoparts_BalancoDouble : CharacterState_DecopartsBase {
	public enum Mode {
		Accelerate = 1 << 0,
		Decelerate = 1 << 1,
	}

	BalancoDouble.RoutineParam m_Param;
	/// <summary>
	/// Public so the partner's routine can poll it; it is set after sitting down and is not cleared
	/// in this class.
	/// </summary>
	public bool m_IsSitting;
	UnityEngine.Transform m_ShadowTransform;
	UnityEngine.Vector3 m_DefaultShadowOffset;
	BalancoDouble m_Decoparts;
	/// <summary>
	/// Set by TapReaction while playing and cleared once per frame after the substeps.
	/// </summary>
	bool taped;

	public CharacterState_Decoparts_BalancoDouble( Character chara, CharacterAnimeManager anime, object param, bool resume)
	  : base( chara, anime, CharacterState.Decoparts_BalancoDouble) {
	}

	override public void OnFinished() {
		base.OnFinished();
		SetRotate( 0);
		// Needs m_Param, which DecopartsRoutine sets, because Finish takes the seat's mask and
		// index.
		if ( decoparts != null && m_Param != null) {
			(decoparts as BalancoDouble).Finish( m_Param.useMask, m_Param.characterIndex);
		}
	}

	/// <summary>
	/// Resets the board, tilt and shadow before the base class moves the decoparts.
	/// </summary>
	protected override System.Collections.IEnumerator OnDecopartsMoving() {
		if ( m_Decoparts != null) {
			m_Decoparts.SetBoardAngle(0);
			m_Decoparts.SetParam( 0, 0);
		}
		SetRotate( 0);
		_RestoreShadowPosition();
		return base.OnDecopartsMoving();
	}

	void _RestoreShadowPosition() {
		if ( m_ShadowTransform != null) {
			m_ShadowTransform.localPosition = m_DefaultShadowOffset;
			m_ShadowTransform.gameObject.SetActive( true);
		}
	}

	protected override System.Collections.IEnumerator DecopartsRoutine( object param_, bool resumed) {
		m_Decoparts = decoparts as BalancoDouble;
		m_Param = param_ as BalancoDouble.RoutineParam;
		m_ShadowTransform = character.transform.FindChild( "Shadow"); 
		m_DefaultShadowOffset = m_ShadowTransform.localPosition;

		// Only a non-sleeping rider registers with the board and first runs _Wait to find a
		// partner.
		if ( !m_Param.isSleepingMode) {
			m_Decoparts.Assign( this, m_Param);

			RunAsyncAndBlockedResume( _Wait());
			yield return null;
		}

		m_Decoparts.SetRunMode( m_Param);
		// On a stopped board the rider walks straight to the seat; a moving board is slowed first,
		// and its callback is polled each frame.
		if( m_Decoparts.IsStoped()) {
			KeepGotoNoNormalize( m_Param.sitStartPoint);
			yield return null;
		} else {
			SetLookDirection( m_Decoparts.GetCenter());
			animeManager.PlayLoop( CharaAnime.Wait, false);
			var finished = false;
			m_Decoparts.Deceleate( () => {
				finished = true;
			});
			while( !finished) {
				yield return null;
			}
			GotoRunningLinerNoNormalize( m_Param.sitStartPoint, false);
			yield return null;
		}

		m_Decoparts.PlayRandomSE();

		var globalSitPosition = m_Decoparts.SetBoardAngle(0);
		var sitPosition = globalSitPosition.offset;

		// A sleeping index 0 and any index 1 get extra offsets turned by RevisionTurn, and index 1
		// also gets a z shift. _SetAngle adds the same offsets, so the rider keeps this seat while
		// swinging.
		if( m_Param.characterIndex == 0 && m_Param.isSleepingMode) {
			sitPosition += m_Decoparts.RevisionTurn( m_Decoparts.view.charaOffsetAddSleep);
		} else if ( m_Param.characterIndex == 1) {
			sitPosition += m_Decoparts.RevisionTurn( m_Decoparts.view.charaOffsetAddWeight);
			sitPosition.z += m_Decoparts.view.charaOffsetZAddWeight;
		}

		playing = true;
		SetLookDirection( m_Param.entryPoint);
		PlayAnimeAndMoveAsync( CharaAnime.Sitdown, sitPosition, m_Param.sitTime);
		yield return null;

		if( m_Param.characterIndex == 0 && m_Param.isSleepingMode) {
			SetLookDirectionLR( m_Param.entryPoint, true);
			PlayAnimeAsync( CharaAnime.SleepChairBegin, false);
			yield return null;
			PlayLoop( CharaAnime.Sleeping);
		}

		m_IsSitting = true;

		// If there is no partner after sitting down, a non-sleeping rider gets up, shows anger or
		// heartbreak, walks back and ends the routine.
		if ( !m_Param.isSleepingMode && _GetPartner() == null) {
			SetLookDirection( m_Param.entryPoint);
			PlayAnimeAndMoveAsync( CharaAnime.Situp, m_Param.sitStartPoint, m_Param.sitTime);
			yield return null;
			PlayAngryOrHeartBrokenAnimeAsync();
			yield return null;
			GotoWalkLinerNoNormalize( m_Param.entryPoint);
			yield return null;
			yield break;
		}

		// Waits until the partner is seated so both start swinging together, unless an abort is
		// requested or the partner is gone.
		while ( !m_Param.isSleepingMode && _GetPartner() != null && !_GetPartner().m_IsSitting && !RequestingAbort()) {
			yield return null;
		}

		WaitForSecondWithRequestingAbort( 0.1f);
		yield return null;

		var angle = -0.001f;
		// Each rider randomizes its own tuning, so the two simulations differ; only index 0's
		// result moves the board.
		var maxAngularSpeed = m_Decoparts.maxAngularSpeed *  UnityEngine.Random.Range( 1.0f, 1.15f);
		var angularSpeed = m_Decoparts.startAngularSpeed *  UnityEngine.Random.Range( 0.8f, 1.5f);
		var angularForce = m_Decoparts.angularForce *  UnityEngine.Random.Range( 1.0f, 1.1f);
		var acceleForceMultipier = m_Decoparts.acceleForceMultipier *  UnityEngine.Random.Range( 1.0f, 1.2f);
		var deceleForceMultipier = m_Decoparts.deceleForceMultipier;
		var exitAngle   = m_Decoparts.exitAngular;
		var exitAngularSpeed = m_Decoparts.exitAngularSpeed;
		var mode = Mode.Accelerate;
		var swingTime = UnityEngine.Random.Range( m_Decoparts.minSwingTime, m_Decoparts.maxSwingTime);
		var angry = false;

		var beginShadowPosition = UnityEngine.Vector3.zero;
		var endShadowPosition = UnityEngine.Vector3.zero;

		var partiion = 8;
		var timeScale = m_Decoparts.timeScale / partiion;
		while( true) {
			var dt = UnityEngine.Time.deltaTime;
			var realDt = dt;
			dt *= timeScale;

			// 角速度設定
			swingTime -= realDt;
			// Unlike the single-seat state, an abort request does not start deceleration here; the
			// ride slows only when swingTime runs out.
			if( mode == Mode.Accelerate) {
				if ( swingTime < 0.0f || swingTime < -10.0f) {	// -10は暴走対策
					mode = Mode.Decelerate;
				}
			}

			// Each rider leaves the loop when its own simulated angle and speed drop below the
			// exit thresholds.
			if ( mode == Mode.Decelerate
			  &&  UnityEngine.Mathf.Abs(angle) < exitAngle
			  &&  UnityEngine.Mathf.Abs(angularSpeed) < exitAngularSpeed) {
				_SetAngle( 0);
				yield return new UnityEngine.WaitForSeconds( 0.5f); 
				break;
			}

			var playVoice = false;
			// Same substep integration as the single-seat state: a force toward zero, boosted
			// while it matches the speed in Accelerate (more after a tap), damped while it opposes
			// the speed in Decelerate, with the speed clamped.
			for ( var i = 0; i < partiion; i++) {
				angle += angularSpeed * dt;

				var s = angle > 0.0f ? - angularForce : angularForce;
				if ( ( mode & Mode.Accelerate) != 0 && angularSpeed * s > 0.0f) {
					if ( taped) {
						playVoice = true;
						s *= acceleForceMultipier * m_Decoparts.tapCoeff;
					} else {
						s *= acceleForceMultipier;
					}
				} else if( ( mode & Mode.Decelerate) != 0 && angularSpeed * s < 0.0f) {
					s *= deceleForceMultipier;
				}

				angularSpeed += s * dt;
				angularSpeed = UnityEngine.Mathf.Clamp( angularSpeed,- maxAngularSpeed, maxAngularSpeed);
			}

			taped = false;
			if ( playVoice) {
				animeManager.PlayGladSE();
			}
			if ( !m_Param.isSleepingMode) {
				m_Decoparts.RequestHeartAnimation();
			}

			if ( m_Param.characterIndex == 0) {
				_SetAngle( angle);

				if ( !m_Param.isSleepingMode && _GetPartner() != null) {
					_GetPartner().SyncAngle( angle);
				}
			}

			yield return null;
		}

		playing = false;
		_RestoreShadowPosition();

		SetLookDirection( m_Param.entryPoint);
		PlayAnimeAndMoveAsync( CharaAnime.Situp, m_Param.sitStartPoint, m_Param.sitTime);
		yield return null;
		// After getting up, a non-empty threshouldActions list gives a random animation, and that
		// replaces the angry and glad reactions.
		if ( m_Param.threshouldActions.Count > 0) {
			var _index = UnityEngine.Random.Range( 0, m_Param.threshouldActions.Count);
			PlayAnimeAsync( m_Param.threshouldActions[ _index].anime, false);
			yield return null;

		} else if ( angry) {
			if ( UnityEngine.Random.Range( 0, 100) < 80) {
				PlayAngryOrHeartBrokenAnimeAsync();
				yield return null;
			}
		} else {
			PlayAnimeAsync( CharaAnime.Glad, 3, false);
			yield return null;
		}

		// Walks back to the entry point, or runs when an abort is requested.
		if ( !RequestingAbort()) {
			GotoWalkLinerNoNormalize( m_Param.entryPoint);
		} else {
			GotoRunningLinerNoNormalize( m_Param.entryPoint, false);
		}
		yield return null;
	}

	/// <summary>
	/// Takes the board pose for the angle and adds the same seat offsets used when sitting down;
	/// e.g. index 1 gets charaOffsetAddWeight turned by RevisionTurn, plus charaOffsetZAddWeight on
	/// z.
	/// </summary>
	void _SetAngle( float angle) {
		var charaPosition = m_Decoparts.SetBoardAngle( angle);
		if ( m_Param.characterIndex == 0 && m_Param.isSleepingMode) {
			charaPosition.offset += m_Decoparts.RevisionTurn( m_Decoparts.view.charaOffsetAddSleep);
		}
		if ( m_Param.characterIndex == 1) {
			charaPosition.offset += m_Decoparts.RevisionTurn( m_Decoparts.view.charaOffsetAddWeight);
			charaPosition.offset.z += m_Decoparts.view.charaOffsetZAddWeight;
		}
		SetPosition( charaPosition.offset);
		SetRotate( charaPosition.angle);
	}

	void _SyncAngle() {
		_SetAngle( m_Decoparts.GetBoardAngle());
	}

	protected override void TapReaction() {
		if ( playing) {
			taped = true;
		}
	}

	/// <summary>
	/// Loops while there is no partner, no abort request, time left in limit (from maxWaitTimeSec)
	/// and the partner seat's state is not RUN. actionTimer starts at 0, so the first frame already
	/// acts, and later actions come every waitActionInterval seconds.
	/// </summary>
	System.Collections.IEnumerator _Wait() {
		animeManager.PlayLoop( CharaAnime.Wait);

		var actionTimer = 0.0f;
		var limit = m_Param.maxWaitTimeSec;
		while ( _GetPartner() == null
		  && !RequestingAbort()
		  && limit > 0.0f
		  && m_Decoparts.GetPartnerState( m_Param) != BalancoDouble.CharaState.RUN) {
			var dt = UnityEngine.Time.deltaTime;
			actionTimer -= dt;
			limit -= dt;
			if ( actionTimer < 0) {
				// When GetGotoDecopartsChara() returns 0, GotoFreeCatToDecoparts is called.
				// Otherwise limit shrinks by half the timer's overshoot; e.g. an actionTimer of
				// -0.02 takes 0.01 off.
				if ( decoparts.GetGotoDecopartsChara() == 0) {
					character.GotoFreeCatToDecoparts( objManager, false, 1);
				} else {
					limit += actionTimer * 0.5f;
				}
				// The facing is picked at random for left/right and front/back, and the image is
				// refreshed only when the direction actually changed.
				var beforeDirection = character.Direction;
				character.SetLeftOrRight( UnityEngine.Random.Range( 0, 2) == 0);
				character.SetFrontOrBack( UnityEngine.Random.Range( 0, 2) == 0);
				actionTimer = m_Param.waitActionInterval;
				if ( character.Direction != beforeDirection) {
					animeManager.UpdateImage();
				}
			}
			yield return null;
		}

		// Ending the wait with no partner plays Heartbroken, and DecopartsRoutine later checks for
		// a partner again after sitting down.
		if ( _GetPartner() == null) {
			PlayAnimeAsync( CharaAnime.Heartbroken, 3, false);
			yield return null;
		}
	}

	/// <summary>
	/// Looks up the other seat's state through the board, using this rider's parameters.
	/// </summary>
	CharacterState_Decoparts_BalancoDouble _GetPartner() {
		return m_Decoparts.GetPartner( m_Param);
	}

	/// <summary>
	/// Called each frame by the index 0 partner to place this rider from its angle.
	/// </summary>
	public void SyncAngle( float angle) {
		_SetAngle( angle);
	}
}
