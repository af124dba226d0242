/*
 * Runs one audience cat for a CircusStage show. It walks to its entry and viewing spots, idles and
 * cheers while the stage is playing, then leaves glad or angry, or just ends, depending on how the
 * show ended.
 */
using System.Collections;

using UnityEngine;

/// <summary>
/// サーカスステージの観客用キャラクタステート
/// </summary>
public class CharacterState_Decoparts_CircusStageAudience
	: CharacterStateBase
{
	private CircusStage m_Decoparts;
	private CircusStage.RoutineParam m_Params;

	public CharacterState_Decoparts_CircusStageAudience( Character chara, CharacterAnimeManager anime, object param, bool resume )
		: base( chara, anime, CharacterState.Decoparts_CircusStageAudience, CharacterStateType.Play )
	{
		// 遷移を遅らせるキャラクタステートにする
		RoutineTraits = Character.ROUTINE_TRAITS.DelayMovedState;
	}


	/// <summary>
	/// The watch loop keeps running only while the stage exists, is playing and no abort is
	/// requested.
	/// </summary>
	private bool _IsContinued()
	{
		return ( m_Decoparts != null ) && m_Decoparts.Playing && ( ! RequestingAbort() );
	}


	public override IEnumerator Routine( object param_, bool resumed )
	{
		var m_Param = ( CircusStage.AudienceParam )param_;
		m_Decoparts = m_Param.m_Instance;

		var basePosition		= m_Decoparts.transform.localPosition;

		var entryPosition	= basePosition + m_Param.m_Offset;
		var actionPosition	= basePosition + m_Param.m_ActionPoint;
		var exitPosition	= basePosition + m_Param.m_ExitPoint;

		GotoRunning(
			m_Decoparts.GetComponent<ObjectManager>(),
			m_Param.m_Offset,
			through:false );

		yield return null;

		character.Direction =
			( ( entryPosition.x > actionPosition.x )
				? Character.DIRECTION.LEFT
				: Character.DIRECTION.RIGHT ) | Character.DIRECTION.AHEAD;

		GotoRunningLinerNoNormalize(
			actionPosition,
			false,
			speed:1f );

		// The null check after this move also catches a stage destroyed meanwhile, since Unity's
		// == treats destroyed objects as null.
		yield return null;

		// もし、移動中にサーカス自体が除去されていたら
		if( m_Decoparts == null ) {
			// 怒ったていで立ち去る
			PlayAnimeAsync( CharaAnime.Angry );
			yield return null;

			QuitCurrentState();
			yield return null;
		}

		bool played = false;

		while( _IsContinued() ) {
			// Each pass plays a cheer about 10% of the time, and the pose is Wait 80% of the time
			// and GladMute2 20%.
			if( UnityEngine.Random.value > 0.9f ) {
				m_Decoparts.PlayCheerSE();
			}

			int random = UnityEngine.Random.Range( 0, 100 );

			played = true;

			if( random < 80 ) {
				PlayAnimeAsync( CharaAnime.Wait, 2 );
			}
			else {
				PlayAnimeAsync( CharaAnime.GladMute2, 2 );
			}

			yield return null;

			// 見る
			if( m_Decoparts != null ) {
				SetLookDirection( m_Decoparts.GetCenter() );
			}
		}

		// 中断要求されているか盛りあがりの変数が不定の状態だったら中断
		bool abort = ( RequestingAbort() || ( ! played ) );

		// サーカスがある場合は盛りあがる
		if( ( m_Decoparts != null ) && ( ! abort ) ) {
			// A watch loop that never ran counts as an abort; otherwise the cat cheers, leaves and
			// records LastUseDecopartsTime, and failing that it leaves angry 70% of the time.
			m_Decoparts.PlayCheerSE();

			PlayAnimeAsync( CharaAnime.Glad );
			yield return null;

			SetLookDirection( exitPosition );

			GotoRunningLinerNoNormalize(
				exitPosition,
				false,
				speed:1f );

			yield return null;

			character.LastUseDecopartsTime = GameController.GetNowTime();
		}
		// 最後を見ていないとき、ときどき怒って帰る
		else if( UnityEngine.Random.Range( 0, 100 ) < 70 ) {
			PlayAnimeAsync( CharaAnime.Angry );

			yield return null;

			SetLookDirection( exitPosition );

			GotoRunningLinerNoNormalize(
				exitPosition,
				false,
				speed:1f );

			yield return null;
		}

		// ステート終了
		QuitCurrentState();
		yield return null;
	}
}
