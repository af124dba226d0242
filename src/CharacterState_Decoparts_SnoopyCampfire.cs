/*
 * Runs a character's visit to a campfire deco part. It walks in via the middle point to the action
 * point, plays one of three activities chosen by routineParam.actionType, then walks back via the
 * middle point to the entry point. The playing flag is true only between arrival and departure.
 * OnFinished and OnDecopartsMoving both pass routineParam.useFlag to the part's Finish once the
 * routine has stored its param.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_SnoopyCampfire : CharacterState_DecopartsBase
{	
	/// <summary>
	/// Set from the part's component when the routine starts, and supplies SURPRISE_PERCENT and
	/// WAIT_PERCENT.
	/// </summary>
	SnoopyCampfire SnoopyCampfire;
	
	SnoopyCampfire.RoutineParam routineParam = null;
	
	public CharacterState_Decoparts_SnoopyCampfire(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_SnoopyCampfire)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();		

		if (decoparts != null && routineParam != null)
		{
			((SnoopyCampfire)decoparts).Finish(routineParam.useFlag);
		}		
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);	
			
			if(routineParam != null)
				((SnoopyCampfire)decoparts).Finish(routineParam.useFlag);
		}
		
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (SnoopyCampfire.RoutineParam)param_;
		
        this.SnoopyCampfire = decoparts.GetComponent<SnoopyCampfire>();
			
		// These points are used as given, without adding the part's position.
		Vector3 fromPosition = routineParam.entryPoint;
		Vector3 toPosition   = routineParam.actionPoint;
		Vector3 middlePosition = routineParam.middlePoint;
		
		KeepGotoNoNormalize(middlePosition);		
		yield return null;

		KeepGotoNoNormalize(toPosition);		
		yield return null;
        playing = true;
        // Calls SetRight when the entry point's x is greater than the character's current world x,
        // and SetLeft otherwise.
        if (fromPosition.x > character.transform.position.x) {
            character.SetRight();
        } else {
            character.SetLeft();
        }
        

		if (routineParam.actionType == SnoopyCampfire.ActionType.SitAround)
		{
			// Random.Range(0, 99) returns 0 to 98, so this branch is taken for 50 of 99 values,
			// about 50.5%.
			if (Random.Range(0, 99) < 50)
			{
				animeManager.PlayLoop(CharaAnime.Crouch);

				// The bound is drawn again on each check, so the stay ends on the first frame
				// whose elapsed time exceeds a fresh draw between minSitTime and maxSitTime.
				// RequestingAbort ends it early.
				for (float t = 0.0f; t < Random.Range(routineParam.minSitTime, routineParam.maxSitTime); t += Time.deltaTime) {
					if (RequestingAbort()) {
						break;
					}
					
					yield return null;
				}
			}
			else
			{
				animeManager.PlayLoop(CharaAnime.Wait);

				bool surprised = false;

				for (float t = 0.0f; t < Random.Range(routineParam.minSitTime, routineParam.maxSitTime); t += Time.deltaTime) {
					if (RequestingAbort()) {
						break;
					}
					
					// The surprise fires at most once per stay. On a given frame it needs a roll
					// below SURPRISE_PERCENT and an elapsed time past a random fraction of a
					// random sit time. For example, a sit time of 10 with a fraction of 0.3 needs
					// t above 3.
					if (Random.Range(0, 99) < this.SnoopyCampfire.SURPRISE_PERCENT && Random.Range(routineParam.minSitTime, routineParam.maxSitTime) * Random.Range(0f, 1f) < t && !surprised)
					{
						PlayAnimeAsync(CharaAnime.SurpriseMute);
						surprised = true;
						
						yield return null;
						
						animeManager.PlayLoop(CharaAnime.Wait);
					}
					
					yield return null;
				}
			}
		}
		else if (routineParam.actionType == SnoopyCampfire.ActionType.Cooking)
		{
			animeManager.PlayLoop(CharaAnime.Facility_BBQGRILL);
			
			// Plays the grill loop for 1 to 4 whole animation lengths, since the int overload of
			// Random.Range excludes 5.
			float maxPlayTime = animeManager.GetAnimeLength(CharaAnime.Facility_BBQGRILL) * Random.Range(1, 5);
			
			for (float t = 0.0f; t < maxPlayTime; t += Time.deltaTime) {
				if (RequestingAbort()) {
					break;
				}
				
				yield return null;
			}
		}
		else if (routineParam.actionType == SnoopyCampfire.ActionType.Waiting)
		{
			// With the WAIT_PERCENT roll the character either crouches or sleeps for a sit time.
			// Otherwise it plays the sing animation six times in a row.
			if (Random.Range(0, 99) < this.SnoopyCampfire.WAIT_PERCENT)
			{
				if (Random.Range(0, 99) < 50) {
					animeManager.PlayLoop(CharaAnime.Crouch);

					for (float t = 0.0f; t < Random.Range(routineParam.minSitTime, routineParam.maxSitTime); t += Time.deltaTime) {
						if (RequestingAbort()) {
							break;
						}
						
						yield return null;
					}
				}
				else
				{
					// The looping sleep pose is bracketed by the begin and end animations.
					PlayAnimeAsync(CharaAnime.SleepBegin);
					yield return null;

					
					animeManager.PlayLoop(CharaAnime.Sleeping);

					for (float t = 0.0f; t < Random.Range(routineParam.minSitTime, routineParam.maxSitTime); t += Time.deltaTime) {
						if (RequestingAbort()) {
							break;
						}
						
						yield return null;
					}
					
					PlayAnimeAsync(CharaAnime.SleepEnd);
					yield return null;
				}
			}
			else
			{
				for (int i=0; i<6; i++)
				{
					PlayAnimeAsync(CharaAnime.Sing);
					yield return null;
				}
			}
		}

        playing = false;
		KeepGotoNoNormalize(middlePosition);		
		yield return null;

		KeepGotoNoNormalize(fromPosition);		
		yield return null;		
	}	
}
