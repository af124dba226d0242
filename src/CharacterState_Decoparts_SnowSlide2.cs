/*
 * Moves a character along the point routes of a snow slide. _GoRoutes walks one route array point
 * by point, as a jump, tumble, sit-slide, walk or run. It uses beforeMoveType to play the right
 * transition, and sets the exit, goReversePath and reverseSuccess flags. DecopartsRoutine first
 * walks the approach routes, then loops laps. Each lap waits for the slide semaphore, picks
 * jumpPath1, jumpPath2 or slide by weight and walks it. If a reverse point fired, it walks one of
 * two reverse routes, and a successful reverse leads to another lap. The semaphore is released
 * between laps, at the end and when the part is moved.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class CharacterState_Decoparts_SnowSlide2 : CharacterState_DecopartsBase
{
    private SnowSlide2.RoutineParam routineParam = null;
    private SnowSlide2 slide = null;
    /// <summary>
    /// As a field it is kept between _GoRoutes calls, so the first point of a new route picks its
    /// transition from the last move type of the previous route.
    /// </summary>
    private SnowSlide2.MoveType beforeMoveType;

	/// <summary>
	/// Set when an end point's roll succeeds. After the lap loop it decides whether the character
	/// goes through GotoDecoparts and Exit before its closing reaction.
	/// </summary>
	public bool exit;
	public bool goReversePath;  // 逆走スタート
	/// <summary>
	/// Copied from each completed route point; after a reverse route it decides whether the
	/// character starts another lap.
	/// </summary>
	public bool reverseSuccess;

	public CharacterState_Decoparts_SnowSlide2(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_SnowSlide2)
	{
	}

	/// <summary>
	/// The rotation is reset to zero and the shadow shown after the base state finishes, because
	/// slides and tumbles leave the character rotated and without a shadow.
	/// </summary>
	public override void OnFinished()
    {
        RestoreShadow();

        base.OnFinished();
		SetRotate(0.0f);
        animeManager.SetActiveShadow(true);

		if (decoparts != null)
        {
			((SnowSlide2)decoparts).Finish();
		}
    }

    /// <summary>
    /// A moved part releases its slide semaphore, and the character's shadow and rotation are
    /// restored before the base moving routine is returned.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
		if( decoparts != null )
        {
			((SnowSlide2)decoparts).TrySetSemaphore( false );
		}

        RestoreShadow();
        SetRotate(0.0f);
        animeManager.SetActiveShadow(true);
        return base.OnDecopartsMoving();
    }

	/// <summary>
	/// Random.Range(0, 6) gives 0 to 5, so every Slide point in this call becomes Slide with chance
	/// 3/6, Tumble with chance 2/6 or Running with chance 1/6. The choice is made once for the
	/// whole route.
	/// </summary>
	IEnumerator _GoRoutes(SnowSlide2.Route[] routes, bool reverse = false)
    {
        SnowSlide2.MoveType slideConvertTo = SnowSlide2.MoveType.Slide;
        switch (Random.Range(0, 6))
        {
            case 0:
            case 1:
            case 2:
                slideConvertTo = SnowSlide2.MoveType.Slide;
                break;
            case 3:
            case 4:
                slideConvertTo = SnowSlide2.MoveType.Tumble;
                break;
            case 5:
                slideConvertTo = SnowSlide2.MoveType.Running;
                break;
        }

        int routeIndex = 0;
        while (routeIndex < routes.Length)
        {
            SnowSlide2.Route route = routes[routeIndex];
            Vector3 fromPosition = GetPosition();
            // Each point is shifted by baseOffset times the routine index; for example, index 2
            // adds twice baseOffset to every point.
            Vector3 toPosition = route.p + slide.baseOffset * routineParam.index;
            // The rotation's sign is flipped when the part is turned, so the tilt matches the
            // mirrored slide.
            float charaRotate = decoparts.IsTurned() == false ? route.charaRotate : -route.charaRotate;
            float moveSpeed = character.WalkSpeed;
            CharaAnime animeType = CharaAnime.Walk;
            Character.DIRECTION beforeDirection = character.Direction;
            // The character faces left when the target lies to its left; a point with reverseLR
            // set flips this choice.
            character.SetLeftOrRight((fromPosition.x > toPosition.x) ^ route.reverseLR);
            character.SetFrontOrBack(route.front);
            Character.DIRECTION currentDirection = character.Direction;

            SnowSlide2.MoveType moveType = route.moveType;
            if (moveType == SnowSlide2.MoveType.Slide)
            {
                moveType = slideConvertTo;
            }

            switch (moveType)
            {
                case SnowSlide2.MoveType.Jump:
                    PlayJumpMotionAsync(toPosition, slide.jumpSpeed, DEFAULT_JUMP_HEIGHT);
                    yield return null;
                    break;

                case SnowSlide2.MoveType.Tumble:
                    // The tumble starts only when the previous move was not a tumble, so
                    // consecutive tumble points roll on without restarting. In reverse the start
                    // offset is zero.
                    if (beforeMoveType != SnowSlide2.MoveType.Tumble)
                    {
                        Vector3 offset = !reverse ? slide.RevisionTurn(slide.tumbleOffset) : Vector3.zero;
                        PlayAnimeAndTransformAsync(CharaAnime.Tumble1, fromPosition + offset, charaRotate, slide.tumbleTime);
                        yield return null;

                        animeManager.SetFrame(CharaAnime.Tumble1, 2);
                    }
                    MoveRotateLinearAsync(toPosition, charaRotate, route.slideSpeed);
                    yield return null;
                    break;

                case SnowSlide2.MoveType.Slide:
                    // The sit-down plays once, on entering a slide, facing the previous direction;
                    // the new direction is set afterwards.
                    if (beforeMoveType != SnowSlide2.MoveType.Slide)
                    {
                        character.Direction = beforeDirection;
                        animeManager.SetActiveShadow(false);
                        PlayAnimeAndTransformAsync(CharaAnime.Sitdown, fromPosition + slide.RevisionTurn(slide.sitdownOffset), charaRotate, slide.sitdownTime);
                        yield return null;
                        character.Direction = currentDirection;
                    }
                    // The slide time is the distance in the x-y plane divided by slideSpeed,
                    // ignoring z; for example, 3 units at a speed of 1.5 take 2 seconds.
                    PlayAnimeAndTransformAsync(CharaAnime.Sit, toPosition + slide.RevisionTurn(slide.sitdownOffset), charaRotate, ((Vector2)(toPosition - fromPosition)).magnitude / route.slideSpeed);
                    yield return null;
                    break;

                // Any move type other than Jump, Tumble or Slide is walked, or run at RunningSpeed
                // times the point's runningSpeed when the type is Running.
                default:
                    if (moveType == SnowSlide2.MoveType.Running)
                    {
                        moveSpeed = character.RunningSpeed * route.runningSpeed;
                        animeType = CharaAnime.Run;
                    }

                    // Leaving a slide shows the Situp frame, and leaving a tumble plays Tumble2 in
                    // place. Both are shown facing the old direction before the shadow is shown
                    // again.
                    if (beforeMoveType == SnowSlide2.MoveType.Slide || beforeMoveType == SnowSlide2.MoveType.Tumble)
                    {
                        character.Direction = beforeDirection;

                        switch (beforeMoveType)
                        {
                            case SnowSlide2.MoveType.Slide:
                                animeManager.SetFrame(CharaAnime.Situp, 1);
                                yield return null;
                                break;
                            case SnowSlide2.MoveType.Tumble:
                                PlayAnimeAndTransformAsync(CharaAnime.Tumble2, GetPosition(), charaRotate, -1.0f);
                                yield return null;
                                break;
                        }

                        character.Direction = currentDirection;
                        animeManager.SetActiveShadow(true);
                    }
                    PlayAnimeAndTransformAsync(animeType, toPosition, charaRotate, ((Vector2)(toPosition - fromPosition)).magnitude / moveSpeed);
                    yield return null;
                    break;
            }

            // Random.Range(0, 100) < reverseParsent, so a value of 25 reverses one time in four.
            // The route ends at once and DecopartsRoutine walks a reverse route.
            if (route.reversePoint && Random.Range(0, 100) < slide.reverseParsent)
            {
                goReversePath = true;
                yield break;
            }

            // An end point ends the route with chance endParsent percent and sets exit; break
            // still reaches the shadow restore below.
            if (route.end && Random.Range(0, 100) < slide.endParsent)
            {
                exit = true;
                break;
            }

            beforeMoveType = moveType;
            reverseSuccess = route.reverseSuccess;
            routeIndex++;
        }

        animeManager.SetActiveShadow(true);
        yield break;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        slide = (SnowSlide2)decoparts;
        routineParam = (SnowSlide2.RoutineParam)param_;

        // The approach routes are walked once before the first lap, without holding the semaphore.
        RunAsyncAndBlockedResume(_GoRoutes(routineParam.routes));
        yield return null;

		bool aborted = false;
		while( true ) {
			animeManager.PlayLoop( CharaAnime.Wait );
			// Each lap waits here until this character holds the slide semaphore.
			while( slide.TrySetSemaphore( true ) == false ) {
				yield return null;
			}
			// The keys are the route arrays themselves, so the three arrays must be distinct
			// references, because Hashtable.Add throws on a duplicate key.
			Hashtable param = new Hashtable();
			param.Add( routineParam.jumpPath1, slide.jumpPath1Parsent );
			param.Add( routineParam.jumpPath2, slide.jumpPath2Parsent );
			param.Add( routineParam.slide, slide.slideParsent );

			float allPercentage = 0.0f;
			foreach( float value in param.Values ) {
				allPercentage += value;
			}

			// The pick is a weighted draw over the summed weights. For example, with weights of
			// 20, 30 and 50, a draw of 45 skips the first range (0 to 20) and lands in the second
			// (20 to 50). Hashtable enumeration order is unspecified, so the order of the ranges
			// may vary but each route's share stays proportional to its weight. A total of zero
			// falls through to routineParam.slide.
			float lotValue = Random.Range( 0.0f, allPercentage );
			float baseValue = 0.0f;
			SnowSlide2.Route[] route = routineParam.slide;

			foreach( SnowSlide2.Route[] key in param.Keys ) {
				if( lotValue < baseValue + (float)param[ key ] ) {
					route = key;
					break;
				}

				baseValue += (float)param[ key ];
			}

			RunAsyncAndBlockedResume( _GoRoutes( route, false ) );
			// Saved so the character can face this way again after a successful reverse.
			Character.DIRECTION directionOnTop = character.Direction;
			yield return null;

			if( RequestingAbort() ) {
				aborted = true;
				break;
			}

            // When no reverse point fired, the lap loop ends.
            if (goReversePath == false)
                break;

            goReversePath = false;

			// The two reverse routes are picked with equal chance.
			SnowSlide2.Route[][] reverseRoutes = new SnowSlide2.Route[ 2 ][] { routineParam.reverse, routineParam.reverse2 };
			RunAsyncAndBlockedResume( _GoRoutes( reverseRoutes[ Random.Range( 0, reverseRoutes.Length ) ], true ) );
			yield return null;

			// A failed reverse ends the loop while still holding the semaphore, which is released
			// at the end.
			if( reverseSuccess == false ) {
				break;
			}

			reverseSuccess = false;
			character.Direction = directionOnTop;
			PlayAnimeAsync( CharaAnime.FarmCare );
			yield return null;

			// The semaphore is released so the next lap can take it again.
			slide.TrySetSemaphore( false );
		}

		// An aborted lap skips the closing steps. When exit was not set, the state changes to
		// GotoDecoparts and Exit is called before the closing reaction.
		if( aborted == false ) {
			if( exit == false ) {
				character.ChangeState( CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.TargetParam( objManager ) );
				yield return null;

				Exit();
				yield return null;
			}

			// Random.Range(0, 2) gives 0 or 1, so the character plays Glad (with argument 3) or
			// FarmCare with equal chance.
			switch( Random.Range( 0, 2 ) ) {
				case 0:
					PlayAnimeAsync( CharaAnime.Glad, 3 );
					yield return null;
					break;

				case 1:
					PlayAnimeAsync( CharaAnime.FarmCare );
					yield return null;
					break;
			}
		}

		// The semaphore is released on every way out of the loop, whether it ended by abort, exit
		// or a failed reverse.
		slide.TrySetSemaphore( false );

		yield return null;
    }
}
