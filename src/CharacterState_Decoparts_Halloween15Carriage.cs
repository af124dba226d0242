/*
 * Takes a character into a pumpkin wagon: after the wagon's animation stops it opens the door,
 * jumps in, sits through a tap animation and a random number of stay animations, waits until the
 * wagon lets it out, jumps back, walks to the entry point and may play a reaction. The start
 * position is saved so OnDecopartsMoving can put the character back and reset the wagon's scale,
 * rotation and door if the part is moved mid-visit.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Halloween15Carriage : CharacterState_DecopartsBase
{
	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_Halloween15Carriage(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Halloween15Carriage)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null)
		{
			((PumpkinWagon)decoparts).Finish();
			animeManager.SetActiveShadow(true);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		SetPosition(defaultPosition);
		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			((PumpkinWagon)decoparts).ResetDoor();
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		animeManager.SetActiveShadow(true);
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		PumpkinWagon.RoutineParam routineParam = (PumpkinWagon.RoutineParam)param_;
		PumpkinWagon decoHouse = (PumpkinWagon)decoparts;
		defaultPosition = GetPosition();
		Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		Vector3 thresholdPosition = decoparts.transform.localPosition + routineParam.thresholdPoint;
		Vector3 landingPosition = decoparts.transform.localPosition + routineParam.landingPoint;
		Vector3 stayPosition = decoparts.transform.localPosition + routineParam.stayPoint;
		UpdateCharacterDivision(true);
		animeManager.Play(CharaAnime.Wait, null);
		yield return new WaitForSeconds(0.5f);
		// The door opens only after the locked wagon has stopped animating; the lock is released
		// once the door closes behind the character.
		decoHouse.RequestLockAnimation(true);
		while (decoHouse.IsAnimating())
		{
			yield return null;
		}
		decoHouse.OpenDoor();
		KeepGotoNoNormalize(thresholdPosition);
		yield return null;
		SetLookDirection(stayPosition);
		animeManager.SetActiveShadow(false);
		PlayJumpMotionAsync(landingPosition, DEFAULT_JUMP_SPEED, 0.1f + routineParam.jumpOffset, null);
		yield return null;
		animeManager.SetActiveShadow(true);
		decoHouse.CloseDoor();
		decoHouse.RequestLockAnimation(false);
		playing = true;
		SetPosition(stayPosition);
		animeManager.Play(CharaAnime.Sit, null);
		Vector3 sitDownPosition = character.transform.localPosition;
		// Shifts the sitting character 0.1 along z from the stay point.
		sitDownPosition += Vector3.forward * 0.1f;
		SetPosition(sitDownPosition);
		UpdateCharacterDivision(false);
		RunAsyncAndBlockedResume(_FirstStayAnimation(routineParam.stayAnimTime));
		yield return null;
		// Integer Random.Range excludes the maximum, e.g. min 2 and max 5 gives 2 to 4 stay
		// animations; an abort request stops the loop early.
		int stayCount = UnityEngine.Random.Range(routineParam.minStayCount, routineParam.maxStayCount);
		while (stayCount > 0 && !RequestingAbort())
		{
			RunAsyncAndBlockedResume(_StayAnimation(routineParam.stayAnimTime));
			yield return null;
			stayCount--;
		}
		decoHouse.RequestLockAnimation(true);
		// Leaving also waits for CanExitRoom, not only for the animation to stop.
		while (decoHouse.IsAnimating() || !decoHouse.CanExitRoom())
		{
			yield return null;
		}
		SetPosition(landingPosition);
		playing = false;
		decoHouse.OpenDoor();
		SetLookDirection(thresholdPosition);
		animeManager.SetActiveShadow(false);
		PlayJumpMotionAsync(thresholdPosition, DEFAULT_JUMP_SPEED, 0.1f + routineParam.jumpOffset, null);
		yield return null;
		animeManager.SetActiveShadow(true);
		KeepGotoNoNormalize(entryPosition);
		yield return null;
		decoHouse.CloseDoor();
		decoHouse.RequestLockAnimation(false);
		// Values 0 to 3; 3 matches no case, so a quarter of exits end without a reaction.
		switch (UnityEngine.Random.Range(0, 4))
		{
		case 0:
			PlayAnimeAsync(CharaAnime.Glad, false);
			yield return null;
			break;
		case 1:
			PlayAnimeAsync(CharaAnime.FarmCare, false);
			yield return null;
			break;
		case 2:
			PlayAnimeAsync(CharaAnime.Tumble, false);
			yield return null;
			PlayAnimeAsync(CharaAnime.Surprise, false);
			yield return null;
			break;
		}
	}

	/// <summary>
	/// Starts the wagon's tap animation, waits animTime, then one more second.
	/// </summary>
	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		PumpkinWagon decoHouse = (PumpkinWagon)decoparts;
		float now = 0f;
		float limit = animTime;
		decoHouse.PlayTapAnimation();
		while (now < limit)
		{
			now += Time.deltaTime;
			yield return null;
		}
		yield return new WaitForSeconds(1f);
	}

	/// <summary>
	/// Same timing as the first stay but with the plain animation and a random 0.1 to 0.5 second
	/// pause.
	/// </summary>
	protected IEnumerator _StayAnimation(float animTime)
	{
		PumpkinWagon decoHouse = (PumpkinWagon)decoparts;
		float now = 0f;
		float limit = animTime;
		decoHouse.PlayAnimation();
		while (now < limit)
		{
			now += Time.deltaTime;
			yield return null;
		}
		yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.5f));
	}

	/// <summary>
	/// Entering faces back and toward the left when objManager has turned, else right; leaving
	/// faces front and the opposite side, so the two cases mirror each other.
	/// </summary>
	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		if (IsEnteringRoom)
		{
			character.SetBack();
			if (objManager.HasTurned)
			{
				character.SetLeft();
			}
			else
			{
				character.SetRight();
			}
		}
		else
		{
			character.SetFront();
			if (objManager.HasTurned)
			{
				character.SetRight();
			}
			else
			{
				character.SetLeft();
			}
		}
	}
}
