/*
 * Moves a character along a tropical house decoration's route lists as a coroutine state,
 * branching at random between climbing, going into the house, turning back and leaving. The route
 * walkers _GoRoutes and _HouseRoutes move the character one route point at a time and, instead of
 * returning a result, raise one of the public flags exit, goReversePath, inHouse, outHouse or
 * fromHouseToExit before they stop. DecopartsRoutine checks those flags in a fixed order, clearing
 * each before starting its leg, so a flag raised by one leg can start a later leg in the same
 * pass.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_TropicalHouse : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_TropicalHouse(Character chara, CharacterAnimeManager anime, object param, bool resume) : base( chara, anime, CharacterState.Decoparts_TropicalHouse)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		// Clears rotation left by route moves; Finish runs only once DecopartsRoutine has stored
		// m_Param.
		SetRotate(0f);
		if (this.decoparts != null && this.m_Param != null)
		{
			(this.decoparts as TropicalHouse).Finish(this.m_Param.useFlag);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		SetRotate(0f);
		// This method is not an iterator, so the shadow and rotation are reset when it is called,
		// before the base enumerator is first stepped.
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.m_Decoparts = (this.decoparts as TropicalHouse);
		this.m_Param = (param_ as TropicalHouse.RoutineParam);
		RunAsyncAndBlockedResume(this._GoRoutes(this.m_Param.routes, false), null, null);
		yield return null;
		animeManager.PlayLoop(CharaAnime.Wait);
		yield return new WaitForSeconds(this.m_Decoparts.waitTimeOnTop);
		yield return null;
		if (!RequestingAbort())
		{
			// The turn-back leg walks the exit routes; reaching an inside-door point there can
			// still raise inHouse for the block below.
			if (this.goReversePath)
			{
				this.goReversePath = false;
				RunAsyncAndBlockedResume(this._GoRoutes(this.m_Param.exit, true), null, null);
				yield return null;
			}
			if (this.inHouse)
			{
				this.inHouse = false;
				// Going in walks the action routes forward and always ends by raising outHouse, so
				// the next block walks the same routes back out, which can raise fromHouseToExit
				// at an end point.
				RunAsyncAndBlockedResume(this._HouseRoutes(this.m_Param.action, false), null, null);
				yield return null;
			}
			if (this.outHouse)
			{
				this.outHouse = false;
				RunAsyncAndBlockedResume(this._HouseRoutes(this.m_Param.action, true), null, null);
				yield return null;
			}
			if (this.fromHouseToExit)
			{
				this.fromHouseToExit = false;
				RunAsyncAndBlockedResume(this._GoRoutes(this.m_Param.exit, false), null, null);
				yield return null;
			}
			// If exit was never raised, control passes to the GotoDecoparts state targeting
			// objManager and this state exits.
			if (!this.exit)
			{
				character.ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.TargetParam(objManager, null), false);

				yield return null;
				Exit();
				yield return null;
			}
			switch (UnityEngine.Random.Range(0, 3))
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
			if (this.exit)
			{
				SetLookDirection(m_Param.entryPoint);
				PlayJumpMotionAsync(this.m_Param.entryPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
				yield return null;
			}
		}
		yield break;
	}

	/// <summary>
	/// Walks the in-house action routes; Array.Reverse reorders the passed array in place.
	/// </summary>
	private IEnumerator _HouseRoutes(TropicalHouse.Route[] routes, bool reverse = false)
	{
		if (reverse)
		{
			Array.Reverse(routes);
		}
		int lastIndex = routes.Length - 1;
		for (int index = 0; index < routes.Length; index++)
		{
			TropicalHouse.Route route = routes[index];
			Vector3 fromPosition = GetPosition();
			Vector3 toPosition = route.p + this.m_Decoparts.baseOffset;
			float charaRotate = (!this.decoparts.IsTurned()) ? route.charaRotate : (-route.charaRotate);
			float moveSpeed = character.WalkSpeed;
			CharaAnime animeType = CharaAnime.Walk;
			// Crawl direction follows height: going from y 1.0 to y 0.5 gives 1.0 >= 0.8, so
			// CrawlFront; a drop under 0.3, or a rise, gives CrawlBack.
			CharaAnime crawlAnime = (fromPosition.y >= toPosition.y + 0.3f) ? CharaAnime.CrawlFront : CharaAnime.CrawlBack;
			character.Direction = this._GetDirection(fromPosition, toPosition);
			TropicalHouse.ActionType moveType = route.actionType;
			// On the way back, inside-door points are shifted by reverseBaseOffset and crossed
			// crawling even on WALK routes.
			if (reverse && route.inSideDoorAction)
			{
				toPosition += this.m_Decoparts.reverseBaseOffset;
			}
			switch (moveType)
			{
			case TropicalHouse.ActionType.WALK:
				if (reverse && route.inSideDoorAction)
				{
					animeType = crawlAnime;
				}
				break;
			case TropicalHouse.ActionType.LOW_WALK:
				animeType = crawlAnime;
				break;
			}
			if (animeType == CharaAnime.CrawlBack || animeType == CharaAnime.CrawlFront)
			{
				// Duration is the x-y distance over walk speed, ignoring z: a step of (3, 4) at
				// speed 2 takes 2.5.
				PlayLoopAnimeAndTransformAsync(animeType, toPosition, charaRotate, ((Vector2)(toPosition - fromPosition)).magnitude / moveSpeed);
			}
			else
			{
				PlayAnimeAndTransformAsync(animeType, toPosition, charaRotate, ((Vector2)(toPosition - fromPosition)).magnitude / moveSpeed);
			}
			yield return null;
			// Going in, the character opens a shut door at an inside-door point and closes it at a
			// close-door point; coming back the roles swap, closing at the inside-door point and
			// reopening a shut door at the close-door point.
			if (!reverse)
			{
				if (route.inSideDoorAction && !this.m_Decoparts.isDoorOpend)
				{
					animeManager.PlayLoop(CharaAnime.Wait);
					yield return new WaitForSeconds(0.5f);
					RunAsyncAndBlockedResume(this.m_Decoparts.OpenDoor(), null, null);
					yield return null;
					animeManager.PlayLoop(CharaAnime.Wait);
					yield return new WaitForSeconds(0.5f);
				}
				if (route.closeDoorAction)
				{
					animeManager.PlayLoop(crawlAnime);
					yield return new WaitForSeconds(0.5f);
					RunAsyncAndBlockedResume(this.m_Decoparts.CloseDoor(), null, null);
					yield return null;
					animeManager.PlayLoop(crawlAnime);
					yield return new WaitForSeconds(0.5f);
				}
			}
			else
			{
				if (route.inSideDoorAction)
				{
					animeManager.PlayLoop(CharaAnime.Wait);
					yield return new WaitForSeconds(0.5f);
					RunAsyncAndBlockedResume(this.m_Decoparts.CloseDoor(), null, null);
					yield return null;
					animeManager.PlayLoop(CharaAnime.Wait);
					yield return new WaitForSeconds(0.5f);
				}
				if (route.closeDoorAction && !this.m_Decoparts.isDoorOpend)
				{
					animeManager.PlayLoop(CharaAnime.CrawlFront);
					yield return new WaitForSeconds(0.5f);
					RunAsyncAndBlockedResume(this.m_Decoparts.OpenDoor(), null, null);
					yield return null;
					animeManager.PlayLoop(CharaAnime.CrawlFront);
					yield return new WaitForSeconds(0.5f);
				}
			}
			// At the last route going in, one of Sing, Dance or FastTurn is picked once and looped
			// for a random minPlayTime to maxPlayTime seconds; the loop is restarted each time
			// actionTime passes ten animation lengths.
			if (index == lastIndex && !reverse)
			{
				float n_time = 0f;
				float p_time = UnityEngine.Random.Range(this.m_Decoparts.minPlayTime, this.m_Decoparts.maxPlayTime);
				float actionTime = 0f;
				float interval = 0f;
				int type = UnityEngine.Random.Range(0, 3);
				while (n_time < p_time)
				{
					if (actionTime == 0f)
					{
						if (type != 0)
						{
							if (type != 1)
							{
								if (type == 2)
								{
									interval = animeManager.GetAnimeLength(CharaAnime.Sing) * 10f;
									animeManager.PlayLoop(CharaAnime.Sing);
								}
							}
							else
							{
								interval = animeManager.GetAnimeLength(CharaAnime.Dance) * 10f;
								animeManager.PlayLoop(CharaAnime.Dance);
							}
						}
						else
						{
							interval = animeManager.GetAnimeLength(CharaAnime.FastTurn) * 10f;
							animeManager.PlayLoop(CharaAnime.FastTurn);
						}
					}
					n_time += Time.deltaTime;
					actionTime += Time.deltaTime;
					if (interval < actionTime)
					{
						actionTime = 0f;
					}
					yield return null;
				}
				this.outHouse = true;
				break;
			}
			if (reverse && route.end)
			{
				this.fromHouseToExit = true;
				break;
			}
		}
		yield break;
	}

	/// <summary>
	/// Targets are route.p plus baseOffset, and rotations are mirrored when the house is turned.
	/// After each move a route can end the walk with a flag: inside-door points go in with a
	/// roomPersent chance, reverse points turn back with a reverseParsent chance, and end points
	/// raise exit.
	/// </summary>
	private IEnumerator _GoRoutes(TropicalHouse.Route[] routes, bool reverse = false)
	{
		for (int index = 0; index < routes.Length; index++)
		{
			TropicalHouse.Route route = routes[index];
			Vector3 fromPosition = GetPosition();
			Vector3 toPosition = route.p + this.m_Decoparts.baseOffset;
			float charaRotate = (!this.decoparts.IsTurned()) ? route.charaRotate : (-route.charaRotate);
			float moveSpeed = character.WalkSpeed;
			CharaAnime animeType = CharaAnime.Walk;
			character.Direction = this._GetDirection(fromPosition, toPosition);
			TropicalHouse.ActionType moveType = route.actionType;
			switch (moveType)
			{
			case TropicalHouse.ActionType.WALK:
				break;
			case TropicalHouse.ActionType.LOW_WALK:
				animeType = ((fromPosition.y >= toPosition.y + 0.3f) ? CharaAnime.CrawlFront : CharaAnime.CrawlBack);
				break;
			case TropicalHouse.ActionType.RUN:
				moveSpeed = character.RunningSpeed * route.runningSpeed;
				animeType = CharaAnime.Run;
				break;
			case TropicalHouse.ActionType.JUMP:
			{
				// A jump lands exactly on the target after a WALK route and is offset by
				// jumpOffset, passed through RevisionTurn, after any other action.
				// beforeActionType is a field, so it carries over between calls and is not updated
				// on the route that breaks the loop.
				Vector3 jOffset = (this.beforeActionType == TropicalHouse.ActionType.WALK) ? Vector3.zero : this.m_Decoparts.RevisionTurn(this.m_Decoparts.jumpOffset);
				PlayJumpMotionAsync(toPosition + jOffset, this.m_Decoparts.jumpSpeed, DEFAULT_JUMP_HEIGHT, null);
				yield return null;
				break;
			}
			}
			if (moveType != TropicalHouse.ActionType.JUMP)
			{
				if (animeType == CharaAnime.Run || animeType == CharaAnime.CrawlBack || animeType == CharaAnime.CrawlFront)
				{
					PlayLoopAnimeAndTransformAsync(animeType, toPosition, charaRotate, ((Vector2)(toPosition - fromPosition)).magnitude / moveSpeed);
				}
				else
				{
					PlayAnimeAndTransformAsync(animeType, toPosition, charaRotate, ((Vector2)(toPosition - fromPosition)).magnitude / moveSpeed);
				}
				yield return null;
			}
			if (route.inSideDoorAction && UnityEngine.Random.Range(0, 100) < this.m_Decoparts.roomPersent)
			{
				this.inHouse = true;
				break;
			}
			if (route.reversePoint && UnityEngine.Random.Range(0, 100) < this.m_Decoparts.reverseParsent)
			{
				this.goReversePath = true;
				break;
			}
			if (route.end)
			{
				this.exit = true;
				break;
			}
			this.beforeActionType = moveType;
		}
		yield break;
	}

	private Character.DIRECTION _GetDirection(Vector3 from, Vector3 to)
	{
		// Combines a horizontal and a vertical flag: from (1, 1) to (2, 0) gives RIGHT because 1 <
		// 2, and FRONT because 1 >= 0.3.
		Character.DIRECTION direction = ((from.x >= to.x) ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT) | ((from.y >= to.y + 0.3f) ? Character.DIRECTION.FRONT : Character.DIRECTION.BACK);
		return direction;
	}

	private TropicalHouse.RoutineParam m_Param;

	private TropicalHouse m_Decoparts;

	private TropicalHouse.ActionType beforeActionType;

	/// <summary>
	/// Leg flags raised by the route walkers and consumed by DecopartsRoutine; exit also decides
	/// whether the final jump to entryPoint happens.
	/// </summary>
	public bool exit;

	public bool goReversePath;

	public bool inHouse;

	public bool outHouse;

	public bool fromHouseToExit;
}
