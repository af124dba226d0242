/*
 * Runs one character's part in a red carpet show, either as a performer or as a visitor.
 * DecopartsRoutine caches the carpet, the parameters and the role, registers with the carpet, and
 * hands off to the matching role coroutine. The public m_NowState is the shared state. Both roles
 * park in WAITACTION until something outside the coroutine changes it, such as OnToStairs. ABORT
 * sends them to _AbortPerformance, and any other value lets the show go on. Performers step across
 * the stage and pose. Visitors watch one performer until all performers have left. Unregister runs
 * at the end of each role and again in the cleanup overrides.
 */
using System.Collections;
using UnityEngine;
using ex2D;

public class CharacterState_Decoparts_FilmRedCarpet : CharacterState_DecopartsBase 
{
	/// <summary>
	/// Values for m_NowState. ABORT is set apart at 999 from the sequential phases.
	/// </summary>
	public enum ai
	{
		NONE = 0,	// 未設定
		ENTERING,	// 入場
		WAITACTION,	// 歩き以外で待機
		TOSTAIRS,	// 登壇～降りるまで(歩行多用)
		WAITALLPODIUM,	// キャラクターが壇上に上っているか確認待機
		FINALE,		// フィナーレ
		EXIT,		// 帰場
		ABORT = 999,	// 中断
	};

	FilmRedCarpet m_Decoparts;
	FilmRedCarpet.RoutineParam m_Param;
	int m_Index;
	Vector3 m_BasePosition;
	Vector3 m_EntryPoint;
	FilmRedCarpet.RoleType m_RoleType;

	/// <summary>
	/// Public and written by both the role coroutines and OnToStairs. The WAITACTION loops rely on
	/// it being changed from outside.
	/// </summary>
	public CharacterState_Decoparts_FilmRedCarpet.ai m_NowState;

	public CharacterState_Decoparts_FilmRedCarpet(Character chara, CharacterAnimeManager anime, object param, bool resume) 
		: base(chara, anime, CharacterState.Decoparts_FilmRedCarpet) 
	{

	}

	public override void OnFinished() 
	{
		base.OnFinished ();

		if( m_Decoparts != null && m_Param != null )
		{
			// The carpet unregistration happens before the use mask is released.
			m_Decoparts.Unregisiter( this, m_RoleType );
			m_Decoparts.Finish( m_Param.useMask );
		}

		RestoreShadow();
	}

	protected override IEnumerator OnDecopartsMoving ()
	{
		// 座標を元の位置に戻す、使用マスクを開放する、などの処理
		if( m_Decoparts != null && m_Param != null )
		{
			m_Decoparts.Unregisiter( this, m_RoleType );
			m_Decoparts.Finish( m_Param.useMask );
		}

		RestoreShadow();
		return base.OnDecopartsMoving();
	}

	// 次のフェーズへ移項するトリガ関数
	public void OnToStairs()
	{
		// 下層へ降りて移動
		m_NowState = ai.TOSTAIRS;
	}

	protected override IEnumerator DecopartsRoutine( object _param, bool resumed )
	{
		m_Decoparts = (FilmRedCarpet)decoparts;
		m_Param = (FilmRedCarpet.RoutineParam)_param;
		m_Index = m_Param.index;
		m_BasePosition = decoparts.transform.localPosition;
		m_RoleType = m_Param.state;

		m_NowState = ai.ENTERING;
		// An early exit. m_Decoparts and m_Param are already set, so OnFinished still calls
		// Unregisiter and Finish even though Register was never reached.
		if( m_Decoparts.m_IsReceivableCharacter == false )
		{
			// 配置できる場合は Entering の間に移動が完了しているが
			// うまく置けない時はこの処理が入る可能性があるので処理する
			PlayAnimeAsync( CharaAnime.Angry, 2, false );
			yield break;
		}

		// 登録して進行タスクに変える
		m_Decoparts.Register( this, m_RoleType );
		// Any role other than PERFORMER takes the visitor path.
		if( m_RoleType == FilmRedCarpet.RoleType.PERFORMER )
		{
			RunAsyncAndBlockedResume( _Performer() );			
			yield return null;
		}
		else
		{
			RunAsyncAndBlockedResume( _Visitor() );
			yield return null;
		}
		yield return null;
	}

