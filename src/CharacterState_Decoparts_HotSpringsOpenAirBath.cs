/*
 * Drives a character through the hot-spring bath decoration as a small state machine.
 * DecopartsRoutine loops while no abort is requested and runs the handler for m_CurrentState. Each
 * handler picks the next state, so the order is WAIT, ACTION, FINISH, then ABORT. _Action works
 * through the ActionParam steps of the routine parameter, moving, turning and animating the
 * character for each step and spawning particles on the decoration; stay steps can hand off to
 * _View or _Play. m_Deco and m_Param are filled at routine start and read by every handler, while
 * OnFinished and OnDecopartsMoving touch the decoration only once both are set.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_HotSpringsOpenAirBath : CharacterState_DecopartsBase
{
    /// <summary>
    /// Null until DecopartsRoutine starts, which is why OnFinished and OnDecopartsMoving test it
    /// before calling into the decoration.
    /// </summary>
    private HotSpringsOpenAirBath m_Deco = null;
    private HotSpringsOpenAirBath.RoutineParam m_Param = null;
    /// <summary>
    /// Handlers write the next step here, and the loop in DecopartsRoutine reads it on its next
    /// pass.
    /// </summary>
    private HotSpringsOpenAirBath.MoveState m_CurrentState = HotSpringsOpenAirBath.MoveState.WAIT;

    public CharacterState_Decoparts_HotSpringsOpenAirBath( Character chara, CharacterAnimeManager anime, object param, bool resume )
        : base( chara, anime, CharacterState.Decoparts_HotSpringsOpenAirBath )
    {
        // NOP.
    }

    public override void OnFinished()
    {
        base.OnFinished();
        // The main loop clears playing only when it reaches ABORT. Leaving through an abort
        // request skips that branch, so playing is cleared here as well.
        playing = false;

        if ( m_Deco != null && m_Param != null )
        {
            m_Deco.Finish( m_Param.useMask );
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        playing = false;

        if ( m_Deco != null && m_Param != null )
        {
            m_Deco.StopBellAnimation();
        }

        return base.OnDecopartsMoving();
    }

    protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
    {
        m_Deco = decoparts.GetComponent<HotSpringsOpenAirBath>();
        m_Param = (HotSpringsOpenAirBath.RoutineParam)param_;
        // resumed is not used, so every start begins at WAIT and runs the whole action list from
        // the first entry.
        m_CurrentState = HotSpringsOpenAirBath.MoveState.WAIT;
        playing = true;

        while ( !RequestingAbort() )
        {
            switch ( m_CurrentState )
            {
                case HotSpringsOpenAirBath.MoveState.WAIT:
                    RunAsyncAndBlockedResume( _Wait() );
                    yield return null;
                    break;

                case HotSpringsOpenAirBath.MoveState.ACTION:
                    RunAsyncAndBlockedResume( _Action() );
                    yield return null;
                    break;

                case HotSpringsOpenAirBath.MoveState.FINISH:
                    RunAsyncAndBlockedResume( _Finish() );
                    yield return null;
                    break;

                // A state with no handler becomes ABORT, and the check below ends the loop on this
                // same pass.
                default:
                    m_CurrentState = HotSpringsOpenAirBath.MoveState.ABORT;
                    yield return null;
                    break;
            }

            if ( m_CurrentState == HotSpringsOpenAirBath.MoveState.ABORT )
            {
                playing = false;
                break;
            }
        }

        yield return null;
    }


    private IEnumerator _Wait()
    {
        // WAIT only moves on to ACTION, which costs a single frame.
        m_CurrentState = HotSpringsOpenAirBath.MoveState.ACTION;
        yield return null;
    }
    
    private IEnumerator _Action()
    {
        // A null or empty action list goes straight to FINISH. Null entries inside the list are
        // passed over.
        if ( m_Param.actions != null && m_Param.actions.Count > 0 )
        {
            for ( int i = 0; i < m_Param.actions.Count; ++i )
            {
                if ( m_Param.actions[ i ] != null )
                {
                    HotSpringsOpenAirBath.ActionParam action = m_Param.actions[ i ];

                    Vector3 fromPosition = GetPosition();
                    Vector3 toPosition = action.p;

                    // When m_Deco.IsTurned() is true the configured rotation is negated, so 15
                    // becomes -15.
                    float charaRotate = ( !m_Deco.IsTurned() ) ? action.charaRotate : -action.charaRotate;
                    float speed = action.speed;
                    int count = action.actionCount;

                    // Direction is sampled before and after the two setters, so the sprite is
                    // refreshed only when they actually changed it.
                    Character.DIRECTION beforeDirection = character.Direction;

                    // The side comes from whether the target lies left of the start, and isRight
                    // flips that result. For example, from.x 5 and to.x 2 give true, and isRight
                    // true turns it into false.
                    character.SetLeftOrRight( ( fromPosition.x > toPosition.x ) ^ action.isRight );
                    character.SetFrontOrBack( action.isFront );

                    Character.DIRECTION currentDirection = character.Direction;

                    if ( currentDirection != beforeDirection )
                    {
                        animeManager.UpdateImage();
                    }

                    if ( action.isSplashBegin )
                    {
                        m_Deco.CreateParticle( fromPosition );
                    }

                    // A stay step teleports to the target first and then animates in place. Other
                    // steps either jump or walk to the target.
                    if ( action.isStay )
                    {
                        SetPosition( toPosition );

                        switch ( action.anime )
                        {
                            case CharaAnime.Wait:
                                RunAsyncAndBlockedResume( _View() );
                                yield return null;
                                break;

                            case CharaAnime.Sleeping:
                                animeManager.PlayLoop( CharaAnime.Sleeping, false );
                                // actionCount is used as a number of seconds here, while the
                                // default branch passes it to PlayAnimeAsync.
                                WaitForSecondWithRequestingAbort( count );
                                yield return null;
                                break;

                            case CharaAnime.Jump1:
                                RunAsyncAndBlockedResume( _Play() );
                                yield return null;
                                break;

                            default:
                                PlayAnimeAsync( action.anime, count, false );
                                yield return null;
                                break;
                        }
                    }
                    else if ( action.isJump )
                    {
                        PlayJumpMotionAsync( toPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null );
                        yield return null;
                    }
                    else
                    {
                        animeManager.UpdateImage();
                        // The duration is planar distance divided by speed, and the Vector2 cast
                        // drops z. From (0,0,0) to (3,4,9) at speed 2 this gives 5 / 2 = 2.5.
                        PlayLoopAnimeAndTransformAsync( action.anime, toPosition, charaRotate, ( (Vector2)( toPosition - fromPosition ) ).magnitude / speed );
                    }

                    if ( action.isSplashEnd )
                    {
                        // The end splash is placed at the configured target, not at the
                        // character's measured position.
                        m_Deco.CreateParticle( toPosition );
                    }

                    yield return null;
                }
            }
        }

        m_CurrentState = HotSpringsOpenAirBath.MoveState.FINISH;
        yield return null;
    }

    private IEnumerator _Finish()
    {
        SetLookDirection( m_Param.exitPoint );
        KeepGotoNoNormalize( m_Param.exitPoint );
        yield return null;

        // The integer Random.Range excludes its upper bound, so the index is 0 or 1 and one of the
        // two reactions always plays.
        int randomIndex = Random.Range( 0, 2 );

        switch ( randomIndex )
        {
            case 0:
                PlayAnimeAsync( CharaAnime.Glad, 3, false );
                yield return null;
                break;

            case 1:
                PlayAnimeAsync( CharaAnime.FarmCare, false );
                yield return null;
                break;
        }

        // ABORT makes DecopartsRoutine clear playing and leave its loop.
        m_CurrentState = HotSpringsOpenAirBath.MoveState.ABORT;
        yield return null;
    }

    private IEnumerator _View()
    {
        // Runs four rounds, each a LookAround call followed by one second of the looping Wait
        // animation.
        int actionCount = 4;

        while ( actionCount > 0 )
        {
            LookAround( 2f );

            yield return null;

            animeManager.PlayLoop( CharaAnime.Wait, false );

            WaitForSecondWithRequestingAbort( 1f );

            yield return null;

            --actionCount;

            yield return null;
        }

        yield return null;
    }

    private IEnumerator _Play()
    {
        int term_count = 0;
        // The integer Range excludes maxTermCount, so there are minTermCount to maxTermCount - 1
        // terms. maxJumpCount below is exclusive in the same way.
        int term_playCount = Random.Range( m_Deco.minTermCount, m_Deco.maxTermCount );

        while ( term_count < term_playCount && !RequestingAbort() )
        {
            int count = 0;
            // Records which jump has already spawned its ripple. Frame 6 can stay current over
            // several updates, and this keeps the ripple to one particle per jump.
            int lastRippleCount = -1;
            int playCount = Random.Range( m_Deco.minJumpCount, m_Deco.maxJumpCount );

            while ( count < playCount && !RequestingAbort() )
            {
                // Facing is reset to front before every jump.
                SetDirection( false );
                character.SetFront();
                animeManager.Play( CharaAnime.GladMute, null, false );

                exSpriteAnimation anime = animeManager.exSpriteAnime;

                while ( animeManager.IsPlaying() )
                {
                    // ジャンプをしはじめる
                    if ( anime.GetCurFrameIndex() == 6 && lastRippleCount != count )
                    {
                        m_Deco.CreateParticle( character.transform.position );
                        lastRippleCount = count;
                    }

                    yield return null;
                }

                ++count;
                yield return null;
            }

            // After each term the Wait animation plays once and is waited out before the next term
            // starts.
            animeManager.Play( CharaAnime.Wait, null, false );

            while ( animeManager.IsPlaying() )
            {
                yield return null;
            }

            ++term_count;
            yield return null;
        }

        yield return null;
    }
}
