/// <summary>
/// Walks one character over the large autumn athletic decoration. It runs to the entry point and
/// may wait, depending on its actor type. It then follows the route list, where each step is a
/// jump, slide, crawl, rope climb, run or action move. _GoRoutes stops at a route marked
/// slidePoint, interruption or end and reports it through slideTurn, interruption and exit.
/// DecopartsRoutine branches on those: a slide point waits for the decoration's wait and slide
/// states and then runs the slide routes, and no exit hands the character to GotoDecoparts.
/// m_Param.State and Playing tell the decoration where this character is.
/// </summary>
public class CharacterState_Decoparts_AutamnAthleticBig : CharacterState_DecopartsBase
{
	/// <summary>
	/// Carries the previous step's action across route steps and both _GoRoutes calls. It starts as
	/// JUMP so the first jump gets no offset.
	/// </summary>
	private AutamnAthleticBig.ActionType beforeActionType = AutamnAthleticBig.ActionType.JUMP;

	private AutamnAthleticBig.RoutineParam m_Param;

	private AutamnAthleticBig m_Decoparts;

	/// <summary>
	/// Set by _GoRoutes at an end or interruption route; selects the exit sequence instead of the
	/// hand-off to GotoDecoparts.
	/// </summary>
	public bool exit;

	/// <summary>
	/// Set at a slide point and cleared as soon as DecopartsRoutine starts handling it.
	/// </summary>
	public bool slideTurn;

	/// <summary>
	/// Rolled just before sliding; picks tumble animations and offsets and an angry reaction.
	/// </summary>
	public bool tumble;

	public bool interruption;

	public CharacterState_Decoparts_AutamnAthleticBig(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_AutamnAthleticBig)
	{
	}

	public override void OnFinished()
	{
		// Shadow and rotation left by sliding are undone before the decoration is released.
		RestoreShadow();
		base.OnFinished();
		SetRotate(0f);
		if (decoparts != null && m_Param != null)
		{
			((AutamnAthleticBig)decoparts).Finish(m_Param.useFlag, m_Param.index);
		}
	}