	// 登壇者A
	private IEnumerator _Performer()
	{
		// 通路上に入場する
		GotoRunningLinerNoNormalize( m_Decoparts.GetEntryPoint( m_Index ), false, 1f, false );
		yield return null;

		// 通路の先に進む
		GotoRunningLinerNoNormalize( m_Decoparts.GetNextEntryPoint( m_Index ), false, 1f, false );
		yield return null;

		// 登壇するまで待機する状況に変えて待機
		m_NowState = ai.WAITACTION;
		yield return null;

		PlayLoop( CharaAnime.Wait);
		// Busy waits one frame at a time. The next line decides between aborting and continuing.
		while( m_NowState == ai.WAITACTION )
		{
			yield return null;
		}
		if( m_NowState == ai.ABORT )
		{
			// もし共演依頼のキャンセルが発生したらここから戻る
			RunAsyncAndBlockedResume( _AbortPerformance() );
			yield return null;
			yield break;
		}

		// 登壇 〜 降りるまで
		int stopCount = Random.Range( 2, 5 );
		Vector3 fromPoint = GetPosition();
		Vector3 toPoint = m_Decoparts.GetToStairsPoint( m_Index );
		float weight = 1f / stopCount;
		for( int i = 0; i < stopCount; i++ )
		{
			Vector3 actionPoint = Vector3.Lerp( fromPoint, toPoint, weight * ( i + 1 ) );
			GotoWalkLinerNoNormalize( 
				actionPoint,
				null );
			yield return null;

			// 左右どちらを向くかランダム
			if( Random.Range( 0, 100 ) < 50 )
			{
				SetLookDirection( m_Decoparts.GetLeftLookPoint() );
			}
			else
			{
				SetLookDirection( m_Decoparts.GetRightLookPoint() );
			}

			// ランダムキャットボイス
			PlayRandomeCatVoice();

			// たい焼きポーズを始めるか
			PlayAnimeAsync( CharaAnime.GladMute2, Random.Range( 1, 4 ), false ); 
			yield return null;
		}

		/// 最後は降りる
		GotoWalkLinerNoNormalize( toPoint, null );
		yield return null;

		// 最後は降りて次の位置へ
		GotoWalkLinerNoNormalize( m_Decoparts.GetStageEndPoint( m_Index ), null);
		yield return null;

		// 進行を観客の方向に向ける
		SetLookDirection( m_Decoparts.GetAllAudienceLookPoint() ); // 観客を見る
		PlayLoop( CharaAnime.Wait );
		yield return null;

		// 一旦全員が壇上に上っているか確認を挟む
		m_NowState = ai.WAITALLPODIUM;
		yield return null;
		// Waits until the carpet reports that every performer is on the podium or in the finale.
		// The WAITALLPODIUM state set above is what this performer contributes to that check.
		while( m_Decoparts.IsAllPerformerPodiumOrFinale() == false )
		{
			yield return null;
		}

		// 全キャラクターの登壇前にポーズして性格を見せつけちゃう
		m_NowState = ai.FINALE;

		// まずポーズ
		PlayAnimeAsync( CharaAnime.SigPose, 15, false );
		yield return null;

		// そして向きを変える
		PlayAnimeAsync( CharaAnime.Turn, 2, false );
		yield return null;

		// 再度ポーズ
		PlayAnimeAsync( CharaAnime.SigPose, 15, false );
		yield return null;

		// 降壇して通路を戻る
		m_NowState = ai.EXIT;
		// m_NowState is set to EXIT first, then the performer retraces stairs, next entry and
		// entry points at a run.
		GotoRunningLinerNoNormalize( m_Decoparts.GetToStairsPoint( m_Index ), false, 1f, false );
		yield return null;

		GotoRunningLinerNoNormalize( m_Decoparts.GetNextEntryPoint( m_Index ), false, 1f, false );
		yield return null;

		GotoRunningLinerNoNormalize( m_Decoparts.GetEntryPoint( m_Index ), false, 1f, false );
		yield return null;

		// NOTE : 最後は保険で登録解除する
		m_Decoparts.Unregisiter( this, m_RoleType );

		yield break;
	}

