/*
 * Drives a character through one visit to a WinterDollHouse decoration. DecopartsRoutine caches
 * the house and its RoutineParam, rolls a stay length, faces the character toward the house and
 * starts one of five action coroutines chosen by the param's actionType. Each action uses the same
 * frame: lock the house's animation and wait until it stops, go through the door to the threshold,
 * run actionRoute1 with smog on, act at the route's end or at actionRoute2[0], wait until the
 * house lets the character leave, then retrace the route in reverse to the entry point.
 * OnDecopartsMoving puts the house's props back to rest before the base move, and OnFinished
 * restores the shadow and calls the house's Finish with the param's useMask.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_WinterDollHouse : CharacterState_DecopartsBase
{
	private WinterDollHouse m_Decoparts;

	/// <summary>
	/// Copied from the param's entryPoint; every action ends by running back here and snapping onto
	/// it.
	/// </summary>
	private Vector3 m_EntryPos = Vector3.zero;

	/// <summary>
	/// Null until DecopartsRoutine runs, so OnFinished checks it before calling Finish.
	/// </summary>
	private WinterDollHouse.RoutineParam m_Param;

	/// <summary>
	/// Stay length in seconds, rolled once per visit; the eat, kotatsu, sleep and fun actions use
	/// it, the roof action does not.
	/// </summary>
	private float m_ActionTime;

	private int m_FoodId;

	public CharacterState_Decoparts_WinterDollHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_WinterDollHouse)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		// Either reference may still be null if the state ends before DecopartsRoutine has run.
		if (m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.Finish(m_Param.useMask);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if (m_Decoparts != null)
		{
			// Returns the house's scale, rotation, door, phenom object and window to their reset
			// state before the base moving routine starts.
			m_Decoparts.transform.localScale = Vector3.one;
			m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			m_Decoparts.ResetDoor();
			m_Decoparts.ResetPhenomObject();
			m_Decoparts.CloseWindow();
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts = (WinterDollHouse)decoparts;
		m_Param = (WinterDollHouse.RoutineParam)param_;
		m_EntryPos = m_Param.entryPoint;
		// Float overload of Random.Range, so any value between the bounds can come out, e.g. min
		// 10 and max 20 can give a stay of 14.3 seconds.
		m_ActionTime = Random.Range(m_Param.minActionTime, m_Param.maxActionTime);
		m_FoodId = Random.Range(0, 2);
		// Faces the character away from the camera toward the house; a turned house uses BackRight
		// instead of Back.
		if (m_Decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}
		character.SetBack();
		yield return null;
		// An actionType outside these five cases starts no action, and the routine simply ends.
		switch (m_Param.actionType)
		{
		case WinterDollHouse.ActionType.KOTATSU:
			RunAsyncAndBlockedResume(_KotatsuAction(), null);
			break;
		case WinterDollHouse.ActionType.EAT:
			RunAsyncAndBlockedResume(_EatAction(), null);
			yield return null;
			break;
		case WinterDollHouse.ActionType.SLEEP:
			RunAsyncAndBlockedResume(_SleepAction(), null);
			yield return null;
			break;
		case WinterDollHouse.ActionType.FUN:
			RunAsyncAndBlockedResume(_FunAction(), null);
			yield return null;
			break;
		case WinterDollHouse.ActionType.ROOF:
			RunAsyncAndBlockedResume(_RoofAction(), null);
			yield return null;
			break;
		}
	}

	/// <summary>
	/// Climbs onto the roof. After the shared door entry and actionRoute1 run, it jumps to
	/// actionRoute2[0], cheers twice, triggers the snow slide, then jumps back and exits.
	/// </summary>
	private IEnumerator _RoofAction()
	{
		List<Vector3> toActionPoints = m_Param.actionRoute1;
		animeManager.PlayLoop(CharaAnime.Wait, false);
		yield return new WaitForSeconds(0.5f);
		// Locks the house's own animation and waits for any running one to stop before the door is
		// touched.
		m_Decoparts.RequestLockAnimation(true);
		while (m_Decoparts.IsAnimating())
		{
			yield return null;
		}
		m_Decoparts.OpenDoor();
		// Runs to the doorway point first, then to the threshold; the door is shut again once the
		// character is inside.
		GotoRunningLinerNoNormalize(m_Param.actionRoute3[0]);
		yield return null;
		GotoRunningLinerNoNormalize(m_Param.thresholdPoint);
		yield return null;
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
		// playing and the smog stay on for the whole inside part of the visit and are cleared on
		// the way out.
		playing = true;
		m_Decoparts.SetSmog(true);
		GotoRunningLinerNoNormalize(toActionPoints.ToArray());
		yield return null;
		PlayJumpMotionAsync(m_Param.actionRoute2[0], DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		if (m_Decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		character.SetFront();
		yield return null;
		PlayAnimeAsync(CharaAnime.Glad, false);
		yield return null;
		PlayAnimeAsync(CharaAnime.Glad, false);
		yield return null;
		m_Decoparts.PlaySnowSlide();
		yield return null;
		// Holds Wait until about 0.2 s of frame time has passed, e.g. about 12 frames at 60 fps,
		// before asking to leave.
		for (float time = 0f; time < 0.2f; time += Time.deltaTime)
		{
			PlayAnimeAsync(CharaAnime.Wait, false);
			yield return null;
		}
		m_Decoparts.RequestLockAnimation(true);
		// Leaving needs both conditions: no house animation running and CanExitRoom true. The loop
		// checks them once per frame.
		while (m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom())
		{
			yield return null;
		}
		// Reverse works in place on the list held by m_Param, so after it toActionPoints[0] is the
		// last point of the inbound route, the spot the character jumped from.
		toActionPoints.Reverse();
		if (m_Decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}
		character.SetFront();
		yield return null;
		PlayJumpMotionAsync(toActionPoints[0], DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		GotoRunningLinerNoNormalize(toActionPoints.ToArray());
		yield return null;
		playing = false;
		m_Decoparts.SetSmog(false);
		m_Decoparts.OpenDoor();
		GotoRunningLinerNoNormalize(m_Param.actionRoute3[0]);
		yield return null;
		// Runs to the entry point and then snaps to it, so the character ends exactly on
		// m_EntryPos.
		GotoRunningLinerNoNormalize(m_EntryPos);
		yield return null;
		SetPosition(m_EntryPos);
		yield return null;
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
		yield return null;
	}

	/// <summary>
	/// Sits at actionRoute2[0] with the F1_LEFT light on for roughly m_ActionTime seconds, idling
	/// with random sit animations, then stands and leaves the way it came.
	/// </summary>
	private IEnumerator _EatAction()
	{
		List<Vector3> toActionPoints = m_Param.actionRoute1;
		animeManager.PlayLoop(CharaAnime.Wait, false);
		yield return new WaitForSeconds(0.5f);
		m_Decoparts.RequestLockAnimation(true);
		while (m_Decoparts.IsAnimating())
		{
			yield return null;
		}
		m_Decoparts.OpenDoor();
		GotoRunningLinerNoNormalize(m_Param.actionRoute3[0]);
		yield return null;
		GotoRunningLinerNoNormalize(m_Param.thresholdPoint);
		yield return null;
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
		playing = true;
		m_Decoparts.SetSmog(true);
		GotoRunningLinerNoNormalize(toActionPoints.ToArray());
		yield return null;
		Vector3 fromPosition = GetPosition();
		Vector3 toPosition = m_Param.actionRoute2[0];
		// The sit slide starts a quarter of the way from the current spot to the seat; e.g. from
		// (0,0,0) toward (4,0,0) it starts at (1,0,0).
		Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, 0.25f);
		Character.DIRECTION sitDirection = (m_Decoparts.IsTurned() ? Character.DIRECTION.Left : Character.DIRECTION.Right);
		character.Direction = sitDirection;
		animeManager.Play(CharaAnime.Sitdown);
		float time = 0f;
		float sitTime = 0.2f;
		// Slides over 0.2 s. Vector3.Lerp clamps t to 1, so a frame that overshoots sitTime still
		// lands on the seat, and the position is snapped there afterwards as well.
		while (time < sitTime)
		{
			time += Time.deltaTime;
			SetPosition(Vector3.Lerp(middlePosition, toPosition, time / sitTime));
			yield return null;
		}
		animeManager.PlayLoop(CharaAnime.Sit, false);
		SetPosition(toPosition);
		m_Decoparts.LightActive(WinterDollHouse.LIGHT.F1_LEFT, true);
		float sittingTime = 0f;
		float actionTime = m_ActionTime;
		// The stay is measured as Time.time minus startTime, so time spent inside each animation
		// or wait counts toward it.
		float startTime = Time.time;
		// An abort request ends the stay early.
		while (sittingTime < actionTime && !RequestingAbort())
		{
			// Random.Range(0, 10) yields 0 to 9. Values 0 to 2 (3 in 10) hold Sit2 with an
			// abort-aware 2 s wait; the other seven play SitShake.
			switch (Random.Range(0, 10))
			{
			case 0:
			case 1:
			case 2:
				PlayLoop(CharaAnime.Sit2);
				WaitForSecondWithRequestingAbort(2f);
				yield return null;
				break;
			default:
				PlayAnimeAsync(CharaAnime.SitShake, 4, false);
				yield return null;
				break;
			}
			sittingTime = Time.time - startTime;
			yield return null;
		}
		// Once the stay is over or aborted, triggers the house's phenom animation, then waits
		// until the house is idle and lets the character leave.
		m_Decoparts.PlayPhenomAnimation();
		m_Decoparts.RequestLockAnimation(true);
		while (m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom())
		{
			yield return null;
		}
		// Turns toward the point the character came from before standing up.
		SetLookDirectionLR(fromPosition, false);
		animeManager.Play(CharaAnime.Situp);
		float time2 = 0f;
		float sitUpTime = 0.25f;
		// Mirror of the sit slide: 0.25 s from the seat back to the quarter point.
		while (time2 < sitUpTime)
		{
			time2 += Time.deltaTime;
			SetPosition(Vector3.Lerp(toPosition, middlePosition, time2 / sitUpTime));
			yield return null;
		}
		SetPosition(middlePosition);
		m_Decoparts.LightActive(WinterDollHouse.LIGHT.F1_LEFT, false);
		// Reversed in place, so the run goes from the seat area back toward the threshold.
		toActionPoints.Reverse();
		GotoRunningLinerNoNormalize(toActionPoints.ToArray());
		yield return null;
		playing = false;
		m_Decoparts.SetSmog(false);
		m_Decoparts.OpenDoor();
		GotoRunningLinerNoNormalize(m_Param.actionRoute3[0]);
		yield return null;
		GotoRunningLinerNoNormalize(m_EntryPos);
		yield return null;
		SetPosition(m_EntryPos);
		yield return null;
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
		yield return null;
	}

	/// <summary>
	/// Sits at the kotatsu at actionRoute2[0] with the F2_LEFT light on. m_Param.index picks the
	/// seat: 1 faces front with Sitdown and Sit, 0 faces back with Sitdown2 and Sit2 and also
	/// switches KotatsuAct off while seated and on again afterwards. Any other index sets no facing
	/// or sit animation here.
	/// </summary>
	private IEnumerator _KotatsuAction()
	{
		List<Vector3> toActionPoints = m_Param.actionRoute1;
		animeManager.PlayLoop(CharaAnime.Wait, false);
		yield return new WaitForSeconds(0.5f);
		m_Decoparts.RequestLockAnimation(true);
		while (m_Decoparts.IsAnimating())
		{
			yield return null;
		}
		m_Decoparts.OpenDoor();
		GotoRunningLinerNoNormalize(m_Param.actionRoute3[0]);
		yield return null;
		GotoRunningLinerNoNormalize(m_Param.thresholdPoint);
		yield return null;
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
		playing = true;
		m_Decoparts.SetSmog(true);
		GotoRunningLinerNoNormalize(toActionPoints.ToArray());
		yield return null;
		Vector3 fromPosition = GetPosition();
		Vector3 toPosition = m_Param.actionRoute2[0];
		Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, 0.25f);
		// Facing flips with IsTurned: index 1 faces Right when turned and Left otherwise; index 0
		// faces Back when turned and BackRight otherwise.
		if (m_Decoparts.IsTurned())
		{
			if (m_Param.index == 1)
			{
				character.Direction = Character.DIRECTION.Right;
				character.SetFront();
			}
			if (m_Param.index == 0)
			{
				character.Direction = Character.DIRECTION.Back;
				character.SetBack();
			}
		}
		else
		{
			if (m_Param.index == 1)
			{
				character.Direction = Character.DIRECTION.Left;
				character.SetFront();
			}
			if (m_Param.index == 0)
			{
				character.Direction = Character.DIRECTION.BackRight;
				character.SetBack();
			}
		}
		yield return null;
		if (m_Param.index == 1)
		{
			animeManager.Play(CharaAnime.Sitdown);
		}
		if (m_Param.index == 0)
		{
			animeManager.Play(CharaAnime.Sitdown2);
		}
		float time = 0f;
		float sitTime = 0.2f;
		while (time < sitTime)
		{
			time += Time.deltaTime;
			SetPosition(Vector3.Lerp(middlePosition, toPosition, time / sitTime));
			yield return null;
		}
		if (m_Param.index == 1)
		{
			animeManager.PlayLoop(CharaAnime.Sit, false);
		}
		if (m_Param.index == 0)
		{
			animeManager.PlayLoop(CharaAnime.Sit2, false);
		}
		SetPosition(toPosition);
		m_Decoparts.LightActive(WinterDollHouse.LIGHT.F2_LEFT, true);
		if (m_Param.index == 0)
		{
			m_Decoparts.KotatsuAct(false);
		}
		float sittingTime = 0f;
		float actionTime = m_ActionTime;
		// Unlike the eat stay, this time is summed per frame from Time.deltaTime, and the sit loop
		// is replayed on every frame.
		while (sittingTime < actionTime && !RequestingAbort())
		{
			if (m_Param.index == 1)
			{
				animeManager.PlayLoop(CharaAnime.Sit, false);
			}
			if (m_Param.index == 0)
			{
				animeManager.PlayLoop(CharaAnime.Sit2, false);
			}
			sittingTime += Time.deltaTime;
			yield return null;
		}
		m_Decoparts.PlayPhenomAnimation();
		m_Decoparts.RequestLockAnimation(true);
		while (m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom())
		{
			yield return null;
		}
		SetLookDirectionLR(fromPosition, false);
		if (m_Param.index == 1)
		{
			animeManager.Play(CharaAnime.Situp);
		}
		if (m_Param.index == 0)
		{
			animeManager.Play(CharaAnime.Sitdown2);
		}
		float time2 = 0f;
		float sitUpTime = 0.25f;
		while (time2 < sitUpTime)
		{
			time2 += Time.deltaTime;
			SetPosition(Vector3.Lerp(toPosition, middlePosition, time2 / sitUpTime));
			yield return null;
		}
		SetPosition(middlePosition);
		m_Decoparts.LightActive(WinterDollHouse.LIGHT.F2_LEFT, false);
		if (m_Param.index == 0)
		{
			m_Decoparts.KotatsuAct(true);
		}
		toActionPoints.Reverse();
		GotoRunningLinerNoNormalize(toActionPoints.ToArray());
		yield return null;
		playing = false;
		m_Decoparts.SetSmog(false);
		m_Decoparts.OpenDoor();
		GotoRunningLinerNoNormalize(m_Param.actionRoute3[0]);
		yield return null;
		GotoRunningLinerNoNormalize(m_EntryPos);
		yield return null;
		SetPosition(m_EntryPos);
		yield return null;
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
		yield return null;
	}

	/// <summary>
	/// Lies down on the futon at actionRoute2[0] with the F2_RIGHT light on, sleeps for
	/// m_ActionTime unless aborted, then gets up and leaves.
	/// </summary>
	private IEnumerator _SleepAction()
	{
		List<Vector3> toActionPoints = m_Param.actionRoute1;
		animeManager.PlayLoop(CharaAnime.Wait, false);
		yield return new WaitForSeconds(0.5f);
		m_Decoparts.RequestLockAnimation(true);
		while (m_Decoparts.IsAnimating())
		{
			yield return null;
		}
		m_Decoparts.OpenDoor();
		GotoRunningLinerNoNormalize(m_Param.actionRoute3[0]);
		yield return null;
		GotoRunningLinerNoNormalize(m_Param.thresholdPoint);
		yield return null;
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
		playing = true;
		m_Decoparts.SetSmog(true);
		GotoRunningLinerNoNormalize(toActionPoints.ToArray());
		yield return null;
		Vector3 fromPosition = GetPosition();
		Vector3 toPosition = m_Param.actionRoute2[0];
		// The futon is switched off while the lie-down animation moves the character onto it, and
		// back on once that ends; the same pairing wraps the get-up.
		m_Decoparts.FutonAct(false);
		PlayAnimeAndMoveAsync(CharaAnime.SleepBegin, toPosition);
		yield return null;
		m_Decoparts.FutonAct(true);
		m_Decoparts.LightActive(WinterDollHouse.LIGHT.F2_RIGHT, true);
		PlayLoop(CharaAnime.Sleeping);
		// Abort-aware wait, so an abort request can cut the sleep short.
		WaitForSecondWithRequestingAbort(m_ActionTime);
		yield return null;
		m_Decoparts.PlayPhenomAnimation();
		m_Decoparts.RequestLockAnimation(true);
		while (m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom())
		{
			yield return null;
		}
		m_Decoparts.FutonAct(false);
		PlayAnimeAndMoveAsync(CharaAnime.SleepEnd, fromPosition);
		yield return null;
		m_Decoparts.FutonAct(true);
		m_Decoparts.LightActive(WinterDollHouse.LIGHT.F2_RIGHT, false);
		toActionPoints.Reverse();
		GotoRunningLinerNoNormalize(toActionPoints.ToArray());
		yield return null;
		playing = false;
		m_Decoparts.SetSmog(false);
		m_Decoparts.OpenDoor();
		GotoRunningLinerNoNormalize(m_Param.actionRoute3[0]);
		yield return null;
		GotoRunningLinerNoNormalize(m_EntryPos);
		yield return null;
		SetPosition(m_EntryPos);
		yield return null;
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
		yield return null;
	}

	/// <summary>
	/// Plays random performance animations at the end of actionRoute1 until m_ActionTime has passed
	/// or an abort is requested. Indices 5, 6 and 7 also turn on the fire and the F1_RIGHT light
	/// for the stay.
	/// </summary>
	private IEnumerator _FunAction()
	{
		List<Vector3> toActionPoints = m_Param.actionRoute1;
		animeManager.PlayLoop(CharaAnime.Wait, false);
		yield return new WaitForSeconds(0.5f);
		m_Decoparts.RequestLockAnimation(true);
		while (m_Decoparts.IsAnimating())
		{
			yield return null;
		}
		m_Decoparts.OpenDoor();
		GotoRunningLinerNoNormalize(m_Param.actionRoute3[0]);
		yield return null;
		GotoRunningLinerNoNormalize(m_Param.thresholdPoint);
		yield return null;
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
		playing = true;
		m_Decoparts.SetSmog(true);
		GotoRunningLinerNoNormalize(toActionPoints.ToArray());
		yield return null;
		if (m_Param.index == 5 || m_Param.index == 6 || m_Param.index == 7)
		{
			m_Decoparts.FireAct(true);
			m_Decoparts.LightActive(WinterDollHouse.LIGHT.F1_RIGHT, true);
		}
		float time = 0f;
		float actionTime = m_ActionTime;
		float startTime = Time.time;
		while (time < actionTime && !RequestingAbort())
		{
			// Of the ten values, 0, 3, 4 and 5 pick Sing, 1 and 6 pick Dance, 2 and 7 pick Turn,
			// and 8 and 9 pick Wait, a 40/20/20/20 percent split.
			switch (Random.Range(0, 10))
			{
			case 0:
			case 3:
			case 4:
			case 5:
				PlayAnimeAsync(CharaAnime.Sing, 4, false);
				break;
			case 1:
			case 6:
				PlayAnimeAsync(CharaAnime.Dance, 2, false);
				break;
			case 2:
			case 7:
				PlayAnimeAsync(CharaAnime.Turn, 3, false);
				break;
			default:
				animeManager.Play(CharaAnime.Wait);
				break;
			}
			time = Time.time - startTime;
			yield return null;
		}
		m_Decoparts.PlayPhenomAnimation();
		m_Decoparts.RequestLockAnimation(true);
		while (m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom())
		{
			yield return null;
		}
		// Fire and light are switched off only for the same indices that switched them on.
		if (m_Param.index == 5 || m_Param.index == 6 || m_Param.index == 7)
		{
			m_Decoparts.FireAct(false);
			m_Decoparts.LightActive(WinterDollHouse.LIGHT.F1_RIGHT, false);
		}
		toActionPoints.Reverse();
		GotoRunningLinerNoNormalize(toActionPoints.ToArray());
		yield return null;
		playing = false;
		m_Decoparts.SetSmog(false);
		m_Decoparts.OpenDoor();
		GotoRunningLinerNoNormalize(m_Param.actionRoute3[0]);
		yield return null;
		GotoRunningLinerNoNormalize(m_EntryPos);
		yield return null;
		SetPosition(m_EntryPos);
		yield return null;
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
		yield return null;
	}
}
