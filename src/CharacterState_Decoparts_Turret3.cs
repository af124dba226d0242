/*
 * Drives a character through a route of waypoints on a turret decoration and hands it back when
 * the route ends. DecopartsRoutine calls _GoRoutes three times in order: the approach routes, then
 * the action routes if goAction was set, then the exit routes if actionSuccess was set. _GoRoutes
 * moves the character one route at a time and reports back only through the public flags goAction,
 * actionSuccess and exit. OnFinished and OnDecopartsMoving release this character's slot on the
 * turret through m_Param.index, and only do so once DecopartsRoutine has stored m_Param.
 */
using ex2D.Detail;
using System.Collections;
using System.Linq;
using UnityEngine;

public class CharacterState_Decoparts_Turret3 : CharacterState_DecopartsBase
{
	private Turret3.RoutineParam m_Param;

	private Turret3 m_Decoparts;

	/// <summary>
	/// Type of the previous route. A JUMP that directly follows another JUMP gets no extra
	/// m_JumpOffset.
	/// </summary>
	private Turret3.ActionType beforeActionType;

	/// <summary>
	/// Pushed 0.1 back along z when a TURRET route has turretHandInitialize set.
	/// </summary>
	private Vector3 m_localTurretOffset = new Vector3(0f, 0f, -0.1f);

	/// <summary>
	/// Set by _GoRoutes when it reaches a route marked end. If it is still false after every phase,
	/// DecopartsRoutine sends the character back to GotoDecoparts.
	/// </summary>
	public bool exit;

	public bool goAction;

	public bool actionSuccess;

