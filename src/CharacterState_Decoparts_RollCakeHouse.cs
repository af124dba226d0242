/*
 * Runs a character's visit to a house-type decoration as a coroutine state. DecopartsRoutine keeps
 * its parameter and the character's shadow sprite in fields. With a chimney-house parameter in
 * stay mode it runs a jump-and-sit sequence. Otherwise it walks the character through a roll-cake
 * house's door, sits for random stay cycles, and walks back out. OnDecopartsMoving and OnFinished
 * read the same stored parameter and decoration type to reset or release the chimney house, clock
 * tower or roll-cake house, and OnFinished makes the shadow opaque again.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_RollCakeHouse : CharacterState_DecopartsBase
{
	/// <summary>
	/// Holds the parameter given to DecopartsRoutine and is null until it runs. OnFinished and
	/// OnDecopartsMoving test its type to choose the chimney-house branch over the decoration-type
	/// checks.
	/// </summary>
	private object m_Param;

	/// <summary>
	/// Set from the character's "Shadow" child in DecopartsRoutine. Stay mode hides it with alpha
	/// 0, and OnFinished sets it back to opaque white.
	/// </summary>
	private exSprite m_Shadow;

	/// <summary>
	/// Only the roll-cake path assigns this, so after a chimney-house visit it is still
	/// Vector3.zero.
	/// </summary>
	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_RollCakeHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_RollCakeHouse)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null)
		{
			// Branches on the stored parameter before the decoration type. A chimney-house
			// parameter ends that house with its sitIndex, and otherwise the decoration's own type
			// picks the clock tower or roll-cake Finish.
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
				((RollCakeHouse)decoparts).Finish();
			}
		}
		if (m_Shadow != null)
		{
			m_Shadow.color = new Color(1f, 1f, 1f, 1f);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// The character first goes back to where the roll-cake routine began. For a chimney house
		// with its parameter stored, this is replaced below by the entry point.
		SetPosition(defaultPosition);
		if (decoparts != null)
		{
			// Returns the decoration to unit scale and zero rotation before each type resets its
			// own parts.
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
					Vector3 entryPoint = ((DecoHouseWithChimney.RoutineParam)m_Param).entryPoint;
					Vector3 basePosition = decoparts.transform.localPosition;
					// The entry point is an offset from the house's current local position. For
					// example, a house at (2,0,5) with entry (0,0,-1) puts the character at
					// (2,0,4).
					SetPosition(basePosition + entryPoint);
				}
			}
			else if (decoparts is Halloween15ClockTower)
			{
				((Halloween15ClockTower)decoparts).DecoPartsMove();
			}
			else
			{
				((RollCakeHouse)decoparts).ResetDoor();
			}
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Param = param_;
		m_Shadow = character.transform.Find("Shadow").GetComponent<exSprite>();
		// Stay mode hides the shadow and runs the whole chimney sequence, then ends the routine,
		// so none of the roll-cake steps below run.
		if (param_ is DecoHouseWithChimney.RoutineParam && ((DecoHouseWithChimney.RoutineParam)param_).isStayMode)
		{
			m_Shadow.color = new Color(1f, 1f, 1f, 0f);
			RunAsyncAndBlockedResume(_WithChimneyStayAnimation(param_ as DecoHouseWithChimney.RoutineParam));
			yield return null;
			yield break;
		}
		// Any parameter that is not in chimney stay mode is cast as a roll-cake parameter, so
		// other types throw InvalidCastException here.
		RollCakeHouse.RoutineParam routineParam = (RollCakeHouse.RoutineParam)param_;
		RollCakeHouse decoHouse = (RollCakeHouse)decoparts;
		defaultPosition = GetPosition();
		// The three waypoints are computed once from the house position at this moment and are
		// reused, in reverse, for walking out.
		Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		Vector3 thresholdPosition = decoparts.transform.localPosition + routineParam.thresholdPoint;
		Vector3 stayPosition = decoparts.transform.localPosition + routineParam.stayPoint;
		UpdateCharacterDivision(IsEnteringRoom: true);
		PlayLoop(CharaAnime.Wait);
		yield return new WaitForSeconds(0.5f);
		// Locks the house animation and waits for the current one to finish before the door opens.
		decoHouse.RequestLockAnimation(true);
		while (decoHouse.IsAnimating())
		{
			yield return null;
		}
		decoHouse.OpenDoor();
		animeManager.Play(CharaAnime.Run);
		float stime = 0f;
		float time = routineParam.thresholdPointReachTime;
		// Moves linearly over thresholdPointReachTime seconds. On the last frame stime/time can
		// pass 1, and Vector3.Lerp clamps t, so the character ends exactly on the target. With
		// time 0.5 and steps ending at 0.3 then 0.6, t is 0.6 and then 1.2, which clamps to 1. A
		// time of zero or less skips the move.
		while (stime < time)
		{
			stime += Time.deltaTime;
			Vector3 pos = Vector3.Lerp(entryPosition, thresholdPosition, stime / time);
			SetPosition(pos);
			yield return null;
		}
		yield return null;
		animeManager.Play(CharaAnime.Run);
		stime = 0f;
		time = routineParam.stayPointReachTime;
		while (stime < time)
		{
			stime += Time.deltaTime;
			Vector3 pos2 = Vector3.Lerp(thresholdPosition, stayPosition, stime / time);
			SetPosition(pos2);
			yield return null;
		}
		yield return null;
		// The door closes and the lock is released only once the character reaches the stay point.
		decoHouse.CloseDoor(true);
		decoHouse.RequestLockAnimation(false);
		playing = true;
		animeManager.Play(CharaAnime.Sit);
		// Sitting nudges the character 0.1 along z, and standing up undoes it by the same 0.1
		// before leaving.
		Vector3 sitDownPosition = character.transform.localPosition;
		sitDownPosition += Vector3.forward * 0.1f;
		SetPosition(sitDownPosition);
		UpdateCharacterDivision(IsEnteringRoom: false);
		RunAsyncAndBlockedResume(_FirstStayAnimation(routineParam.stayAnimTime));
		yield return null;
		// The integer Random.Range excludes its maximum, so min 2 and max 5 give 2, 3 or 4 cycles
		// after the first stay. An abort request cuts the loop short.
		int stayCount = Random.Range(routineParam.minStayCount, routineParam.maxStayCount);
		while (stayCount > 0 && !RequestingAbort())
		{
			RunAsyncAndBlockedResume(_StayAnimation(routineParam.stayAnimTime));
			yield return null;
			stayCount--;
		}
		decoHouse.RequestLockAnimation(true);
		// Leaving needs both an idle house animation and CanExitRoom to be true. The lock taken
		// here is released after the exit reactions.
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
		stime = 0f;
		time = routineParam.stayPointReachTime;
		while (stime < time)
		{
			stime += Time.deltaTime;
			Vector3 pos3 = Vector3.Lerp(stayPosition, thresholdPosition, stime / time);
			SetPosition(pos3);
			yield return null;
		}
		yield return null;
		SetNormalizePosition();
		animeManager.Play(CharaAnime.Run);
		stime = 0f;
		time = routineParam.thresholdPointReachTime;
		while (stime < time)
		{
			stime += Time.deltaTime;
			Vector3 pos4 = Vector3.Lerp(thresholdPosition, entryPosition, stime / time);
			SetPosition(pos4);
			yield return null;
		}
		// The heart appears 2 units above the character and 1 unit toward negative z.
		Vector3 effectPos = character.transform.localPosition + new Vector3(0f, 2f, -1f);
		decoHouse.CreateHeartEffect(effectPos);
		PlayAnimeAsync(CharaAnime.Glad);
		yield return null;
		PlayAnimeAsync(CharaAnime.Glad);
		yield return null;
		PlayAnimeAsync(CharaAnime.Glad);
		yield return null;
		decoHouse.CloseDoor(false);
		decoHouse.RequestLockAnimation(false);
		// Random.Range(0, 4) gives 0 to 3, and 3 has no case, so about one exit in four ends with
		// no extra animation.
		switch (Random.Range(0, 4))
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

	/// <summary>
	/// The first stay starts the house's tap animation, and later stays use PlayAnimation. Each
	/// waits animTime seconds by summing deltaTime.
	/// </summary>
	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		RollCakeHouse decoHouse = (RollCakeHouse)decoparts;
		float stime = 0f;
		float time = animTime;
		decoHouse.PlayTapAnimation();
		while (stime < time)
		{
			stime += Time.deltaTime;
			yield return null;
		}
		WaitForSecondWithRequestingAbort(1f);
		yield return null;
	}

	protected IEnumerator _StayAnimation(float animTime)
	{
		RollCakeHouse decoHouse = (RollCakeHouse)decoparts;
		float stime = 0f;
		float time = animTime;
		decoHouse.PlayAnimation();
		while (stime < time)
		{
			stime += Time.deltaTime;
			yield return null;
		}
		// Adds a random 0.1 to 0.5 second pause after each later stay cycle.
		yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
	}

	/// <summary>
	/// Entering shows the back and faces right, or left when objManager.HasTurned. Leaving shows
	/// the front on the opposite side, so HasTurned mirrors both choices.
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
	/// Both jumps follow a quadratic Bezier whose control point is the midpoint of the two ends
	/// raised by twice Character.JumpVector. Between the jumps the character half-sits, turns, sits
	/// for a random time and stands up.
	/// </summary>
	private IEnumerator _WithChimneyStayAnimation(DecoHouseWithChimney.RoutineParam m_Param)
	{
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 entryPosition = basePosition + m_Param.entryPoint;
		Vector3 sitLandPosition = basePosition + m_Param.sitLandPoint;
		Vector3 sitRotatePosition = basePosition + m_Param.sitRotatePoint;
		Vector3 sitPosition = basePosition + m_Param.sitPoint;
		Bezier2 bezier = new Bezier2(entryPosition, (entryPosition + sitLandPosition) * 0.5f + Character.JumpVector * 2f, sitLandPosition);
		// The direction value is 1 when the landing point lies at greater x than the entry, OR'd
		// with 2. It is set again after Jump1 plays.
		character.Direction = (Character.DIRECTION)(((entryPosition.x < sitLandPosition.x) ? 1 : 0) | 2);
		PlayAnimeAsync(CharaAnime.Jump1);
		yield return null;
		character.Direction = (Character.DIRECTION)(((entryPosition.x < sitLandPosition.x) ? 1 : 0) | 2);
		animeManager.Play(CharaAnime.Jump2);
		float limit2 = animeManager.GetAnimeLength(CharaAnime.Jump2);
		float t = 0f;
		// t/limit2 stays below 1 inside the loop, so the exact landing point is set after it.
		while (t < limit2)
		{
			SetPosition(bezier.GetPointAtTime(t / limit2));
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
		// This direction leaves out the 2 bit and is 1 only when the sit point lies at greater x
		// than the landing point.
		character.Direction = (Character.DIRECTION)((sitLandPosition.x < sitPosition.x) ? 1 : 0);
		SetPosition(sitRotatePosition);
		WaitForSecond(0.4f);
		yield return null;
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown, sitPosition, animeManager.GetAnimeLength(CharaAnime.Sitdown));
		yield return null;
		animeManager.PlayLoop(CharaAnime.Sit);
		// The sit lasts a random float time between minSitTime and maxSitTime and ends early on an
		// abort request.
		WaitForSecondWithRequestingAbort(Random.Range(m_Param.minSitTime, m_Param.maxSitTime));
		yield return null;
		PlayAnimeAndMoveAsync(CharaAnime.Situp, sitLandPosition, animeManager.GetAnimeLength(CharaAnime.Situp));
		yield return null;
		bezier = new Bezier2(sitLandPosition, (sitLandPosition + entryPosition) * 0.5f + Character.JumpVector * 2f, entryPosition);
		// The value is 1 when the entry is at or beyond the landing point in x. Masking with 1 and
		// OR'ing 0 leave it unchanged, so only 0 or 1 results.
		character.Direction = (Character.DIRECTION)((((entryPosition.x >= sitLandPosition.x) ? 1u : 0u) & 1u) | 0u);
		PlayAnimeAsync(CharaAnime.Jump1);
		yield return null;
		character.Direction = (Character.DIRECTION)((((entryPosition.x >= sitLandPosition.x) ? 1u : 0u) & 1u) | 0u);
		character.SetFront();
		animeManager.Play(CharaAnime.Jump2);
		limit2 = animeManager.GetAnimeLength(CharaAnime.Jump2);
		t = 0f;
		while (t < limit2)
		{
			SetPosition(bezier.GetPointAtTime(t / limit2));
			t += Time.deltaTime;
			yield return null;
		}
		SetPosition(entryPosition);
		PlayAnimeAsync(CharaAnime.Jump3);
		yield return null;
	}
}
