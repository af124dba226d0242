/// <summary>
/// Drives a character riding a swinging board decoration. It first waits for a moving board to
/// stop, or plays an entry animation, then sits down and simulates the swing in DecopartsRoutine,
/// placing the character each frame from the pose that Balanco.SetBoardAngle returns. The swing
/// runs in Accelerate mode, then in Decelerate mode until angle and speed fall under the exit
/// thresholds; on a random share of rides it may instead switch to Fly, play a situp and jump
/// sequence and follow a Bezier arc to a landing point. TapReaction only flags a tap, and the swing
/// loop consumes that flag. OnDecopartsMoving and OnFinished undo the board, rotation and shadow
/// changes the routine makes.
/// </summary>
public class CharacterState_Decoparts_Balanco : CharacterState_DecopartsBase {
	public enum FlyPhase {
		None,
		Situp,
		PreJump,
		WaitPreJump,
		Jump,
		Jumping,
		PostJump,
		WaitPlayAnimeFinished,
		Wait
	}
	public enum Mode {
		Accelerate = 1 << 0,
		Decelerate = 1 << 1,
		Fly = 1 << 2
	}

	Balanco.RoutineParam routineParam;
	/// <summary>
	/// Set when DecopartsRoutine starts and null before then, which is why _RestoreShadowPosition
	/// checks it.
	/// </summary>
	UnityEngine.Transform shadowTransform;
	UnityEngine.Vector3 defaultShadowOffset;
	Balanco balanco;
	/// <summary>
	/// Set by TapReaction and cleared once per frame after the substeps, so a tap boosts only the
	/// next frame's accelerating substeps.
	/// </summary>
	bool taped;

	public CharacterState_Decoparts_Balanco( Character chara, CharacterAnimeManager anime, object param, bool resume)
	  : base( chara, anime, CharacterState.Decoparts_Balanco) {
	}

	/// <summary>
	/// Clears the character's tilt and ends the board's ride; the board call is skipped when no
	/// decoparts is set.
	/// </summary>
	override public void OnFinished() {
		base.OnFinished();
		SetRotate( 0);
		if ( decoparts != null) {
			(decoparts as Balanco).Finish();
		}
	}

	/// <summary>
	/// Levels the board and zeroes its angle and speed, undoes the tilt and the shadow offset, then
	/// hands control to the base enumerator.
	/// </summary>
	protected override System.Collections.IEnumerator OnDecopartsMoving() {
		if ( balanco != null) {
			balanco.SetBoardAngle(0);
			balanco.SetParam( 0, 0);
		}
		SetRotate( 0);
		_RestoreShadowPosition();
		return base.OnDecopartsMoving();
	}

	void _RestoreShadowPosition() {
		if ( shadowTransform != null) {
			shadowTransform.localPosition = defaultShadowOffset;
			shadowTransform.gameObject.SetActive( true);
		}
	}

	/// <summary>
	/// Landing point relative to the board centre: the fixed direction (-2,-1,-1) is turned by
	/// RevisionTurn and then scaled, so a flyLength of 1.5 scales the turned vector by 1.5. The
	/// landing tests and the jump arc both use this, so they agree on the landing point.
	/// </summary>
	UnityEngine.Vector3 _CalcLandingOffset( float flyLength) {
		return flyLength *  balanco.RevisionTurn( new UnityEngine.Vector3( -2.0f, -1.0f, -1.0f));
	}

