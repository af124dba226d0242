/*
 * Sends a character to the phenom house decoration in one of three ways chosen by actionType:
 * entering and going to the window, entering and staying, or jumping across landing points. The
 * two entering modes share the door sequence: lock the decoration's animation, run along the door
 * and threshold points, close the door, and switch light and smoke on. They also share its reverse
 * on the way out. Ride mode hides the shadow and moves by curved jumps instead. m_Decoparts,
 * m_Param and m_EntryPos are set at routine start. OnDecopartsMoving uses them to return the
 * character to the entry point and reset the door, phenom object and window, and OnFinished
 * restores the shadow and finishes the decoration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_HouseWithPhenom : CharacterState_DecopartsBase
{
    /// <summary>
    /// Null until DecopartsRoutine runs. OnFinished and OnDecopartsMoving call into the decoration
    /// only once it is set.
    /// </summary>
    private HouseWithPhenom m_Decoparts = null;
    private HouseWithPhenom.RoutineParam m_Param = null;
    /// <summary>
    /// Copied from the parameter's entryPoint. It is the target of the run back in both entering
    /// modes, and OnDecopartsMoving places the character here; it stays zero if the routine never
    /// started.
    /// </summary>
    private Vector3 m_EntryPos = Vector3.zero;

    public CharacterState_Decoparts_HouseWithPhenom( Character chara, CharacterAnimeManager anime, object param, bool resume )
        : base( chara, anime, CharacterState.Decoparts_HouseWithPhenom )
    {
        // NOP.
    }

    public override void OnFinished()
    {
        base.OnFinished();

        // Done on every finish, because _RideMode hides the shadow and does not show it again
        // itself.
        RestoreShadow();

        if ( m_Decoparts != null && m_Param != null )
        {
            m_Decoparts.Finish( m_Param.useMask );
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();

        SetPosition( m_EntryPos );

        if ( m_Decoparts != null )
        {
            m_Decoparts.transform.localScale = Vector3.one;
            m_Decoparts.transform.localRotation = Quaternion.Euler( Vector3.zero );
            m_Decoparts.ResetDoor();
            m_Decoparts.ResetPhenomObject();
            m_Decoparts.CloseWindow();
        }

        RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
    {
        m_Decoparts = (HouseWithPhenom)decoparts;
        m_Param = (HouseWithPhenom.RoutineParam)param_;
        m_EntryPos = m_Param.entryPoint;

        // An actionType with no case ends the routine without moving the character.
        switch ( m_Param.actionType )
        {
            case HouseWithPhenom.ActionType.WINDOW:
                RunAsyncAndBlockedResume( _WindowMode() );
                yield return null;
                break;

            case HouseWithPhenom.ActionType.ENTERING:
                RunAsyncAndBlockedResume( _StayMode() );
                yield return null;
                break;

            case HouseWithPhenom.ActionType.RIDE:
                RunAsyncAndBlockedResume( _RideMode() );
                yield return null;
                break;
        }
    }

    private void UpdateCharacterDivision( bool IsEnteringRoom )
    {
        if ( IsEnteringRoom )
        {
            // 完全に奥で待機する
            character.SetBack();

            // 右向きなら左振りにする
            if ( objManager.HasTurned )
            {
                character.SetLeft();
            }
            // それ以外なら右振りにする
            else
            {
                character.SetRight();
            }
        }
        else
        {
            // 完全に手前にして
            character.SetFront();

            // 右向きなら右振り
            if ( objManager.HasTurned )
            {
                character.SetRight();
            }
            // それ以外なら左振り
            else
            {
                character.SetLeft();
            }
        }
    }


    /// <summary>
    /// An entering mode with a window scene. After the door sequence the character sits, the phenom
    /// animation starts, and then, depending on isLieProne, the character either crawls prone to
    /// the window and back or stands at it.
    /// </summary>
    private IEnumerator _WindowMode()
    {
        HouseWithPhenom.EnteringAndWindow param = m_Param.enteringAndWindowParams;

        List<Vector3> toDoorPositions = param.toDoorPoints;
        List<Vector3> thresholdPosition = param.thresholdPoints;
        Vector3 stayPosition = param.stayPoint;

        UpdateCharacterDivision( true );
        animeManager.PlayLoop( CharaAnime.Wait, false );

        yield return new WaitForSeconds( 0.5f ) ;

        m_Decoparts.RequestLockAnimation( true );

        while ( m_Decoparts.IsAnimating() )
        {
            yield return null;
        }

        // The way in is the door points, then the threshold points, then the stay point, and the
        // door is opened between the first two legs.
        GotoRunningLinerNoNormalize( toDoorPositions.ToArray(), false );
        yield return null;

        m_Decoparts.OpenDoor();

        GotoRunningLinerNoNormalize( thresholdPosition.ToArray(), false );
        yield return null;

        GotoRunningLinerNoNormalize( stayPosition, false );
        yield return null;

        m_Decoparts.CloseDoor();

        m_Decoparts.RequestLockAnimation( false );

        playing = true;

        m_Decoparts.SetLight( true );
        m_Decoparts.SetSmog( true );

        animeManager.Play( CharaAnime.Sit, null, false );

        Vector3 sitDownPosition = character.transform.localPosition;
        sitDownPosition += Vector3.forward * 0.1f;
        SetPosition( sitDownPosition );

        UpdateCharacterDivision( false );

        m_Decoparts.PlayPhenomAnimation();

        if ( param.isLieProne )
        {
            PlayLoop( CharaAnime.LieProne );

            yield return null;

            yield return new WaitForSeconds( 2f );

            SetPosition( param.windowFromPoint );

            yield return null;

            m_Decoparts.OpenWindow();

            yield return null;

            // The prone crawl goes windowFromPoint, windowThresholdPoint, windowToPoint, with 0.2
            // passed for each leg, and later returns over the same points in reverse.
            PlayAnimeAndMoveAsync( CharaAnime.LieProne, param.windowThresholdPoint, 0.2f );

            yield return null;

            PlayAnimeAndMoveAsync( CharaAnime.LieProne, param.windowToPoint, 0.2f );

            yield return null;

            PlayLoop( CharaAnime.Lay );
            yield return null;

            // The float Random.Range includes both bounds, so the viewing time runs from
            // minViewSec to maxViewSec.
            WaitForSecondWithRequestingAbort( Random.Range( param.minViewSec, param.maxViewSec ) );

            yield return null;

            PlayLoop( CharaAnime.LieProne );
            yield return null;

            PlayAnimeAndMoveAsync( CharaAnime.LieProne, param.windowThresholdPoint, 0.2f );
            yield return null;

            PlayAnimeAndMoveAsync( CharaAnime.LieProne, param.windowFromPoint, 0.2f );

            yield return null;

            m_Decoparts.CloseWindow();

            yield return null;

            SetPosition( param.stayPoint );

            yield return null;

            yield return new WaitForSeconds( 2f );

            yield return null;
        }
        else
        {
            // In the standing variant the character faces the window, waits two seconds, and is
            // then placed directly on windowToPoint without walking.
            SetLookDirection( param.windowToPoint );
            PlayLoop( CharaAnime.Wait );

            yield return null;

            yield return new WaitForSeconds( 2f );

            SetPosition( param.windowToPoint );

            yield return null;

            m_Decoparts.OpenWindow();

            yield return null;

            WaitForSecondWithRequestingAbort( Random.Range( param.minViewSec, param.maxViewSec ) );

            yield return null;

            m_Decoparts.CloseWindow();

            yield return null;

            SetPosition( param.stayPoint );

            yield return null;

            yield return new WaitForSeconds( 2f );

            yield return null;
        }

        // The exit starts only once the decoration's animation is idle and CanExitRoom allows
        // leaving.
        m_Decoparts.RequestLockAnimation( true );

        while ( m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom() )
        {
            yield return null;
        }

        playing = false;

        m_Decoparts.SetLight( false );
        m_Decoparts.SetSmog( false );

        m_Decoparts.OpenDoor();


        GotoRunningLinerNoNormalize( thresholdPosition.ToArray(), false );
        yield return null;

        // The door points are reversed so the way out retraces them from the door back toward the
        // start.
        toDoorPositions.Reverse();
        GotoRunningLinerNoNormalize( toDoorPositions.ToArray(), false );
        yield return null;

        GotoRunningLinerNoNormalize( m_EntryPos, false );
        yield return null;

        SetNormalizePosition();
    
        m_Decoparts.CloseDoor();

        m_Decoparts.RequestLockAnimation( false );
        
        // Indexes 0 and 1 both play FarmCare and index 3 plays nothing, so FarmCare comes up in
        // half the runs.
        int randomIndex = Random.Range( 0, 4 );

        switch ( randomIndex )
        {
            case 0:
            case 1:
                PlayAnimeAsync( CharaAnime.FarmCare, false );
                yield return null;
                break;

            case 2:
                PlayAnimeAsync( CharaAnime.Tumble, false );
                yield return null;
                PlayAnimeAsync( CharaAnime.Surprise, false );
                yield return null;
                break;
        }

        // Of the three modes, only window mode ends with Escape from the decoration's centre.
        Escape( decoparts.GetCenter(), 3 );
        yield return null;
    }

    /// <summary>
    /// An entering mode without the window scene. It uses the same door sequence in and out, with a
    /// seated stay of minStaySec to maxStaySec seconds in between.
    /// </summary>
    private IEnumerator _StayMode()
    {
        HouseWithPhenom.Entering param = m_Param.enteringParams;

        List<Vector3> toDoorPositions = param.toDoorPoints;
        List<Vector3> thresholdPositions = param.thresholdPoints;
        Vector3 stayPosition = param.stayPoint;

        UpdateCharacterDivision( true );
        animeManager.PlayLoop( CharaAnime.Wait, false );

        yield return new WaitForSeconds( 0.5f ) ;

        m_Decoparts.RequestLockAnimation( true );

        while ( m_Decoparts.IsAnimating() )
        {
            yield return null;
        }

        GotoRunningLinerNoNormalize( toDoorPositions.ToArray(), false );
        yield return null;

        m_Decoparts.OpenDoor();

        GotoRunningLinerNoNormalize( thresholdPositions.ToArray(), false );
        yield return null;

        GotoRunningLinerNoNormalize( stayPosition, false );
        yield return null;

        m_Decoparts.CloseDoor();

        m_Decoparts.RequestLockAnimation( false );

        playing = true;

        m_Decoparts.SetLight( true );
        m_Decoparts.SetSmog( true );

        animeManager.Play( CharaAnime.Sit, null, false );

        Vector3 sitDownPosition = character.transform.localPosition;
        sitDownPosition += Vector3.forward * 0.1f;
        SetPosition( sitDownPosition );

        UpdateCharacterDivision( false );

        WaitForSecondWithRequestingAbort( Random.Range( param.minStaySec, param.maxStaySec ) );

        yield return null;

        m_Decoparts.RequestLockAnimation( true );

        while ( m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom() )
        {
            yield return null;
        }

        playing = false;

        m_Decoparts.SetLight( false );
        m_Decoparts.SetSmog( false );

        m_Decoparts.OpenDoor();

        GotoRunningLinerNoNormalize( thresholdPositions.ToArray(), false );
        yield return null;

        toDoorPositions.Reverse();
        GotoRunningLinerNoNormalize( toDoorPositions.ToArray(), false );
        yield return null;

        GotoRunningLinerNoNormalize( m_EntryPos, false );
        yield return null;

        SetNormalizePosition();
    
        m_Decoparts.CloseDoor();

        m_Decoparts.RequestLockAnimation( false );

        // One of the four draws has no case and plays no reaction.
        int randomIndex = Random.Range( 0, 4 );

        switch ( randomIndex )
        {
            case 0:
                PlayAnimeAsync( CharaAnime.Glad, false );
                yield return null;
                break;

            case 1:
                PlayAnimeAsync( CharaAnime.FarmCare, false );
                yield return null;
                break;

            case 2:
                PlayAnimeAsync( CharaAnime.Tumble, false );
                yield return null;
                PlayAnimeAsync( CharaAnime.Surprise, false );
                yield return null;
                break;
        }
    }

    /// <summary>
    /// Jumps from the current position across each landing point, walks to the sleep point and
    /// crouches, then walks back to the last landing point and jumps down to the entry point.
    /// landingPoints must hold at least one point, because its last element is indexed after the
    /// loop.
    /// </summary>
    private IEnumerator _RideMode()
    {
        HouseWithPhenom.Riding param = m_Param.ridingParams;

        Vector3 entryPosition = m_Param.entryPoint;
        Vector3[] landingPositions = param.landingPoints;
        Vector3 sleepPosition = param.sleepPoint;

        // The shadow stays hidden for the whole ride. Only RestoreShadow in OnFinished or
        // OnDecopartsMoving brings it back.
        HideShadow();

        for ( int i = 0; i < landingPositions.Length; ++i )
        {
            Vector3 landingPosition = landingPositions[ i ];
            // Each jump starts from where the previous one landed, so the first starts at the
            // character's position when the mode begins.
            Vector3 basePosition = GetPosition();

            // The middle point of the curve is the midpoint raised by twice Character.JumpVector.
            // From (0,0,0) to (2,0,0) it is (1,0,0) + 2 * JumpVector.
            Bezier2 bezier = new Bezier2( basePosition, ( basePosition + landingPosition )* 0.5f + Character.JumpVector * 2, landingPosition );

            // Facing combines a horizontal flag and a depth flag. A landing with greater x gives
            // RIGHT, otherwise LEFT; a greater y gives FRONT, otherwise BACK. So (0,0) to (1,-1)
            // gives RIGHT | BACK.
            character.Direction = ( ( basePosition.x < landingPosition.x ) ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT ) | ( ( basePosition.y < landingPosition.y ) ? Character.DIRECTION.FRONT : Character.DIRECTION.BACK );

            PlayAnimeAsync( CharaAnime.Jump1, false );

            yield return null;

            // The same facing is applied again before Jump2 starts.
            character.Direction = ( ( basePosition.x < landingPosition.x ) ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT ) | ( ( basePosition.y < landingPosition.y ) ? Character.DIRECTION.FRONT : Character.DIRECTION.BACK );

            animeManager.Play( CharaAnime.Jump2, null, false );

            // The flight time is the Jump2 clip length, so the curve is covered while the clip
            // plays. t / limit stays below 1 inside the loop, and the line after it puts the
            // character exactly on the landing point.
            float limit = animeManager.GetAnimeLength( CharaAnime.Jump2 );
            float t = 0;

            while ( t < limit )
            {
                SetPosition( bezier.GetPointAtTime( t / limit ) );

                t += Time.deltaTime;

                yield return null;
            }

            SetPosition( bezier.GetPointAtTime( 1f ) );

            animeManager.PlayLoop( CharaAnime.HalfSitting, false );

            yield return null;

            // After each landing the character half-sits for 0.2 seconds before the next jump.
            yield return new WaitForSeconds( 0.2f );
        }

        SetLookDirection( sleepPosition );

        GotoWalkLinerNoNormalize( sleepPosition );

        yield return null;

        animeManager.PlayLoop( CharaAnime.Crouch, false );

        WaitForSecondWithRequestingAbort( Random.Range( param.minSleepSec, param.maxSleepSec ) );

        yield return null;

        SetLookDirection( landingPositions[ landingPositions.Length - 1 ] );

        GotoWalkLinerNoNormalize( landingPositions[ landingPositions.Length - 1 ] );

        yield return null;

        {
            Vector3 basePosition = landingPositions[ landingPositions.Length - 1 ];

            Bezier2 bezier = new Bezier2( basePosition, ( basePosition + entryPosition ) * 0.5f + Character.JumpVector * 2, entryPosition );

            // The comparisons are written from the entry point's side. Entry left of the base
            // gives LEFT, otherwise RIGHT; a lower entry y gives BACK, otherwise FRONT.
            character.Direction = ( ( entryPosition.x < basePosition.x ) ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT ) | ( ( entryPosition.y < basePosition.y ) ? Character.DIRECTION.BACK : Character.DIRECTION.FRONT );

            PlayAnimeAsync( CharaAnime.Jump1, false );

            yield return null;

            character.Direction = ( ( entryPosition.x < basePosition.x ) ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT ) | ( ( entryPosition.y < basePosition.y ) ? Character.DIRECTION.BACK : Character.DIRECTION.FRONT );

            animeManager.Play( CharaAnime.Jump2, null, false );

            float limit = animeManager.GetAnimeLength( CharaAnime.Jump2 );
            float t = 0;

            while ( t < limit )
            {
                SetPosition( bezier.GetPointAtTime( t / limit ) );

                t += Time.deltaTime;

                yield return null;
            }
        }

        // The return loop stops just short of the curve's end, so the character is snapped onto
        // the entry point before Jump3.
        SetPosition( entryPosition );

        PlayAnimeAsync( CharaAnime.Jump3, false );

        yield return null;

        yield return null;
    }
}
