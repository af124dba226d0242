/*
 * Takes a character through sitting on a slot of the decoration chosen by index: it walks to the
 * slot's jump point, jumps to the sit start point, half-sits, sits for a random time, stands and
 * jumps back to the entry point. The slot is given back with Finish(index) when the state ends or
 * the part is moved.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_CryObjet : CharacterState_DecopartsBase
	{
		private CryObjet m_Decoparts;
		private CryObjet.RoutineParam m_Param;

		// 取得直後に呼ばれます。
		public CharacterState_Decoparts_CryObjet (Character chara, CharacterAnimeManager anime, System.Object param, bool resume) : base ( chara, anime, CharacterState.Decoparts_CryObjet )
			{
			}

		// StateDataBufにデータのコピーが行われる直前に呼ばれます。
		public override void OnFinished() 
			{
			if ( m_Decoparts != null && m_Param != null )
				{
				m_Decoparts.Finish( m_Param.index );
				}
			RestoreShadow();
			base.OnFinished ();
			}

		protected override IEnumerator OnDecopartsMoving()
			{
			if ( m_Decoparts != null && m_Param != null )
				{
				m_Decoparts.Finish( m_Param.index );
				}
			RestoreShadow();
			return base.OnDecopartsMoving ();
			}

		protected override IEnumerator DecopartsRoutine( System.Object param_, bool resumed ) 
			{
			m_Param = (CryObjet.RoutineParam)param_;
			m_Decoparts = (CryObjet)decoparts;
			int index = m_Param.index;

			// ポイントへ移動
			KeepGotoNoNormalize( m_Decoparts.GetJumpPoint( index ) );
			yield return null;

			// ジャンプして着地地点に向いて移動開始
			SetLookDirection( m_Decoparts.GetJumpLookPoint() );
			PlayJumpMotionAsync ( m_Decoparts.GetSitStartPoint( index ), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
			yield return null;

			// 移動が終わったらハーフシットアニメに変更
			animeManager.PlayLoop ( CharaAnime.HalfSitting, false );
			yield return null;
			
			// Half-sitting lasts two halfSittingTime waits, the second after turning toward the
			// sit look point.
			WaitForSecond( m_Decoparts.halfSittingTime );
			yield return null;

			// ハーフシットアニメが終わったら座る側を向いて待機
			SetLookDirection( m_Decoparts.GetSitLookPoint() );
			WaitForSecond( m_Decoparts.halfSittingTime );
			yield return null;

			// 座るポイントに重ねて移動
			PlayAnimeAndMoveAsync ( CharaAnime.Sitdown, m_Decoparts.GetSitEndPoint( index ), animeManager.GetAnimeLength ( CharaAnime.Sitdown ) );
			yield return null;
			animeManager.PlayLoop ( CharaAnime.Sit, false );
			
			// The sit lasts a random time between minSitTime and maxSitTime and uses the abortable
			// wait.
			WaitForSecondWithRequestingAbort ( UnityEngine.Random.Range ( m_Decoparts.minSitTime, m_Decoparts.maxSitTime ) );
			yield return null;
			
			PlayAnimeAndMoveAsync ( CharaAnime.Situp, m_Decoparts.GetSitStartPoint ( index ), animeManager.GetAnimeLength ( CharaAnime.Situp ) );
			yield return null;

			SetLookDirection( m_Decoparts.GetEntryPoint( index ) );
			PlayJumpMotionAsync ( m_Decoparts.GetEntryPoint( index ), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
			yield return null;
		}
	}
