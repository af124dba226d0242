/*
 * Seats a character on a chair back. The character walks to the middle point and slides to the
 * action point over sitdownTime while Sitdown2 plays. It sits for actionTime, slides back over
 * situpTime and walks to the exit, facing the entry point throughout the sitting part. All points
 * are offsets from the chair's local position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_SchoolChairBack : CharacterState_DecopartsBase
{
	private SchoolChairBack.RoutineParam routineParam;

	public CharacterState_Decoparts_SchoolChairBack(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_SchoolChairBack)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null)
		{
			((SchoolChairBack)decoparts).Finish();
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (SchoolChairBack.RoutineParam)param_;
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 toPosition = basePosition + routineParam.actionPoint;
		Vector3 middlePosition = basePosition + routineParam.middlePoint;
		Vector3 exitPosition = basePosition + routineParam.exitPoint;
		KeepGotoNoNormalize(middlePosition);
		yield return null;
		SetLookDirection(fromPosition);
		animeManager.PlayLoop(CharaAnime.Sitdown2, false);
		float t = 0f;
		float time = routineParam.sitdownTime;
		// On the last frame t/time can go past 1, but Vector3.Lerp clamps it to 1. A time of zero
		// or less skips the slide entirely.
		while (t < time)
		{
			t += Time.deltaTime;
			SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
			yield return null;
		}
		animeManager.PlayLoop(CharaAnime.Sit2, false);
		SetLookDirection(fromPosition);
		WaitForSecondWithRequestingAbort(routineParam.actionTime);
		yield return null;
		SetLookDirection(fromPosition);
		animeManager.PlayLoop(CharaAnime.Sitdown2, false);
		t = 0f;
		time = routineParam.situpTime;
		while (t < time)
		{
			t += Time.deltaTime;
			SetPosition(Vector3.Lerp(toPosition, middlePosition, t / time));
			yield return null;
		}
		// Snaps exactly to the middle point before walking, whatever the last interpolated frame
		// left.
		SetPosition(middlePosition);
		GotoWalkLinerNoNormalize(exitPosition);
		yield return null;
	}
}