	public CharacterState_Decoparts_Turret3(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Turret3)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		// Both are null until DecopartsRoutine has run, so a state finished before that point
		// releases nothing.
		if (decoparts != null && m_Param != null)
		{
			// Frees this character's slot before the turret is told that the index is finished.
			m_Param.used = false;
			((Turret3)decoparts).Finish(m_Param.index);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		playing = false;
		RestoreShadow();
		if (decoparts != null && m_Param != null)
		{
			((Turret3)decoparts).KillPlay();
		}
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		// Both casts throw if the decoration or the param is not a Turret3 type.
		m_Decoparts = (Turret3)decoparts;
		m_Param = (Turret3.RoutineParam)param_;
		playing = true;
		RunAsyncAndBlockedResume(_GoRoutes(m_Param.routes));
		yield return null;
		animeManager.PlayLoop(CharaAnime.Wait);
		// Pauses on top after the approach routes and before any action routes run.
		yield return new WaitForSeconds(m_Decoparts.m_WaitTimeOnTop);
		yield return null;
		if (!RequestingAbort())
		{
			if (goAction)
			{
				goAction = false;
				RunAsyncAndBlockedResume(_GoRoutes(m_Param.action));
				yield return null;
			}
			if (actionSuccess)
			{
				actionSuccess = false;
				RunAsyncAndBlockedResume(_GoRoutes(m_Param.exit, reverse: true));
				yield return null;
			}
			if (!exit)
			{
				// No route set exit, so control passes to the GotoDecoparts state targeting
				// objManager.
				character.ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.TargetParam(objManager));
				yield return null;
				Exit();
				yield return null;
			}
			// Random.Range with ints excludes the upper bound, so each of the three cases has a
			// one-in-three chance.
			switch (Random.Range(0, 3))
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
				PlayAnimeAsync(CharaAnime.Surprise);
				yield return null;
				break;
			}
			if (exit)
			{
				SetLookDirection(m_Param.entryPoint);
				// Walks back to the entry point, shifted by the same m_BaseOffset that _GoRoutes
				// adds to every route point.
				GotoWalkLiner(m_Param.entryPoint + m_Decoparts.m_BaseOffset);
				yield return null;
			}
		}
	}

	/// <summary>
	/// Route points are local to the turret, so m_BaseOffset is added to each one. The return can
	/// come early: a WAIT route ends the coroutine after setting goAction, and a route marked end
	/// ends it after setting exit.
	/// </summary>
	private IEnumerator _GoRoutes(Turret3.Route[] routes, bool reverse = false)
	{
		int routeIndex = 0;
		while (routeIndex < routes.Length)
		{
			Turret3.Route route = routes[routeIndex];
			Vector3 fromPosition = GetPosition();
			Vector3 toPosition = route.p + m_Decoparts.m_BaseOffset;
			float moveSpeed = character.WalkSpeed;
			CharaAnime animeType = CharaAnime.Walk;
			character.Direction = _GetDirection(fromPosition, toPosition);

            switch (route.actionType)
			{
			case Turret3.ActionType.RUN:
			{
				moveSpeed = character.RunningSpeed * route.runningSpeed;
				animeType = CharaAnime.Run;
				// Duration is the 2D distance divided by speed. For example, a distance of 3 at a
				// speed of 1.5 takes 2 seconds.
				PlayLoopAnimeAndTransformAsync(animeType, toPosition, 0f, ((Vector2)(toPosition - fromPosition)).magnitude / moveSpeed);
				yield return null;
				break;
			}
			case Turret3.ActionType.JUMP:
			{
				// The control point is the midpoint of from, to and both offsets, lifted by twice
				// JumpVector. The offsets are halved along with the endpoints.
				Vector3 jumpOffset = (beforeActionType != Turret3.ActionType.JUMP) ? m_Decoparts.RevisionTurn(m_Decoparts.m_JumpOffset) : Vector3.zero;
				Vector3 curveOffset = m_Decoparts.RevisionTurn(route.bezierOffset);
				Bezier2 bezier = new Bezier2(
					fromPosition,
					(fromPosition + toPosition + jumpOffset + curveOffset) * 0.5f + Character.JumpVector * 2f,
					toPosition);
				animeManager.Play(CharaAnime.Jump1);
				while (animeManager.IsPlaying())
				{
					yield return null;
				}
				animeManager.Play(CharaAnime.Jump2);
				float len = animeManager.GetAnimeLength(CharaAnime.Jump2);
				float time = 0f;
				while (animeManager.IsPlaying())
				{
					// Curve time follows how much of Jump2 has played, clamped to the range 0 to
					// 1. The position is then snapped to the end of the curve.
					float scale = Mathf.Clamp01(time / len);
					SetPosition(bezier.GetPointAtTime(scale));
					time += Time.deltaTime;
					yield return null;
				}
				SetPosition(bezier.GetPointAtTime(1f));
				animeManager.Play(CharaAnime.Jump3);
				while (animeManager.IsPlaying())
				{
					yield return null;
				}
				yield return null;
				break;
			}
			case Turret3.ActionType.WAIT:
				animeType = CharaAnime.Glad;
				animeManager.Play(CharaAnime.Wait);
				yield return new WaitForSeconds(m_Decoparts.m_WaitTimeOnTop);
				character.Direction = (m_Decoparts.IsTurned() ? Character.DIRECTION.Back : Character.DIRECTION.BackRight);
				// Registers this route as the last one for the slot, then loops Glad until the
				// turret reports that the route's action has happened.
				m_Decoparts.SetCurrentLastRoute(route, m_Param.index);
				route.action = true;
				while (!m_Decoparts.GetLastRouteAction())
				{
					animeManager.PlayLoop(animeType);
					yield return null;
				}
				goAction = true;
				yield break;
			case Turret3.ActionType.TURRET:
				animeType = CharaAnime.Drum;
				break;
			case Turret3.ActionType.TURRET_BACK:
				animeType = CharaAnime.Dance;
				break;
			}
			if (route.actionType == Turret3.ActionType.TURRET || route.actionType == Turret3.ActionType.TURRET_BACK)
			{
				animeManager.Play(CharaAnime.Glad);
				yield return null;
				float playTime = m_Decoparts.m_PlayTime;
				float actionTime = 0f;
				float nowTime = 0f;
				float animeLength = 0f;
				float intervalTime = 0f;
				if (m_Decoparts.CanPlaySe)
				{
					// Cleared before the summon and sound, so only the first character to reach
					// this point triggers them.
					m_Decoparts.CanPlaySe = false;
					m_Decoparts.SummonVisitor(character);
					m_Decoparts.PlaySE();
				}
				if (route.turretHandInitialize)
				{
					character.transform.localPosition += m_localTurretOffset;
				}
				// Aims the turret every frame for m_PlayTime seconds. After that, actionSuccess
				// lets DecopartsRoutine run the exit routes.
				while (nowTime < playTime)
				{
					if (actionTime == 0f)
					{
						animeManager.PlayLoop(animeType);
					}
					m_Decoparts.TurretAime();
					nowTime += Time.deltaTime;
					actionTime += Time.deltaTime;
					if (intervalTime < actionTime)
					{
						actionTime = 0f;
					}

                    yield return null;
				}

				actionSuccess = true;
			}
			if (route.end)
			{
				exit = true;
				yield break;
			}
			beforeActionType = route.actionType;
			routeIndex++;
		}
	}

	private Character.DIRECTION _GetDirection(Vector3 from, Vector3 to)
	{
		// The two picks are combined with a bitwise OR. For example, from (0,0) to (1,0.5) gives
		// BackRight | Left. The 0.3 margin makes a target up to 0.3 below still count as upward.
		Character.DIRECTION r = ((!(from.x < to.x)) ? Character.DIRECTION.Back : Character.DIRECTION.BackRight) | ((!(from.y < to.y + 0.3f)) ? Character.DIRECTION.Back : Character.DIRECTION.Left);
		return r;
	}
}
