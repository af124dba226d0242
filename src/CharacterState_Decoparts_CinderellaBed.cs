/*
 * Moves a character through a bed decoration in one of two ways chosen by actionType. Sleep jumps
 * in, sleeps for a random time and gets up. Dive leaps onto the bed along a curve, lands with
 * sound and dust, lies there, then tumbles off. Either way the character then jumps to the exit
 * point, Finish is called with the param's index and the bed's door closes. OnDecopartsMoving ends
 * an interrupted run by clearing playing, restoring the shadow, calling Finish and closing the
 * door.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_CinderellaBed : CharacterState_DecopartsBase
{
	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_CinderellaBed(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_CinderellaBed)
	{
	}

	public override void OnFinished()
	{
		base.GotoWalkLiner(defaultPosition, null);
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		playing = false;
		if (decoparts != null)
		{
			animeManager.SetActiveShadow(true);
			((CinderellaBed)decoparts).Finish();
		}
		RestoreShadow();
		if (decoparts != null)
		{
			((CinderellaBed)decoparts).CloseDoor();
		}
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		CinderellaBed.RoutineParam routineParam = (CinderellaBed.RoutineParam)param_;
		CinderellaBed bed = (CinderellaBed)decoparts;
		// Captured before any movement; OnFinished walks back here.
		defaultPosition = GetPosition();
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 jumpPosition = basePosition + routineParam.jumpPoint;
		Vector3 exitPosition = basePosition + routineParam.exitPoint;
		playing = true;
		UpdateCharacterDivision(true);
		bed.OpenDoor();
		// An actionType other than Sleep or Dive skips both branches and goes straight to the exit
		// jump.
		if (routineParam.actionType == CinderellaBed.ActionType.Sleep)
		{
			Vector3 sleepPosition = basePosition + routineParam.sleepPoint;
			SetDirection(true);
			character.SetBack();
			PlayJumpMotionAsync(jumpPosition, DEFAULT_JUMP_SPEED, 1.2f, null);
			yield return null;
			playing = true;
			SetDirection(true);
			SetPosition(sleepPosition);
			PlayAnimeAsync(CharaAnime.SleepChairBegin, false);
			yield return null;
			PlaySleepingAnimeWithRequestingAbort(Random.Range(routineParam.minPlayTime, routineParam.maxPlayTime), null);
			yield return null;
			PlayAnimeAsync(CharaAnime.SleepChairEnd, false);
			yield return null;
			SetDirection(false);
			playing = false;
			yield return null;
			character.SetFront();
		}
		else if (routineParam.actionType == CinderellaBed.ActionType.Dive)
		{
			Vector3 fromPosition = basePosition + routineParam.entryPoint;
			Vector3 toPosition = basePosition + routineParam.actionPoint;
			// actionStartTiming picks where on the entry-to-action line the dive begins: 0.25
			// starts it a quarter of the way along.
			Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, routineParam.actionStartTiming);
			SetLookDirection(toPosition);
			character.SetBack();
			// The control point sits above the middle of the dive, raised by diveJumpHeight along
			// Character.JumpVector, which sets the arc's height.
			Bezier2 bezier = new Bezier2(middlePosition, (toPosition + middlePosition) * 0.5f + Character.JumpVector * routineParam.diveJumpHeight, toPosition);
			PlayAnimeAsync(CharaAnime.Jump1, false);
			animeManager.SetActiveShadow(false);
			yield return null;
			animeManager.Play(CharaAnime.Jump2, null, false);
			float t = 0f;
			float time = routineParam.actionTime;
			bool switchAnime = false;
			while (t < time)
			{
				t += Time.deltaTime;
				// Clamp01 holds the curve parameter at 1 when the last frame overshoots. With
				// actionTime 1 and action2StartTiming 0.6, the pose switches to Dive once, after
				// 0.6 s.
				float a = Mathf.Clamp01(t / time);
				if (!switchAnime && a > routineParam.action2StartTiming)
				{
					animeManager.Play(CharaAnime.Dive, null, false);
					switchAnime = true;
				}
				SetPosition(bezier.GetPointAtTime(a));
				yield return null;
			}
			((CinderellaBed)decoparts).PlaySE();
			((CinderellaBed)decoparts).EmmitDustParticle(routineParam.index);
			// Snaps to the exact landing point after the curve.
			SetPosition(toPosition);
			WaitForSecondWithRequestingAbort(Random.Range(routineParam.minPlayTime, routineParam.maxPlayTime));
			yield return null;
			SetLookDirectionLR(fromPosition, false);
			animeManager.Play(CharaAnime.Tumble2, null, false);
			yield return null;
			while (animeManager.IsPlaying())
			{
				yield return null;
			}
			character.SetFront();
		}
		PlayJumpMotionAsync(exitPosition, DEFAULT_JUMP_SPEED, 1.2f, null);
		yield return null;
		// The shadow is turned back on here because the dive hid it; the Sleep branch never did.
		animeManager.SetActiveShadow(true);
		playing = false;
		if (decoparts != null)
		{
			((CinderellaBed)decoparts).Finish(routineParam.index);
		}
		GotoWalkLinerNoNormalize(exitPosition, null, 1f);
		yield return null;
		bed.CloseDoor();
	}

	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		if (IsEnteringRoom)
		{
			character.SetBack();
			if (objManager.HasTurned)
			{
				character.SetRight();
			}
			else
			{
				character.SetLeft();
			}
		}
		else
		{
			character.SetFront();
			if (objManager.HasTurned)
			{
				character.SetLeft();
			}
			else
			{
				character.SetRight();
			}
		}
	}
}
