/*
 * Drives a character through a visit to an IcePolar decoration. It runs to movePoint, jumps to
 * jumpPoint, walks to readyPoint, jumps onto splashPoint and idles there with random reactions
 * from OnAction, then retraces the same points back to entryPoint. Only the character with index 0
 * triggers PlayKumaAnime on landing and faces back while on the ice. Cleanup resets the rotation
 * and shadow and calls Finish with the index.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using nyanya;

/// <summary>
/// 氷の上に飛び乗る.
/// </summary>
public class CharacterState_Decoparts_BearPool : CharacterState_DecopartsBase
{
	/// <summary> 氷の上に飛び乗る. </summary>
	public CharacterState_Decoparts_BearPool(Character chara, CharacterAnimeManager anime, object param, bool resume) :
		base( chara, anime, CharacterState.Decoparts_BearPool )
	{}

	public override void OnFinished()
	{
		RestoreShadow();

		base.OnFinished();

		SetRotate( 0.0f );

		if ( m_deco != null && m_param != null )
			m_deco.Finish( m_param.index );
	}

	/// <summary> 終了処理. </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		SetRotate( 0.0f );

		animeManager.SetActiveShadow( true );

		if ( m_deco != null && m_param != null )
			m_deco.Finish( m_param.index );

		return base.OnDecopartsMoving();
	}


	IcePolar.RoutineParam	m_param;
	IcePolar				m_deco;

	/// <summary> メインストリーム. </summary>
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		m_deco	= (IcePolar)this.decoparts;
		m_param	= (IcePolar.RoutineParam)param_;

		// 指定地点まで移動
		GotoRunningLinerNoNormalize( m_param.movePoint );
		yield return null;

		// ジャンプ地点までジャンプ
		character.SetDirectionByVector( m_param.jumpPoint - m_param.movePoint );
		this.PlayJumpMotionAsync( m_param.jumpPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
		yield return null;

		// 準備地点まで歩く
		GotoWalkLinerNoNormalize( m_param.readyPoint );
		yield return null;

		// 氷の上まで飛び乗る
		character.SetDirectionByVector( m_param.splashPoint - m_param.readyPoint );
		this.PlayLoop( CharaAnime.Wait );
		// Idle for up to 2 seconds, cut short by an abort request.
		WaitForSecondWithRequestingAbort( 2.0f ); yield return null;

		PlayAnimeAsync( CharaAnime.Surprise );
		yield return null;

		// コールバック
		Action onComplete = () =>
			{
				if ( m_param.index == 0 )
				{
					m_deco.PlayKumaAnime();
				}
			};

		this.PlayJumpMotionAsync( m_param.splashPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, onComplete );
		yield return null;

		// アザラシを見る
		if ( m_param.index == 0 ) character.SetBack();

		this.PlayLoop( CharaAnime.Wait );
		RunAsyncAndBlockedResume( OnAction() );

		yield return null;

		// 準備地点までジャンプ
		character.SetDirectionByVector( m_param.readyPoint - m_param.splashPoint );
		this.PlayJumpMotionAsync( m_param.readyPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
		yield return null;


		character.SetFront();

		PlayAnimeAsync( CharaAnime.Surprise, 2 );
		yield return null;

		// ジャンプ地点まで移動
		GotoWalkLinerNoNormalize( m_param.jumpPoint );
		yield return null;

		// 出現地点に移動
		character.SetDirectionByVector( m_param.movePoint - m_param.jumpPoint );
		this.PlayJumpMotionAsync( m_param.movePoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
		yield return null;

		// 定位置まで移動
		GotoWalkLinerNoNormalize( m_param.entryPoint );
		yield return null;
	}

	/// <summary> 各種アクション. </summary>
	IEnumerator OnAction()
	{
		// Each pass removes 3.33 from the timer, whichever branch ran; for example, a start of 12
		// gives four passes (12, 8.67, 5.34, 2.01).
		float	timer	= UnityEngine.Random.Range( 10.0f, 20.0f );

		while ( timer > 0.0f )
		{
			int roll = UnityEngine.Random.Range( 0, 100 );

			// There is a 30 percent chance of GladMute2; otherwise the character idles for 3.33
			// seconds unless an abort is requested.
			if ( roll < 30 )
			{
				PlayAnimeAsync( CharaAnime.GladMute2, 2 );
			}
			else
			{
				this.PlayLoop( CharaAnime.Wait ); WaitForSecondWithRequestingAbort( 3.33f );
			}

			// A separate 30 percent roll also plays the decoration's animation on each pass.
			if ( UnityEngine.Random.Range( 0, 100 ) < 30 )
				m_deco.PlayKumaAnime();

			yield return null;

			timer -= 3.33f;
		}
	}

}
