/*
 * Plays a character visiting a church-house decoration: it runs in through the door and sits
 * inside with the light on for a random number of stay animations. It then runs back out and ends
 * with a random reaction. Each door movement is bracketed by RequestLockAnimation(true) and
 * (false), and each lock first waits for IsAnimating to clear. OnDecopartsMoving undoes the visit
 * by putting the character back at the position captured when the routine started. It also resets
 * the house's scale, rotation and door before calling Finish.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_ChurchHouse : CharacterState_DecopartsBase
{
	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_ChurchHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_DecoHouse)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null)
		{
			((ChurchHouse)decoparts).Finish();
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		SetPosition(defaultPosition);
		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			((ChurchHouse)decoparts).ResetDoor();
			((ChurchHouse)decoparts).Finish();
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		ChurchHouse.RoutineParam routineParam = (ChurchHouse.RoutineParam)param_;
		ChurchHouse decoHouse = (ChurchHouse)decoparts;
		defaultPosition = GetPosition();
		Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		Vector3 thresholdPosition = decoparts.transform.localPosition + routineParam.thresholdPoint;
		Vector3 stayPosition = decoparts.transform.localPosition + routineParam.stayPoint;
		UpdateCharacterDivision(true);
		animeManager.Play(CharaAnime.Wait, null, false);
		yield return new WaitForSeconds(0.5f);
		// Locks the house and waits for its own animation to stop before the door opens.
		decoHouse.RequestLockAnimation(true);
		while (decoHouse.IsAnimating())
		{
			yield return null;
		}
		decoHouse.OpenDoor();
		decoHouse.DingDong();
		animeManager.Play(CharaAnime.Run, null, false);
		{
			float now = 0f;
			float limit = routineParam.thresholdPointReachTime;
			while (now < limit)
			{
				now += Time.deltaTime;
				// now/limit can pass 1 on the last frame, but Vector3.Lerp clamps it, so the
				// character ends exactly on the threshold. A limit of 0 skips the move entirely.
				Vector3 position = Vector3.Lerp(entryPosition, thresholdPosition, now / limit);
				SetPosition(position);
				yield return null;
			}
		}
		yield return null;
		animeManager.Play(CharaAnime.Run, null, false);
		{
			float now = 0f;
			float limit = routineParam.stayPointReachTime;
			while (now < limit)
			{
				now += Time.deltaTime;
				Vector3 position = Vector3.Lerp(thresholdPosition, stayPosition, now / limit);
				SetPosition(position);
				yield return null;
			}
		}
		yield return null;
		decoHouse.CloseDoor();
		decoHouse.RequestLockAnimation(false);
		playing = true;
		decoHouse.SetLight(true);
		animeManager.Play(CharaAnime.Sit, null, false);
		Vector3 sitDownPosition = character.transform.localPosition;
		// Nudges the character 0.1 forward while it sits; the matching 0.1 back step is applied
		// before it leaves.
		sitDownPosition += Vector3.forward * 0.1f;
		SetPosition(sitDownPosition);
		UpdateCharacterDivision(false);
		// The first stay starts the tap animation and waits animTime plus 1 second. Later stays
		// use PlayAnimation with a 0.1 to 0.5 second gap.
		RunAsyncAndBlockedResume(_FirstStayAnimation(routineParam.stayAnimTime), null, null);
		yield return null;
		// Int Random.Range excludes the max, so min 2 and max 5 give 2, 3 or 4 stays. The loop
		// also ends early once RequestingAbort returns true.
		for (int stayCount = Random.Range(routineParam.minStayCount, routineParam.maxStayCount); stayCount > 0 && !RequestingAbort(); stayCount--)
		{
			RunAsyncAndBlockedResume(_StayAnimation(routineParam.stayAnimTime), null, null);
			yield return null;
		}
		decoHouse.RequestLockAnimation(true);
		// Leaves only when the house is still and reports CanExitRoom.
		while (decoHouse.IsAnimating() || !decoHouse.CanExitRoom())
		{
			yield return null;
		}
		Vector3 sitUpPosition = character.transform.localPosition;
		sitUpPosition += Vector3.back * 0.1f;
		SetPosition(sitUpPosition);
		playing = false;
		decoHouse.SetLight(false);
		decoHouse.OpenDoor();
		animeManager.Play(CharaAnime.Run, null, false);
		{
			float now = 0f;
			float limit = routineParam.stayPointReachTime;
			while (now < limit)
			{
				now += Time.deltaTime;
				Vector3 position = Vector3.Lerp(stayPosition, thresholdPosition, now / limit);
				SetPosition(position);
				yield return null;
			}
		}
		yield return null;
		SetNormalizePosition();
		animeManager.Play(CharaAnime.Run, null, false);
		{
			float now = 0f;
			float limit = routineParam.thresholdPointReachTime;
			while (now < limit)
			{
				now += Time.deltaTime;
				Vector3 position = Vector3.Lerp(thresholdPosition, entryPosition, now / limit);
				SetPosition(position);
				yield return null;
			}
		}
		yield return null;
		decoHouse.CloseDoor();
		decoHouse.RequestLockAnimation(false);
		// The int range gives 0..3: 0 plays glad, 1 farm care, and 2 tumble then surprise. Case 3
		// matches no case, so no reaction plays.
		switch (Random.Range(0, 4))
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
	/// Counts animTime in frame deltas after starting the tap animation, then waits one more
	/// second.
	/// </summary>
	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		ChurchHouse decoHouse = (ChurchHouse)decoparts;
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

	protected IEnumerator _StayAnimation(float animTime)
	{
		ChurchHouse decoHouse = (ChurchHouse)decoparts;
		float now = 0f;
		float limit = animTime;
		decoHouse.PlayAnimation();
		while (now < limit)
		{
			now += Time.deltaTime;
			yield return null;
		}
		yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
	}

	/// <summary>
	/// Entering sets back-facing, left when objManager.HasTurned and right otherwise; leaving sets
	/// front-facing with the sides swapped. The sides are the reverse of those in the present-box
	/// and bed states.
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
