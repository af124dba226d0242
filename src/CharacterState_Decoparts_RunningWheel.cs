/*
 * Runs a character's use of a running-wheel decoration. DecopartsRoutine stores
 * RunningWheel.RoutineParam in a field and jumps through the landing routes. It then either runs
 * in place while the wheel turns or dives along an arc into the wheel, stays a random time, and
 * jumps to the exit point. OnFinished and OnDecopartsMoving both turn the shadow back on and call
 * the wheel's Finish with useFlag once the parameter is set.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_RunningWheel : CharacterState_DecopartsBase
{
	/// <summary>
	/// Null until DecopartsRoutine runs, and both release paths check it before calling Finish.
	/// </summary>
	private RunningWheel.RoutineParam routineParam;

	public CharacterState_Decoparts_RunningWheel(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_RunningWheel)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		animeManager.SetActiveShadow(true);
		RestoreShadow();
		if (decoparts != null && routineParam != null)
		{
			((RunningWheel)decoparts).Finish(routineParam.useFlag);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		animeManager.SetActiveShadow(true);
		RestoreShadow();
		if (decoparts != null && routineParam != null)
		{
			((RunningWheel)decoparts).Finish(routineParam.useFlag);
		}
		// Returns the base enumerator itself rather than starting it as a blocked sub-step.
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (RunningWheel.RoutineParam)param_;
		Vector3 basePosition = decoparts.transform.localPosition;
		// The wheel comes from GetComponent, and only the dust step checks it for null.
		RunningWheel wheel = decoparts.GetComponent<RunningWheel>();
		// Entry, action and exit are offsets from the wheel's local position. The landing route
		// points are used as given.
		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 toPosition = basePosition + routineParam.actionPoint;
		Vector3 exitPosition = basePosition + routineParam.exitPoint;
		RunAsyncAndBlockedResume(_GoLandingPoint());
		yield return null;
		Vector3 middlePosition = GetPosition();
		if (routineParam.actionType == RunningWheel.ActionType.Run)
		{
			// Gives 1 when the action point has greater x than the entry, plus 2 when useFlag is
			// not 1. For example, x 0 to 1 with useFlag 2 gives 3.
			Character.DIRECTION sitDirection = (Character.DIRECTION)(((fromPosition.x < toPosition.x) ? 1 : 0) | ((routineParam.useFlag != 1) ? 2 : 0));
			character.Direction = sitDirection;
			wheel.PlayWheelAnimation();
			animeManager.PlayLoop(CharaAnime.Run);
		}
		else if (routineParam.actionType == RunningWheel.ActionType.Tumble)
		{
			SetLookDirection(toPosition);
			// The control point is the midpoint raised by diveJumpHeight times
			// Character.JumpVector.
			Bezier2 diveCurve = new Bezier2(middlePosition, (toPosition + middlePosition) * 0.5f + Character.JumpVector * routineParam.diveJumpHeight, toPosition);
			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;
			animeManager.Play(CharaAnime.Jump2);
			float diveTime = 0f;
			float diveLimit = routineParam.actionTime;
			bool switchAnime = false;
			while (diveTime < diveLimit)
			{
				diveTime += Time.deltaTime;
				// Clamping puts the last frame exactly at the curve's end. The switch to Dive
				// happens once, when t first passes action2StartTiming.
				float t = Mathf.Clamp01(diveTime / diveLimit);
				if (!switchAnime && t > routineParam.action2StartTiming)
				{
					animeManager.Play(CharaAnime.Dive);
					switchAnime = true;
				}
				SetPosition(diveCurve.GetPointAtTime(t));
				yield return null;
			}
			if (wheel != null)
			{
				wheel.EmmitDustParticle();
			}
			middlePosition = fromPosition + routineParam.diveLandingOffset;
		}
		// Both action types end snapped to the action point, so for Run the character moves
		// straight there.
		SetPosition(toPosition);
		WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
		yield return null;
		// The exit direction uses the same bits: 1 for an exit at greater x, 2 when useFlag is not
		// 1.
		character.Direction = (Character.DIRECTION)(((toPosition.x < exitPosition.x) ? 1 : 0) | ((routineParam.useFlag != 1) ? 2 : 0));
		PlayJumpMotionAsync(exitPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
	}

	private IEnumerator _GoLandingPoint()
	{
		RunningWheel.Route[] landingPoints = routineParam.landingPoints;
		foreach (RunningWheel.Route route in landingPoints)
		{
			Vector3 fromPosition = GetPosition();
			Vector3 toPosition = route.p;
			// Leftward movement (from x greater than to x) is inverted by route.turn. For example,
			// moving from x 3 to x 1 with turn set gives false.
			character.SetLeftOrRight((fromPosition.x > toPosition.x) ^ route.turn);
			character.SetFrontOrBack(route.front);
			PlayJumpMotionAsync(toPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
			yield return null;
		}
		yield return null;
	}
}
