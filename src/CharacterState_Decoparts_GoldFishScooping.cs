/*
 * Walks a character to a point between the goldfish part's entry and action offsets, then either
 * sits and slides onto the action point or scoops there several times, and finally walks back to
 * the entry point. The cast parameter is kept in a field so OnFinished can hand its useFlag to the
 * part's Finish.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_GoldFishScooping : CharacterState_DecopartsBase
{
	private GoldFishScooping.RoutineParam routineParam;

	public CharacterState_Decoparts_GoldFishScooping(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_GoldFishScooping)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null && routineParam != null)
		{
			((GoldFishScooping)decoparts).Finish(routineParam.useFlag);
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (GoldFishScooping.RoutineParam)param_;
		Vector3 basePosition = decoparts.transform.localPosition;
		GoldFishScooping deco = decoparts.GetComponent<GoldFishScooping>();
		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 toPosition = basePosition + routineParam.actionPoint;
		// actionStartTiming is the lerp factor, e.g. 0.5 puts the start point halfway between
		// entry and action points.
		Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, routineParam.actionStartTiming);
		KeepGotoNoNormalize(middlePosition);
		yield return null;
		if (routineParam.actionType == GoldFishScooping.ActionType.Sit)
		{
			// Faces left when coming from the right or from the same x, e.g. entry x 2 and action
			// x 0 gives LEFT, combined with the FRONT flag.
			Character.DIRECTION sitDirection = ((fromPosition.x >= toPosition.x) ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT) | Character.DIRECTION.FRONT;
			character.Direction = sitDirection;
			animeManager.Play(CharaAnime.Sitdown, null);
			float elapsed = 0f;
			float period = routineParam.actionTime;
			// Lerp clamps its factor at 1, so the last step lands on toPosition; a period of zero
			// skips the loop.
			while (elapsed < period)
			{
				elapsed += Time.deltaTime;
				SetPosition(Vector3.Lerp(middlePosition, toPosition, elapsed / period));
				yield return null;
			}
			animeManager.PlayLoop(CharaAnime.Sit2, false);
			SetPosition(toPosition);
			// Scaled by ten, so min 1 and max 2 waits between 10 and 20, unlike the unscaled
			// scooping waits.
			WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime) * 10f);
			yield return null;
			SetLookDirectionLR(fromPosition);
			animeManager.Play(CharaAnime.Situp, null);
			elapsed = 0f;
			period = routineParam.situpTime;
			while (elapsed < period)
			{
				elapsed += Time.deltaTime;
				SetPosition(Vector3.Lerp(toPosition, middlePosition, elapsed / period));
				yield return null;
			}
			SetPosition(middlePosition);
		}
		else if (routineParam.actionType == GoldFishScooping.ActionType.Scooping)
		{
			Character.DIRECTION sitDirection = ((fromPosition.x >= toPosition.x) ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT) | Character.DIRECTION.BACK;
			character.Direction = sitDirection;
			// Integer Random.Range excludes its upper bound, so 3 to 6 rounds; each round scoops
			// at the action point with 60 percent chance, otherwise crouches where it stands.
			int actionCount = UnityEngine.Random.Range(3, 7);
			for (int count = 0; count < actionCount; count++)
			{
				if (UnityEngine.Random.Range(0, 100) < 60)
				{
					animeManager.PlayLoop(CharaAnime.Scooping, false);
					SetPosition(toPosition);
					WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
					yield return null;
				}
				else
				{
					animeManager.PlayLoop(CharaAnime.Crouch, false);
					WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
					yield return null;
				}
			}
			SetLookDirectionLR(fromPosition);
			if (UnityEngine.Random.Range(0, 100) < 60)
			{
				PlayAnimeAsync(CharaAnime.Heartbroken, 5, false);
				yield return null;
			}
			else
			{
				PlayAnimeAsync(CharaAnime.FarmCare, false);
				yield return null;
			}
		}
		GotoWalkLinerNoNormalize(fromPosition, null);
		yield return null;
	}
}
