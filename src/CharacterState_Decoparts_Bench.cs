/*
 * Moves a character from the bench's entryPoint toward actionPoint and performs one of three
 * actions chosen by routineParam.actionType: sit down, dive onto the bench, or dive and then
 * sleep. Each branch ends at actionPoint. A shared tail then slides the character back to
 * middlePosition over situpTime and walks it to entryPoint. routineParam is kept as a field so
 * that OnFinished can pass its useFlag to Bench.Finish.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using nyanya;

/// <summary>
/// ベンチ
/// </summary>
public class CharacterState_Decoparts_Bench : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_Bench(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Bench) { }

	public override void OnFinished()
	{
		base.OnFinished();

		if (decoparts != null && routineParam != null)
			((Bench)decoparts).Finish(routineParam.useFlag);
	}
	Bench.RoutineParam routineParam;
	bool backToSleeping;

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (Bench.RoutineParam)param_;

		Vector3 basePosition = decoparts.transform.localPosition;
		Bench bench = decoparts.GetComponent<Bench>();
		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 toPosition = basePosition + routineParam.actionPoint;
		// actionStartTiming is the fraction of the entry-to-action line at which the action
		// begins; for example, 0.5 starts it halfway.
		Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, routineParam.actionStartTiming);

		KeepGotoNoNormalize(middlePosition);
		yield return null;

		if (routineParam.actionType == Bench.ActionType.Sit)
		{
			// Facing is LEFT_BACK when the action point has a larger x than the entry point, and
			// RIGHT_BACK otherwise.
			Character.DIRECTION sitDirection = (fromPosition.x < toPosition.x) ? Character.DIRECTION.LEFT_BACK : Character.DIRECTION.RIGHT_BACK;
			character.Direction = sitDirection;
			animeManager.Play(CharaAnime.Sitdown);

			float t = 0.0f;
			float time = routineParam.actionTime;
			while (t < time)
			{
				t += Time.deltaTime;
				SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
				yield return null;
			}

			animeManager.PlayLoop(CharaAnime.Sit);
			SetPosition(toPosition);

			WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
			yield return null;
		}
		else if (routineParam.actionType == Bench.ActionType.Dive)
		{
			SetLookDirection(toPosition);
			// The jump arc's control point is the midpoint raised by JumpVector times
			// diveJumpHeight.
			Bezier2 bezier = new Bezier2(middlePosition, (toPosition + middlePosition) * 0.5f + Character.JumpVector * routineParam.diveJumpHeight, toPosition);

			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;

			animeManager.Play(CharaAnime.Jump2);

			float t = 0.0f;
			float time = routineParam.actionTime;

			bool switchAnime = false;
			while (t < time)
			{
				t += Time.deltaTime;
				// The fraction is clamped so that the Bezier is never sampled past its end on the
				// last frame.
				float value = Mathf.Clamp01(t / time);

				//ベンチにぶつかったら
				if (!switchAnime && value > routineParam.action2StartTiming)
				{
					// Switches to the Dive pose once, on the first frame past action2StartTiming.
					animeManager.Play(CharaAnime.Dive);
					switchAnime = true;
				}
				SetPosition(bezier.GetPointAtTime(value));
				yield return null;
			}

			if (bench != null)
				bench.EmmitDustParticle();

			// After a dive, the stand-up slide ends at entryPoint plus diveLandingOffset instead
			// of at the original middle point.
			middlePosition = fromPosition + routineParam.diveLandingOffset;

			SetPosition(toPosition);

			WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
			yield return null;
		}
		else if (routineParam.actionType == Bench.ActionType.DiveWithSleep)
		{
			SetLookDirection(toPosition);
			Bezier2 bezier = new Bezier2(middlePosition, (toPosition + middlePosition) * 0.5f + Character.JumpVector * routineParam.diveJumpHeight, toPosition);

			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;

			animeManager.Play(CharaAnime.Jump2);

			float t = 0.0f;
			float time = routineParam.actionTime;

			bool switchAnime = false;
			while (t < time)
			{
				t += Time.deltaTime;
				float value = Mathf.Clamp01(t / time);

				//ベンチにぶつかったら
				if (!switchAnime && value > routineParam.action2StartTiming)
				{
					switchAnime = true;
				}
				SetPosition(bezier.GetPointAtTime(value));
				yield return null;
			}

			if (bench != null)
				bench.EmmitDustParticle();

			middlePosition = fromPosition + routineParam.diveLandingOffset;

			PlayAnimeAsync(CharaAnime.SleepBegin);
			yield return null;

			// Sleep repeats only while backToSleeping is true after a pass. It is cleared before
			// each pass and read by the sleep call through the lambda, and an abort request ends
			// the loop.
			do
			{
				backToSleeping = false;
				PlaySleepingAnimeWithRequestingAbort(UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime), () => backToSleeping);
				yield return null;
			}
			while (backToSleeping && !RequestingAbort());

			PlayAnimeAsync(CharaAnime.SleepEnd);
			yield return null;
		}

		// Shared tail for all branches: face the entry side and play Situp while sliding back from
		// actionPoint.
		SetLookDirectionLR(fromPosition, false);
		animeManager.Play(CharaAnime.Situp);

		float timer = 0.0f;
		float sit_time = routineParam.situpTime;
		while (timer < sit_time)
		{
			timer += Time.deltaTime;
			SetPosition(Vector3.Lerp(toPosition, middlePosition, timer / sit_time));
			yield return null;
		}

		SetPosition(middlePosition);
		GotoWalkLinerNoNormalize(fromPosition);
		yield return null;
	}
}
