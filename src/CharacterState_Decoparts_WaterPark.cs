/*
 * Plays a character through a WaterPark action: DecopartsRoutine walks the action's step list in
 * order and hands each step to a coroutine chosen by its ACTION_TYPE. Steps can run, walk slowly,
 * jump along a curve, celebrate or watch a fountain. A MISTAKE step may, on a 20% draw, make the
 * character jump to mistakePoint with its z tied to the park's water. _MistakeJump then sets the
 * mistake flag, which makes the loop run the mistake exit and stop. OnFinished hands the usemask
 * back to the park through Finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class CharacterState_Decoparts_WaterPark : CharacterState_DecopartsBase
{
	private WaterPark.RoutineParam routineParam;

	private WaterPark park;

	/// <summary>
	/// Only _MistakeJump sets this. The step loop reads it to abandon the remaining steps, and
	/// _JumpTo reads it to spawn a ripple on a later jump.
	/// </summary>
	private bool mistake;

	/// <summary>
	/// Pool that _PlayRandomAnime draws from through GetRandomAnime.
	/// </summary>
	private CharaAnime[] randomAnimes = new CharaAnime[]
	{
		CharaAnime.Glad,
		CharaAnime.FarmCare,
		CharaAnime.Surprise
	};

	public CharacterState_Decoparts_WaterPark(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_WaterPark)
	{
	}

	public override void OnFinished()
	{
		// Skipped when the routine never started, because routineParam is then still null.
		if (decoparts != null && routineParam != null)
		{
			((WaterPark)decoparts).Finish(routineParam.usemask);
		}
		base.OnFinished();
		playing = false;
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		base.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);
		playing = false;
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (WaterPark.RoutineParam)param_;
		park = (WaterPark)decoparts;
		WaterPark.Action action = routineParam.action;
		playing = true;
		int index = 0;
		while (index < action.actionParam.Length)
		{
			WaterPark.ACTION_TYPE nextActionType = action.actionParam[index].ActionType;
			WaterPark.ActionParam actionParam = action.actionParam[index];
			// ActionPoint is an offset from the park's local position, e.g. a park at (3,0,0) and
			// a point (1,2,0) give (4,2,0).
			Vector3 nextPoint = park.CacheTrans.localPosition + actionParam.ActionPoint;
			if (nextActionType == WaterPark.ACTION_TYPE.MOVE)
			{
				base.RunAsyncAndBlockedResume(this._Move(nextPoint), null);
				yield return null;
			}
			if (nextActionType == WaterPark.ACTION_TYPE.GO_ACROSS)
			{
				base.RunAsyncAndBlockedResume(this._GoAcross(actionParam), null);
				yield return null;
			}
			if (nextActionType == WaterPark.ACTION_TYPE.JUMP)
			{
				base.RunAsyncAndBlockedResume(this._Jump(actionParam), null);
				yield return null;
			}
			if (nextActionType == WaterPark.ACTION_TYPE.EXIT)
			{
				base.RunAsyncAndBlockedResume(this._Exit(actionParam), null);
				yield return null;
			}
			if (nextActionType == WaterPark.ACTION_TYPE.JUMP_COMPLETE)
			{
				base.RunAsyncAndBlockedResume(this._JumpComplete(), null);
				yield return null;
			}
			if (nextActionType == WaterPark.ACTION_TYPE.MISTAKE)
			{
				base.RunAsyncAndBlockedResume(this._Mistake(action), null);
				yield return null;
			}
			if (nextActionType == WaterPark.ACTION_TYPE.SURPRISE)
			{
				base.RunAsyncAndBlockedResume(this._Surprise(), null);
			}
			// After any step, a set mistake flag replaces the remaining steps with the mistake
			// exit.
			if (mistake)
			{
				base.RunAsyncAndBlockedResume(this._ExitWhenMistake(action), null);
				yield return null;
				break;
			}
			index++;
		}
		yield return null;
		yield break;
	}

	private IEnumerator _GoAcross(WaterPark.ActionParam param)
	{
		// A Jump1 anime crosses by jumping and any other by a slow walk; Glad then repeats
		// Random.Range(1, 4) times, so 1 to 3.
		if (param.ActionAnime == CharaAnime.Jump1)
		{
			Vector3 point = param.ActionPoint + park.CacheTrans.localPosition;
			base.RunAsyncAndBlockedResume(this._JumpTo(point, param.ActionType), null);
			yield return null;
		}
		else
		{
			base.RunAsyncAndBlockedResume(this._GoAcrossSlowWalk(param), null);
			yield return null;
		}
		if (param.ActionAnime == CharaAnime.Glad)
		{
			int repeat = UnityEngine.Random.Range(1, 4);
			for (int i = 0; i < repeat; i++)
			{
				base.PlayAnimeAsync(CharaAnime.Glad, false);
				yield return null;
			}
		}
		yield break;
	}

	private IEnumerator _GoAcrossSlowWalk(WaterPark.ActionParam param)
	{
		// Half walking speed. Afterwards a 0..9 draw below 5, half the time, idles in Wait for 2 s
		// counted with deltaTime.
		float walkSpeed = 0.5f;
		Vector3 nextPoint = param.ActionPoint + park.CacheTrans.localPosition;
		base.GotoWalkLinerNoNormalize(nextPoint, null, walkSpeed);
		yield return null;
		if (UnityEngine.Random.Range(0, 10) < 5)
		{
			base.PlayLoop(CharaAnime.Wait);
			float t = 0f;
			while (t < 2f)
			{
				t += Time.deltaTime;
				yield return null;
			}
		}
		yield break;
	}

	private IEnumerator _Jump(WaterPark.ActionParam param)
	{
		// An animation still playing is followed by a one-shot Wait before the 40% random
		// animation and the jump.
		if (animeManager.IsPlaying())
		{
			base.PlayAnimeAsync(CharaAnime.Wait, false);
			yield return null;
		}
		base.RunAsyncAndBlockedResume(this._PlayRandomAnime(40f), null);
		yield return null;
		Vector3 exitPosition = param.ActionPoint + park.CacheTrans.localPosition;
		base.RunAsyncAndBlockedResume(this._JumpTo(exitPosition, param.ActionType), null);
		yield return null;
		yield break;
	}

	private IEnumerator _PlayRandomAnime(float prob = 80f)
	{
		// percent runs 0–99, so prob 40 fires on 40 of 100 draws and the default 80 on 80.
		int percent = UnityEngine.Random.Range(0, 100);
		if ((float)percent < prob)
		{
			CharaAnime anime = this.GetRandomAnime();
			base.PlayAnimeAsync(anime, false);
			yield return null;
			animeManager.PlayLoop(CharaAnime.Wait, false);
		}
		yield break;
	}

	private IEnumerator _JumpTo(Vector3 exitPosition, WaterPark.ACTION_TYPE type)
	{
		SetLookDirection(exitPosition);
		// Quadratic curve from the current position to the target, with the control point at the
		// midpoint raised by twice Character.JumpVector; e.g. from (0,0,0) to (2,0,0) the control
		// point is (1,0,0) + 2·JumpVector.
		Bezier2 bezier_a = new Bezier2(GetPosition(), (GetPosition() + exitPosition) * 0.5f + Character.JumpVector * 2f, exitPosition);
		animeManager.Play(CharaAnime.Jump1, null, false);
		while (animeManager.IsPlaying())
		{
			yield return null;
		}
		// Once the mistake jump has run, each later jump spawns a ripple after its Jump1 part. The
		// offset's x is mirrored when the park is turned.
		if (mistake)
		{
			GameObject ripple = park.ripple;
			if (ripple != null)
			{
				Vector3 offset = park.rippleOffset;
				if (park.IsTurned())
				{
					offset.x = offset.x * -1f;
				}
				Vector3 charaPosition = GetPosition();
				Vector3 effectPosition = charaPosition + offset;
				GameObject rip = UnityEngine.Object.Instantiate<GameObject>(ripple);
				rip.transform.position = effectPosition;
				rip.transform.rotation = Quaternion.identity;
				rip.SetParent(park.CacheTrans);
				rip.SetActive(true);
				SoundManager.GetInstance().Play(SoundManager.SE.Ripple, -1);
			}
		}
		animeManager.Play(CharaAnime.Jump2, null, false);
		float time_a = animeManager.GetAnimeLength(CharaAnime.Jump2);
		float t_a = 0f;
		HideShadow();
		while (animeManager.IsPlaying())
		{
			// Curve time is the elapsed Jump2 time over its length, clamped to 0..1. The loop
			// follows the animation, so the SetPosition after it snaps to the exact target in case
			// the last frame stopped short.
			float a = Mathf.Clamp01(t_a / time_a);
			SetPosition(bezier_a.GetPointAtTime(a));
			t_a += Time.deltaTime;
			yield return null;
		}
		SetPosition(exitPosition);
		animeManager.Play(CharaAnime.Jump3, null, false);
		RestoreShadow();
		while (animeManager.IsPlaying())
		{
			yield return null;
		}
		// Only a GO_ACROSS jump idles in Wait for 2 s after landing.
		if (type == WaterPark.ACTION_TYPE.GO_ACROSS)
		{
			PlayLoop(CharaAnime.Wait);
			WaitForSecond(2f);
			yield return null;
		}
		yield return null;
	}

	private IEnumerator _Exit(WaterPark.ActionParam param)
	{
		Vector3 nextPoint = param.ActionPoint + park.CacheTrans.localPosition;
		// A Jump1 exit uses the base Jump and leaves without a yield. Other exits walk at speed 1
		// and may add a Glad.
		if (param.ActionAnime == CharaAnime.Jump1)
		{
			Jump(nextPoint, true, true);
			yield break;
		}
		GotoWalkLinerNoNormalize(nextPoint, null, 1f);
		yield return null;
		if (param.ActionAnime == CharaAnime.Glad)
		{
			base.PlayAnimeAsync(CharaAnime.Glad, false);
			yield return null;
		}
		yield break;
	}

	private IEnumerator _Move(Vector3 nextPoint)
	{
		GotoRunningLinerNoNormalize(new Vector3[]
		{
			nextPoint
		}, false, 1f, false);
		yield return null;
		yield break;
	}

	private IEnumerator _JumpComplete()
	{
		base.PlayAnimeAsync(CharaAnime.Glad, false);
		yield return null;
		yield break;
	}

	private IEnumerator _Mistake(WaterPark.Action action)
	{
		// Draws 0..9 and runs the mistake jump only on 0 or 1, a 20% chance; otherwise the MISTAKE
		// step does nothing.
		if (UnityEngine.Random.Range(0, 10) < 2)
		{
			base.RunAsyncAndBlockedResume(this._MistakeJump(action), null);
			yield return null;
		}
		yield return null;
		yield break;
	}

	private IEnumerator _ExitWhenMistake(WaterPark.Action action)
	{
		Vector3[] exitPoints = action.mistakeExitPoint;
		// The first exit point is reached by a jump and then walked to as well; later points are
		// only walked to.
		for (int i = 0; i < exitPoints.Length; i++)
		{
			Vector3 exitPosition = exitPoints[i] + park.CacheTrans.localPosition;
			if (i == 0)
			{
				base.RunAsyncAndBlockedResume(this._JumpTo(exitPosition, WaterPark.ACTION_TYPE.EXIT), null);
				yield return null;
			}
			base.GotoWalkLiner(exitPosition, null);
			yield return null;
		}
		yield break;
	}

	private IEnumerator _MistakeJump(WaterPark.Action action)
	{
		// Set before the jump, so the step loop exits after this step.
		mistake = true;
		Vector3 exitPosition = action.mistakePoint + park.CacheTrans.localPosition;
		SetLookDirection(exitPosition);
		character.SetBack();
		Bezier2 bezier_a = new Bezier2(GetPosition(), (GetPosition() + exitPosition) * 0.5f + Character.JumpVector * 2f, exitPosition);
		animeManager.Play(CharaAnime.Jump1, null, false);
		while (animeManager.IsPlaying())
		{
			yield return null;
		}
		animeManager.Play(CharaAnime.Jump2, null, false);
		float time_a = animeManager.GetAnimeLength(CharaAnime.Jump2);
		float t_a = 0f;
		Transform water = park.WaterTrans;
		HideShadow();
		while (animeManager.IsPlaying())
		{
			float a = Mathf.Clamp01(t_a / time_a);
			SetPosition(bezier_a.GetPointAtTime(a));
			// While in the air, z is pinned 0.01 past the water's z each frame, overriding the
			// curve's z.
			if (water != null)
			{
				Vector3 p = character.transform.position;
				Vector3 position = water.position;
				p.z = position.z + 0.01f;
				character.transform.position = p;
			}
			t_a += Time.deltaTime;
			yield return null;
		}
		GameObject ripple = park.ripple;
		if (ripple != null)
		{
			Vector3 offset = park.rippleOffset;
			if (park.IsTurned())
			{
				offset.x = offset.x * -1f;
			}
			Vector3 charaPosition = GetPosition();
			Vector3 effectPosition = charaPosition + offset;
			GameObject rip = UnityEngine.Object.Instantiate<GameObject>(ripple);
			rip.transform.position = effectPosition;
			rip.transform.rotation = Quaternion.identity;
			rip.SetParent(park.CacheTrans);
			rip.SetActive(true);
			SoundManager.GetInstance().Play(SoundManager.SE.Ripple, -1);
		}
		// Snaps to the mistake point, then sets z to the water's z plus the action's Offset.
		SetPosition(exitPosition);
		RestoreShadow();
		if (water != null)
		{
			Vector3 p = character.transform.position;
			p.z = water.position.z + action.Offset;
			character.transform.position = p;
		}
		animeManager.PlayLoop(CharaAnime.Tumble1, false);
		// Tumbles for a random 1 to 4 s, then plays Surprise or Heartbroken2 with equal odds on a
		// 0..9 draw.
		WaitForSecond(UnityEngine.Random.Range(1f, 4f));
		yield return null;
		CharaAnime nextAnim = CharaAnime.Heartbroken2;
		if (UnityEngine.Random.Range(0, 10) < 5)
		{
			nextAnim = CharaAnime.Surprise;
		}
		base.PlayAnimeAsync(nextAnim, false);
		WaitForSecond(animeManager.GetAnimeLength(nextAnim));
		yield return null;
		yield break;
	}

	private CharaAnime GetRandomAnime()
	{
		return ArrayUtility_.RandomElement<CharaAnime>(this.randomAnimes);
	}

	private IEnumerator _Surprise()
	{
		// Ends at once without a park, or without a fountain from GetNearyFountain.
		if (park == null)
		{
			yield break;
		}
		WaterParkFountainAnimation fountain = park.GetNearyFountain(character.transform.position);
		if (fountain == null)
		{
			yield break;
		}
		SetLookDirection(park.CacheTrans.localPosition + fountain.CacheTrans.localPosition);
		PlayLoop(CharaAnime.Wait);
		WaitForSecond(1f);
		yield return null;
		// Random.Range(10, 15) gives 10 to 14 Glad plays, each followed by 0.1 s of Wait.
		int repeat = UnityEngine.Random.Range(10, 15);
		for (int i = 0; i < repeat; i++)
		{
			base.PlayAnimeAsync(CharaAnime.Glad, false);
			WaitForSecond(animeManager.GetAnimeLength(CharaAnime.Glad));
			yield return null;
			PlayLoop(CharaAnime.Wait);
			WaitForSecond(0.1f);
			yield return null;
		}
		while (animeManager.IsPlaying())
		{
			yield return null;
		}
		animeManager.PlayLoop(CharaAnime.Wait, false);
		yield return null;
	}
}