	// 観客A
	private IEnumerator _Visitor()
	{
		// NOTE : チームが偶数前提なので登壇者と動き方が近い

		// 通路上に入場する
		GotoRunningLinerNoNormalize( m_Decoparts.GetEntryPoint( m_Index ), false, 1f, false );
		yield return null;

		// 通路の先に進む
		GotoRunningLinerNoNormalize( m_Decoparts.GetNextEntryPoint( m_Index ), false, 1f, false );
		yield return null;

		// 観客席の最前線まで移動する
		GotoRunningLinerNoNormalize( m_Decoparts.GetVisitorPoint( m_Index ), false, 1f, false );
		yield return null;


		// 登壇するまで待機する状況に変えて待機
		m_NowState = ai.WAITACTION;
		yield return null;

		PlayLoop( CharaAnime.Wait);
		while( m_NowState == ai.WAITACTION )
		{
			yield return null;
		}
		if( m_NowState == ai.ABORT )
		{
			// もし共演依頼のキャンセルが発生したらここから戻る
			RunAsyncAndBlockedResume( _AbortPerformance() );
			yield return null;
			yield break;
		}

		// 先行してる登壇者のリストを取っておく
		CharacterState_Decoparts_FilmRedCarpet targetPerformer = m_Decoparts.GetRandomPerformer();

		// ポーズしてる最中に全員が登壇しているか確認する
		while( m_Decoparts.IsAllPerformerPodiumOrFinale() == false )
		{
			// The target performer is chosen once, before the loop. The visitor turns toward it
			// every frame.
			SetLookDirection( targetPerformer.character.transform.localPosition );

			// 見てるだけ
			if( Random.Range( 0, 100 ) < 5 )
			{
				// A value under 5 out of 0 to 99 gives about a 5% chance per frame of a voice and
				// a GladMute2 reaction. Otherwise the visitor idles.
				PlayRandomeCatVoice();
				PlayAnimeAsync( CharaAnime.GladMute2, false );
				yield return null;
			}
			else
			{
				PlayLoop( CharaAnime.Wait );
				yield return null;
			}
		}


		// フィナーレ
		m_NowState = ai.FINALE;

		// 全員が降壇するまで待て
		while( m_Decoparts.IsAllPerformerExit() == false )
		{
			// The same watching behaviour as above, but now it lasts until every performer has
			// exited.
			SetLookDirection( targetPerformer.character.transform.localPosition );

			// 見てるだけ
			if( Random.Range( 0, 100 ) < 5 )
			{
				PlayRandomeCatVoice();
				PlayAnimeAsync( CharaAnime.GladMute2, false );
				yield return null;
			}
			else
			{
				PlayLoop( CharaAnime.Wait );
				yield return null;
			}
		}

		// 降壇して通路を戻る
		GotoWalkLinerNoNormalize(  m_Decoparts.GetNextEntryPoint( m_Index ), null);
		// Visitors walk back, while performers run back.
		yield return null;

		GotoWalkLinerNoNormalize( m_Decoparts.GetEntryPoint( m_Index ), null);
		yield return null;

		// NOTE : 最後は保険で登録解除する
		m_Decoparts.Unregisiter( this, m_RoleType );
	}

	// 何かしらの理由で「たい焼き」の実施がキャンセルされたりタイミングを逃した場合
	private IEnumerator _AbortPerformance()
	{
		// ちょっと動いた後に帰場する
		if( Random.Range( 0, 100 ) < 50 )
		{
			// An even chance of a Heartbroken2 or an Angry reaction before running back along the
			// entry path.
			PlayAnimeAsync( CharaAnime.Heartbroken2, 1, false );
			yield return null;
		}
		else
		{
			PlayAnimeAsync( CharaAnime.Angry, 1, false );
			yield return null;
		}


		GotoRunningLinerNoNormalize( m_Decoparts.GetNextEntryPoint( m_Index ), false, 1f, false );
		yield return null;

		GotoRunningLinerNoNormalize( m_Decoparts.GetEntryPoint( m_Index ), false, 1f, false );
		yield return null;	
	}

	private void PlayRandomeCatVoice()
	{
		// Casts a random integer from 0 to 4 to a SoundManager.SE value.
		SoundManager.GetInstance().Play( (SoundManager.SE)Random.Range( 0, 5 ), -1 ); // 値はたまたま
	}
}
