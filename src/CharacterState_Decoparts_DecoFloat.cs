/*
 * Drives a character through one use of a DecoFloat decoration, chosen by the action type in its
 * routine parameters. Pull jumps onto the float and plays pulling loops, Cheer walks beside it and
 * cheers, and Jump jumps on, sits down and gets up. Positions are the decoration's local position
 * plus the parameter offsets, and after the action the character returns to the entry point in the
 * manner that matches the action. OnFinished and OnDecopartsMoving turn the shadow back on, since
 * Pull turns it off while jumping, and pass useFlag to DecoFloat.Finish.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using System;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_DecoFloat : CharacterState_DecopartsBase
{
	private DecoFloat.RoutineParam routineParam;

	//------------------------------------------------------------------------------
	public CharacterState_Decoparts_DecoFloat(Character chara, CharacterAnimeManager anime, object param, bool resume)
	:base(chara, anime, CharacterState.Decoparts_DecoFloat)
	{
	}

	//------------------------------------------------------------------------------
	public override void OnFinished()
	{
		base.OnFinished();
		animeManager.SetActiveShadow(true);
		RestoreShadow();

		// routineParam is null until DecopartsRoutine has stored it, so Finish is skipped for a
		// routine that never started.
		if (decoparts != null && routineParam != null)
		{
			(decoparts as DecoFloat).Finish(routineParam.useFlag);
		}
	}

	//------------------------------------------------------------------------------
	protected override IEnumerator OnDecopartsMoving()
	{
		animeManager.SetActiveShadow(true);
		RestoreShadow();
		if(decoparts != null && routineParam != null)
		{
			(decoparts as DecoFloat).Finish(routineParam.useFlag);
		}
		return base.OnDecopartsMoving();
	}

	//------------------------------------------------------------------------------
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		// 時間がないので直値計算
		routineParam = param_ as DecoFloat.RoutineParam;
		var basePosition = decoparts.transform.localPosition;
		var deco = decoparts.GetComponent<DecoFloat>();
		// fromPosition is where the character starts and returns to, and toPosition is where it
		// acts; e.g. base (2,0,0) with actionPoint (0,0,1) gives (2,0,1).
		var fromPosition = basePosition + routineParam.entryPoint;
		var toPosition = basePosition + routineParam.actionPoint;
		if (routineParam.actionType == DecoFloat.ActionType.Pull)
		{
			SetLookDirection(toPosition);
			animeManager.SetActiveShadow(false);
			PlayJumpMotionAsync(toPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
			yield return null;

			SetPosition(toPosition);
			animeManager.SetActiveShadow(true);
			// Faces back and toward the side the float lies on: a from.x of 1 and a to.x of 3 give
			// Right|Back, and equal x values give Left|Back.
			character.Direction = (fromPosition.x < toPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left) | Character.DIRECTION.Back;
			// Each round is a standby of 2–5 s, a pull lasting from minActionTime to
			// maxActionTime, and one FarmCare.
			var actionCount = UnityEngine.Random.Range(routineParam.minActionCount, routineParam.maxActionCount);
			for (int count = 0; count < actionCount; ++count)
			{
				PlayLoop(CharaAnime.Standby_Rickshaw);
			    WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(2.0f, 5.0f));
				yield return null;

				PlayLoop(CharaAnime.Rickshaw);
				yield return null;
				WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minActionTime, routineParam.maxActionTime));
				yield return null;

					PlayAnimeAsync(CharaAnime.FarmCare, false);
				yield return null;
			}
		}
		else if (routineParam.actionType == DecoFloat.ActionType.Cheer)
		{
			KeepGotoNoNormalize(toPosition);
			yield return null;

			SetLookDirection(deco.GetCenter());
			var actionCount = UnityEngine.Random.Range(routineParam.minActionCount, routineParam.maxActionCount);
			for (int count = 0; count < actionCount; ++count)
			{
				PlayAnimeAsync(CharaAnime.Glad, 2, false);
				yield return null;
			}
		}
		else if (routineParam.actionType == DecoFloat.ActionType.Jump) {
			// 座る
			SetLookDirection(toPosition);
			PlayJumpMotionAsync(toPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
			yield return null;
			var actionTime = UnityEngine.Random.Range(routineParam.minActionTime, routineParam.maxActionTime);
			animeManager.Play(CharaAnime.Sitdown);
			// 座ってる・定位置まで移動
			float t = 0;
			// Each frame moves toward toPosition by the fraction t/time of the remaining gap; once
			// t reaches time, the fraction is 1 and the character lands exactly on toPosition.
			float time = deco.sitDownTime;
			while (t < time)
			{
				t += Time.deltaTime;
				SetPosition(Vector3.Lerp(GetPosition(), toPosition, t / time));
				yield return null;
			}
			animeManager.PlayLoop(CharaAnime.Sit);
			WaitForSecondWithRequestingAbort(actionTime);
			yield return null;
			animeManager.Play(CharaAnime.Situp);
			// 起きる
			t = 0;
			time = deco.sitDownTime;
			while (t < time)
			{
				t += Time.deltaTime;
				// Getting up blends between toPosition plus sitOffset and the current position,
				// with the weight on the current position growing from 0 to 1 over sitDownTime.
				SetPosition(Vector3.Lerp(toPosition + deco.sitOffset, GetPosition(), t / time));
				yield return null;
			}
			yield return null;
		}


		// 後始末戻る
		SetLookDirectionLR(fromPosition);
		if (routineParam.actionType == DecoFloat.ActionType.Pull)
		{
			// Nothing in this routine turns the shadow back on; OnFinished and OnDecopartsMoving
			// do.
			animeManager.SetActiveShadow(false);
			PlayJumpMotionAsync(fromPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
			yield return null;
		}
		else if (routineParam.actionType == DecoFloat.ActionType.Cheer)
		{
			KeepGotoNoNormalize(fromPosition);
		}
		else if (routineParam.actionType == DecoFloat.ActionType.Jump)
		{
			SetLookDirection(fromPosition);
			PlayJumpMotionAsync(fromPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		}
	}
}