	protected override System.Collections.IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		SetRotate(0f);
		animeManager.SetActiveShadow(true);
		if (decoparts != null)
		{
			((AutamnAthleticBig)decoparts).OnMove();
		}
		return base.OnDecopartsMoving();
	}

	protected override System.Collections.IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts = (AutamnAthleticBig)decoparts;
		m_Param = (AutamnAthleticBig.RoutineParam)param_;
		// Stays true until the exit branch clears it.
		m_Param.Playing = true;

		GotoRunningLiner(m_Param.entryPoint, false, true);
		yield return null;

		animeManager.PlayLoop(CharaAnime.Wait, false);
		// The wait depends on actor type: crawlers wait between 1 second and half of waitTime, and
		// rope climbers between waitTime / 1.5 and 4 seconds. With a waitTime of 6, that is 1 to 3
		// and 4 to 4.
		if (m_Param.Ctype == AutamnAthleticBig.ActorType.CRAWL_VISITOR)
		{
			if (m_Decoparts.HasStateCrawl())
			{
				LookAround(UnityEngine.Random.Range(1f, m_Decoparts.waitTime / 2f), true, 1f);
				yield return null;
			}
		}
		else if (m_Param.Ctype == AutamnAthleticBig.ActorType.ROPE_VISITOR_LEFT)
		{
			if (m_Decoparts.HasStateRopeLeft())
			{
				LookAround(UnityEngine.Random.Range(m_Decoparts.waitTime / 1.5f, 4f), true, 1f);
				yield return null;
			}
		}
		else if (m_Param.Ctype == AutamnAthleticBig.ActorType.ROPE_VISITOR_RIGHT && m_Decoparts.HasStateRopeRight())
		{
			LookAround(UnityEngine.Random.Range(m_Decoparts.waitTime / 1.5f, 4f), true, 1f);
			yield return null;
		}

		yield return new UnityEngine.WaitForSeconds(m_Decoparts.waitTimeOnTop / 2f);

		RunAsyncAndBlockedResume(_GoRoutes(m_Param.routes, false), null, null);
		yield return null;

		if (RequestingAbort())
		{
			yield break;
		}

		if (slideTurn)
		{
			slideTurn = false;
			// Each pass lasts half of waitTime. If other characters are waiting, this one shows
			// off with a random pose; otherwise it looks around.
			while (m_Decoparts.CanStateWait())
			{
				if (m_Decoparts.GetWaitCharacterCount() > 0)
				{
					RunAsyncAndBlockedResume(_WaitRoutes(m_Param.routes, m_Decoparts.waitTime / 2f), null, null);
				}
				else
				{
					LookAround(m_Decoparts.waitTime / 2f, true, 1f);
				}
				yield return null;
			}

			// The character holds at the top for the full waitTimeOnTop, then waits until
			// CanStateSlide turns false.
			m_Param.State = AutamnAthleticBig.State.WAIT;
			animeManager.PlayLoop(CharaAnime.Wait, false);
			yield return new UnityEngine.WaitForSeconds(m_Decoparts.waitTimeOnTop);

			while (m_Decoparts.CanStateSlide())
			{
				LookAround(m_Decoparts.waitTime / 2f, true, 1f);
				yield return null;
			}

			SetLookDirection(m_Param.endPoint);
			PlayAnimeAsync(CharaAnime.Glad, 1, false);
			m_Param.State = AutamnAthleticBig.State.SLIDE;
			// Decided before the slide, so the whole slide and the reaction agree.
			tumble = m_Decoparts.CanTumble();
			yield return null;

			RunAsyncAndBlockedResume(_GoRoutes(m_Param.slide, true), null, null);
			yield return null;
		}

		if (!exit)
		{
			// Without exit, the character is handed to GotoDecoparts and this state exits.
			character.ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.TargetParam(objManager, null), false);
			yield return null;
			Exit();
			yield return null;
		}

		UnityEngine.Vector3 position = character.transform.localPosition;
		// The slide end offset is applied straight to the transform, with no animation.
		position += m_Decoparts.RevisionTurn(m_Decoparts.m_SlideEndOffset);
		character.transform.localPosition = position;

		if (tumble)
		{
			PlayAnimeAsync(CharaAnime.Angry, 1, false);
			yield return null;
		}
		else
		{
			// Values are 0 or 1, both handled, so the odds are even.
			switch (UnityEngine.Random.Range(0, 2))
			{
				case 0:
					PlayAnimeAsync(CharaAnime.Surprise, 1, false);
					yield return null;
					break;
				case 1:
					PlayAnimeAsync(CharaAnime.FarmCare, 1, false);
					yield return null;
					break;
			}
		}

		if (exit)
		{
			m_Param.Playing = false;
			// An interrupted run first jumps to 0.5 below the end point in z, then walks out like
			// a normal exit.
			if (interruption)
			{
				animeManager.SetActiveShadow(true);
				SetLookDirection(m_Param.entryPoint);
				UnityEngine.Vector3 point = m_Param.endPoint;
				point.z -= 0.5f;
				PlayJumpMotionAsync(point, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
				yield return null;
			}
			m_Param.State = AutamnAthleticBig.State.END;
			animeManager.SetActiveShadow(true);
			SetLookDirection(m_Param.endPoint);
			GotoWalkLinerNoNormalize(m_Param.endPoint, null, 1f);
			yield return null;
		}
	}

	private System.Collections.IEnumerator _GoRoutes(AutamnAthleticBig.Route[] routes, bool slide = false)
	{
		for (int index = 0; index < routes.Length; index++)
		{
			AutamnAthleticBig.Route route = routes[index];
			UnityEngine.Vector3 fromPosition = GetPosition();
			// Route points are offsets from the decoration's base offset.
			UnityEngine.Vector3 toPosition = route.point + m_Decoparts.m_BaseOffset;
			float moveSpeed = character.WalkSpeed;
			CharaAnime animeType = CharaAnime.Walk;
			character.Direction = _GetDirection(fromPosition, toPosition);
			AutamnAthleticBig.ActionType moveType = route.actionType;

			if (moveType == AutamnAthleticBig.ActionType.JUMP)
			{
				// The jump offset is added only when the previous step was not a jump, and
				// route.jumpHeight lowers the arc.
				UnityEngine.Vector3 jOffset = beforeActionType == AutamnAthleticBig.ActionType.JUMP ? UnityEngine.Vector3.zero : m_Decoparts.RevisionTurn(m_Decoparts.m_JumpOffset);
				PlayJumpMotionAsync(toPosition + jOffset, m_Decoparts.jumpSpeed, DEFAULT_JUMP_HEIGHT - route.jumpHeight, null);
				yield return null;
			}
			else if (moveType == AutamnAthleticBig.ActionType.SLIDE)
			{
				// During the slide run, State turns END once index passes half the count: with 6
				// routes, 6 / 2 is 3, so from index 4.
				if (slide && routes.Length / 2 < index && m_Param.State == AutamnAthleticBig.State.SLIDE)
				{
					m_Param.State = AutamnAthleticBig.State.END;
				}
				character.Direction = m_Decoparts.IsTurned() ? Character.DIRECTION.Right : Character.DIRECTION.Left;
				// The sit-down plays only at the start of a slide sequence; slides that follow one
				// another continue without it.
				if (beforeActionType != AutamnAthleticBig.ActionType.SLIDE)
				{
					animeManager.SetActiveShadow(false);
					PlayAnimeAndTransformAsync(tumble ? CharaAnime.Tumble : CharaAnime.Sitdown, fromPosition + m_Decoparts.RevisionTurn(m_Decoparts.m_SitdownOffset), 0f, m_Decoparts.sitdownTime);
					yield return null;
				}
				// Duration is 2D distance over speed, ignoring z: an offset of (3, 4) at
				// slideSpeed 2.5 takes 2 seconds.
				PlayLoopAnimeAndTransformAsync(tumble ? CharaAnime.Tumble : CharaAnime.Sit, tumble ? toPosition + m_Decoparts.RevisionTurn(m_Decoparts.m_TumbleOffset) : toPosition, 0f, ((UnityEngine.Vector2)(toPosition - fromPosition)).magnitude / route.slideSpeed);
				yield return null;
			}
			else
			{
				switch (moveType)
				{
					case AutamnAthleticBig.ActionType.CRAWL:
						moveSpeed = route.runningSpeed;
						// Climbs up or down by comparing current and target height.
						animeType = character.transform.localPosition.y < toPosition.y ? CharaAnime.CrawlUp : CharaAnime.CrawlDown;
						break;
					case AutamnAthleticBig.ActionType.ROPE:
						animeType = CharaAnime.RopeClimbing;
						moveSpeed = route.runningSpeed;
						if (m_Decoparts.IsTurned())
						{
							character.Direction = Character.DIRECTION.Right;
						}
						break;
					case AutamnAthleticBig.ActionType.RUN:
						// RUN and ACTION treat runningSpeed as a multiplier of the character's
						// running speed, while CRAWL and ROPE use it as the speed itself.
						moveSpeed = character.RunningSpeed * route.runningSpeed;
						animeType = CharaAnime.Run;
						break;
					case AutamnAthleticBig.ActionType.ACTION:
						moveSpeed = character.RunningSpeed * route.runningSpeed;
						animeType = CharaAnime.Run;
						RunAsyncAndBlockedResume(_WaitRoutes(m_Param.routes, m_Decoparts.waitTime / 2f), null, null);
						LookAround(m_Decoparts.waitTime / 2f, true, 1f);
						break;
				}

				// Leaving a slide shows the first Situp frame, then restores the shadow.
				if (beforeActionType == AutamnAthleticBig.ActionType.SLIDE)
				{
					animeManager.SetFrame(CharaAnime.Situp, 1);
					yield return null;
					animeManager.SetActiveShadow(true);
				}
				PlayLoopAnimeAndTransformAsync(animeType, toPosition, 0f, ((UnityEngine.Vector2)(toPosition - fromPosition)).magnitude / moveSpeed);
				yield return null;
			}

			// Checked after the move in this order. Stopping here leaves beforeActionType
			// unchanged for the next _GoRoutes call.
			if (route.slidePoint)
			{
				slideTurn = true;
				yield break;
			}
			if (route.interruption)
			{
				interruption = true;
				exit = true;
				yield break;
			}
			if (route.end)
			{
				exit = true;
				yield break;
			}
			beforeActionType = moveType;
		}
		// Reached only when no route stopped the loop.
		animeManager.SetActiveShadow(true);
	}

	private System.Collections.IEnumerator _WaitRoutes(AutamnAthleticBig.Route[] routes, float interval)
	{
		float p_time = interval;
		float t = 0f;
		// One of four looping poses is chosen once and replayed each frame until the interval
		// passes.
		int type = UnityEngine.Random.Range(0, 4);
		while (t < p_time)
		{
			t += UnityEngine.Time.deltaTime;
			switch (type)
			{
				case 0:
					animeManager.PlayLoop(CharaAnime.FastTurn, false);
					break;
				case 1:
					animeManager.PlayLoop(CharaAnime.SigPose, false);
					break;
				case 2:
					animeManager.PlayLoop(CharaAnime.FishingSuccess, false);
					break;
				case 3:
					animeManager.PlayLoop(CharaAnime.Dance, false);
					break;
			}
			yield return null;
		}
		yield return null;
	}

	private Character.DIRECTION _GetDirection(UnityEngine.Vector3 from, UnityEngine.Vector3 to)
	{
		// Equal x counts as left. Back-facing covers targets above the start or less than 0.3
		// below it: going from y 1 to y 0.8 gives 1 < 1.1, so back.
		bool right = from.x < to.x;
		bool back = from.y < to.y + 0.3f;
		if (back)
		{
			return right ? Character.DIRECTION.RightBack : Character.DIRECTION.LeftBack;
		}
		return right ? Character.DIRECTION.Right : Character.DIRECTION.Left;
	}
}
