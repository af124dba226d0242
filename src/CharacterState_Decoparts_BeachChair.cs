/*
 * Walks a character to a point partway along the chair's entry-to-sit line, slides it into the
 * chair over sitTime, and lets it sleep for a random time between minSleepTime and maxSleepTime.
 * It then reverses the slide and walks back to the entry point. playing is true only from the
 * sleep pose until the sleep animations end.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using nyanya;

/// <summary>
/// ビーチチェア
/// </summary>
public class CharacterState_Decoparts_BeachChair : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_BeachChair(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_BeachChair) { }

	public override void OnFinished()
	{
		base.OnFinished();

		if (decoparts != null)
			((BeachChair)decoparts).Finish();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		BeachChair.RoutineParam routineParam = (BeachChair.RoutineParam)param_;
		BeachChair chair = (BeachChair)decoparts;

		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 toPosition = basePosition + routineParam.sitPoint;
		// sitStartTiming sets the fraction of the way at which sitting begins; for example, 0.25
		// starts sitting a quarter of the way from entryPoint to sitPoint.
		Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, chair.sitStartTiming);

		GotoWalkLiner(middlePosition);
		yield return null;

		SetDirection(false);
		animeManager.Play(CharaAnime.Sitdown);

		float t = 0.0f;
		float time = chair.sitTime;
		while (t < time)
		{
			t += Time.deltaTime;
			// Vector3.Lerp clamps its fraction, so the last frame lands exactly on toPosition even
			// when t overshoots time.
			SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
			yield return null;
		}

		playing = true;

		SetDirection(true);
		SetPosition(basePosition + routineParam.sleepPoint);
		PlayAnimeAsync(CharaAnime.SleepChairBegin);
		yield return null;

		PlaySleepingAnimeWithRequestingAbort(UnityEngine.Random.Range(chair.minSleepTime, chair.maxSleepTime));
		yield return null;

		PlayAnimeAsync(CharaAnime.SleepChairEnd);
		yield return null;

		playing = false;

		SetDirection(false);
		animeManager.Play(CharaAnime.Situp);

		t = 0.0f;
		time = chair.sitTime;
		while (t < time)
		{
			t += Time.deltaTime;
			SetPosition(Vector3.Lerp(toPosition, middlePosition, t / time));
			yield return null;
		}

		SetPosition(middlePosition);
		GotoWalkLiner(fromPosition);
		yield return null;
	}
}
