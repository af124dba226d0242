/*
 * Moves a character onto a chair by either sitting down or diving, then gets it back up and walks
 * it out. All points are offsets added to the chair's local position. The character walks to a
 * point between the entry and action points, performs the chosen action, stays for a random time,
 * rises toward the middle point and walks back to the entry point. When the state ends, Finish is
 * called with the param's useFlag.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_FunassyiChair : CharacterState_DecopartsBase
{
    FunassyiChair.RoutineParam routineParam;
        
    public CharacterState_Decoparts_FunassyiChair( Character chara, CharacterAnimeManager anime, object param, bool resume )
        : base( chara, anime, CharacterState.Decoparts_FunassyiChair )
    {
    }

    public override void OnFinished()
    {
        base.OnFinished(); // 基底の処理を呼び出す

        // routineParam stays null until DecopartsRoutine runs, so Finish is skipped for a state
        // that ends earlier.
        if( decoparts != null && routineParam != null )
        {
            (decoparts as FunassyiChair).Finish( routineParam.useFlag );
        }
    }

    protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
    {
        routineParam = (FunassyiChair.RoutineParam)param_;
        Vector3 basePosition = decoparts.transform.localPosition;
        FunassyiChair chair = decoparts.GetComponent<FunassyiChair>();

        Vector3 fromPosition = basePosition + routineParam.entryPoint;
        Vector3 toPosition = basePosition + routineParam.actionPoint;
        // actionStartTiming picks a point along the entry-to-action path. Example: entry x 0,
        // action x 2 and timing 0.25 give x 0.5.
        Vector3 middlePosition = Vector3.Lerp( fromPosition, toPosition, routineParam.actionStartTiming);

        // 座り始める位置へ
        KeepGotoNoNormalize( middlePosition );
        yield return null;

        if( routineParam.actionType == FunassyiChair.ActionType.Sit )
        {
            // Faces left when the action point lies to the right of the entry point and right
            // otherwise, always combined with FRONT.
            Character.DIRECTION sitDirection =
                ( ( fromPosition.x < toPosition.x ) ? Character.DIRECTION.LEFT :  Character.DIRECTION.RIGHT ) |
                Character.DIRECTION.FRONT;
            character.Direction = sitDirection;

            chair.PlaySE();

            // 座る
            animeManager.Play( CharaAnime.Sitdown, null );
            
            float t = 0.0f;
            float time = routineParam.actionTime;

            // Vector3.Lerp clamps t / time to 1, so the last frame does not overshoot. An
            // actionTime of 0 skips the loop, and the position is set directly below.
            while( t < time )
            {
                t += Time.deltaTime;
                SetPosition( Vector3.Lerp( middlePosition, toPosition, t / time ) );
                yield return null;
            }

            // 座るモーション
            animeManager.PlayLoop( CharaAnime.Sit );
        }
        else if( routineParam.actionType == FunassyiChair.ActionType.Dive )
        {
            // 跳ぶ方向を見る
            SetLookDirection( toPosition );

            // Quadratic curve whose control point sits above the middle of the path by JumpVector
            // times diveJumpHeight.
            Bezier2 bezier = new Bezier2(
                middlePosition,
                ( ( toPosition + middlePosition ) * 0.5f ) + Character.JumpVector * routineParam.diveJumpHeight,
                toPosition
            );

            // 跳ぶ1
            {
                PlayAnimeAsync(CharaAnime.Jump1, false);
                yield return null;
                animeManager.Play( CharaAnime.Jump2, null );
            }

            float t = 0.0f;
            float time = routineParam.actionTime;
            bool switchAnime = false;

            while( t < time )
            {
                t += Time.deltaTime;
                float time2 = Mathf.Clamp01( t / time );
                // Switches to the curled-up motion once, when the normalized time passes
                // action2StartTiming. With actionTime 1 and timing 0.6, that happens after 0.6 s.
                if( switchAnime == false && time2 > routineParam.action2StartTiming )
                {
                    // 丸まるモーション
                    animeManager.Play( CharaAnime.Dive, null );
                    switchAnime = true;
                }
                SetPosition( bezier.GetPointAtTime( time2 ) );
                yield return null;
            }

            if( chair != null )
            {
                chair.EmmitDustParticle();
            }

            // After a dive, getting up lerps toward this landing offset from the entry point
            // instead of the original middle point.
            middlePosition = fromPosition + routineParam.diveLandingOffset;
        }

        // Any other action type reaches this line without moving, so the character is placed on
        // the action point directly.
        SetPosition( toPosition );

        // Float Random.Range, so the stay can be any length between the two bounds.
        WaitForSecondWithRequestingAbort( UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime) );
        yield return null;
        
        SetLookDirectionLR( fromPosition, false );

        // 戻る
        animeManager.Play( CharaAnime.Situp, null);

        {
            float t = 0.0f;
            float time = routineParam.situpTime;

            while (t < time)
            {
                t += Time.deltaTime;
                // Vector3.Lerp clamps the ratio at 1, so this ends on middlePosition before the
                // walk back starts.
                SetPosition(Vector3.Lerp(toPosition, middlePosition, t / time));
                yield return null;
            }
        }

        SetPosition( middlePosition );
        
        GotoWalkLinerNoNormalize( fromPosition );
        yield return null;
    }
}
