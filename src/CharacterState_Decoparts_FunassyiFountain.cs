/*
 * Gives a character one of three fountain actions, chosen by routineParam.actionType. It either
 * sits on the rim, bounces in the pool with ripple effects, or stands in the middle posing and
 * jumping until a random play time runs out. The entry, middle and action points are used as given
 * and are not added to the fountain's position. The character always walks to the entry point
 * first and is marked as playing from then on. Moving the fountain restores the shadow and resets
 * scale and rotation before the base moving routine runs. Finishing restores the shadow, runs the
 * base finish and calls Finish with useFlag.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_FunassyiFountain : CharacterState_DecopartsBase
{
    FunassyiFountain fountain;
    FunassyiFountain.RoutineParam routineParam;

    public CharacterState_Decoparts_FunassyiFountain( Character chara, CharacterAnimeManager anime, object param, bool resume )
        : base( chara, anime, CharacterState.Decoparts_FunassyiFountain )
    {
    }

    public override void OnFinished()
    {
        RestoreShadow();
        
        base.OnFinished(); // 基底の処理を呼び出す

        // Skipped when the routine never set routineParam.
        if( decoparts != null && routineParam != null )
        {
            (decoparts as FunassyiFountain).Finish( routineParam.useFlag );
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();

        // 配置初期化
        if ( decoparts != null )
        {
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler( Vector3.zero );
        }
        RunAsyncAndBlockedResume( base.OnDecopartsMoving(), null, null);
        yield return null;
    }
    
    protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
    {
        routineParam = (FunassyiFountain.RoutineParam)param_;
        fountain = decoparts.GetComponent<FunassyiFountain>();

        Vector3 fromPosition = routineParam.entryPoint;
        Vector3 toPosition = routineParam.actionPoint;
        Vector3 middlePosition = routineParam.middlePoint;

        // 座りに行く
        KeepGotoNoNormalize( fromPosition );
        yield return null;

        playing = true;

        if( routineParam.actionType == FunassyiFountain.ActionType.SitAround )
        {
            KeepGotoNoNormalize( middlePosition );
            yield return null;

            // Left or right is chosen by x. FRONT is chosen unless the entry point is at least 0.3
            // above the action point in y. Example: with entry y 1.0 and action y 0.8, 1.0 < 1.1,
            // so the result is FRONT.
            Character.DIRECTION sitDirection =
                ( ( fromPosition.x < toPosition.x ) ? Character.DIRECTION.LEFT :  Character.DIRECTION.RIGHT ) |
                ( ( fromPosition.y < toPosition.y + 0.3f ) ? Character.DIRECTION.FRONT : Character.DIRECTION.BACK ); // Z値のチェック暫定は0.3。
            character.Direction = sitDirection;

            animeManager.Play( CharaAnime.Sitdown2, null );
            
            float t = 0.0f;
            float time = routineParam.actionTime;

            while( t < time )
            {
                t += Time.deltaTime;
                // Vector3.Lerp clamps the ratio to 1, so the final frame cannot pass toPosition.
                SetPosition( Vector3.Lerp( middlePosition, toPosition, t / time ) );
                yield return null;
            }

            animeManager.PlayLoop( CharaAnime.Sit2 );
            SetPosition( toPosition );
            // Random stay between minActionTime and maxActionTime. The yield lets it run before
            // the character turns back.
            WaitForSecondWithRequestingAbort( UnityEngine.Random.Range(routineParam.minActionTime, routineParam.maxActionTime) );
            yield return null;

            // もとの方を見て
            SetLookDirection( fromPosition );

            // 立ち上がる
            animeManager.Play( CharaAnime.Situp2, null);

            {
                t = 0.0f;
                // In this branch, actionStartTiming serves as the duration of getting up.
                time = routineParam.actionStartTiming;

                while (t < time)
                {
                    t += Time.deltaTime;
                    SetPosition(Vector3.Lerp(toPosition, middlePosition, t / time));
                    yield return null;
                }
            }

            SetPosition( middlePosition );

            // playing is cleared only in this branch.
            playing = false;
            GotoWalkLinerNoNormalize( fromPosition );
            yield return null;
        }
        else if( routineParam.actionType == FunassyiFountain.ActionType.PlayInPool )
        {
            // 跳んでプールに入る
            SetLookDirection( toPosition );
            PlayJumpMotionAsync( toPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT , null);
            yield return null;

            // Spawns one pair of ripples right on landing.
            if( routineParam.ripple != null )
            {
                InstantiateRippleBesideDrarivan( routineParam.ripple, character.transform.position );
            }

            // プールに入ったのでジャンプ状態に
            int MaxJumpCount = 3;
            int count = 0;
            
            while( count < MaxJumpCount )
            {

            	//もぞもぞ動く 
            	animeManager.Play( CharaAnime.GladMute , null);
               
                exSpriteAnimation anime = animeManager.exSpriteAnime;
                
                while( animeManager.IsPlaying() ) //モーションが終わるまで
                {
                    // Spawns a ripple pair whenever the sprite animation's current frame index is
                    // 6, checked once per frame.
                    if( anime.GetCurFrameIndex() == 6 && routineParam.ripple != null )
                    {
                        InstantiateRippleBesideDrarivan( routineParam.ripple, character.transform.position );
                    }

                    yield return null;
                }

                yield return null;
                count++;
            }

            // もとの方を見て
            SetLookDirection( fromPosition );

            // 跳んで帰る
            PlayJumpMotionAsync( fromPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null );
            yield return null;
        }
        else // FunassyiFountain.ActionType.Play
        {
            SetLookDirection( toPosition );
            KeepGotoNoNormalize( toPosition );
            yield return null;

            float t = 0.0f;
            float startTime = Time.time;
            float time = UnityEngine.Random.Range( routineParam.minPlayTime, routineParam.maxPlayTime );

            // Elapsed time is taken from Time.time and checked only between rounds, so a round
            // started just before the limit still plays out fully. Example: with a 5 s limit, a
            // round that begins at 4.9 s runs to its end.
            while( ( t = Time.time - startTime ) < time && !RequestingAbort() )
            {

                // ポーズ
                bool isPose = UnityEngine.Random.value < routineParam.poseProbability;
                
                if ( isPose )
                {
                	PlayAnimeAsync( CharaAnime.FunassyiHeadBangingDrarivan, false); // ヘドバン
                    yield return null;
                    PlayAnimeAsync( CharaAnime.FunassyiPoseDrarivan, false); // キメポーズ  
                    yield return null;
                }
                else // 水面に乗っかって釣り
                {
					// Placed at the action point plus jumpOffset, then held in the Wait motion for
					// 0.5 s before the jump motion.
					SetPosition( toPosition + routineParam.jumpOffset ); //プールの中心にいる
					animeManager.Play( CharaAnime.Wait , null);
					WaitForSecondWithRequestingAbort( 0.5f);
					yield return null;
	                
					//キャッチしたゴミを振り垂らす
					PlayAnimeAsync( CharaAnime.FunassyiJumpDrarivan , false);
					yield return null;
				}

                yield return null;
            }

            // もとの方を見て
            SetLookDirection( fromPosition );

            // 跳んで帰る
            PlayJumpMotionAsync( fromPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT , null);
            yield return null;
        }
    }

    /// <summary>
    /// Creates two copies of the given ripple object under the decoparts transform, 0.5 units left
    /// and right of the given world position. Each call also plays the ripple sound effect.
    /// </summary>
    void InstantiateRippleBesideDrarivan(GameObject rippleeffect, Vector3 drarivanPosition)
    {
        GameObject ripple1 = GameObject.Instantiate(rippleeffect);
        GameObject ripple2 = GameObject.Instantiate(rippleeffect);

        ripple1.SetParent( decoparts.transform );
        ripple2.SetParent( decoparts.transform );

        // Positions are set in world space after parenting.
        ripple1.transform.position = drarivanPosition + new Vector3(-0.5f,0,0);
        ripple2.transform.position = drarivanPosition + new Vector3(0.5f,0,0);

        SoundManager.GetInstance().Play(SoundManager.SE.Ripple, -1);
    }
}
