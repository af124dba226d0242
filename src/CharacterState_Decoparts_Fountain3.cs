/*
 * Runs a character through one of four behaviours at a Fountain3 decoration, chosen by
 * routineParam.actionType. The character can sit, sleep, or stand and look; any other type makes
 * it jump in and bounce while ripple effects spawn. Each branch goes to entryPoint first and
 * returns there. Sit and sleep slide the character between middlePoint and actionPoint over timed
 * interpolations. The points are used as given, not offset from the decoration.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Fountain3 : CharacterState_DecopartsBase
{
	private Fountain3 Fountain3;

	private Fountain3.RoutineParam routineParam;

	public CharacterState_Decoparts_Fountain3(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_Fountain3)
	{
	}

	public override void OnFinished()
	{
		// The shadow is restored and the base cleanup runs before useFlag goes back to the
		// decoration; that last step is skipped if no routine param was stored.
		RestoreShadow();
		base.OnFinished();
		if (base.decoparts != null && this.routineParam != null)
		{
			Fountain3 fountain = base.decoparts as Fountain3;
			fountain.Finish(this.routineParam.useFlag);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if (base.decoparts != null)
		{
			// Scale and rotation are reset to identity before the base moving routine runs.
			base.decoparts.transform.localScale = Vector3.one;
			base.decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
		yield break;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.routineParam = (Fountain3.RoutineParam)param_;
		this.Fountain3 = base.decoparts.GetComponent<Fountain3>();
		Vector3 fromPosition = this.routineParam.entryPoint;
		Vector3 toPosition = this.routineParam.actionPoint;
		Vector3 middlePosition = this.routineParam.middlePoint;
		this.KeepGotoNoNormalize(fromPosition);
		yield return null;
		this.playing = true;
		if (this.routineParam.actionType == global::Fountain3.ActionType.SitAround)
		{
			this.KeepGotoNoNormalize(middlePosition);
			yield return null;
			// Bit 0 is set when the entry is not left of the seat, and bit 1 when it is at least
			// 0.3 above it. For example, entry (2, 1) and seat (0, 0.5) give 1 | 2 = 3, cast to a
			// direction.
			Character.DIRECTION sitDirection = (Character.DIRECTION)(((fromPosition.x < toPosition.x) ? 0 : 1) | ((fromPosition.y >= toPosition.y + 0.3f) ? 2 : 0));
			base.character.Direction = sitDirection;
			this.animeManager.Play(CharaAnime.Sitdown2, null, false);
			float time = 0f;
			float actionTime = this.routineParam.actionTime;
			// Lerp clamps its fraction, so the last frame's overshoot past 1 stays at the seat,
			// and an actionTime of zero or less skips the slide and snaps there.
			while (time < actionTime)
			{
				time += Time.deltaTime;
				this.SetPosition(Vector3.Lerp(middlePosition, toPosition, time / actionTime));
				yield return null;
			}
			this.animeManager.PlayLoop(CharaAnime.Sit2, false);
			this.SetPosition(toPosition);
			base.WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(this.routineParam.minSitTime, this.routineParam.maxSitTime));
			yield return null;
			this.SetLookDirection(fromPosition);
			this.animeManager.Play(CharaAnime.Situp2, null, false);
			time = 0f;
			// The return slide is timed by actionStartTiming, not actionTime, and ends with a snap
			// to the middle point.
			actionTime = this.routineParam.actionStartTiming;
			while (time < actionTime)
			{
				time += Time.deltaTime;
				this.SetPosition(Vector3.Lerp(toPosition, middlePosition, time / actionTime));
				yield return null;
			}
			this.SetPosition(middlePosition);
			this.playing = false;
			this.GotoWalkLinerNoNormalize(fromPosition, null, 1f);
			yield return null;
		}
		else if (this.routineParam.actionType == global::Fountain3.ActionType.Sleep)
		{
			this.KeepGotoNoNormalize(middlePosition);
			yield return null;
			Character.DIRECTION sitDirection = (Character.DIRECTION)(((fromPosition.x < toPosition.x) ? 0 : 1) | ((fromPosition.y >= toPosition.y + 0.3f) ? 2 : 0));
			base.character.Direction = sitDirection;
			this.animeManager.Play(CharaAnime.SleepBegin, null, false);
			float time = 0f;
			float actionTime = this.routineParam.actionTime;
			while (time < actionTime)
			{
				time += Time.deltaTime;
				this.SetPosition(Vector3.Lerp(middlePosition, toPosition, time / actionTime));
				yield return null;
			}
			this.animeManager.PlayLoop(CharaAnime.Sleeping, false);
			this.SetPosition(toPosition);
			base.WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(this.routineParam.minSitTime, this.routineParam.maxSitTime));
			yield return null;
			this.SetLookDirection(fromPosition);
			this.animeManager.Play(CharaAnime.SleepEnd, null, false);
			time = 0f;
			actionTime = this.routineParam.actionStartTiming;
			while (time < actionTime)
			{
				time += Time.deltaTime;
				this.SetPosition(Vector3.Lerp(toPosition, middlePosition, time / actionTime));
				yield return null;
			}
			this.SetPosition(middlePosition);
			this.playing = false;
			this.GotoWalkLinerNoNormalize(fromPosition, null, 1f);
			yield return null;
		}
		else if (this.routineParam.actionType == global::Fountain3.ActionType.Stand)
		{
			this.KeepGotoNoNormalize(middlePosition);
			yield return null;
			this.KeepGotoNoNormalize(toPosition);
			yield return null;
			this.SetLookDirection(this.routineParam.lookPosition);
			this.animeManager.PlayLoop(CharaAnime.Wait, false);
			// UpdateImage follows the switch to Wait only in this branch.
			this.animeManager.UpdateImage();
			base.WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(this.routineParam.minSitTime, this.routineParam.maxSitTime));
			yield return null;
			this.playing = false;
			// Walks out through the middle point instead of straight to the entry.
			this.GotoWalkLinerNoNormalize(middlePosition, null, 1f);
			yield return null;
			this.GotoWalkLinerNoNormalize(fromPosition, null, 1f);
			yield return null;
		}
		else
		{
			// Any other action type jumps directly to the action point without stopping at
			// middlePoint, bounces three times, and jumps back.
			this.SetLookDirection(toPosition);
			this.PlayJumpMotionAsync(toPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
			yield return null;
			if (this.routineParam.ripple != null)
			{
				this.InstantiateRippleBesideDrarivan(this.routineParam.ripple, base.character.transform.position);
			}
			int MaxJumpCount = 3;
			int count = 0;
			while (count < MaxJumpCount)
			{
				this.animeManager.Play(CharaAnime.GladMute, null, false);
				exSpriteAnimation anime = this.animeManager.exSpriteAnime;
				// Ripples spawn on every update where the current frame index is 6, so a frame
				// shown for several updates spawns several pairs.
				while (this.animeManager.IsPlaying())
				{
					if (anime.GetCurFrameIndex() == 6 && this.routineParam.ripple != null)
					{
						this.InstantiateRippleBesideDrarivan(this.routineParam.ripple, base.character.transform.position);
					}
					yield return null;
				}
				// The extra yield leaves one frame between bounces.
				yield return null;
				count++;
			}
			this.SetLookDirection(fromPosition);
			this.PlayJumpMotionAsync(fromPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
			yield return null;
		}
		yield break;
	}

	/// <summary>
	/// Spawns two ripple copies under the decoration, 0.5 units either side of the given world
	/// position, and plays the ripple sound once per pair. Positions are set after parenting, so
	/// they land exactly there.
	/// </summary>
	private void InstantiateRippleBesideDrarivan(GameObject rippleeffect, Vector3 drarivanPosition)
	{
		GameObject leftRipple = UnityEngine.Object.Instantiate<GameObject>(rippleeffect);
		GameObject rightRipple = UnityEngine.Object.Instantiate<GameObject>(rippleeffect);
		GameObjectExtension.SetParent(leftRipple, base.decoparts.transform);
		GameObjectExtension.SetParent(rightRipple, base.decoparts.transform);
		leftRipple.transform.position = drarivanPosition + new Vector3(-0.5f, 0f, 0f);
		rightRipple.transform.position = drarivanPosition + new Vector3(0.5f, 0f, 0f);
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple, -1);
	}
}
