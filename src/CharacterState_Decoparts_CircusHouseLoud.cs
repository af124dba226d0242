/*
 * Runs a character through a circus-tent prop in one of three modes chosen by the parameter's
 * actionType: a window slide ride or one of two indoor stays. Each mode walks point lists to the
 * door, past the threshold and to action points, turning the prop's door, light and animation lock
 * on and off around the walk. The routine stores the prop, parameters and entry point so that
 * OnDecopartsMoving and OnFinished can reset the character and the prop. The stay mode walks its
 * lists back in reverse to leave.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// サーカス小屋にはいるデコパーツ
/// </summary>

public class CharacterState_Decoparts_CircusHouseLoud : CharacterState_DecopartsBase
{
    /// <summary>
    /// Set only when the routine starts; until then OnFinished and OnDecopartsMoving skip the prop
    /// calls.
    /// </summary>
    CircusHouseLoud m_Decoparts       = null;
    CircusHouseLoud.RoutineParam m_Param;

    /// <summary>
    /// The starting point for the walk back, and the place OnDecopartsMoving returns the character
    /// to.
    /// </summary>
    Vector3 m_EntryPos				  = Vector3.zero;

    public CharacterState_Decoparts_CircusHouseLoud(Character chara, CharacterAnimeManager anime, object param, bool resume) 
        : base(chara, anime, CharacterState.Decoparts_CircusHouseLoud)
    {
    }

    /// <summary>
    /// ステートの終了時コールされる
    /// </summary>
    override public void OnFinished()
    {
        base.OnFinished();
		RestoreShadow();
        // Both checks are needed because the fields stay null until DecopartsRoutine has run.
        if (m_Decoparts != null && m_Param != null)
        {
            m_Decoparts.Finish(m_Param.useMask);
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();
        // Resets the door, objects, ferris animations and window so that a moved prop is not left
        // mid-show.
        SetPosition(m_EntryPos);

        if (m_Decoparts != null)
        {
            m_Decoparts.transform.localScale = Vector3.one;
            m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
            m_Decoparts.ResetDoor();
            m_Decoparts.ResetPhenomObject();
            m_Decoparts.StopFerrisAnimations ();
			m_Decoparts.CloseWindow();
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        //--rewrite param
        m_Decoparts       = (CircusHouseLoud)this.decoparts;
        // The argument must be a CircusHouseLoud.RoutineParam, or this cast throws.
        m_Param           = (CircusHouseLoud.RoutineParam)param_;
        
        m_EntryPos        = m_Param.entryPoint;

        //--action
        switch ( m_Param.actionType)
        {
            case CircusHouseLoud.ActionType.SLIDE:
                {
					RunAsyncAndBlockedResume(_WindowMode());
                    yield return null;
                }
                break;
            case CircusHouseLoud.ActionType.ENTERING:
				{
					RunAsyncAndBlockedResume(_StayMode(0));
					yield return null;
				}
				break;
            // ENTERING uses enteringParams[0] and ENTERING2 uses [1], so that array needs at least
            // two entries; any other actionType does nothing.
            case CircusHouseLoud.ActionType.ENTERING2:
                {
					RunAsyncAndBlockedResume(_StayMode(1));
                    yield return null;
                }
                break;
        }
    }
    private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        if(IsEnteringRoom)
        {
            character.SetBack();
            if( objManager.HasTurned )
            {
                character.SetRight();
            }
            else
            {
                character.SetLeft();
            }
        }
        else
        {
            character.SetFront();
            if( objManager.HasTurned )
            {
                character.SetLeft();
            }
            else
            {
                character.SetRight();
            }
        }
    }

    /// <summary>
    /// Window ride: it enters through the door, starts the wheel and gondola, slides along
    /// slidingPoints and then walks to exitPoint.
    /// </summary>
    IEnumerator _WindowMode()
    {
        CircusHouseLoud.EnteringAndSlide param
                                            = m_Param.enteringAndSlideParams;
        var toDoorPositions                 = param.toDoorPoints;
        var thresholdPosition               = param.thresholdPoints;
        var actionPosition                  = param.actionPoints;
        var stayPosition                    = param.exitPoint;

        GotoRunningLinerNoNormalize(toDoorPositions.ToArray(), false);
        yield return null;

        UpdateCharacterDivision(true);

        animeManager.PlayLoop(CharaAnime.Wait, false);
        // After half a second the prop's animation is locked, and the door opens only once it has
        // stopped animating.
        yield return new WaitForSeconds(0.5f);
        m_Decoparts.RequestLockAnimation(true);
        while (m_Decoparts.IsAnimating())
        {
            yield return null;
        }
        m_Decoparts.OpenDoor();

        GotoRunningLinerNoNormalize(thresholdPosition.ToArray(), false);
        yield return null;

        // The door closes right after the threshold walk, and the lock is released while the ride
        // runs.
        m_Decoparts.CloseDoor();

        m_Decoparts.RequestLockAnimation(false);
        playing = true;
        m_Decoparts.SetLight(true);

        GotoRunningLinerNoNormalize(actionPosition.ToArray(), false);
        yield return null;

        animeManager.PlayLoop(CharaAnime.Wait, false);
        yield return null;

        m_Decoparts.PlayWheelAnimations();
        m_Decoparts.PlayGondolaAnimation();
		HideShadow();

        foreach( var route in param.slidingPoints)
        {
            var fromPosition                = GetPosition();
            var toPosition                  = route.p;
            // The rotation sign is flipped when the prop is turned, so a mirrored prop tilts the
            // character the other way.
            var charaRotate                 = ( ! m_Decoparts.IsTurned() ? route.charaRotate : -route.charaRotate);

            Character.DIRECTION beforeDirection
				= character.Direction;
            // Left or right follows the horizontal direction of travel, inverted when reverseLR is
            // set.
            character.SetLeftOrRight ( fromPosition.x > toPosition.x ^ route.reverseLR);
            character.SetFrontOrBack( route.isFront );
            Character.DIRECTION currentDirection
                                            = character.Direction;
            // The image is refreshed only when the facing actually changed.
            if ( currentDirection != beforeDirection)
                animeManager.UpdateImage();

            PlayAnimeAndTransformAsync(
                CharaAnime.Sit2,
                toPosition + m_Decoparts.RevisionTurn(m_Decoparts.sitdownOffset),
                charaRotate,
                ((Vector2)(toPosition - fromPosition)).magnitude / route.slideSpeed
                );
             yield return null;       
        }

        m_Decoparts.RequestLockAnimation(true);
        // Waits until the prop has stopped animating and allows leaving before the light goes off.
        while (m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom())
        {
            yield return null;
        }

        playing = false;
        m_Decoparts.SetLight( false);
        SetNormalizePosition();

        // Values 0 and 1 both play FarmCare, 2 plays Tumble then Surprise, and 3 plays nothing.
        switch (Random.Range(0, 4))
        {
            case 0:
            case 1:
                PlayAnimeAsync(CharaAnime.FarmCare, false);
                yield return null;
                break;
            case 2:
                PlayAnimeAsync(CharaAnime.Tumble, false);
                yield return null;
                PlayAnimeAsync(CharaAnime.Surprise, false);
                yield return null;
                break;
            default:
            break;
        }

        GotoRunningLinerNoNormalize(stayPosition, false);
        yield return null;

    }

    /// <summary>
    /// Indoor stay: it enters, sits near the window with confetti, waits a random time, then walks
    /// the same points back out.
    /// </summary>
    IEnumerator _StayMode(int index)
    {
        var param                        = m_Param.enteringParams[index];
        var toDoorPositions              = param.toDoorPoints;
        var thresholdPositions           = param.thresholdPoints;
        var actionPositions              = param.actionPoints;
        var stayPosition                 = param.stayPoint;

        GotoRunningLinerNoNormalize(toDoorPositions.ToArray(), false);
        yield return null;

        UpdateCharacterDivision( true );

        animeManager.PlayLoop(CharaAnime.Wait, false);
        yield return new WaitForSeconds(0.5f);
        m_Decoparts.RequestLockAnimation(true);
        while (m_Decoparts.IsAnimating())
        {
            yield return null;
        }
        m_Decoparts.OpenDoor();

        GotoRunningLinerNoNormalize(thresholdPositions.ToArray(), false);
        yield return null;

        m_Decoparts.CloseDoor();

        m_Decoparts.RequestLockAnimation( false);
        playing = true;

        m_Decoparts.SetLight(true);

        GotoRunningLinerNoNormalize(actionPositions.ToArray(), false);
        yield return null;

        GotoRunningLinerNoNormalize(stayPosition, false);
        yield return null;

        animeManager.PlayLoop(CharaAnime.Wait, false);

        Vector3 sitDownPosition         = character.transform.localPosition;
        // A step of 0.1 along z moves the character forward to sit down.
        sitDownPosition += Vector3.forward * 0.1f;
        SetPosition( sitDownPosition   );

        UpdateCharacterDivision( false );

        m_Decoparts.OpenWindow();
        m_Decoparts.SetConfetti ( true);
        yield return null;
		// 窓があった時間分ほど一旦待たせている
		yield return new WaitForSeconds( 2);
		m_Decoparts.CloseWindow();
		yield return null;
		
        // The float overload of Random.Range picks a stay time from minStaySec to maxStaySec.
        WaitForSecondWithRequestingAbort(Random.Range(param.minStaySec, param.maxStaySec));
        yield return null;
        m_Decoparts.RequestLockAnimation(true);
        while (m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom() )
        {
            yield return null;
        }
        
        playing = false;
        m_Decoparts.SetLight(false);

        // List.Reverse works in place, so these calls change the lists held in m_Param, and the
        // way back visits the same points in the opposite order.
        actionPositions.Reverse();
        GotoRunningLinerNoNormalize(actionPositions.ToArray(), false);
        yield return null;

        thresholdPositions.Reverse();
        GotoRunningLinerNoNormalize(thresholdPositions.ToArray(), false);
        yield return null;

        m_Decoparts.OpenDoor();

        toDoorPositions.Reverse();
        GotoRunningLinerNoNormalize(toDoorPositions.ToArray(), false);
        yield return null;

        // After the reversed door points the character goes back to the stored entry point, and
        // the door closes only after that.
        GotoRunningLinerNoNormalize(m_EntryPos, false);
        yield return null;

        SetNormalizePosition();
        m_Decoparts.CloseDoor();
        m_Decoparts.RequestLockAnimation( false );
        // Here 0 plays Glad, 1 plays FarmCare, 2 plays Tumble then Surprise, and 3 plays nothing.
        switch (Random.Range(0, 4))
        {
            case 0:
                PlayAnimeAsync(CharaAnime.Glad, false);
                yield return null;
                break;
            case 1:
                PlayAnimeAsync(CharaAnime.FarmCare, false);
                yield return null;
                break;
            case 2:
                PlayAnimeAsync(CharaAnime.Tumble, false);
                yield return null;
                PlayAnimeAsync(CharaAnime.Surprise, false);
                yield return null;
                break;
            default:
            break;
        }
    }
}
