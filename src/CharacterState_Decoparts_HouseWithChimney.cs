/*
 * Runs a character into the chimney house decoration, keeps it seated for a random number of stay
 * animations, and runs it back out. DecopartsRoutine does the whole trip in order: it locks the
 * decoration's animation and waits for it to settle, opens the door, and interpolates from the
 * entry point to the threshold to the stay point. It then closes and unlocks the door and switches
 * light and smoke on while the stay animations play. Afterwards it locks again, waits until the
 * room can be left, and retraces the path. defaultPosition is captured at routine start so
 * OnDecopartsMoving can put the character back there.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_HouseWithChimney : CharacterState_DecopartsBase
{
    /// <summary>
    /// Holds the start position. It is only meaningful after DecopartsRoutine has run.
    /// </summary>
    private Vector3 defaultPosition = Vector3.zero;

    public CharacterState_Decoparts_HouseWithChimney( Character chara, CharacterAnimeManager anime, object param, bool resume )
        : base( chara, anime, CharacterState.Decoparts_HouseWithChimney )
    {
        // NOP.
    }

    public override void OnFinished()
    {
        base.OnFinished();

        if ( decoparts != null )
        {
            ( (HouseWithChimney)decoparts ).Finish();
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        SetPosition( defaultPosition );

        if ( decoparts != null )
        {
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler( Vector3.zero );
            ( (HouseWithChimney)decoparts ).ResetDoor();
        }

        RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
    {
        HouseWithChimney.RoutineParam param = (HouseWithChimney.RoutineParam)param_;

        HouseWithChimney deco = (HouseWithChimney)decoparts;

        defaultPosition = GetPosition();

        // The three points in param are offsets from the decoration's local position, so they
        // follow the decoration wherever it stands.
        Vector3 entryPosition = decoparts.transform.localPosition + param.entryPoint;
        Vector3 thresholdPosition = decoparts.transform.localPosition + param.thresholdPoint;
        Vector3 stayPosition = decoparts.transform.localPosition + param.stayPoint;

        UpdateCharacterDivision( true );
        animeManager.Play( CharaAnime.Wait, null, false );

        yield return new WaitForSeconds( 0.5f );

        // The lock is requested first, and the loop then waits for any running decoration
        // animation to end before the door opens.
        deco.RequestLockAnimation( true );

        while ( deco.IsAnimating() )
        {
            yield return null;
        }

        deco.OpenDoor();

        animeManager.Play( CharaAnime.Run, null, false );

        {
            float now = 0;
            float limit = param.thresholdPointReachTime;

            // Vector3.Lerp clamps its factor at 1, so the last frame lands exactly on the
            // threshold. With limit 1 and frames of 0.3 s, now runs 0.3, 0.6, 0.9, 1.2, and the
            // last value is clamped. Interpolation starts from entryPosition, not from where the
            // character stood, and a limit of zero or less skips the leg entirely.
            while ( now < limit )
            {
                now += Time.deltaTime;

                Vector3 position = Vector3.Lerp( entryPosition, thresholdPosition, now / limit );

                SetPosition( position );

                yield return null;
            }
        }

        yield return null;

        animeManager.Play( CharaAnime.Run, null, false );

        {
            float now = 0;
            float limit = param.stayPointReachTime;

            while ( now < limit )
            {
                now += Time.deltaTime;

                Vector3 position = Vector3.Lerp( thresholdPosition, stayPosition, now / limit );

                SetPosition( position );

                yield return null;
            }
        }

        yield return null;

        deco.CloseDoor();

        deco.RequestLockAnimation( false );

        // playing stays true only while the character sits inside.
        playing = true;

        deco.SetLight( true );
        deco.SetSmog( true );

        animeManager.Play( CharaAnime.Sit, null, false );

        Vector3 sitDownPosition = character.transform.localPosition;
        // Sitting nudges the character 0.1 forward. The same amount is taken back before it
        // leaves, so the path out starts from the unshifted point.
        sitDownPosition += Vector3.forward * 0.1f;
        SetPosition( sitDownPosition );

        UpdateCharacterDivision( false );

        RunAsyncAndBlockedResume( _FirstStayAnimation( param.stayAnimTime ) );
        yield return null;

        // The first stay animation above always runs once. This loop then adds minStayCount to
        // maxStayCount - 1 more; with 2 and 5 it adds 2, 3 or 4.
        int stayCount = Random.Range( param.minStayCount, param.maxStayCount );

        while ( stayCount > 0 && !RequestingAbort() )
        {
            RunAsyncAndBlockedResume( _StayAnimation( param.stayAnimTime ) );
            yield return null;

            --stayCount;
        }

        deco.RequestLockAnimation( true );

        // Besides the animation being idle, the decoration must also report that the room can be
        // left.
        while ( deco.IsAnimating() || !deco.CanExitRoom() )
        {
            yield return null;
        }

        Vector3 sitUpPosition = character.transform.localPosition;
        sitUpPosition += Vector3.back * 0.1f;
        SetPosition( sitUpPosition );

        playing = false;

        deco.SetLight( false );
        deco.SetSmog( false );

        deco.OpenDoor();

        animeManager.Play( CharaAnime.Run, null, false );

        {
            float now = 0;
            float limit = param.stayPointReachTime;

            while ( now < limit )
            {
                now += Time.deltaTime;

                Vector3 position = Vector3.Lerp( stayPosition, thresholdPosition, now / limit );

                SetPosition( position );

                yield return null;
            }
        }

        yield return null;

        SetNormalizePosition();

        animeManager.Play( CharaAnime.Run, null, false );

        {
            float now = 0;
            float limit = param.thresholdPointReachTime;

            while ( now < limit )
            {
                now += Time.deltaTime;

                Vector3 position = Vector3.Lerp( thresholdPosition, entryPosition, now / limit );

                SetPosition( position );

                yield return null;
            }
        }

        yield return null;

        deco.CloseDoor();

        deco.RequestLockAnimation( false );

        // Index 3 has no case, so in one run out of four no reaction plays.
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
    /// Starts the decoration's tap animation and waits animTime seconds by summing deltaTime, then
    /// adds a fixed extra second.
    /// </summary>
    protected IEnumerator _FirstStayAnimation( float animTime )
    {
        HouseWithChimney deco = (HouseWithChimney)decoparts;

        float now = 0;
        float limit = animTime;

        deco.PlayTapAnimation();

        while ( now < limit )
        {
            now += Time.deltaTime;

            yield return null;
        }

        yield return new WaitForSeconds( 1f );
    }

    protected IEnumerator _StayAnimation( float animTime )
    {
        HouseWithChimney deco = (HouseWithChimney)decoparts;

        float now = 0;
        float limit = animTime;

        deco.PlayAnimation();

        while ( now < limit )
        {
            now += Time.deltaTime;

            yield return null;
        }

        // The float Random.Range includes both ends, so the pause lies between 0.1 and 0.5
        // seconds.
        yield return new WaitForSeconds( Random.Range( 0.1f, 0.5f ) );
    }

    /// <summary>
    /// Chooses depth and side for entering or leaving. For the same HasTurned value, the two
    /// branches pick opposite sides.
    /// </summary>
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
}
