/*
 * Drives a character into a decoration building, keeps it there for a random number of idle
 * cycles, then brings it back out. DecopartsRoutine picks one of three paths from the runtime type
 * of its parameter: a jump-and-sit sequence for a chimney house in stay mode, a clock-tower route,
 * or the default house route. OnDecopartsMoving and OnFinished branch the same way to reset or
 * finish the decoration. DecopartsRoutine stores the parameter and the shadow sprite in fields
 * that those two methods read later. Each building visit follows the same pairing: lock the
 * building's animation, wait for it to stop, open the door, move, close the door, unlock.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class CharacterState_Decoparts_DecoHouse : CharacterState_DecopartsBase
{
	/// <summary>
	/// Holds whichever RoutineParam type DecopartsRoutine received. OnFinished and
	/// OnDecopartsMoving test its type to decide whether the chimney handling applies.
	/// </summary>
	private object m_Param;

	/// <summary>
	/// The character's child "Shadow" sprite. Chimney stay mode sets its alpha to 0, and OnFinished
	/// restores it to opaque.
	/// </summary>
	private exSprite m_Shadow;

	/// <summary>
	/// Captured at the start of the house and clock-tower routes and restored by OnDecopartsMoving.
	/// The chimney stay path does not set it.
	/// </summary>
	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_DecoHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_DecoHouse)
	{
	}

	/// <summary>
	/// Runs the base cleanup first, then finishes the decoration. The chimney case is chosen by the
	/// type of m_Param and receives its sitIndex; the other two cases are chosen by the type of
	/// decoparts.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null)
		{
			if (m_Param is DecoHouseWithChimney.RoutineParam)
			{
				DecoHouseWithChimney.RoutineParam routineParam = (DecoHouseWithChimney.RoutineParam)m_Param;
				if (routineParam != null)
				{
					((DecoHouseWithChimney)decoparts).Finish(routineParam.sitIndex);
				}
			}
			else if (decoparts is Halloween15ClockTower)
			{
				((Halloween15ClockTower)decoparts).Finish();
			}
			else
			{
				((DecoHouse)decoparts).Finish();
			}
		}
		if (m_Shadow != null)
		{
			// Undoes the zero alpha applied in chimney stay mode; other paths simply get the same
			// opaque colour.
			m_Shadow.color = new Color(1f, 1f, 1f, 1f);
		}
	}

	/// <summary>
	/// Returns the character to defaultPosition and resets the decoration's scale and rotation
	/// before resetting its door or state. A chimney house with a stored param then moves the
	/// character to its entry point relative to the decoration's current position.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		SetPosition(defaultPosition);
		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		if (decoparts != null)
		{
			if (decoparts is DecoHouseWithChimney)
			{
				((DecoHouseWithChimney)decoparts).ResetDoor();
				if (m_Param != null && m_Param is DecoHouseWithChimney.RoutineParam)
				{
					Vector3 basePosition = decoparts.transform.localPosition;
					// For example, a decoration at (2,0,5) with entryPoint (-1,0.5,0) puts the
					// character at (1,0.5,5).
					SetPosition(basePosition + ((DecoHouseWithChimney.RoutineParam)m_Param).entryPoint);
				}
			}
			else if (decoparts is Halloween15ClockTower)
			{
				((Halloween15ClockTower)decoparts).DecoPartsMove();
			}
			else
			{
				((DecoHouse)decoparts).ResetDoor();
			}
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Param = param_;
		m_Shadow = character.transform.Find("Shadow").GetComponent<exSprite>();
		// Stay mode needs both a chimney param and isStayMode. A chimney param without the flag is
		// not caught here and falls through to the default branch.
		if (param_ is DecoHouseWithChimney.RoutineParam && ((DecoHouseWithChimney.RoutineParam)param_).isStayMode)
		{
			// Alpha 0 hides the shadow during the jumps and the sit; OnFinished makes it opaque
			// again.
			m_Shadow.color = new Color(1f, 1f, 1f, 0f);
			RunAsyncAndBlockedResume(_WithChimneyStayAnimation((DecoHouseWithChimney.RoutineParam)param_));
			yield return null;
		}
		else if (param_ is Halloween15ClockTower.RoutineParam)
		{
			RunAsyncAndBlockedResume(_HalloweenCloclTowerRoute((Halloween15ClockTower.RoutineParam)param_));
		}
		else
		{
			DecoHouse.RoutineParam routineParam_ = (DecoHouse.RoutineParam)param_;
			DecoHouse decoHouse = (DecoHouse)decoparts;
			defaultPosition = GetPosition();
			// The param points are offsets from the decoration's local position, so the route
			// follows the decoration wherever it is placed.
			Vector3 entryPosition = decoparts.transform.localPosition + routineParam_.entryPoint;
			Vector3 thresholdPosition = decoparts.transform.localPosition + routineParam_.thresholdPoint;
			Vector3 stayPosition = decoparts.transform.localPosition + routineParam_.stayPoint;
			bool isAutoDirection = routineParam_.isAutoDirection;
			// Turns the character's back to the viewer; objManager.HasTurned decides between left
			// and right.
			UpdateCharacterDivision(true);
			if (isAutoDirection)
			{
				// With auto direction, facing follows the path instead. Entry x 1 and threshold x
				// 0.4 give -0.6, so the character faces left.
				float entryToThresholdX = thresholdPosition.x - entryPosition.x;
				if (entryToThresholdX < 0f)
				{
					character.SetLeft();
				}
				else
				{
					character.SetRight();
				}
			}
			PlayLoop(CharaAnime.Wait);
			// Waits half a second, then locks the building's own animation and waits for any
			// animation in progress to finish before the door opens.
			yield return new WaitForSeconds(0.5f);
			decoHouse.RequestLockAnimation(true);
			while (decoHouse.IsAnimating())
			{
				yield return null;
			}
			decoHouse.OpenDoor();
			animeManager.Play(CharaAnime.Run);
			// Accumulates frame time and lerps linearly. Vector3.Lerp clamps t, so the overshoot
			// on the last frame lands exactly on the threshold: with a time of 1 and 0.3 s frames,
			// t runs 0.3, 0.6, 0.9, then 1.2 clamped to 1. A time of 0 or less skips the move
			// entirely.
			for (float now = 0f; now < routineParam_.thresholdPointReachTime; )
			{
				now += Time.deltaTime;
				Vector3 position = Vector3.Lerp(entryPosition, thresholdPosition, now / routineParam_.thresholdPointReachTime);
				SetPosition(position);
				yield return null;
			}
			yield return null;
			animeManager.Play(CharaAnime.Run);
			for (float now = 0f; now < routineParam_.stayPointReachTime; )
			{
				now += Time.deltaTime;
				Vector3 position2 = Vector3.Lerp(thresholdPosition, stayPosition, now / routineParam_.stayPointReachTime);
				Vector3 localPosition = decoparts.transform.localPosition;
				// Pins depth to the decoration's z plus 0.09, whatever z the stay point has, for
				// the whole walk inside.
				position2.z = localPosition.z + 0.09f;
				SetPosition(position2);
				yield return null;
			}
			yield return null;
			decoHouse.CloseDoor();
			decoHouse.RequestLockAnimation(false);
			// playing stays true only while the character sits inside; it is cleared before the
			// walk out.
			playing = true;
			animeManager.Play(CharaAnime.Sit);
			Vector3 sitDownPosition = character.transform.localPosition;
			// The 0.1 forward nudge for sitting is undone by the 0.1 back step when standing up,
			// so depth returns to where it was.
			sitDownPosition += Vector3.forward * 0.1f;
			SetPosition(sitDownPosition);
			UpdateCharacterDivision(false);
			RunAsyncAndBlockedResume(_FirstStayAnimation(routineParam_.stayAnimTime));
			yield return null;
			// The integer Random.Range excludes its max, so min 2 and max 5 give 2, 3 or 4 cycles,
			// and min equal to max gives exactly min. An abort request ends the loop early.
			int stayCount = UnityEngine.Random.Range(routineParam_.minStayCount, routineParam_.maxStayCount);
			while (stayCount > 0 && !RequestingAbort())
			{
				RunAsyncAndBlockedResume(_StayAnimation(routineParam_.stayAnimTime));
				yield return null;
				stayCount--;
			}
			decoHouse.RequestLockAnimation(true);
			// Leaving needs both the building's animation to be idle and CanExitRoom to be true.
			while (decoHouse.IsAnimating() || !decoHouse.CanExitRoom())
			{
				yield return null;
			}
			Vector3 sitUpPosition = character.transform.localPosition;
			sitUpPosition += Vector3.back * 0.1f;
			SetPosition(sitUpPosition);
			if (isAutoDirection)
			{
				// Facing is recomputed for the way out, from the stay point toward the threshold.
				float stayToThresholdX = thresholdPosition.x - stayPosition.x;
				if (stayToThresholdX < 0f)
				{
					character.SetLeft();
				}
				else
				{
					character.SetRight();
				}
			}
			playing = false;
			decoHouse.OpenDoor();
			animeManager.Play(CharaAnime.Run);
			for (float now = 0f; now < routineParam_.stayPointReachTime; )
			{
				now += Time.deltaTime;
				Vector3 position3 = Vector3.Lerp(stayPosition, thresholdPosition, now / routineParam_.stayPointReachTime);
				// Uses the same depth pin as the walk in, so the character keeps the same depth
				// until it is back at the threshold.
				position3.z = decoparts.transform.localPosition.z + 0.09f;
				SetPosition(position3);
				yield return null;
			}
			yield return null;
			SetNormalizePosition();
			animeManager.Play(CharaAnime.Run);
			for (float now = 0f; now < routineParam_.thresholdPointReachTime; )
			{
				now += Time.deltaTime;
				Vector3 position4 = Vector3.Lerp(thresholdPosition, entryPosition, now / routineParam_.thresholdPointReachTime);
				SetPosition(position4);
				yield return null;
			}
			yield return null;
			decoHouse.CloseDoor();
			decoHouse.RequestLockAnimation(false);
			// Range(0,4) yields 0 to 3. Value 3 has no case, so each of the three reactions has a
			// one-in-four chance and a quarter of exits play none.
			switch (UnityEngine.Random.Range(0, 4))
			{
			case 0:
				PlayAnimeAsync(CharaAnime.Glad);
				yield return null;
				break;
			case 1:
				PlayAnimeAsync(CharaAnime.FarmCare);
				yield return null;
				break;
			case 2:
				PlayAnimeAsync(CharaAnime.Tumble);
				yield return null;
				PlayAnimeAsync(CharaAnime.Surprise);
				yield return null;
				break;
			}
		}
	}

	/// <summary>
	/// Plays the building's tap animation, counts frame time up to animTime, then makes an
	/// abortable one-second wait call. It casts decoparts to DecoHouse.
	/// </summary>
	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		DecoHouse decoHouse = (DecoHouse)decoparts;
		float now = 0f;
		float limit = animTime;
		decoHouse.PlayTapAnimation();
		while (now < limit)
		{
			now += Time.deltaTime;
			yield return null;
		}
		WaitForSecondWithRequestingAbort(1f);
		yield return null;
	}

	/// <summary>
	/// Plays the building's regular animation, waits animTime, then pauses a random 0.1 to 0.5
	/// seconds; the float Range includes both ends.
	/// </summary>
	protected IEnumerator _StayAnimation(float animTime)
	{
		DecoHouse decoHouse = (DecoHouse)decoparts;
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
	/// Entering faces the character's back and exiting faces its front. HasTurned swaps the side:
	/// when not turned, entering faces right and exiting faces left.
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

	/// <summary>
	/// The parameter shadows the field of the same name. The jump curve's control point is the
	/// midpoint of entry and landing lifted by twice Character.JumpVector: entry (0,0,0), landing
	/// (2,1,0) and JumpVector (0,1,0) give (1,2.5,0).
	/// </summary>
	private IEnumerator _WithChimneyStayAnimation(DecoHouseWithChimney.RoutineParam m_Param)
	{
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 entryPosition = basePosition + m_Param.entryPoint;
		Vector3 sitLandPosition = basePosition + m_Param.sitLandPoint;
		Vector3 sitRotatePosition = basePosition + m_Param.sitRotatePoint;
		Vector3 sitPosition = basePosition + m_Param.sitPoint;
		Bezier2 bezier = new Bezier2(entryPosition, (entryPosition + sitLandPosition) * 0.5f + Character.JumpVector * 2f, sitLandPosition);
		// Faces toward the landing point and front-on, and applies this again after the Jump1
		// take-off.
		character.Direction = ((entryPosition.x < sitLandPosition.x) ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT) | Character.DIRECTION.FRONT;
		PlayAnimeAsync(CharaAnime.Jump1);
		yield return null;
		character.Direction = ((entryPosition.x < sitLandPosition.x) ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT) | Character.DIRECTION.FRONT;
		animeManager.Play(CharaAnime.Jump2);
		float jumpLength = animeManager.GetAnimeLength(CharaAnime.Jump2);
		float limit = jumpLength;
		float t = 0f;
		// Progress is measured against the length of the Jump2 animation. The last sample can fall
		// short of 1, so the line after the loop snaps to the exact end.
		while (t < limit)
		{
			SetPosition(bezier.GetPointAtTime(t / jumpLength));
			t += Time.deltaTime;
			yield return null;
		}
		SetPosition(bezier.GetPointAtTime(1f));
		animeManager.PlayLoop(CharaAnime.HalfSitting);
		yield return null;
		WaitForSecond(0.2f);
		yield return null;
		character.SetFront();
		animeManager.PlayLoop(CharaAnime.HalfSitting);
		yield return null;
		WaitForSecond(0.2f);
		yield return null;
		// Turns toward the sit point with the back showing, then steps to the rotate point before
		// sitting down.
		character.Direction = ((sitLandPosition.x < sitPosition.x) ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT) | Character.DIRECTION.BACK;
		SetPosition(sitRotatePosition);
		WaitForSecond(0.4f);
		yield return null;
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown, sitPosition, animeManager.GetAnimeLength(CharaAnime.Sitdown));
		yield return null;
		animeManager.PlayLoop(CharaAnime.Sit);
		// Sits for a random float time between minSitTime and maxSitTime, using the abortable
		// wait.
		WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(m_Param.minSitTime, m_Param.maxSitTime));
		yield return null;
		PlayAnimeAndMoveAsync(CharaAnime.Situp, sitLandPosition, animeManager.GetAnimeLength(CharaAnime.Situp));
		yield return null;
		// The return arc mirrors the first one, starting at the landing point and ending at entry.
		Bezier2 bezier2 = new Bezier2(sitLandPosition, (sitLandPosition + entryPosition) * 0.5f + Character.JumpVector * 2f, entryPosition);
		Character jumpingCharacter = this.character;
		Character.DIRECTION direction;
		// Faces back toward the entry side: an entry left of the landing point gives LEFT.
		if (entryPosition.x < sitLandPosition.x)
		{
			direction = Character.DIRECTION.LEFT;
		}
		else
		{
			direction = Character.DIRECTION.RIGHT;
		}
		jumpingCharacter.Direction = (direction | Character.DIRECTION.BACK);
		PlayAnimeAsync(CharaAnime.Jump1);
		yield return null;
		Character landingCharacter = this.character;
		Character.DIRECTION direction2;
		if (entryPosition.x < sitLandPosition.x)
		{
			direction2 = Character.DIRECTION.LEFT;
		}
		else
		{
			direction2 = Character.DIRECTION.RIGHT;
		}
		landingCharacter.Direction = (direction2 | Character.DIRECTION.BACK);
		// Switches to front-facing after the back-facing direction set for take-off, before the
		// airborne part of the jump.
		character.SetFront();
		animeManager.Play(CharaAnime.Jump2);
		jumpLength = animeManager.GetAnimeLength(CharaAnime.Jump2);
		limit = jumpLength;
		t = 0f;
		while (t < limit)
		{
			SetPosition(bezier2.GetPointAtTime(t / jumpLength));
			t += Time.deltaTime;
			yield return null;
		}
		// Snaps to the exact entry point, since the last sampled point may stop short, then plays
		// the Jump3 landing.
		SetPosition(entryPosition);
		PlayAnimeAsync(CharaAnime.Jump3);
		yield return null;
	}

	/// <summary>
	/// Follows the default house route with these differences: no auto direction, CloseDoor(false)
	/// on the way in and CloseDoor(true) on the way out, and the idle cycles written inline instead
	/// of calling the helpers that cast decoparts to DecoHouse.
	/// </summary>
	private IEnumerator _HalloweenCloclTowerRoute(Halloween15ClockTower.RoutineParam param_)
	{
		Halloween15ClockTower.RoutineParam routineParam_ = param_;
		Halloween15ClockTower decoHouse = (Halloween15ClockTower)decoparts;
		defaultPosition = GetPosition();
		Vector3 entryPosition = decoparts.transform.localPosition + routineParam_.entryPoint;
		Vector3 thresholdPosition = decoparts.transform.localPosition + routineParam_.thresholdPoint;
		Vector3 stayPosition = decoparts.transform.localPosition + routineParam_.stayPoint;
		UpdateCharacterDivision(true);
		PlayLoop(CharaAnime.Wait);
		yield return new WaitForSeconds(0.5f);
		decoHouse.RequestLockAnimation(true);
		while (decoHouse.IsAnimating())
		{
			yield return null;
		}
		decoHouse.OpenDoor();
		animeManager.Play(CharaAnime.Run);
		for (float now = 0f; now < routineParam_.thresholdPointReachTime; )
		{
			now += Time.deltaTime;
			Vector3 position = Vector3.Lerp(entryPosition, thresholdPosition, now / routineParam_.thresholdPointReachTime);
			SetPosition(position);
			yield return null;
		}
		yield return null;
		animeManager.Play(CharaAnime.Run);
		for (float now = 0f; now < routineParam_.stayPointReachTime; )
		{
			now += Time.deltaTime;
			Vector3 position2 = Vector3.Lerp(thresholdPosition, stayPosition, now / routineParam_.stayPointReachTime);
			Vector3 localPosition = decoparts.transform.localPosition;
			position2.z = localPosition.z + 0.09f;
			SetPosition(position2);
			yield return null;
		}
		yield return null;
		decoHouse.CloseDoor(false);
		decoHouse.RequestLockAnimation(false);
		playing = true;
		animeManager.Play(CharaAnime.Sit);
		Vector3 sitDownPosition = character.transform.localPosition;
		sitDownPosition += Vector3.forward * 0.1f;
		SetPosition(sitDownPosition);
		UpdateCharacterDivision(false);
		decoHouse.PlayTapAnimation();
		for (float now = 0f; now < routineParam_.stayAnimTime; )
		{
			now += Time.deltaTime;
			yield return null;
		}
		WaitForSecondWithRequestingAbort(1f);
		yield return null;
		// Same cycle count as the house route: min inclusive, max exclusive, and stopped by an
		// abort request.
		int staycount = UnityEngine.Random.Range(routineParam_.minStayCount, routineParam_.maxStayCount);
		while (staycount > 0 && !RequestingAbort())
		{
			decoHouse.PlayAnimation();
			for (float now = 0f; now < routineParam_.stayAnimTime; )
			{
				now += Time.deltaTime;
				yield return null;
			}
			// Pauses a random 0.1 to 0.5 seconds between cycles, then yields one extra frame.
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.5f));
			yield return null;
			staycount--;
		}
		decoHouse.RequestLockAnimation(true);
		while (decoHouse.IsAnimating() || !decoHouse.CanExitRoom())
		{
			yield return null;
		}
		Vector3 sitUpPosition = character.transform.localPosition;
		sitUpPosition += Vector3.back * 0.1f;
		SetPosition(sitUpPosition);
		playing = false;
		decoHouse.OpenDoor();
		animeManager.Play(CharaAnime.Run);
		for (float now = 0f; now < routineParam_.stayPointReachTime; )
		{
			now += Time.deltaTime;
			Vector3 position3 = Vector3.Lerp(stayPosition, thresholdPosition, now / routineParam_.stayPointReachTime);
			position3.z = decoparts.transform.localPosition.z + 0.09f;
			SetPosition(position3);
			yield return null;
		}
		yield return null;
		SetNormalizePosition();
		animeManager.Play(CharaAnime.Run);
		for (float now = 0f; now < routineParam_.thresholdPointReachTime; )
		{
			now += Time.deltaTime;
			Vector3 position4 = Vector3.Lerp(thresholdPosition, entryPosition, now / routineParam_.thresholdPointReachTime);
			SetPosition(position4);
			yield return null;
		}
		yield return null;
		decoHouse.CloseDoor(true);
		decoHouse.RequestLockAnimation(false);
		// As in the house route, the value 3 plays no reaction.
		switch (UnityEngine.Random.Range(0, 4))
		{
		case 0:
			PlayAnimeAsync(CharaAnime.Glad);
			yield return null;
			break;
		case 1:
			PlayAnimeAsync(CharaAnime.FarmCare);
			yield return null;
			break;
		case 2:
			PlayAnimeAsync(CharaAnime.Tumble);
			yield return null;
			PlayAnimeAsync(CharaAnime.Surprise);
			yield return null;
			break;
		}
		yield return null;
	}
}
