/*
 * Plays the rain-cloud act of a CloudRain decoration. The character runs to the pour point and
 * turns to the cloud, starts the rain, then reacts with surprise, at a chance of surprisePercent,
 * or with joy. It repeats random motions for a random stretch between minActionTime and
 * maxActionTime, then slows the rain, walks back to the entry point and stops the particles.
 * OnDecopartsMoving puts the character back at the entry point and stops the rain before the base
 * move.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 【 クラウドライン（晴れ雨や歌う）】
/// </summary>
public class CharacterState_Decoparts_CloudRain : CharacterState_DecopartsBase
{
	/// <summary>
	/// Set in DecopartsRoutine. Until then, OnFinished and OnDecopartsMoving skip the parts that
	/// need it.
	/// </summary>
	private CloudRain.RoutineParam m_Param;

	public CharacterState_Decoparts_CloudRain(
		Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_CloudRain)
	{
	}

	/// <summary>
	/// Releases the decoration through Finish with the mask from the routine parameter.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();

		if( decoparts != null && m_Param != null ) {
			((CloudRain)decoparts).Finish(m_Param.useMask);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// The entry point is relative to the decoration, so the character is placed again relative
		// to the decoration's current position.
		if( m_Param != null && decoparts != null ) {
			Vector3 basePosition = decoparts.transform.localPosition;
			SetPosition(basePosition + m_Param.entryPoint);
		}

		if( decoparts != null ) {
			((CloudRain)decoparts).StopParticle();
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);
		
		yield return null;
	}
	
	// Decoparts
	protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
	{
		m_Param = (CloudRain.RoutineParam)_param;

		// The entry and pour points are both offsets from the decoration's local position.
		Vector3 decopartsPos = decoparts.transform.localPosition;
		Vector3 entryPos = decopartsPos + m_Param.entryPoint;
		Vector3 pourPos = decopartsPos + m_Param.pourPoint;

		var cloudRain = (CloudRain)decoparts;
		
		character.SetFront();
		// Picks left or right by the decoration's x while the character faces front on the run to
		// the pour point.
		SetLookDirectionLR(decopartsPos);
		GotoRunningLiner(pourPos, false, true);
		yield return null;
		
		// Turns its back to the audience, toward the cloud, before the rain starts.
		character.SetBack();
		animeManager.PlayLoop(CharaAnime.Wait, false);
		yield return null;
		
		WaitForSecond(0.5f);
		yield return null;
		
		cloudRain.StartParticle();

		WaitForSecond(0.5f);
		yield return null;
		
		// 　雨が降りすっごく驚く、など
		if (UnityEngine.Random.Range(0, 100) < m_Param.surprisePercent) {
			// Random.Range(0, 100) gives 0 to 99, so surprisePercent 30 means a 30% chance. Values
			// of 100 or more always surprise, and 0 or less never do.
			character.SetFront();
			if (UnityEngine.Random.Range(0, 2) == 1) {
				character.SetLeft();
			} else {
				character.SetRight();
			}

			animeManager.PlayLoop( CharaAnime.Surprise, false );
			yield return null;
			
			animeManager.PlayLoop( CharaAnime.Wait, false );
			yield return null;
			
			character.SetFront();

			WaitForSecond(1);
			yield return null;

		} else {
			character.SetFront();
			if (UnityEngine.Random.Range(0, 2) == 1) {
				character.SetLeft();
			} else {
				character.SetRight();
			}
			
			WaitForSecond(1);
			yield return null;

			PlayAnimeAsync( CharaAnime.Glad, 2 );
			yield return null;
		}

		// Both branches end in the Wait loop before the random motions.
		animeManager.PlayLoop( CharaAnime.Wait, false );
		
		// ランダムでモーションを繰り返し
		float diffTime = 0;
		// Float Random.Range can return either bound, so the stretch runs from minActionTime to
		// maxActionTime.
		float actionTime = UnityEngine.Random.Range(m_Param.minActionTime, m_Param.maxActionTime);
		
		character.SetFront();
		if (UnityEngine.Random.Range(0, 2) == 1) {
			character.SetLeft();
		} else {
			character.SetRight();
		}
		
		
		// The stretch can run past actionTime by up to one wait. For example, with actionTime 10
		// and waits of 3, 4 and 5, diffTime reaches 7 and then 12, so the loop stops after the
		// third wait.
		while (diffTime <= actionTime)
		{
			float startTime = Time.time;
			
			// 0 to 32 plays Surprise, 33 to 65 FarmCare and 66 to 99 Glad, giving 33, 33 and 34
			// out of 100.
			int rand = UnityEngine.Random.Range(0, 100);
			
			if (rand < 33) {
				animeManager.PlayLoop( CharaAnime.Surprise, false );
			}

			else if (rand < 66) {
				animeManager.PlayLoop( CharaAnime.FarmCare, false );
			} 

			else {
				animeManager.PlayLoop( CharaAnime.Glad, false );
			}
			
			// Adds this frame's time before the wait.
			diffTime += Time.deltaTime;

			yield return null;
			float waitTime = UnityEngine.Random.Range(2.5f, 6.5f);

			WaitForSecond(waitTime);

			// Counts the requested wait, not the measured time.
			diffTime += waitTime;
			yield return null;
		}

		// One FarmCare motion closes the act before the rain is slowed.
		PlayAnimeAsync( CharaAnime.FarmCare, false );
		yield return null;

		// ゆっくり雨を止める
		cloudRain.SlowlyStopParticle();
		animeManager.PlayLoop( CharaAnime.Wait, false );
		WaitForSecond(1);
		yield return null;
		
		// The character walks back to the entry point while the rain fades. StopParticle then ends
		// the rain completely.
		GotoWalkLiner(entryPos);
		yield return null;

		// 雨終了
		cloudRain.StopParticle();
	}
}
