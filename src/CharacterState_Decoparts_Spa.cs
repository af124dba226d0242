/*
 * Plays one visit to a Spa part, choosing among four actionTypes: Sleep, Jump, SitBack and
 * SitFront. A roman bath adds a walk to middlePoint for the sit types. When both dag and rice
 * exist and are inactive, a random draw plays one or both of their animations, and _AnimationWait
 * switches them to Spa_common once the clips end. The shadow stays hidden for the action and is
 * restored before the walk back to entryPoint, and OnFinished restores it again and returns
 * useFlag.
 */
using ex2D;
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class CharacterState_Decoparts_Spa : CharacterState_DecopartsBase
{
	private Spa.RoutineParam routineParam;

	public CharacterState_Decoparts_Spa(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_Spa)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		this.RestoreShadow();
		if (this.decoparts != null && this.routineParam != null)
		{
			((Spa)this.decoparts).Finish(this.routineParam.useFlag);
		}
	}

	/// <summary>
	/// Whichever of dag and rice is non-null decides what to wait for. The third branch expects
	/// both objects to be present.
	/// </summary>
	private IEnumerator _AnimationWait(GameObject dag, GameObject rice)
	{
		if (dag != null && rice == null)
		{
			while (dag.GetComponent<Animation>().IsPlaying("Spa_dag"))
			{
				yield return null;
			}
			dag.GetComponent<Animation>().Play("Spa_common");
		}
		else if (dag == null && rice != null)
		{
			while (rice.GetComponent<Animation>().IsPlaying("Spa_rice"))
			{
				yield return null;
			}
			rice.GetComponent<Animation>().Play("Spa_common");
		}
		else
		{
			while (dag.GetComponent<Animation>().IsPlaying("Spa_dag") || rice.GetComponent<Animation>().IsPlaying("Spa_rice"))
			{
				yield return null;
			}
			dag.GetComponent<Animation>().Play("Spa_common");
			rice.GetComponent<Animation>().Play("Spa_common");
		}
		yield break;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.routineParam = (Spa.RoutineParam)param_;
		Vector3 basePosition = this.decoparts.transform.localPosition;
		Spa spa = this.decoparts.GetComponent<Spa>();
		Vector3 fromPosition = basePosition + this.routineParam.entryPoint;
		Vector3 prePosition = basePosition + this.routineParam.preactionPoint;
		Vector3 toPosition = basePosition + this.routineParam.actionPoint;
		if (this._hasRomanBath(spa))
		{
			Vector3 middlePosition = basePosition + this.routineParam.middlePoint;
			this.GotoWalkLinerNoNormalize(middlePosition, null, 1f);
			yield return null;
		}
		// The extra animation only starts when both objects exist and neither is active yet.
		if (spa.dag != null && spa.rice != null && !spa.dag.activeSelf && !spa.rice.activeSelf)
		{
			// The thresholds add up. For example, dagParsent 0.3 and riceParsent 0.2 give dag only
			// below 0.3, rice only below 0.5, and both for the other 50%.
			float random = UnityEngine.Random.value;
			if (random < this.routineParam.dagParsent)
			{
				spa.DagAnimationPlay();
				this.RunAsyncAndBlockedResume(this._AnimationWait(spa.dag, null), null, null);
			}
			else if (random < this.routineParam.dagParsent + this.routineParam.riceParsent)
			{
				spa.RiceAnimationPlay();
				this.RunAsyncAndBlockedResume(this._AnimationWait(null, spa.rice), null, null);
			}
			else
			{
				spa.DagAnimationPlay();
				spa.RiceAnimationPlay();
				this.RunAsyncAndBlockedResume(this._AnimationWait(spa.dag, spa.rice), null, null);
			}
		}
		this.HideShadow();
		// Sleep walks onto actionPoint and sleeps for a random time, ended early by an abort
		// request.
		if (this.routineParam.actionType == Spa.ActionType.Sleep)
		{
			this.GotoWalkLinerNoNormalize(toPosition, null, 1f);
			yield return null;
			this.SetLookDirection(toPosition);
			this.PlayAnimeAsync(CharaAnime.SleepBegin, false);
			yield return null;
			this.animeManager.PlayLoop(CharaAnime.Sleeping, false);
			float time = 0f;
			float limit = UnityEngine.Random.Range(this.routineParam.minSleepTime, this.routineParam.maxSleepTime);
			while (time < limit && !this.RequestingAbort())
			{
				time += Time.deltaTime;
				yield return null;
			}
			this.PlayAnimeAsync(CharaAnime.SleepEnd, false);
			yield return null;
		}
		else if (this.routineParam.actionType == Spa.ActionType.Jump)
		{
			this.SetLookDirection(toPosition);
			// Jump first hops to preactionPoint. standParsent is the chance of the
			// jumping-in-place sequence before settling.
			this.PlayJumpMotionAsync(prePosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
			yield return null;
			if (UnityEngine.Random.value < this.routineParam.standParsent)
			{
				int time = 0;
				// Integer Random.Range excludes the max, so min 1 and max 4 give 1 to 3 rounds.
				// Each round plays GladMute maxcount times and then one Wait.
				int count2 = UnityEngine.Random.Range(this.routineParam.minTermCount, this.routineParam.maxTermCount);
				while (time < count2 && !this.RequestingAbort())
				{
					int playcount = 0;
					// rippleCount remembers the last play that spawned ripples. If frame 6 stays
					// on screen for several frames, each GladMute play still spawns one pair only.
					int rippleCount = -1;
					int maxcount = UnityEngine.Random.Range(this.routineParam.minJumpCount, this.routineParam.maxJumpCount);
					while (playcount < maxcount && !this.RequestingAbort())
					{
						Debug.Log("count:" + playcount);
						Debug.Log("playCount:" + maxcount);
						this.SetDirection(false);
						this.character.SetFront();
						this.animeManager.Play(CharaAnime.GladMute, null, false);
						exSpriteAnimation anime = this.animeManager.exSpriteAnime;
						while (this.animeManager.IsPlaying())
						{
							if (anime.GetCurFrameIndex() == 6 && rippleCount != playcount)
							{
								this.InstantiateRippleBesideDrarivan(spa, this.routineParam.ripple, this.character.transform.position);
								rippleCount = playcount;
							}
							yield return null;
						}
						playcount++;
						yield return null;
					}
					this.animeManager.Play(CharaAnime.Wait, null, false);
					while (this.animeManager.IsPlaying())
					{
						yield return null;
					}
					time++;
					yield return null;
				}
				// After the jumping, there is an 80% chance of the half-sit and sit sequence
				// before hopping back to the entry.
				if (UnityEngine.Random.value < 0.8f)
				{
					this.animeManager.PlayLoop(CharaAnime.HalfSitting, false);
					yield return null;
					// This half-sitting wait has no abort check, unlike the sit wait that follows.
					this.WaitForSecond(UnityEngine.Random.Range(this.routineParam.minEnduranceTime, this.routineParam.maxEnduranceTime));
					yield return null;
					this.SetPosition(toPosition);
					// Target and start are both toPosition, with the anime's own length as
					// duration, so the character plays in place.
					this.PlayAnimeAndMoveAsync(CharaAnime.Sitdown, toPosition, this.animeManager.GetAnimeLength(CharaAnime.Sitdown));
					yield return null;
					this.animeManager.PlayLoop(CharaAnime.Sit, false);
					this.WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(this.routineParam.minSitTime, this.routineParam.maxSitTime));
					yield return null;
					this.PlayAnimeAndMoveAsync(CharaAnime.Situp, toPosition, this.animeManager.GetAnimeLength(CharaAnime.Situp));
					yield return null;
				}
				this.SetLookDirection(fromPosition);
				this.PlayJumpMotionAsync(fromPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
				yield return null;
			}
			else
			{
				// Without the jumping sequence, the half-sit and sit sequence always runs before
				// the hop back.
				this.animeManager.PlayLoop(CharaAnime.HalfSitting, false);
				yield return null;
				this.WaitForSecond(UnityEngine.Random.Range(this.routineParam.minEnduranceTime, this.routineParam.maxEnduranceTime));
				yield return null;
				this.SetPosition(toPosition);
				this.PlayAnimeAndMoveAsync(CharaAnime.Sitdown, toPosition, this.animeManager.GetAnimeLength(CharaAnime.Sitdown));
				yield return null;
				this.animeManager.PlayLoop(CharaAnime.Sit, false);
				this.WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(this.routineParam.minSitTime, this.routineParam.maxSitTime));
				yield return null;
				this.PlayAnimeAndMoveAsync(CharaAnime.Situp, toPosition, this.animeManager.GetAnimeLength(CharaAnime.Situp));
				yield return null;
				this.SetLookDirection(fromPosition);
				this.PlayJumpMotionAsync(fromPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
				yield return null;
			}
		}
		else if (this.routineParam.actionType == Spa.ActionType.SitBack)
		{
			// SitBack and SitFront differ only in facing and in the anime set used: the 2 variants
			// for back, the plain ones for front.
			this.SetLookDirection(this.decoparts.GetCenter());
			this.character.SetBack();
			this.SetPosition(toPosition);
			this.PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, toPosition, this.animeManager.GetAnimeLength(CharaAnime.Sitdown2));
			yield return null;
			this.animeManager.PlayLoop(CharaAnime.Sit2, false);
			this.WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(this.routineParam.minSitTime, this.routineParam.maxSitTime));
			yield return null;
			this.PlayAnimeAndMoveAsync(CharaAnime.Situp2, toPosition, this.animeManager.GetAnimeLength(CharaAnime.Situp2));
			yield return null;
		}
		else if (this.routineParam.actionType == Spa.ActionType.SitFront)
		{
			this.SetLookDirection(this.decoparts.GetCenter());
			this.character.SetFront();
			this.SetPosition(toPosition);
			this.PlayAnimeAndMoveAsync(CharaAnime.Sitdown, toPosition, this.animeManager.GetAnimeLength(CharaAnime.Sitdown));
			yield return null;
			this.animeManager.PlayLoop(CharaAnime.Sit, false);
			this.WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(this.routineParam.minSitTime, this.routineParam.maxSitTime));
			yield return null;
			this.PlayAnimeAndMoveAsync(CharaAnime.Situp, toPosition, this.animeManager.GetAnimeLength(CharaAnime.Situp));
			yield return null;
		}
		// Restored here for the walk out; OnFinished restores it again if the routine is cut
		// short.
		this.RestoreShadow();
		this.GotoWalkLinerNoNormalize(fromPosition, null, 1f);
		yield return null;
		yield break;
	}

	private bool _hasRomanBath(Spa spa)
	{
		// The middlePoint detour applies only to the sit types, and only when the spa reports a
		// roman bath.
		return spa.HasRomanBath() && (this.routineParam.actionType == Spa.ActionType.SitBack || this.routineParam.actionType == Spa.ActionType.SitFront);
	}

	private void InstantiateRippleBesideDrarivan(Spa spa, GameObject rippleeffect, Vector3 drarivanPosition)
	{
		// Spawns two ripples 0.5 units left and right of the given position, parents them to the
		// part and plays the ripple sound.
		GameObject ripple1 = UnityEngine.Object.Instantiate<GameObject>(rippleeffect);
		GameObject ripple2 = UnityEngine.Object.Instantiate<GameObject>(rippleeffect);
		ripple1.SetParent(this.decoparts.transform);
		ripple2.SetParent(this.decoparts.transform);
		ripple1.transform.position = drarivanPosition + new Vector3(-0.5f, 0f, 0f);
		ripple2.transform.position = drarivanPosition + new Vector3(0.5f, 0f, 0f);
		spa.PlayRippleSound();
	}
}
