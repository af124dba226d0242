/*
 * Takes a character through a dome. It crawls from the entry point to the middle point, sits down
 * at the action point, waits a random time, gets back up to the middle, crawls out to the exit
 * point and finally walks back to the entry point. All points are offsets from the dome's local
 * position. When the dome is moved, its scale and rotation are reset before the base moving
 * routine runs. When the state ends, Finish is called with the param's useFlag.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_FunassyiDome : CharacterState_DecopartsBase
{
    FunassyiDome dome;
    FunassyiDome.RoutineParam routineParam;

    public CharacterState_Decoparts_FunassyiDome( Character chara, CharacterAnimeManager anime, object param, bool resume )
        : base( chara, anime, CharacterState.Decoparts_FunassyiDome )
    {
    }

    public override void OnFinished()
    {
        base.OnFinished(); // 基底の処理を呼び出す

        if( decoparts != null && routineParam != null )
        {
            (decoparts as FunassyiDome).Finish( routineParam.useFlag );
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        // 配置初期化
        if ( dome != null )
        {
            dome.transform.localScale = Vector3.one;
            dome.transform.localRotation = Quaternion.Euler( Vector3.zero );
        }
        RunAsyncAndBlockedResume( base.OnDecopartsMoving(), null, null);
        yield return null;
    }
    
    protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
    {
        dome = decoparts as FunassyiDome;
        routineParam = (FunassyiDome.RoutineParam)param_;
        Vector3 basePosition = decoparts.transform.localPosition;

        Vector3 fromPosition = basePosition + routineParam.entryPoint;
        Vector3 middlePosition = basePosition + routineParam.middlePoint;
        Vector3 toPosition = basePosition + routineParam.actionPoint;
        Vector3 exitPosition = basePosition + routineParam.exitPoint;

        // テントに入る
        character.Direction = (fromPosition.x < middlePosition.x) ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT;
        animeManager.PlayLoop( CharaAnime.CrawlBack );
        {
            // 前進
            float t = 0.0f;
            float time = routineParam.crawlTime;

            while( t < time )
            {
                t += Time.deltaTime;
                // Vector3.Lerp clamps t / time at 1, so the last frame lands exactly on
                // middlePosition.
                SetPosition( Vector3.Lerp( fromPosition, middlePosition, t / time ) );
                yield return null;
            }
        }

        dome.PlaySE();

        // 座る
        Character.DIRECTION sitDirection = 
            ( ( middlePosition.x < toPosition.x ) ? Character.DIRECTION.RIGHT :  Character.DIRECTION.LEFT ) |
            ( ( middlePosition.y < toPosition.y ) ? Character.DIRECTION.BACK : Character.DIRECTION.FRONT );
        character.Direction = sitDirection;
        animeManager.Play( CharaAnime.Sitdown, null );
        {
            float t = 0.0f;
            float time = routineParam.actionTime;

            while( t < time )
            {
                t += Time.deltaTime;
                SetPosition( Vector3.Lerp( middlePosition, toPosition, t / time ) );
                yield return null;
            }
        }

        animeManager.PlayLoop( CharaAnime.Sit );
        SetPosition( toPosition );

        // Random stay between minSitTime and maxSitTime.
        WaitForSecondWithRequestingAbort( UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime) );
        yield return null;

        // 振り向く
        SetLookDirectionLR( fromPosition, false );

        // 立ち上がる
        animeManager.Play( CharaAnime.Situp, null );
        {
            float t = 0.0f;
            float time = routineParam.situpTime;

            while( t < time )
            {
                t += Time.deltaTime;
                // situpTime sets how long getting back to the middle point takes.
                SetPosition( Vector3.Lerp( toPosition, middlePosition, t / time ) );
                yield return null;
            }
        }

        // 向こうに向かう
        SetPosition( middlePosition );
        animeManager.PlayLoop( CharaAnime.CrawlFront );

        {
            float t = 0.0f;
            float time = routineParam.crawlTime;

            // Uses the same crawlTime as the way in. The walk back to the entry point then starts
            // from the exit point.
            while( t < time )
            {
                t += Time.deltaTime;
                SetPosition( Vector3.Lerp( middlePosition, exitPosition, t / time ) );
                yield return null;
            }
        }
        
        GotoWalkLinerNoNormalize( fromPosition );
        yield return null;
    }
}
