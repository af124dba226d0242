/*
 * Moves a visiting cat, summoned by the sports track, to watch a race. It runs to an entry point,
 * walks to an action point and, while the track reports Playing and no abort is requested, cycles
 * Wait and Glad poses while turning to face the track. A satisfied exit records the time of use on
 * the character, and a failed visit may end with an angry pose.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_SportsTrackVisitor : CharacterStateBase
{
	SportsTrack m_Decoparts = null;
	SportsTrack.RoutineParam m_Params = null;

	public CharacterState_Decoparts_SportsTrackVisitor(Character chara, CharacterAnimeManager anime, object param, bool resume) :
		base(chara, anime, CharacterState.Decoparts_SportsTrackVisitor, CharacterStateType.Play)
	{
		RoutineTraits = Character.ROUTINE_TRAITS.DelayMovedState;
	}

	/// <summary>
	/// The watch loop continues only while the track exists, is still Playing and no abort has been
	/// requested.
	/// </summary>
	bool _IsContinued()
	{
		return m_Decoparts != null && m_Decoparts.Playing && ! RequestingAbort();
	}

	public override IEnumerator Routine(object param_, bool resumed)
	{
		SportsTrack.VisitorParam m_Param = param_ as SportsTrack.VisitorParam;

		m_Decoparts = m_Param.m_Instance;

		// All points are offsets from the track's local position.
		Vector3 basePosition = m_Decoparts.transform.localPosition;

		Vector3 entryPosition = basePosition + m_Param.m_Offset;
		Vector3 actionPosition = basePosition + m_Param.m_ActionPoint;
		Vector3 exitPosition = basePosition + m_Param.m_ExitPoint;

		GotoRunning(m_Decoparts.GetComponent<ObjectManager>(), m_Param.m_Offset, false);
		yield return null;

		//道なりにいって相方を探す演出
		character.Direction = entryPosition.x > actionPosition.x ? Character.DIRECTION.FRONT_LEFT : Character.DIRECTION.FRONT_RIGHT;
		// Faces front-left or front-right toward the action point before walking there.
		KeepGotoNoNormalize(actionPosition);
		yield return null;

		//遊ぶ相方を見つけた瞬間にAbortされた
		if( m_Decoparts == null )
		{
			PlayAnimeAsync(CharaAnime.Angry, false);
			yield return null;

			QuitCurrentState();
			yield return null;
		}

		// played records whether the watch loop ran at least once. A visit whose race was already
		// over counts as failed.
		bool played = false;
		//相対を見つけて遊んでいる瞬間
		while( _IsContinued() )
		{
			int random = Random.Range( 0, 100 );

			played = true;

			// 80 out of 100 draws give Wait and the rest give Glad.
			if( random < 80 )
			{	// Wait
				PlayAnimeAsync(CharaAnime.Wait, 2, false);
			}
			else
			{	// Glad
				PlayAnimeAsync(CharaAnime.Glad, 2, false);
			}

			yield return null;

			//相方に振り返る
			if( m_Decoparts != null )
			{
				SetLookDirection( m_Decoparts.GetCenter() );
			}
		}

		//もしも相方が満足感を持たずにexitした
		bool abort = RequestingAbort() || played == false;

		// A satisfied exit happens only when no abort was requested and the cat actually watched.
		// Only that path sets LastUseDecopartsTime.
		if( m_Decoparts != null && ! abort )
		{
			//相方が満足してexitした
			PlayAnimeAsync(CharaAnime.Glad, false);

			yield return null;

			SetLookDirection( exitPosition );
			KeepGotoNoNormalize( exitPosition );

			yield return null;

			//今日はもう完全に満足した
			character.LastUseDecopartsTime = GameController.GetNowTime();
		}
		else
		{
			//もしも相方がいなくなっていたら7割の確率で機嫌が悪い
			if( Random.Range( 0, 100 ) < 70 )
			{	// 怒る
				PlayAnimeAsync(CharaAnime.Angry, false);

				yield return null;

				SetLookDirection( exitPosition );
				KeepGotoNoNormalize( exitPosition );

				yield return null;
			}
		}

		// On the other 30% of failures the cat quits in place without walking to the exit.
		QuitCurrentState();
		yield return null;
	}
}
