/*
 * Runs one character through a hammer-throw decoration in one of two roles picked by the routine
 * parameter: the thrower (TARGET1) or an audience member. DecopartsRoutine casts the decoration
 * and parameter, registers this state under the parameter's index, and runs each phase to
 * completion in turn through RunAsyncAndBlockedResume. The thrower advances m_TargetState from
 * RECRUITMENT to TO_OUT while it recruits, walks in, spins, waits on the decoration's hammer
 * callback and leaves. Audience members poll the decoration each frame with IsTargetStateOver to
 * follow the thrower's progress. They walk off once no target exists or TO_OUT is reached.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_Sports16HammerThrow : CharacterState_DecopartsBase
{
	/// <summary>
	/// Phases of the thrower; the audience loop tests them from TO_OUT back to RECRUITMENT and acts
	/// on the first one that holds.
	/// </summary>
	public enum TargetState
	{
		RECRUITMENT,        //!< 募集中
		TO_WAIT,            //!< ゲートに向かっている(奥)
		IN_WAIT,            //!< 待機位置に入っている
		TURNING,            //!< ハンマー回転中
		THROWING,           //!< ハンマー投げ中
		LANDING,            //!< 落下中
		END_REACTION,       //!< エンドリアクション
		TO_OUT,             //!< 画面外に向かっている
	}

	/// <summary>
	/// Written only by the thrower's phase routines; the audience path never changes it.
	/// </summary>
	public TargetState m_TargetState;
	Sports16HammerThrow m_Decoparts;
	/// <summary>
	/// Supplies the role (actionType), the slot index into the decoration's per-slot point lists,
	/// and the useMask handed back to Finish.
	/// </summary>
	Sports16HammerThrow.RoutineParam m_Param;

	public CharacterState_Decoparts_Sports16HammerThrow( Character chara, CharacterAnimeManager anime, object param, bool resume ) : base(chara, anime, CharacterState.Decoparts_Sports16HammerThrow)
	{
	}

	// 終了.
	public override void OnFinished()
	{
		base.OnFinished();

		// 影を戻す.
		RestoreShadow();
		
		// Both are assigned only once DecopartsRoutine starts, so a state finished before that
		// skips unregistering and Finish.
		if( m_Decoparts != null && m_Param != null ) {
			m_Decoparts.UnregisterTarget( this, m_Param.index );

			// パラメータをクリア.
			m_Decoparts.Finish( m_Param.useMask );
		}
	}

	// デコパーツ移動中.
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		
		// Snaps to this slot's entry point before the base move runs, and unregisters only after
		// that move has completed.
		SetPosition( m_Decoparts.EntryPointList[m_Param.index] );
		RunAsyncAndBlockedResume( base.OnDecopartsMoving(), null );

		m_Decoparts.UnregisterTarget( this, m_Param.index );
		yield return null;
	}


	// 開始.
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		m_Decoparts = (Sports16HammerThrow)decoparts;
		m_Param = (Sports16HammerThrow.RoutineParam)param_;

		// Registration comes before any movement; OnFinished and OnDecopartsMoving both undo it
		// with the same index.
		m_Decoparts.RegisterTarget( this, m_Param.index );

		// 下がる.
		GotoRunningLinerNoNormalize( m_Decoparts.EntryPointList[m_Param.index] );
		yield return null;

		// Only TARGET1 throws; every other actionType, including the AUDIENCE_BACK kinds, watches.
		if( m_Param.actionType == Sports16HammerThrow.Type.TARGET1 ) {
			// プレイヤー.

			// 募集中.
			RunAsyncAndBlockedResume( _Recruitment(), null );
			yield return null;

			// 待機位置に移動.
			RunAsyncAndBlockedResume( _GotoWaitPoint(), null );
			yield return null;

			// 回して投げる.
			RunAsyncAndBlockedResume( _HammerThrow(), null );
			yield return null;

			// 離脱位置に移動.
			RunAsyncAndBlockedResume( _GotoExitPoint(), null );
			yield return null;

		} else {
			// 観客モード.
			RunAsyncAndBlockedResume( _AudienceMode(), null );
			yield return null;
		}


	}


	// 待機位置に移動.
	IEnumerator _GotoWaitPoint()
	{
		// Set before the walk starts, so watchers turn toward the thrower while it is still
		// moving.
		m_TargetState = TargetState.TO_WAIT;

		GotoRunningLinerNoNormalize( m_Decoparts.InPointList );
		yield return null;

		// 待機アニメ開始
		animeManager.PlayLoop( CharaAnime.Wait, false );

		m_TargetState = TargetState.IN_WAIT;

	}

	// 募集中.
	IEnumerator _Recruitment()
	{
		m_TargetState = TargetState.RECRUITMENT;

		// 募集する.

		float nowWaitTime = 0.0f;
		float maxWaitTime = m_Decoparts.m_TargetParams.audienceWaitTime;
		float nowDirectionTime = 0.0f;
		float maxDirectionTime = 1.0f;
		// 待機アニメ開始.
		animeManager.PlayLoop( CharaAnime.Wait, false );
		// Ends when the decoration reports all busy or after audienceWaitTime seconds; with 5
		// seconds and no one joining, the look direction is re-rolled about five times, once per
		// maxDirectionTime second.
		while ( !m_Decoparts.IsAllBusy() && nowWaitTime < maxWaitTime ) {
			nowWaitTime			+= Time.deltaTime;
			nowDirectionTime	+= Time.deltaTime;

			// 見学に無料ネコがいなければ呼ぶ.
			if (decoparts.GetGotoDecopartsChara() == 0) {
				character.GotoFreeCatToDecoparts(objManager, false, 2);
			}

			// 上下左右にキョロキョロ.
			if( maxDirectionTime < nowDirectionTime ) {
				nowDirectionTime = 0.0f;

				Character.DIRECTION beforeDirection = character.Direction;
				character.SetLeftOrRight( UnityEngine.Random.Range( 0, 2 ) == 0 );
				character.SetFrontOrBack( UnityEngine.Random.Range( 0, 2 ) == 0 );
				// Redraws only when the two random picks changed the direction; picking the same
				// left/right and front/back again redraws nothing.
				if ( character.Direction != beforeDirection )
				{
					animeManager.UpdateImage();
				}
			}
			yield return null;
		}

		SetLookDirection( m_Decoparts.RIGHT_DOWN );
	}

	// 回して投げる.
	IEnumerator _HammerThrow()
	{
		CharaAnime endReaction = CharaAnime.None;

		SetLookDirection( m_Decoparts.RIGHT_DOWN );

		// ハンマー回転～落ち着くまでの時間が一緒になるように、裏の処理で足りないアニメーション数を計算して
		// お客さんの動作を足す

		m_Decoparts.HideHammer();

		// !!! 足りないアニメーション数を計算して足す
		{
			int count = 0;

			List<KeyValuePair<float, CharaAnime>> animeTable = new List<KeyValuePair<float, CharaAnime>>();
			animeTable.Add( new KeyValuePair<float, CharaAnime>( 1.0f, CharaAnime.Surprise ) );
			animeTable.Add( new KeyValuePair<float, CharaAnime>( 1.0f, CharaAnime.FarmCare ) );

			// Two random picks from Surprise and FarmCare, both weighted 1.0, so each is equally
			// likely and the same one can play twice.
			while( count < 2 ) {
				CharaAnime anime = Util.GetRandom<CharaAnime>( animeTable );
				// アニメ再生
				PlayAnimeAsync( anime, false );
				yield return null;
				count++;
			}
		}

		// !!! アニメーションまで時間演出的に向こうで足したため、仕様と違う動きをさせたらこちらのコールを必ず入れること /////////
		// 停止モーション(ハンマー回転アニメまで待機する)
		GotoWait( 1.0f );
		yield return null;
		// !!! ここまで足りない分のアニメーション数を足した時間入れておく  ///////////////////////////////////////////////////

		// お客さんハンマー回転
		m_TargetState = TargetState.TURNING;
		
		// Unity's integer Random.Range excludes the maximum, and both loops use turnCount / 2; min
		// 4 and max 8 give 4 to 7, and 7 gives 3 slow plus 3 fast front/back pairs, 12 turn
		// animations.
		int turnCount = Random.Range( m_Decoparts.m_TargetParams.m_TurnCountMin, m_Decoparts.m_TargetParams.m_TurnCountMax );
		for( int i = 0; i < turnCount / 2; i++ ) {
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice3);
			PlayAnimeAsync( CharaAnime.HammerThrow_Front_Turn, false );
			yield return null;
			PlayAnimeAsync( CharaAnime.HammerThrow_Back_Turn, false );
			yield return null;
		}
		for( int i = 0; i < turnCount / 2; i++ ) {
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice2);
			PlayAnimeAsync( CharaAnime.HammerThrow_Front_Turn_Fast, false );
			yield return null;
			PlayAnimeAsync( CharaAnime.HammerThrow_Back_Turn_Fast, false );
			yield return null;
		}
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice1);

		// 減速アニメ終わり
		SetLookDirection( m_Decoparts.RIGHT_DOWN );

		// 投げ中
		m_TargetState = TargetState.THROWING;

		// 待機アニメ開始
		animeManager.PlayLoop( CharaAnime.Wait, false );

		bool isWaiting = true;
		// The decoration's callback supplies the end reaction and releases the wait loop below;
		// until it runs the thrower stays in THROWING.
		m_Decoparts.StartHammerAnimation( ( endAnime ) =>
		{
			isWaiting	= false;
			endReaction = endAnime;
		} );

		while( isWaiting ) {
			yield return null;
		}

		// 落下中
		m_TargetState = TargetState.LANDING;

		// エンドリアクション
		m_TargetState = TargetState.END_REACTION;

		// SigPose gets a FastTurn lead-in and is played with 9; any other reaction is played with
		// 3.
		if( endReaction == CharaAnime.SigPose ) {

			PlayAnimeAsync( CharaAnime.FastTurn, 3, false );
			yield return null;

			PlayAnimeAsync( CharaAnime.SigPose, 9, false );
			yield return null;
		} else {
			PlayAnimeAsync( endReaction, 3, false );
			yield return null;
		}

		// 待機アニメ開始
		GotoWait( 1.0f );
		yield return null;
		// !!! ここまで足りない分のアニメーション数を足した時間入れておく  ///////////////////////////////////////////////////
		yield return null;
	}

	// 離脱位置に移動.
	IEnumerator _GotoExitPoint()
	{
		// Set before moving so watchers see TO_OUT and leave; the thrower passes the shared out
		// points, then goes to its own slot's exit.
		m_TargetState = TargetState.TO_OUT;

		GotoRunningLinerNoNormalize( m_Decoparts.OutPointList );
		yield return null;
		GotoRunningLinerNoNormalize( m_Decoparts.ExitPointList[m_Param.index] );
		yield return null;
	}

	// 観客モード.
	IEnumerator _AudienceMode()
	{
		// キャラクターを展開ポイントまで移動.
		GotoRunningLinerNoNormalize( m_Decoparts.EntryPointList[m_Param.index] );
		yield return null;

		GotoRunningLinerNoNormalize( m_Decoparts.CheckPointList[m_Param.index] );
		yield return null;

		GotoRunningLinerNoNormalize( m_Decoparts.WaitPointList[m_Param.index] );
		yield return null;

		// One branch runs per frame; from THROWING on, watchers look at the hammer instead of the
		// thrower, and the AUDIENCE_BACK kinds are forced to face front.
		while( m_Decoparts.IsTargetExist() ) {

			// Tested before the other states so the thrower leaving ends the watch.
			if( m_Decoparts.IsTargetStateOver( TargetState.TO_OUT ) ) {
				break;
			}

			if( m_Decoparts.IsTargetStateOver( TargetState.END_REACTION ) ) {
				// エンドリアクション.
				PlayAnimeAsync( CharaAnime.Glad, false );
				PlayRandomCatVoice();

				SetLookDirection( m_Decoparts.GetHammerPosition() );

				if(	m_Param.actionType == Sports16HammerThrow.Type.AUDIENCE_BACK1 ||
					m_Param.actionType == Sports16HammerThrow.Type.AUDIENCE_BACK2 ||
					m_Param.actionType == Sports16HammerThrow.Type.AUDIENCE_BACK3 )
				{
					character.SetFront();
				}
				yield return null;

			} else if( m_Decoparts.IsTargetStateOver( TargetState.LANDING ) ) {
				PlayLoop( CharaAnime.Wait );

				SetLookDirection( m_Decoparts.GetHammerPosition() );

				if(	m_Param.actionType == Sports16HammerThrow.Type.AUDIENCE_BACK1 ||
					m_Param.actionType == Sports16HammerThrow.Type.AUDIENCE_BACK2 ||
					m_Param.actionType == Sports16HammerThrow.Type.AUDIENCE_BACK3 )
				{
					character.SetFront();
				}
				yield return null;

			} else if( m_Decoparts.IsTargetStateOver( TargetState.THROWING ) ) {
				PlayLoop( CharaAnime.Wait );

				SetLookDirection( m_Decoparts.GetHammerPosition() );

				if(	m_Param.actionType == Sports16HammerThrow.Type.AUDIENCE_BACK1 ||
					m_Param.actionType == Sports16HammerThrow.Type.AUDIENCE_BACK2 ||
					m_Param.actionType == Sports16HammerThrow.Type.AUDIENCE_BACK3 )
				{
					character.SetFront();
				}
				yield return null;

			} else if( m_Decoparts.IsTargetStateOver( TargetState.TURNING ) ) {
				PlayLoop( CharaAnime.Wait );

				SetLookDirection( m_Decoparts.GetTargetPosition() );
				yield return null;

			} else if( m_Decoparts.IsTargetStateOver( TargetState.IN_WAIT ) ) {
				PlayLoop( CharaAnime.Wait );

				SetLookDirection( m_Decoparts.GetTargetPosition() );
				yield return null;

			} else if( m_Decoparts.IsTargetStateOver( TargetState.TO_WAIT ) ) {
				PlayLoop( CharaAnime.Wait );

				SetLookDirection( m_Decoparts.GetTargetPosition() );
				yield return null;

			} else if( m_Decoparts.IsTargetStateOver( TargetState.RECRUITMENT ) ) {
				PlayLoop( CharaAnime.Wait );

				SetLookDirection( m_Decoparts.GetTargetPosition() );
				yield return null;

			}
		}

		// キャラクターを離脱ポイントまで移動.
		GotoWalkLinerNoNormalize( m_Decoparts.ExitPointList[m_Param.index], null );
		yield return null;

	}


	void PlayRandomCatVoice()
	{
		// nRand is 0 to 99: 0-39 silent (40%), 40-55 voice 1 (16%), 56-70 voice 2 (15%), 71-85
		// voice 3 (15%), 86-99 voice 4 (14%).
		int nRand = UnityEngine.Random.Range( 0,100 );

		if( nRand < 40 ) {
			// なしー
		} else if( nRand <= 55 ) {
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice1);
		} else if( nRand <= 70 ) {
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice2);
		} else if( nRand <= 85 ) {
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice3);
		} else {
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice4);
		}
	}
}
