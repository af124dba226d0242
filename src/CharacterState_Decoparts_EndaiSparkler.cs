/*
 * Runs a character through a sparkler-bench routine as a coroutine. The character moves to a point
 * partway between the entry and action points, then either slides into a seated pose or dives
 * along a Bezier arc to the action point. It waits a random time, returns to the midpoint (or a
 * landing point after a dive) and walks back to the entry point. The routine parameter is kept in
 * a field so that OnFinished can stop its animation, hide its firework and pass its useFlag to
 * Finish.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using System.Collections;
using System;

public class CharacterState_Decoparts_EndaiSparkler : CharacterState_DecopartsBase {
    /// <summary>
    /// Stays null until DecopartsRoutine starts, so OnFinished skips the cleanup for a state that
    /// ends before the routine has run.
    /// </summary>
    private	EndaiSparkler.RoutineParam	routineParam;

    public	CharacterState_Decoparts_EndaiSparkler(Character chara, CharacterAnimeManager anime, object param, bool resume)
                                                                            : base( chara, anime, CharacterState.Decoparts_EndaiSparkler ) {
    }

    public	override	void	OnFinished() {
        base.OnFinished();
        if ( decoparts != null && routineParam != null ) {
            routineParam.anim.Stop();
            routineParam.firework.SetActive( false );
            ((EndaiSparkler)decoparts).Finish( routineParam.useFlag );
        }
    }

    protected	override	IEnumerator DecopartsRoutine( object param_, bool resumed ) {
        routineParam = (EndaiSparkler.RoutineParam)param_;

        Vector3	basePosition = decoparts.transform.localPosition;
        EndaiSparkler	endaiSparkler= decoparts.GetComponent<EndaiSparkler>();
        Vector3	fromPosition = basePosition + routineParam.entryPoint;
        Vector3	toPosition   = basePosition + routineParam.actionPoint;
        // For example, an actionStartTiming of 0.25 puts the midpoint a quarter of the way from
        // the entry point to the action point.
        Vector3	middlePosition = Vector3.Lerp( fromPosition, toPosition, routineParam.actionStartTiming );
        KeepGotoNoNormalize( middlePosition );
        yield return null;

        switch ( routineParam.actionType ) {
        case EndaiSparkler.ActionType.Sit:
            {
                // The horizontal facing is opposite to the direction of travel along x, combined
                // with the BACK flag.
                Character.DIRECTION	sitDirection = ((fromPosition.x < toPosition.x) ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT) | Character.DIRECTION.BACK;
                character.Direction = sitDirection;
                animeManager.Play( CharaAnime.Sitdown, null, false );
                {
                    float	t = 0.0f;
                    float	time = routineParam.actionTime;
                    while ( t < time ) {
                        t += Time.deltaTime;
                        SetPosition( Vector3.Lerp( middlePosition, toPosition, t / time ) );
                        yield return null;
                    }
                }
                animeManager.Play( CharaAnime.TeaPourBegin, null, false );
                yield return null;
                animeManager.PlayLoop( CharaAnime.TeaPourMiddle, false );
                // Only the sit branch turns the firework on. The dive branch leaves it as it was,
                // although the code after the switch stops it on both paths.
                routineParam.firework.SetActive( true );
                routineParam.anim.PlayDefault();
            }
            break;

        case EndaiSparkler.ActionType.Dive:
            {
                SetLookDirection( toPosition );
                // The control point is the midpoint between start and end, raised by JumpVector
                // times diveJumpHeight, which gives a single arc.
                Bezier2	bezier = new Bezier2( middlePosition, (toPosition + middlePosition) * 0.5f + Character.JumpVector * routineParam.diveJumpHeight, toPosition );
                PlayAnimeAsync( CharaAnime.Jump1, false );
                yield return null;
                animeManager.Play( CharaAnime.Jump2, null, false );
                {
                    float	t = 0.0f;
                    float	time = routineParam.actionTime;
                    bool	switchAnime = false;
                    while ( t < time ) {
                        t += Time.deltaTime;
                        float	timing = Mathf.Clamp01( t / time );
                        // switchAnime makes Dive start only once, when normalized progress passes
                        // action2StartTiming. For example, 0.6 with an actionTime of 1 s switches
                        // after about 0.6 s.
                        if ( !switchAnime && timing > routineParam.action2StartTiming ) {
                            animeManager.Play( CharaAnime.Dive, null, false );
                            switchAnime = true;
                        }
                        SetPosition( bezier.GetPointAtTime( timing ) );
                        yield return null;
                    }
                }
                if ( endaiSparkler != null ) {
                    endaiSparkler.EmmitDustParticle();
                }
                // After a dive, the situp slide and the walk back both go through this landing
                // point instead of the original midpoint.
                middlePosition = fromPosition + routineParam.diveLandingOffset;
            }
            break;
        }
        SetPosition( toPosition );

        // The wait is a random length between minSitTime and maxSitTime and can end early if an
        // abort is requested.
        WaitForSecondWithRequestingAbort( UnityEngine.Random.Range( routineParam.minSitTime, routineParam.maxSitTime ) );
        yield return null;
        routineParam.anim.Stop();
        routineParam.firework.SetActive( false );
        animeManager.Play( CharaAnime.TeaPourEnd, null, false );
        yield return null;
        SetLookDirectionLR( fromPosition, false );
        animeManager.Play( CharaAnime.Situp, null, false );
        {
            float	t = 0.0f;
            float	time = routineParam.situpTime;
            while ( t < time ) {
                t += Time.deltaTime;
                SetPosition( Vector3.Lerp( toPosition, middlePosition, t / time ) );
                yield return null;
            }
        }
        SetPosition( middlePosition );
        GotoWalkLinerNoNormalize( fromPosition, null, 1.0f );
        yield return null;
    }
}
