/*
 * Takes a character to a common decoration: it runs along the given move points, watches the view
 * position for a while, then walks to the end point. Finishing the state or moving the part gives
 * its slot back with Finish(index).
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_CommonPleasure : CharacterState_DecopartsBase
	{
		protected CommonDeco.RoutineParam m_param;
		protected CommonDeco m_deco;
		public CharacterState_Decoparts_CommonPleasure( Character chara, CharacterAnimeManager anime, System.Object param, bool resume ) : base ( chara, anime, CharacterState.Decoparts_CommonPleasure )
			{
			}
		public override void	OnFinished()
			{
			RestoreShadow();
			base.OnFinished();
			SetRotate( 0.0f );
			if ( m_deco != null && m_param != null )
				{
				m_deco.Finish( m_param.index );
				}
			}

		protected override IEnumerator OnDecopartsMoving()
		{
			RestoreShadow();
			SetRotate( 0.0f );
			animeManager.SetActiveShadow( true );
			if ( m_deco != null && m_param != null )
				{
				m_deco.Finish( m_param.index );
				}
			return base.OnDecopartsMoving();
		}
		
		protected override IEnumerator DecopartsRoutine ( System.Object param_, bool resumed )
			{
			CommonDeco.RoutineParam		param		= (CommonDeco.RoutineParam)param_;

			m_deco = (CommonDeco)decoparts;
			m_param = param;

			GotoRunningLinerNoNormalize( param.movePoints, false );
			yield return null;

			SetLookDirection( param.viewPos );
			PlayLoop ( CharaAnime.Wait );
			RunAsyncAndBlockedResume(WaitView());
			yield return null;

			GotoWalkLinerNoNormalize ( param.endPoint );
			yield return null;
			}

		private IEnumerator WaitView()
			{
			// Rounds count down by one from waitTime while it stays at or above zero, so 3 gives
			// four rounds and 2.5 gives three. Each round has a 30% chance of a cheer, and
			// otherwise waits one abortable second.
			for ( float timer = m_param.waitTime; timer >= 0; timer-- )
				{
				int		n	= Random.Range ( 0, 100 );
				if ( n < 30 )
					{
					PlayAnimeAsync( CharaAnime.GladMute2, 2, false );
					yield return null;
					}
				else
					{
					PlayLoop ( CharaAnime.Wait );
					WaitForSecondWithRequestingAbort ( 1.0f );
					yield return null;
					}
				}
			}
	}
