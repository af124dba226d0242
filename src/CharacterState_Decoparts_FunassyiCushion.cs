/*
 * Sends a character diving onto a cushion along a curved jump and keeps it there for a random
 * time. It then plays a tumble motion and jumps the character back to the entry point. Points are
 * offsets from the cushion's local position, and the jump starts from a point part way between the
 * entry and action points. When the state ends, the shadow is restored and then Finish is called
 * with the param's useFlag.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_FunassyiCushion : CharacterState_DecopartsBase
{
    FunassyiCushion.RoutineParam routineParam;

    public CharacterState_Decoparts_FunassyiCushion( Character chara, CharacterAnimeManager anime, object param, bool resume )
        : base( chara, anime, CharacterState.Decoparts_FunassyiCushion )
    {
    }

    public override void OnFinished()
    {
        base.OnFinished(); // 基底の処理を呼び出す
        RestoreShadow();
        
        // Skipped when the routine never set routineParam.
        if( decoparts != null && routineParam != null )
        {
            (decoparts as FunassyiCushion).Finish( routineParam.useFlag );
        }
    }

    protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
    {
        routineParam = (FunassyiCushion.RoutineParam)param_;
        Vector3 basePosition = decoparts.transform.localPosition;
        FunassyiCushion cushion = decoparts.GetComponent<FunassyiCushion>();

        Vector3 fromPosition = basePosition + routineParam.entryPoint;
        Vector3 toPosition = basePosition + routineParam.actionPoint;
        // Example: an actionStartTiming of 0.5 puts the take-off point halfway between the entry
        // and action points.
        Vector3 middlePosition = Vector3.Lerp( fromPosition, toPosition, routineParam.actionStartTiming);

        // 中間点へ
        KeepGotoNoNormalize( middlePosition );
        yield return null;   

        SetLookDirection( toPosition );

        {
            // The control point is the middle of the jump raised by JumpVector times
            // diveJumpHeight, which sets the height of the arc.
            Bezier2 bezier = new Bezier2(
                middlePosition,
                ( ( toPosition + middlePosition ) * 0.5f ) + Character.JumpVector * routineParam.diveJumpHeight,
                toPosition
            );
            
            // 跳ぶ1
            PlayAnimeAsync( CharaAnime.Jump1 , false);
            yield return null;
            
            animeManager.Play( CharaAnime.Jump2, null );

            float t = 0.0f;
            float time = routineParam.actionTime;
            
            bool switchAnime = false;
            while( t < time )
            {
                t += Time.deltaTime;
                // Clamped to 0..1 so the curve ends exactly at toPosition on the last frame.
                float time2 = Mathf.Clamp01( t / time );
                // Changes to the Dive motion once, on the first frame past action2StartTiming.
                if( switchAnime == false && time2 > routineParam.action2StartTiming )
                {
                    // 丸まるモーション
                    animeManager.Play( CharaAnime.Dive, null );
                    switchAnime = true;
                }
                SetPosition( bezier.GetPointAtTime( time2 ) );
                yield return null;
            }

            cushion.PlaySE();

            if( cushion != null )
            {
                cushion.EmmitDustParticle();
            }

            middlePosition = fromPosition + routineParam.diveLandingOffset;
        }

        SetPosition( toPosition );

        // Random wait between minSitTime and maxSitTime. The yield lets it run before the tumble
        // starts.
        WaitForSecondWithRequestingAbort( UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime) );
        yield return null;

        // 這い出て帰る
        PlayAnimeAsync( CharaAnime.Tumble2 , false);
        yield return null;

        SetLookDirection( fromPosition );
        PlayJumpMotionAsync( fromPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null );
        yield return null;
    }
}
