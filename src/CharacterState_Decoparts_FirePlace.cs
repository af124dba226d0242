/*
 * Walks a character from a FirePlace decoration's entry point to its sit point, then either
 * crouches facing a random side or sleeps facing the decoration, and walks back out. Both points
 * are offsets from the decoration's local position.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class CharacterState_Decoparts_FirePlace : CharacterState_DecopartsBase
{
	private FirePlace.RoutineParam param;

	public CharacterState_Decoparts_FirePlace(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_FirePlace)
	{
	}

	public override void OnFinished()
	{
		// The base cleanup runs first, then useMask goes back to the decoration if
		// DecopartsRoutine stored a param.
		base.OnFinished();
		if (base.decoparts != null && this.param != null)
		{
			FirePlace firePlace = base.decoparts as FirePlace;
			firePlace.Finish(this.param.useMask);
		}
	}

	protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
	{
		this.param = (FirePlace.RoutineParam)_param;
		Vector3 basePosition = base.decoparts.transform.localPosition;
		Vector3 fromPosition = basePosition + this.param.entryPoint;
		Vector3 toPosition = basePosition + this.param.sitPoint;
		base.character.SetFront();
		this.SetDirection(false);
		this.GotoWalkLinerNoNormalize(toPosition, null, 1f);
		yield return null;
		int random = this.param.sleepPro;
		// Integer Range(0, 100) gives 0 to 99, so sleep is chosen when the roll is at most
		// sleepPro: with sleepPro 30, rolls 0 to 30 sleep, a 31 percent chance.
		if (UnityEngine.Random.Range(0, 100) > random)
		{
			Character character = base.character;
			Character.DIRECTION direction;
			// An even roll faces right and an odd one left, an even split.
			if (UnityEngine.Random.Range(0, 100) % 2 == 0)
			{
				direction = Character.DIRECTION.Right;
			}
			else
			{
				direction = Character.DIRECTION.Left;
			}
			character.Direction = direction;
			this.animeManager.PlayLoop(CharaAnime.Crouch, false);
			base.WaitForSecondWithRequestingAbort((float)UnityEngine.Random.Range(this.param.minActionTime, this.param.maxActionTime));
			yield return null;
		}
		else
		{
			this.SetLookDirectionLR(base.decoparts.transform.localPosition, false);
			this.PlayAnimeAsync(CharaAnime.SleepBegin, false);
			yield return null;
			this.animeManager.PlayLoop(CharaAnime.SleepingOpenEye, false);
			base.WaitForSecondWithRequestingAbort((float)UnityEngine.Random.Range(this.param.minActionTime, this.param.maxActionTime));
			yield return null;
		}
		base.GotoWalkLiner(fromPosition, null);
		yield return null;
		yield break;
	}
}
