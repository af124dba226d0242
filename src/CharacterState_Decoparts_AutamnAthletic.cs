/// <summary>
/// Walks a character over an autumn athletic decoration along the routine's landing points, which
/// are taken in reverse when requested. Each point uses a walk, run, jump, swing or sit-up move.
/// The character then stands at the action point, plays a reaction, jumps to the exit and may swing
/// the seat back. Characters coordinate through the decoration's WaitPoint1, WaitPoint2 and Swing
/// flags. Each one waits while a flag is set and sets the matching flag once past that point.
/// routineParam and athletic are filled at the start of DecopartsRoutine and read by the helper
/// coroutines.
/// </summary>
public class CharacterState_Decoparts_AutamnAthletic : CharacterState_DecopartsBase
{
	/// <summary>
	/// Null until DecopartsRoutine runs; OnFinished and OnDecopartsMoving skip the decoration calls
	/// while it is null.
	/// </summary>
	private AutamnAthletic.RoutineParam routineParam;

	private AutamnAthletic athletic;

	public CharacterState_Decoparts_AutamnAthletic(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_AutamnAthletic)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		animeManager.SetActiveShadow(true);
		RestoreShadow();
		if (decoparts != null && routineParam != null)
		{
			((AutamnAthletic)decoparts).Finish(routineParam.useFlag);
		}
	}

	protected override System.Collections.IEnumerator OnDecopartsMoving()
	{
		animeManager.SetActiveShadow(true);
		RestoreShadow();
		if (decoparts != null && routineParam != null)
		{
			AutamnAthletic movingAthletic = (AutamnAthletic)decoparts;
			// Resets the seat and clears all three hand-off flags, so no waiting character stays
			// blocked after the decoration moves.
			movingAthletic.ResetSwingPosition();
			movingAthletic.Swing = false;
			movingAthletic.WaitPoint1 = false;
			movingAthletic.WaitPoint2 = false;
			movingAthletic.Finish(routineParam.useFlag);
		}
		return base.OnDecopartsMoving();
	}

	protected override System.Collections.IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		// Kept in a field because the helper coroutines read it.
		routineParam = (AutamnAthletic.RoutineParam)param_;
		UnityEngine.Vector3 basePosition = decoparts.transform.localPosition;
		athletic = decoparts.GetComponent<AutamnAthletic>();
		// Action and exit points are offsets from the decoration's local position.
		UnityEngine.Vector3 toPosition = basePosition + routineParam.actionPoint;
		UnityEngine.Vector3 exitPosition = basePosition + routineParam.exitPoint;

		RunAsyncAndBlockedResume(_GoActionRoute(), null, null);
		yield return null;

		SetPosition(toPosition);
		// A 70% chance of FarmCare, otherwise GladMute2.
		if (UnityEngine.Random.value < 0.7f)
		{
			PlayAnimeAsync(CharaAnime.FarmCare, false);
			yield return null;
		}
		else
		{
			PlayAnimeAsync(CharaAnime.GladMute2, 5, false);
			yield return null;
		}

		SetLookDirection(exitPosition);
		PlayJumpMotionAsync(exitPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;

		// Only a swing routine returns the seat, and that is what clears the Swing flag.
		if (routineParam.swing)
		{
			animeManager.PlayLoop(CharaAnime.Wait, false);
			RunAsyncAndBlockedResume(_SwingReturn(), null, null);
			yield return null;
		}
		yield return null;
	}

	private System.Collections.IEnumerator _GoActionRoute()
	{
		// Copied so that reversing never changes the routine's own list.
		System.Collections.Generic.List<AutamnAthletic.Route> routes = new System.Collections.Generic.List<AutamnAthletic.Route>(routineParam.landingPoints);
		if (routineParam.reverse)
		{
			routes.Reverse();
		}

		foreach (AutamnAthletic.Route route in routes)
		{
			UnityEngine.Vector3 fromPosition = GetPosition();
			UnityEngine.Vector3 toPosition = route.p;
			// True when moving toward smaller x, inverted by route.turn: going from x 2 to x 1
			// gives true, and with turn set it gives false.
			character.SetLeftOrRight(fromPosition.x > toPosition.x ^ route.turn);
			character.SetFrontOrBack(route.front);

			if (route.end)
			{
				// An end point releases the decoration before the move to it.
				athletic.Finish(routineParam.useFlag);
			}
			if (route.waitPoint1)
			{
				animeManager.PlayLoop(CharaAnime.Wait, false);
				// Looks around until the flag drops or an abort is requested.
				while (!RequestingAbort() && athletic.WaitPoint1)
				{
					LookAround(2f, true, 1f);
					yield return null;
				}
			}
			if (route.waitPoint2)
			{
				animeManager.PlayLoop(CharaAnime.Wait, false);
				while (!RequestingAbort() && athletic.WaitPoint2)
				{
					LookAround(2f, true, 1f);
					yield return null;
				}
			}

			switch (route.type)
			{
				case AutamnAthletic.ActionType.Walk:
					GotoWalkLinerNoNormalize(toPosition, null, 1f);
					break;
				case AutamnAthletic.ActionType.Run:
					GotoRunningLinerNoNormalize(toPosition, false, 1f, false);
					break;
				case AutamnAthletic.ActionType.Jump:
					RunAsyncAndBlockedResume(_Jump(route), null, null);
					break;
				case AutamnAthletic.ActionType.Swing:
					RunAsyncAndBlockedResume(_Swing(toPosition), null, null);
					break;
				case AutamnAthletic.ActionType.SitUp:
					PlayAnimeAndMoveAsync(CharaAnime.Situp, toPosition, routineParam.sitTime);
					break;
			}
			yield return null;

			// Past waitPoint1 the flag is raised so the next character waits there. Past
			// waitPoint2 the hold moves forward: WaitPoint1 is cleared and WaitPoint2 set. _Swing
			// later clears WaitPoint2.
			if (route.waitPoint1)
			{
				athletic.WaitPoint1 = true;
			}
			if (route.waitPoint2)
			{
				athletic.WaitPoint1 = false;
				athletic.WaitPoint2 = true;
			}
		}
		yield return null;
	}

	private System.Collections.IEnumerator _Swing(UnityEngine.Vector3 target)
	{
		UnityEngine.Vector3 basePosition = decoparts.transform.localPosition;
		// Seat and offset points are turned to match the layout and are relative to the
		// decoration's base position.
		UnityEngine.Vector3 charaOffset = athletic.RevisionTurn(athletic.charaOffset);
		UnityEngine.Vector3 fromPosition = athletic.RevisionTurn(athletic.swingFromPoint);
		UnityEngine.Vector3 toPosition = athletic.RevisionTurn(athletic.swingToPoint);

		SetLookDirection(toPosition + basePosition);
		animeManager.PlayLoop(CharaAnime.Wait, false);
		// Waits while another character's swing is active; _SwingReturn clears the flag.
		while (!RequestingAbort() && athletic.Swing)
		{
			yield return null;
		}

		PlayAnimeAndMoveAsync(CharaAnime.Sitdown, target, routineParam.sitTime);
		yield return null;

		// Lets the waitPoint2 queue advance and blocks the swing for others.
		athletic.WaitPoint2 = false;
		athletic.Swing = true;
		animeManager.PlayLoop(CharaAnime.Sit, false);

		float t = 0f;
		float time = athletic.swingSpeed;
		float acceleration = athletic.acceleration;
		// Each frame t grows by deltaTime plus acceleration. Once t reaches a seventh of the
		// duration, acceleration grows 1.2 times per frame, so the swing speeds up. t / time can
		// pass 1 on the last frame, but Vector3.Lerp clamps it.
		while (t < time)
		{
			if (t >= time / 7f)
			{
				acceleration *= 1.2f;
			}
			t += UnityEngine.Time.deltaTime + acceleration;
			UnityEngine.Vector3 swingPos = UnityEngine.Vector3.Lerp(fromPosition, toPosition, t / time);
			athletic.SetSwingPosition(swingPos);
			// The character rides the seat, shifted by charaOffset.
			SetPosition(swingPos + basePosition + charaOffset);
			yield return null;
		}
		yield return null;
	}

	private System.Collections.IEnumerator _Jump(AutamnAthletic.Route route)
	{
		SetLookDirection(route.p);
		bool jumpTurn = false;
		// Reversed together with the routes so the path direction matches.
		System.Collections.Generic.List<UnityEngine.Vector3> path = new System.Collections.Generic.List<UnityEngine.Vector3>(route.movePath);
		if (routineParam.reverse)
		{
			path.Reverse();
		}
		if (path.Count > 0)
		{
			// The jump-turn chance is rolled only when a path exists.
			jumpTurn = UnityEngine.Random.value < route.jumpTurnRate;
		}

		if (jumpTurn)
		{
			for (int jumpPointIndex = 0; jumpPointIndex < path.Count; jumpPointIndex++)
			{
				// Path points are in decoration space. Duration is distance over speed: 3 units at
				// speed 1.5 take 2 seconds.
				UnityEngine.Vector3 target = athletic.TransformPoint(path[jumpPointIndex]);
				float length = (GetPosition() - target).magnitude;
				PlayLoopAnimeAndMoveAsync(CharaAnime.FastTurn, target, length / route.speed);
				yield return null;
			}
		}
		else
		{
			PlayJumpMotionAsync(route.p, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
			yield return null;
		}
		yield return null;
	}

	private System.Collections.IEnumerator _SwingReturn()
	{
		// Moves the seat from the end point back to the start at six times frame speed, so a
		// swingSpeed of 3 takes 0.5 seconds. Clearing Swing then frees the next rider.
		UnityEngine.Vector3 fromPosition = athletic.RevisionTurn(athletic.swingToPoint);
		UnityEngine.Vector3 toPosition = athletic.RevisionTurn(athletic.swingFromPoint);
		float t = 0f;
		float time = athletic.swingSpeed;
		while (t < time)
		{
			t += UnityEngine.Time.deltaTime * 6f;
			UnityEngine.Vector3 swingPos = UnityEngine.Vector3.Lerp(fromPosition, toPosition, t / time);
			athletic.SetSwingPosition(swingPos);
			yield return null;
		}
		athletic.Swing = false;
		yield return null;
	}
}
