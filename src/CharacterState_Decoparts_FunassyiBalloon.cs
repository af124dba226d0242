/*
 * Runs a character through a shared balloon ride. It walks to the jump point, registers with the
 * balloon, waits for a partner, jumps onto the ride point and bobs along with the balloon
 * animation, then jumps off and walks back to the entry point. DecopartsRoutine fills bal and
 * param, and _Wait, _GetPartner, OnFinished and OnDecopartsMoving all rely on those two fields.
 * Assign is called before the wait, and Release and Finish are called with the same param in
 * OnFinished or OnDecopartsMoving. If the balloon animation is already playing or an abort is
 * pending at the start, the character only plays a heartbroken motion and walks back.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class  CharacterState_Decoparts_FunassyiBalloon : CharacterState_DecopartsBase
{
    /// <summary>
    /// The balloon and this character's parameters. Both stay null until DecopartsRoutine runs,
    /// which is why the cleanup paths check them.
    /// </summary>
    FunassyiBalloon bal;
    FunassyiBalloon.RoutineParam param;
    /// <summary>
    /// Set from GetPosition when the routine starts.
    /// </summary>
    Vector3 defaultPosition = Vector3.zero;

    public CharacterState_Decoparts_FunassyiBalloon( Character chara, CharacterAnimeManager anime, object param, bool resume )
        : base( chara, anime, CharacterState.Decoparts_FunassyiBalloon )
    {
    }

    public override void OnFinished()
    {
        base.OnFinished(); // 基底の処理を呼び出す

        // Both fields are null when the state finishes before DecopartsRoutine has run, so only a
        // character that got that far is released and finished. Release always comes before
        // Finish.
        if( bal != null && param != null )
        {
            bal.Release( this, param );
            bal.Finish( param );
        }
    }

    /// <summary>
    /// 相棒を返す
    /// </summary>
    CharacterState_Decoparts_FunassyiBalloon _GetPartner()
    {
        // Returns null while no partner is paired for this param. _Wait polls it every frame.
        return bal.GetPartner( param );
    }

    /// <summary>
    /// 相棒が来るまで待機
    /// </summary>
    IEnumerator _Wait()
    {

        animeManager.PlayLoop( CharaAnime.Wait, false );

        // actionTimer starts at 0, so it already drops below zero on the first frame and the first
        // look-around happens at once. limit is the longest time to wait for a partner.
        float actionTimer = 0.0f;
        float limit = bal.maxWaitTime;

        // Ends on whichever comes first: a partner arrives, an abort is requested, or limit runs
        // out.
        while( _GetPartner() == null && RequestingAbort() == false && limit > 0.0f )
        {
            float dt = Time.deltaTime;
            actionTimer -= dt;
            limit -= dt;

            if( actionTimer < 0.0f )
            {
                if( actionTimer < 0.0f )
                {
	                // GotoFreeCatToDecoparts is only called when GetGotoDecopartsChara returns 0.
	                // Otherwise actionTimer is negative here, so half of its overshoot comes off
	                // limit: an actionTimer of -0.02 takes 0.01 s off the remaining wait.
	                if (decoparts.GetGotoDecopartsChara() == 0)
	                {
	                	character.GotoFreeCatToDecoparts( objManager, false, 1);
	                }else{	// 誰かが隣で座っている場合それなりに時間をかける
	                	limit += actionTimer*0.5f;
	                }	
	
	                Character.DIRECTION beforeDirection = character.Direction;
	                // Integer Random.Range(0, 2) gives 0 or 1, so each axis flips with even odds.
	                // The image is redrawn only when the combined direction actually changed.
	                character.SetLeftOrRight( UnityEngine.Random.Range( 0, 2 ) == 0 );
	                character.SetFrontOrBack( UnityEngine.Random.Range( 0, 2 ) == 0 );
	
	                // Number of seconds until the next look-around.
	                actionTimer = bal.waitActionInterval;
	                if( character.Direction != beforeDirection )
	                {
	                    animeManager.UpdateImage();
	                }
                }
                
            }
            yield return null;
        }
        //ここに来たら失恋
        if( _GetPartner() == null )
        {
            PlayAnimeAsync( CharaAnime.Heartbroken, 3, false);
            yield return null;
        }
    }

    protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
    {
        // Assigning here is what makes bal and param usable by _Wait and by the cleanup methods.
        param = (FunassyiBalloon.RoutineParam)param_;
        bal = (FunassyiBalloon)decoparts;
        
        playing = true;
        defaultPosition = GetPosition();
        Animation balloonAnimation = param.balloonAnimation;
        Transform balloonObjects = param.balloonObjects;

        // A balloon that is already flying, or a pending abort, sends the character to the else
        // branch instead of queueing for the ride.
        if( balloonAnimation.IsPlaying( "BalloonAnimation" ) == false && RequestingAbort() == false )
        {

            //ここまで歩いていく
            KeepGotoNoNormalize( param.jumpPoint );
            yield return null;

            //バディーと待ち合わせ
            bal.Assign( this, param );
            // Runs _Wait as a blocking sub-routine; the following yield resumes once it is done.
            RunAsyncAndBlockedResume( _Wait(), null, null );
            yield return null;

            // Only an abort skips the ride. A wait that ended without a partner still continues
            // into the ride.
            if( RequestingAbort() == false )
            {
                //台に飛び乗る
                character.SetFront();
                SetLookDirection( decoparts.GetCenter() );
                PlayJumpMotionAsync( param.ridePoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT , null );
                yield return null;

                //位置合わせ
                SetPosition( param.ridePoint );

                //気球の浮き沈みと同期して乗ってるネコを浮き沈みさせる
                PlayLoop( CharaAnime.Wait );

                balloonAnimation.Play( "BalloonAnimation" );
                // The ride point as reached after the jump. It is the lowest height the character
                // is moved to while riding.
                Vector3 charadefaultPosition = GetPosition();

                float actionTimer = 0.0f;
                float gladTimer = 10.0f;
                bool gladFlag = true;
                
                exSprite balSprite = bal.GetComponent<exSprite>();
                                
                while ( balloonAnimation.IsPlaying("BalloonAnimation") )
                {
                	// Y follows the balloon plus charaOffset, clamped between the ride height and
                	// the balloon height + 3. Example: with ride y 2, balloon y 1 and offset 0.5,
                	// the value 1.5 is raised to 2; with balloon y 4 the value 4.5 lies inside
                	// 2..7 and stays.
                	Vector3 newPosition = new Vector3( charadefaultPosition.x, Mathf.Clamp(balloonObjects.position.y + param.charaOffset,
                							charadefaultPosition.y, 
                							balloonObjects.position.y + 3.0f ), // キャラが気球に乗り込む位置調整
                							charadefaultPosition.z );
                							
                	if ( balSprite != null )
                	{	// こっちはスプライトを上下させる
                		// The sprite offset tracks the balloon's local y plus 1, so a local y of
                		// 0.5 gives an offset of (0, 1.5).
                		balSprite.offset = new Vector2(0, balloonObjects.localPosition.y + 1.0f);
                	}
                	
                	SetPosition( newPosition );
                    
                    float dt = Time.deltaTime;
                    actionTimer -= dt;
                    gladTimer -= dt;

                    //向く位置のランダム指定
                    if ( actionTimer < 0.0f )
                    {
                        Character.DIRECTION beforeDirection = character.Direction;
                        character.SetLeftOrRight( UnityEngine.Random.Range( 0, 2 ) == 0 );
                        character.SetFrontOrBack( UnityEngine.Random.Range( 0, 2 ) == 0 );

                        // One second longer than the interval used while waiting.
                        actionTimer = bal.waitActionInterval + 1.0f;
                        if( character.Direction != beforeDirection )
                        {
                            animeManager.UpdateImage();
                        }
                    }
                    
                    //ランダムでモーションを入れる

                    if ( gladFlag && gladTimer < 0.0f )
                    {
                        // Only the character with index 0 triggers the balloon sound effect.
                        if ( param.characterIndex == 0 )
                        {	//ネコが３匹いるので同時には出来ないが、ハードルが高い
                        	bal.PlaySE();
                        }
                        // Integer range 0..4. The head-banging motion and the pose each have 1 in
                        // 5 odds, and the GladMute motion has 3 in 5.
                        switch ( UnityEngine.Random.Range(0,5) )	
                        {
                        	case 0: 
	                            PlayAnimeAsync( CharaAnime.FunassyiHeadBangingDrarivan, false);	// ヘドバンもどき
								break;
							case 1:
	                            PlayAnimeAsync( CharaAnime.FunassyiPoseDrarivan, false);	// キメポーズ
								break;
							default:
	                    		PlayAnimeAsync( CharaAnime.GladMute, 5 ,false); // 通常。ラジオで踊っているモーションの流用
								break;
                        }
                        gladFlag = false;
                        yield return null;

                        // Returns to the looping wait motion after the one-shot motion.
                        PlayLoop( CharaAnime.Wait );
                    }
                    // The loop ends when the balloon animation stops, after which the character
                    // jumps back to the jump point.
                    yield return null;
                }

                //降りてくる
                SetLookDirection( param.jumpPoint );
                character.SetBack();
                PlayJumpMotionAsync( param.jumpPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT , null);
                yield return null;
            }

            playing = false;

            if( bal != null )
            {
            	bal.LidSetDefault(); //入ってきた側に戻す
            }

            GotoWalkLinerNoNormalize( param.entryPoint );
            yield return null;
        }
        else
        {
            playing = false;

            PlayAnimeAsync( CharaAnime.Heartbroken, 3, false);
            yield return null;

            //入ってきた側に戻る
            GotoWalkLinerNoNormalize( param.entryPoint );
            yield return null;
        }
    }
    
    protected override IEnumerator OnDecopartsMoving()
    {
        // The base moving routine runs to its end before the balloon is released and its lid is
        // reset.
        RunAsyncAndBlockedResume( base.OnDecopartsMoving(), null, null);
        playing = false;
        
        if( bal != null )
        {
        	// param is assigned just before bal in DecopartsRoutine, so a non-null bal means both
        	// were set.
        	bal.Release( this, param );
			bal.Finish( param );
            bal.LidSetDefault();
        }
        
        
        yield return null;
    }
    
}
