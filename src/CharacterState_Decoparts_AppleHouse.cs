/// <summary>
/// Walks a character through a visit to an apple house decoration. It waits for the house animation
/// to be idle, opens the door and jumps in to the stay point. It then sits, plays one tap stay
/// animation and a random number of ordinary stay animations, waits until the house allows leaving,
/// and jumps back out to the entry point before a random reaction. The house animation is locked
/// around each door crossing and unlocked once the door closes. defaultPosition holds the starting
/// spot so OnDecopartsMoving can put the character back there when the house moves.
/// </summary>
public class CharacterState_Decoparts_AppleHouse : CharacterState_DecopartsBase
{
	/// <summary>
	/// Stays zero until DecopartsRoutine records the start position.
	/// </summary>
	private UnityEngine.Vector3 defaultPosition = UnityEngine.Vector3.zero;

	public CharacterState_Decoparts_AppleHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_AppleHouse)
	{
	}

	public override void OnFinished()
	{
		// Base cleanup runs first; the house calls are skipped when no decoration is attached.
		base.OnFinished();
		if (decoparts != null)
		{
			((AppleHouse)decoparts).Finish();
			// The shadow is hidden during door jumps, so it is switched back on in case the state
			// ended mid-jump.
			animeManager.SetActiveShadow(true);
		}
	}

	protected override System.Collections.IEnumerator OnDecopartsMoving()
	{
		SetPosition(defaultPosition);
		if (decoparts != null)
		{
			// Clears any scale, rotation or door state left by an interrupted visit before the
			// base move routine starts.
			decoparts.transform.localScale = UnityEngine.Vector3.one;
			decoparts.transform.localRotation = UnityEngine.Quaternion.Euler(UnityEngine.Vector3.zero);
			((AppleHouse)decoparts).ResetDoor();
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		animeManager.SetActiveShadow(true);
		yield return null;
	}

	protected override System.Collections.IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		AppleHouse.RoutineParam routineParam = (AppleHouse.RoutineParam)param_;
		AppleHouse decoHouse = (AppleHouse)decoparts;
		// Captured before any movement, so this is where the character returns if the house is
		// moved.
		defaultPosition = GetPosition();
		// Entry and stay points are offsets from the house's local position.
		UnityEngine.Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		UnityEngine.Vector3 stayPosition = decoparts.transform.localPosition + routineParam.stayPoint;

		UpdateCharacterDivision(true);
		animeManager.Play(CharaAnime.Wait, null, false);
		yield return new UnityEngine.WaitForSeconds(0.5f);

		// The lock is requested first, then the loop polls each frame until the running house
		// animation stops, so the door never opens over another animation.
		decoHouse.RequestLockAnimation(true);
		while (decoHouse.IsAnimating())
		{
			yield return null;
		}
		decoHouse.OpenDoor();
		SetLookDirection(stayPosition);
		// The shadow is hidden only while passing through the door.
		animeManager.SetActiveShadow(false);
		PlayJumpMotionAsync(stayPosition, DEFAULT_JUMP_SPEED, 0.1f, null);
		yield return null;
		animeManager.SetActiveShadow(true);
		decoHouse.CloseDoor();
		decoHouse.RequestLockAnimation(false);

		playing = true;
		animeManager.Play(CharaAnime.Sit, null, false);
		UnityEngine.Vector3 sitDownPosition = character.transform.localPosition;
		// Nudges the seated character 0.1 forward; the 0.1 back step before leaving cancels it.
		sitDownPosition += UnityEngine.Vector3.forward * 0.1f;
		SetPosition(sitDownPosition);
		UpdateCharacterDivision(false);

		RunAsyncAndBlockedResume(_FirstStayAnimation(routineParam.stayAnimTime), null, null);
		yield return null;

		// Integer Random.Range excludes the max, so min 2 and max 5 gives 2 to 4 extra stays, and
		// equal values give none; an abort request also ends the loop.
		for (int stayCount = UnityEngine.Random.Range(routineParam.minStayCount, routineParam.maxStayCount); stayCount > 0 && !RequestingAbort(); stayCount--)
		{
			RunAsyncAndBlockedResume(_StayAnimation(routineParam.stayAnimTime), null, null);
			yield return null;
		}

		decoHouse.RequestLockAnimation(true);
		// Leaving needs both an idle house and CanExitRoom.
		while (decoHouse.IsAnimating() || !decoHouse.CanExitRoom())
		{
			yield return null;
		}
		UnityEngine.Vector3 sitUpPosition = character.transform.localPosition;
		sitUpPosition += UnityEngine.Vector3.back * 0.1f;
		SetPosition(sitUpPosition);
		playing = false;

		decoHouse.OpenDoor();
		animeManager.SetActiveShadow(false);
		PlayJumpMotionAsync(entryPosition, DEFAULT_JUMP_SPEED, 0.1f, null);
		yield return null;
		animeManager.SetActiveShadow(true);
		decoHouse.CloseDoor();
		decoHouse.RequestLockAnimation(false);

		// Values run from 0 to 3; 3 matches no case, so about one visit in four ends with no
		// reaction.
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

	protected System.Collections.IEnumerator _FirstStayAnimation(float animTime)
	{
		AppleHouse decoHouse = (AppleHouse)decoparts;
		float now = 0f;
		float limit = animTime;
		// The tap animation marks the first stay. Frame time is summed until animTime passes, then
		// a fixed one second pause follows.
		decoHouse.PlayTapAnimation();
		while (now < limit)
		{
			now += UnityEngine.Time.deltaTime;
			yield return null;
		}
		yield return new UnityEngine.WaitForSeconds(1f);
	}

	protected System.Collections.IEnumerator _StayAnimation(float animTime)
	{
		AppleHouse decoHouse = (AppleHouse)decoparts;
		float now = 0f;
		float limit = animTime;
		// Same timing as the first stay, but the trailing pause is random between 0.1 and 0.5
		// seconds.
		decoHouse.PlayAnimation();
		while (now < limit)
		{
			now += UnityEngine.Time.deltaTime;
			yield return null;
		}
		yield return new UnityEngine.WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.5f));
	}

	/// <summary>
	/// Entering faces the character back, left when the layout is turned and right otherwise;
	/// leaving faces it front with the sides swapped.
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
