/*
 * Runs a character through one of three routines at a statue decoration, chosen by
 * routineParam.actionType. SitAround moves from the entry point to a middle point, slides onto a
 * seat, and marks the seat in usePointsFlag. Seats 0 and 2 together trigger the left animation,
 * and seats 1 and 3 together trigger the right one. Running jumps onto a ring of points, runs one
 * to three laps in a random direction, then triggers the center animation. Any other action type
 * walks to the middle point and back. OnFinished clears this character's seat flag, so an
 * interrupted sit does not leave the seat marked.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_ValentineDrarivanStatue : CharacterState_DecopartsBase
{
	private ValentineDrarivanStatue drarivanStatue;

	private ValentineDrarivanStatue.RoutineParam routineParam;

	public CharacterState_Decoparts_ValentineDrarivanStatue(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_ValentineDrarivanStatue)
	{
	}

	public override void OnFinished()
	{
		// Restores the shadow before the base cleanup. Finish only runs if DecopartsRoutine has
		// already stored routineParam.
		RestoreShadow();
		base.OnFinished();
		if (decoparts != null && routineParam != null)
		{
			((ValentineDrarivanStatue)decoparts).Finish(routineParam.useFlag);
			drarivanStatue.usePointsFlag[routineParam.index] = false;
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if (decoparts != null)
		{
			// Resets the decoration's scale and rotation before the base move handling runs.
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (ValentineDrarivanStatue.RoutineParam)param_;
		// drarivanStatue stays null until this line, so OnFinished relies on routineParam being
		// set only on the line above.
		drarivanStatue = decoparts.GetComponent<ValentineDrarivanStatue>();
		Vector3 fromPosition = routineParam.entryPoint;
		Vector3 toPosition = routineParam.actionPoint;
		Vector3 middlePosition = routineParam.middlePoint;
		KeepGotoNoNormalize(fromPosition);
		yield return null;
		playing = true;
		if (routineParam.actionType == ValentineDrarivanStatue.ActionType.SitAround)
		{
			KeepGotoNoNormalize(middlePosition);
			yield return null;
			// The x test picks Back when the seat is to the right. The y test uses a 0.3 margin
			// and picks Left when the entry is not below the seat's y plus 0.3.
			Character.DIRECTION sitDirection = ((fromPosition.x < toPosition.x) ? Character.DIRECTION.Back : Character.DIRECTION.BackRight) | ((!(fromPosition.y < toPosition.y + 0.3f)) ? Character.DIRECTION.Left : Character.DIRECTION.Back);
			character.Direction = sitDirection;
			animeManager.Play(CharaAnime.Sitdown2);
			float timer = 0f;
			float actionLifeTime = routineParam.actionTime;
			while (timer < actionLifeTime)
			{
				timer += Time.deltaTime;
				// Vector3.Lerp clamps t to the range 0 to 1, so overshooting on the last frame
				// stays at the seat. The position is then snapped exactly to the seat. If
				// actionTime is 0, the loop is skipped.
				SetPosition(Vector3.Lerp(middlePosition, toPosition, timer / actionLifeTime));
				yield return null;
			}
			animeManager.PlayLoop(CharaAnime.Sit2);
			SetPosition(toPosition);
			// Set only once the character is seated, so both checks below require both seats of a
			// pair to be occupied at the same moment.
			drarivanStatue.usePointsFlag[routineParam.index] = true;
			if (routineParam.index == 0 || routineParam.index == 2)
			{
				if (drarivanStatue.usePointsFlag[0] && drarivanStatue.usePointsFlag[2])
				{
					drarivanStatue.PlayAnimLeft();
				}
			}
			if (routineParam.index == 1 || routineParam.index == 3)
			{
				if (drarivanStatue.usePointsFlag[1] && drarivanStatue.usePointsFlag[3])
				{
					drarivanStatue.PlayAnimRight();
				}
			}
			// The float Random.Range can return either bound, so the sit lasts from minSitTime to
			// maxSitTime seconds, inclusive.
			WaitForSecondWithRequestingAbort(Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
			yield return null;
			// Cleared before standing up, so the pair animation cannot be triggered again by this
			// seat while the character leaves.
			drarivanStatue.usePointsFlag[routineParam.index] = false;
			SetLookDirection(fromPosition);
			animeManager.Play(CharaAnime.Situp2);
			timer = 0f;
			// The slide off the seat takes actionStartTiming seconds, not actionTime.
			actionLifeTime = routineParam.actionStartTiming;
			while (timer < actionLifeTime)
			{
				timer += Time.deltaTime;
				SetPosition(Vector3.Lerp(toPosition, middlePosition, timer / actionLifeTime));
				yield return null;
			}
			SetPosition(middlePosition);
			playing = false;
			GotoWalkLinerNoNormalize(fromPosition);
			yield return null;
			yield break;
		}
		if (routineParam.actionType == ValentineDrarivanStatue.ActionType.Running)
		{
			character.SetBack();
			PlayJumpMotionAsync(routineParam.runningPoints[0]);
			yield return null;
			// Values 0 to 50 out of 0 to 99 run forward, which is 51% of cases. Both directions
			// run 1 to 3 laps, because the int upper bound is excluded.
			if (Random.Range(0, 100) <= 50)
			{
				int loopCount = Random.Range(1, 4);
				for (int loop = 0; loop < loopCount; loop++)
				{
					for (int i = 0; i < routineParam.runningPoints.Length; i++)
					{
						// Starts at the next point and wraps around. With 4 points the visit order
						// is 1, 2, 3, 0, so each lap ends back on point 0.
						int index = (i + 1) % routineParam.runningPoints.Length;
						GotoRunningLiner(routineParam.runningPoints[index]);
						yield return null;
					}
				}
			}
			else
			{
				int loopCount2 = Random.Range(1, 4);
				for (int loop2 = 0; loop2 < loopCount2; loop2++)
				{
					for (int j = 0; j < routineParam.runningPoints.Length; j++)
					{
						// Counts down from the last point. With 4 points the order is 3, 2, 1, 0.
						int reverseIndex = routineParam.runningPoints.Length - (j + 1);
						if (reverseIndex < 0)
						{
							reverseIndex = routineParam.runningPoints.Length + reverseIndex;
						}
						GotoRunningLiner(routineParam.runningPoints[reverseIndex]);
						yield return null;
					}
				}
			}
			drarivanStatue.PlayAnimCenter();
			PlayAnimeAsync(CharaAnime.Glad);
			yield return null;
			PlayJumpMotionAsync(middlePosition);
			yield return null;
			GotoWalkLinerNoNormalize(fromPosition);
			yield return null;
		}
		else
		{
			GotoWalkLinerNoNormalize(middlePosition);
			yield return null;
			GotoWalkLinerNoNormalize(fromPosition);
			yield return null;
		}
	}

	/// <summary>
	/// Makes two copies of the effect, parents them to the decoration, places them 0.5 to the left
	/// and right of the given position, and plays the Ripple sound.
	/// </summary>
	private void InstantiateRippleBesideDrarivan(GameObject rippleeffect, Vector3 drarivanPosition)
	{
		GameObject ripple1 = Object.Instantiate(rippleeffect);
		GameObject ripple2 = Object.Instantiate(rippleeffect);
		GameObjectExtension.SetParent(ripple1, decoparts.transform);
		GameObjectExtension.SetParent(ripple2, decoparts.transform);
		ripple1.transform.position = drarivanPosition + new Vector3(-0.5f, 0f, 0f);
		ripple2.transform.position = drarivanPosition + new Vector3(0.5f, 0f, 0f);
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple);
	}
}