	protected override System.Collections.IEnumerator DecopartsRoutine( object param_, bool resumed) {
		balanco = decoparts as Balanco;
		routineParam = param_ as Balanco.RoutineParam;
		shadowTransform = character.transform.FindChild( "Shadow"); 
		defaultShadowOffset = shadowTransform.localPosition;

		// A board still moving from an earlier ride is slowed first; the callback sets finished,
		// and the loop polls it once per frame.
		if( !balanco.IsStoped()) {
			SetLookDirection( balanco.GetCenter());
			animeManager.PlayLoop( CharaAnime.Wait, false);
			var finished = false;
			balanco.Deceleate( () => {
				finished = true;
			});
			while( !finished) {
				yield return null;
			}
			GotoRunningLinerNoNormalize( routineParam.sitStartPoint, false);
			yield return null;
		} else {
			// 進入時のアニメ
			if( routineParam.threshouldActions.Count == 1) {
				KeepGotoNoNormalize( routineParam.threshouldActions[ 0].point);
				yield return null;
				PlayAnimeAsync( routineParam.threshouldActions[ 0].anime, 2, false);
				yield return null;
			} else if( routineParam.threshouldActions.Count > 1) {
				// With several entry actions one is picked uniformly, and the integer Range
				// excludes its upper bound, so each index is valid. With none, the character goes
				// straight to sitStartPoint.
				var animIndex = UnityEngine.Random.Range( 0, routineParam.threshouldActions.Count);
				KeepGotoNoNormalize( routineParam.threshouldActions[ animIndex].point);
				yield return null;
				PlayAnimeAsync( routineParam.threshouldActions[ animIndex].anime, false);
				yield return null;
			}

			KeepGotoNoNormalize( routineParam.sitStartPoint);
			yield return null;
		}

		// The board pose at angle 0 gives the seat that the sit-down animation moves to.
		var globalSitPosition = balanco.SetBoardAngle(0);
		var sitPosition = globalSitPosition.offset;

		// From here until the swing loop ends, TapReaction records taps.
		playing = true;
		SetLookDirection( routineParam.entryPoint);
		PlayAnimeAndMoveAsync( CharaAnime.Sitdown, sitPosition, routineParam.sitTime);
		yield return null;

		// Starts just below zero, so the first restoring force is +angularForce.
		var angle = -0.001f;
		// Each ride scales the board's tuning by random factors, so no two rides swing alike.
		var maxAngularSpeed = balanco.maxAngularSpeed *  UnityEngine.Random.Range( 1.0f, 1.15f);
		var angularSpeed =  balanco.startAngularSpeed *  UnityEngine.Random.Range( 0.8f, 1.5f);
		var angularForce =  balanco.angularForce *  UnityEngine.Random.Range( 1.0f, 1.1f);
		var acceleForceMultipier =  balanco.acceleForceMultipier *  UnityEngine.Random.Range( 1.0f, 1.2f);
		var deceleForceMultipier =  balanco.deceleForceMultipier;
		var exitAngle   =  balanco.exitAngular;
		var exitAngularSpeed = balanco.exitAngularSpeed;
		var flyLimitAngularSpeed = balanco.flyLimitAngularSpeed;
		var flyKickAngle = balanco.flyKickAngle;
		var mode = Mode.Accelerate;
		mode = Mode.Accelerate;
		var swingTime =  UnityEngine.Random.Range( balanco.minSwingTime, balanco.maxSwingTime);
		var angry = false;

		var flyPhase = FlyPhase.None;
		var nextFlyPhase = FlyPhase.None;
		var flyAnimeTime = 0.0f;
		var flyAnimeTimeCount = 0.0f;
		var flyCharaRotate = 0.0f;
		Bezier2 flyPath = null;

		var beginShadowPosition = UnityEngine.Vector3.zero;
		var endShadowPosition = UnityEngine.Vector3.zero;

		var partiion = 8;
		// The frame's scaled time is split into 8 substeps that add up to deltaTime *
		// balanco.timeScale; e.g. deltaTime 0.02 and timeScale 2 give eight steps of 0.005, 0.04
		// in all. swingTime counts down in real time.
		var timeScale =  balanco.timeScale/ partiion;

		// 今回、飛ぶ？
		var fly = UnityEngine.Random.Range( 0, 100) < balanco.flyPersent;
		var flyLength = 0.0f;
		if ( fly) {
			// A ride that may fly swings for half as long before it tries.
			swingTime *= 0.5f;
		}
		while( true) {
			var dt = UnityEngine.Time.deltaTime;
			var realDt = dt;
			dt *= timeScale;

			// 角速度設定
			swingTime -= realDt;
			if( mode == Mode.Accelerate) {
				// Precedence groups this as (!fly && swingTime < 0) || swingTime < -10 || abort. A
				// flying ride whose jump conditions never occur therefore still slows once
				// swingTime passes -10. An abort request also marks the ride angry.
				if ( !fly && swingTime < 0.0f || swingTime < -10.0f || RequestingAbort()) {
					mode = Mode.Decelerate;
					if ( RequestingAbort()) {
						angry = true;
					}

				// 飛ばす条件
				// ・飛ぶ回数が残ってる
				// ・シーソーの周期時間を過ぎている
				// ・最高速度を過ぎている
				// ・蹴るべき角度を過ぎている
				// ・飛ぶ方向に落下予測ポイントに利用可能なオブジェが無い
				} else if ( fly && swingTime < 0.0f && angularSpeed < flyLimitAngularSpeed && flyKickAngle < angle) { 
					fly = false;	// 今回はこれで終わり
					var center = balanco.GetCenter();
					// Up to three random lengths are tried. Each candidate that lands on a movable
					// point sets Fly and overwrites flyLength, so the last movable one is used. If
					// none is movable, mode stays Accelerate, and because fly is already false no
					// further jump is tried.
					for ( var tryCount = 0; tryCount < 3; tryCount++) {
						var length = UnityEngine.Random.Range( balanco.minFlyLength, balanco.maxFlyLength);
						var p = center + _CalcLandingOffset( length);
						if ( !CharacterStateBase.IsMovable(p)) {
							continue;
						}
						mode |= Mode.Fly;
						flyLength = length;
					}
				}
			}

			// This is an exact comparison, so once Fly is set it never matches; a flying ride
			// leaves the loop only by landing.
			if ( mode == Mode.Decelerate
			  &&  UnityEngine.Mathf.Abs(angle) < exitAngle
			  &&  UnityEngine.Mathf.Abs(angularSpeed) < exitAngularSpeed) {
				_SetAngle( 0);
				yield return new UnityEngine.WaitForSeconds( 0.5f); 
				break;
			}

			if( (mode & Mode.Fly) != 0) {
				// Situp advances to nextFlyPhase once the Situp animation's length has passed in
				// real time.
				if ( flyPhase == FlyPhase.Situp || flyPhase == FlyPhase.PostJump) {
					flyAnimeTimeCount += realDt;
					if ( flyAnimeTimeCount >= flyAnimeTime) {
						flyPhase = nextFlyPhase;
					}
				}
				// The phases chain as None, Situp, PreJump, WaitPreJump (until the Jump1
				// callback), Jump, Jumping, then PostJump on landing.
				if ( flyPhase == FlyPhase.None) {
					nextFlyPhase = FlyPhase.PreJump;
					flyPhase = FlyPhase.Situp;
					flyAnimeTimeCount = 0.0f;
					flyAnimeTime = animeManager.GetAnimeLength( CharaAnime.Situp);
					animeManager.Play( CharaAnime.Situp);

				} else if ( flyPhase == FlyPhase.PreJump) {
					flyPhase = FlyPhase.WaitPreJump;
					animeManager.Play( CharaAnime.Jump1, () => {
						flyPhase = FlyPhase.Jump;
					});

					if ( routineParam.isFunassyi) {
						balanco.PlayActionSE();
					}

				} else if ( flyPhase == FlyPhase.Jump) {
					// Accelerate stays set alongside Decelerate, so the board is still pushed
					// while force and speed align and is damped while they oppose; jumpDecelerate
					// is added to the speed as the kick.
					mode |= Mode.Decelerate;
					angularSpeed += balanco.jumpDecelerate;
					flyPhase = FlyPhase.Jumping;
					if ( routineParam.isFunassyi) {
						animeManager.Play( CharaAnime.FunassyiJumpDrarivanSequence);
					} else {
						animeManager.Play( CharaAnime.Jump2);
					}

					// 放物線を算出
					var begin = GetPosition();
					var end = _CalcLandingOffset( flyLength) + balanco.GetCenter();
					var middle = (begin + end) * 0.5f + new UnityEngine.Vector3( 0, 1, 0) * flyLength * balanco.jumpHeightCoeff;
					flyPath = new Bezier2( begin, middle, end);

					flyAnimeTimeCount = 0.0f;
					flyAnimeTime = flyPath.GetLength() / balanco.flySpeed;
					beginShadowPosition = begin;
					endShadowPosition = end;
				}
			}

			var playVoice = false;
			// Each substep moves the angle, then applies a force toward zero. In Accelerate the
			// force is multiplied by acceleForceMultipier (and by tapCoeff after a tap) when it
			// points the same way as the speed. In Decelerate it is multiplied by
			// deceleForceMultipier when it opposes the speed. The speed is then clamped to
			// ±maxAngularSpeed.
			for ( var i = 0; i < partiion; i++) {
				angle += angularSpeed * dt;

				var s = angle > 0.0f ? - angularForce : angularForce;
				if ( ( mode & Mode.Accelerate) != 0 && angularSpeed * s > 0.0f) {
					if ( taped) {
						playVoice = true;
						s *= acceleForceMultipier * balanco.tapCoeff;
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
			// The glad sound plays at most once per frame, and only if a tap boosted at least one
			// substep.
			if ( playVoice) {
				animeManager.PlayGladSE();
			}

			if ( ( mode & Mode.Fly) == 0) {
				_SetAngle( angle);

			} else {
				switch ( flyPhase) {
				case FlyPhase.Situp:
					{
						var charaPosition = balanco.SetBoardAngle( angle);
						SetPosition( charaPosition.offset + UnityEngine.Vector3.Lerp(UnityEngine.Vector3.zero, balanco.GetSitupOffset(), flyAnimeTimeCount/flyAnimeTime));
						SetRotate( charaPosition.angle);
					}
					break;

				case FlyPhase.WaitPreJump:
					{
						var charaPosition = balanco.SetBoardAngle( angle);
						SetPosition( charaPosition.offset + balanco.GetSitupOffset());
						SetRotate( charaPosition.angle);
						flyCharaRotate = charaPosition.angle; 
					}
					break;

				case FlyPhase.Jumping:
					// The tilt recorded during WaitPreJump eases back to zero at
					// flyCharaRotateReivion per second without passing zero.
					if ( flyCharaRotate != 0) {
						var revision = balanco.flyCharaRotateReivion * realDt;
						if ( flyCharaRotate > 0.0f) {
							flyCharaRotate = UnityEngine.Mathf.Max( flyCharaRotate - revision, 0.0f);
						} else {
							flyCharaRotate = UnityEngine.Mathf.Min( flyCharaRotate + revision, 0.0f);
						}
						SetRotate( flyCharaRotate);
					}
					flyAnimeTimeCount += realDt;
					var time = UnityEngine.Mathf.Clamp01( flyAnimeTimeCount/flyAnimeTime);
					SetPosition( flyPath.GetPointAtTime( time));

					// The board keeps swinging on its own while the rider is in the air.
					balanco.SetBoardAngle( angle);

					// The shadow slides along the straight line from takeoff to landing;
					// subtracting GetPosition() makes that position relative to the character.
					shadowTransform.localPosition =
						UnityEngine.Vector3.Lerp( beginShadowPosition, endShadowPosition, time) - GetPosition();

					// On landing the board is told to decelerate and is given the current angle
					// and speed. goto is needed here because break would only leave the switch.
					if ( time >= 1.0f) {
						flyPhase = FlyPhase.PostJump;
						SetRotate( 0);
						balanco.Deceleate( null);
						balanco.SetParam( angle, angularSpeed);
						goto Break;
					}
					break;

				default:
					_SetAngle( angle);
					break;
				}
			}
			yield return null;
		}
		Break:;

		playing = false;
		_RestoreShadowPosition();

		// 元の位置に戻る
		if ( flyPhase != FlyPhase.PostJump) {
			PlayAnimeAndMoveAsync( CharaAnime.Situp, routineParam.sitStartPoint, routineParam.sitTime);
			yield return null;
			if ( angry) {
				if ( UnityEngine.Random.Range( 0, 100) < 80) {
					PlayAngryOrHeartBrokenAnimeAsync();
					yield return null;
				}
			} else {
				PlayAnimeAsync( CharaAnime.Glad, 3, false);
				yield return null;
			}

			if ( !RequestingAbort()) {
				GotoWalkLinerNoNormalize( routineParam.entryPoint);
			} else {
				GotoRunningLinerNoNormalize( routineParam.entryPoint, false);
			}
			yield return null;
		} else {
			// After a jump the rider plays the landing animation, then Glad 70% of the time or
			// FarmCare otherwise, and unless aborting switches to GotoDecoparts.
			PlayAnimeAsync( CharaAnime.Jump3, false);
			yield return null;

			if ( UnityEngine.Random.Range( 0, 100) < 70) {
				PlayAnimeAsync( CharaAnime.Glad, 3, false);
			} else {
				PlayAnimeAsync( CharaAnime.FarmCare, false);
			}
			yield return null;

			if ( !RequestingAbort()) {
				character.ChangeState( CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.TargetParam( objManager));
				yield return null;
			}
		}
	}

	/// <summary>
	/// Places and tilts the character from the board pose for this angle.
	/// </summary>
	void _SetAngle( float angle) {
		var charaPosition = balanco.SetBoardAngle( angle);
		SetPosition( charaPosition.offset);
		SetRotate( charaPosition.angle);
	}

	/// <summary>
	/// Taps count only between sitting down and leaving the swing loop.
	/// </summary>
	protected override void TapReaction() {
		if ( playing) {
			taped = true;
		}
	}
}
