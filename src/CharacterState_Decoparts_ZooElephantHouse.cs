/*
 * Plays a cat's visit to a decorative house as a coroutine state, with two paths chosen by the
 * param. A chimney house in stay mode has the cat jump onto a seat along a curve, sit for a random
 * time and jump back. Any other param is read as an elephant-house visit: the cat waits for the
 * house to be idle, runs in through the open door in two lerped legs, sits for a random number of
 * stay animations, waits until the house allows exit and runs back out. DecopartsRoutine stores
 * m_Param, m_Shadow and defaultPosition, which OnDecopartsMoving and OnFinished later read to
 * reset the house, the door and the shadow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_ZooElephantHouse : CharacterState_DecopartsBase
{
	/// <summary>
	/// Param received by DecopartsRoutine; the overrides test its type to tell a chimney-house
	/// visit apart from the other house kinds.
	/// </summary>
	private object m_Param;

	private exSprite m_Shadow;

	/// <summary>
	/// Character position captured at the start of an elephant-house visit and restored by
	/// OnDecopartsMoving; a chimney stay leaves it at zero and relies on the entry-point reposition
	/// instead.
	/// </summary>
	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_ZooElephantHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_ZooElephantHouse)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null)
		{
			// A chimney house finishes with the seat index from its param; the clock tower and
			// elephant house take no argument.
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
				((ZooElephantHouse)decoparts).Finish();
			}
		}
		if (m_Shadow != null)
		{
			// Stay mode set the shadow alpha to 0, so full opacity is put back here.
			m_Shadow.color = new Color(1f, 1f, 1f, 1f);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// Restores the pre-visit position first; a chimney visit then overrides it with a point
		// relative to the house's current position, since the house itself may have moved.
		SetPosition(defaultPosition);
		if (decoparts != null)
		{
			// Undoes any scale or rotation the house animation left on the deco part.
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
					SetPosition(basePosition + ((DecoHouseWithChimney.RoutineParam)m_Param).entryPoint);
				}
			}
			else if (decoparts is Halloween15ClockTower)
			{
				((Halloween15ClockTower)decoparts).DecoPartsMove();
			}
			else
			{
				((ZooElephantHouse)decoparts).ResetDoor();
			}
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Param = param_;
		m_Shadow = character.transform.Find("Shadow").GetComponent<exSprite>();
		// Stay mode hides the shadow and runs the jump-and-sit sequence instead of the walk-in.
		if (param_ is DecoHouseWithChimney.RoutineParam && ((DecoHouseWithChimney.RoutineParam)param_).isStayMode)
		{
			m_Shadow.color = new Color(1f, 1f, 1f, 0f);
			RunAsyncAndBlockedResume(_WithChimneyStayAnimation((DecoHouseWithChimney.RoutineParam)param_));
			yield return null;
		}
		else
		{
			// Every other param is cast as an elephant-house param. The three waypoints are
			// offsets added to the house's local position.
			ZooElephantHouse.RoutineParam routineParam = (ZooElephantHouse.RoutineParam)param_;
			ZooElephantHouse decoHouse = (ZooElephantHouse)decoparts;
			defaultPosition = GetPosition();
			Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
			Vector3 thresholdPosition = decoparts.transform.localPosition + routineParam.thresholdPoint;
			Vector3 stayPosition = decoparts.transform.localPosition + routineParam.stayPoint;
			UpdateCharacterDivision(true);
			PlayLoop(CharaAnime.Wait);
			yield return new WaitForSeconds(0.5f);
			// The door is not opened until the house's own animation has finished.
			while (decoHouse.IsAnimating())
			{
				yield return null;
			}
			decoHouse.OpenDoor();
			decoHouse.RequestLockAnimation(true);
			animeManager.Play(CharaAnime.Run, null);
			float now = 0f;
			// Vector3.Lerp clamps its factor to 1, so an overshooting last frame still lands on
			// the threshold: with a 1 s reach time and 0.3 s frames, now goes 0.3, 0.6, 0.9, 1.2
			// and the last factor clamps to 1.
			while (now < routineParam.thresholdPointReachTime)
			{
				now += Time.deltaTime;
				Vector3 position = Vector3.Lerp(entryPosition, thresholdPosition, now / routineParam.thresholdPointReachTime);
				SetPosition(position);
				yield return null;
			}
			yield return null;
			animeManager.Play(CharaAnime.Run, null);
			float now2 = 0f;
			while (now2 < routineParam.stayPointReachTime)
			{
				now2 += Time.deltaTime;
				Vector3 position2 = Vector3.Lerp(thresholdPosition, stayPosition, now2 / routineParam.stayPointReachTime);
				SetPosition(position2);
				yield return null;
			}
			yield return null;
			decoHouse.CloseDoor(true);
			playing = true;
			animeManager.Play(CharaAnime.Sit, null);
			Vector3 sitDownPosition = character.transform.localPosition;
			// Nudges the cat forward while seated; the matching Vector3.back step at sit-up
			// cancels it.
			sitDownPosition += Vector3.forward * 0.1f;
			SetPosition(sitDownPosition);
			UpdateCharacterDivision(false);
			RunAsyncAndBlockedResume(_FirstStayAnimation(routineParam.stayAnimTime));
			yield return null;
			// The integer Random.Range excludes the max, so min 2 and max 5 give 2, 3 or 4 extra
			// stays. An abort request ends the loop early.
			int randRange = UnityEngine.Random.Range(routineParam.minStayCount, routineParam.maxStayCount);
			while (randRange > 0)
			{
				if (RequestingAbort())
				{
					break;
				}
				RunAsyncAndBlockedResume(_StayAnimation(routineParam.stayAnimTime));
				yield return null;
				randRange--;
			}
			decoHouse.RequestLockAnimation(true);
			// Holds the animation lock and waits until the house is idle and reports that the room
			// can be exited.
			while (decoHouse.IsAnimating() || !decoHouse.CanExitRoom())
			{
				yield return null;
			}
			Vector3 sitUpPosition = character.transform.localPosition;
			sitUpPosition += Vector3.back * 0.1f;
			SetPosition(sitUpPosition);
			playing = false;
			decoHouse.OpenDoor();
			decoHouse.RequestLockAnimation(false);
			animeManager.Play(CharaAnime.Run, null);
			float now3 = 0f;
			while (now3 < routineParam.stayPointReachTime)
			{
				now3 += Time.deltaTime;
				Vector3 position3 = Vector3.Lerp(stayPosition, thresholdPosition, now3 / routineParam.stayPointReachTime);
				SetPosition(position3);
				yield return null;
			}
			yield return null;
			SetNormalizePosition();
			animeManager.Play(CharaAnime.Run, null);
			float now4 = 0f;
			while (now4 < routineParam.thresholdPointReachTime)
			{
				now4 += Time.deltaTime;
				Vector3 position4 = Vector3.Lerp(thresholdPosition, entryPosition, now4 / routineParam.thresholdPointReachTime);
				SetPosition(position4);
				yield return null;
			}
			CatVoice();
			PlayAnimeAsync(CharaAnime.Glad);
			yield return null;
			PlayAnimeAsync(CharaAnime.Glad);
			yield return null;
			PlayAnimeAsync(CharaAnime.Glad);
			yield return null;
			decoHouse.CloseDoor(false);
			decoHouse.RequestLockAnimation(false);
			// Range(0, 4) yields 0 to 3, and 3 matches no case, so one exit in four adds no extra
			// animation.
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
	/// The first stay triggers the house's tap animation, then counts animTime seconds of frames.
	/// </summary>
	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		ZooElephantHouse decoHouse = (ZooElephantHouse)decoparts;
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

	protected IEnumerator _StayAnimation(float animTime)
	{
		ZooElephantHouse decoHouse = (ZooElephantHouse)decoparts;
		float now = 0f;
		float limit = animTime;
		decoHouse.PlayAnimation();
		while (now < limit)
		{
			now += Time.deltaTime;
			yield return null;
		}
		// A random pause of 0.1 to 0.5 s separates repeated stays.
		yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.5f));
	}

	/// <summary>
	/// Entering faces the cat's back, to the left if the scene is turned and to the right
	/// otherwise; leaving faces front with the sides swapped.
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

	private void CatVoice()
	{
		// The roll is 0 to 79: 0–20 plays voice 1 (21 values), 21–40 voice 2, 41–60 voice 3 and
		// 61–79 voice 4 (19 values).
		int voiceRoll = UnityEngine.Random.Range(0, 80);
		if (voiceRoll <= 20)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice1);
		}
		else if (voiceRoll <= 40)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice2);
		}
		else if (voiceRoll <= 60)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice3);
		}
		else
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice4);
		}
	}

	private IEnumerator _WithChimneyStayAnimation(DecoHouseWithChimney.RoutineParam stayParam)
	{
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 entryPosition = basePosition + stayParam.entryPoint;
		Vector3 sitLandPosition = basePosition + stayParam.sitLandPoint;
		Vector3 sitRotatePosition = basePosition + stayParam.sitRotatePoint;
		Vector3 sitPosition = basePosition + stayParam.sitPoint;
		// The middle point is the midpoint of entry and landing, offset by twice
		// Character.JumpVector.
		Bezier2 firstJumpBezier = new Bezier2(entryPosition, (entryPosition + sitLandPosition) * 0.5f + Character.JumpVector * 2f, sitLandPosition);
		character.Direction = (((entryPosition.x < sitLandPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left) | Character.DIRECTION.Back);
		PlayAnimeAsync(CharaAnime.Jump1);
		yield return null;
		character.Direction = (((entryPosition.x < sitLandPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left) | Character.DIRECTION.Back);
		animeManager.Play(CharaAnime.Jump2, null);
		// The jump lasts as long as the Jump2 clip, so the arc and the clip end together.
		float firstJumpJobTime = animeManager.GetAnimeLength(CharaAnime.Jump2);
		float time = 0f;
		while (time < firstJumpJobTime)
		{
			SetPosition(firstJumpBezier.GetPointAtTime(time / firstJumpJobTime));
			time += Time.deltaTime;
			yield return null;
		}
		// Each sample is taken before time advances, so the last one falls short of 1; this snaps
		// the cat onto the landing point.
		SetPosition(firstJumpBezier.GetPointAtTime(1f));
		animeManager.PlayLoop(CharaAnime.HalfSitting);
		yield return null;
		WaitForSecond(0.2f);
		yield return null;
		character.SetFront();
		animeManager.PlayLoop(CharaAnime.HalfSitting);
		yield return null;
		WaitForSecond(0.2f);
		yield return null;
		// Faces from the landing point toward the seat before sliding to the rotate point.
		character.Direction = ((sitLandPosition.x < sitPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left);
		SetPosition(sitRotatePosition);
		WaitForSecond(0.4f);
		yield return null;
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown, sitPosition, animeManager.GetAnimeLength(CharaAnime.Sitdown));
		yield return null;
		animeManager.PlayLoop(CharaAnime.Sit);
		// The float Random.Range includes both ends, so a sit lasts from minSitTime to maxSitTime
		// seconds.
		WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(stayParam.minSitTime, stayParam.maxSitTime));
		yield return null;
		PlayAnimeAndMoveAsync(CharaAnime.Situp, sitLandPosition, animeManager.GetAnimeLength(CharaAnime.Situp));
		yield return null;
		// The return arc mirrors the first jump, from the landing point back to the entry point,
		// facing the other way.
		Bezier2 bezier = new Bezier2(sitLandPosition, (sitLandPosition + entryPosition) * 0.5f + Character.JumpVector * 2f, entryPosition);
		character.Direction = ((entryPosition.x < sitLandPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right);
		PlayAnimeAsync(CharaAnime.Jump1);
		yield return null;
		character.Direction = ((entryPosition.x < sitLandPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right);
		character.SetFront();
		animeManager.Play(CharaAnime.Jump2, null);
		float jobTime = animeManager.GetAnimeLength(CharaAnime.Jump2);
		float time2 = 0f;
		while (time2 < jobTime)
		{
			SetPosition(bezier.GetPointAtTime(time2 / jobTime));
			time2 += Time.deltaTime;
			yield return null;
		}
		// Snaps to the entry point for the same reason as the first jump.
		SetPosition(entryPosition);
		PlayAnimeAsync(CharaAnime.Jump3);
		yield return null;
	}
}
