/*
 * Leads a character through a castle decoration by chaining routes. Each route is a list of
 * actions whose type flags combine movement, door, escape and random idle behaviour. Each route
 * names its follow-up routes in a bit mask where bit i means routes[i]. Route choice avoids the
 * last few routes used and any route used very recently. While an abort is pending, only routes
 * flagged returnRoute are chosen. The castle is assigned when the routine starts and released when
 * the state finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_HalloweenCastle : CharacterState_DecopartsBase
{
	/// <summary>
	/// The four idle flags that trigger a random idle. The static constructor ORs them into
	/// randomActionTargetMask.
	/// </summary>
	private static readonly HalloweenCastle.ActionType[] RandomActionTargets;

	private static readonly HalloweenCastle.ActionType randomActionTargetMask;

	private HalloweenCastle castle;

	private HalloweenCastle.RoutineParam routineParam;

	/// <summary>
	/// Indices of up to four recently used routes, which _GetRandomRoute leaves out of its first
	/// pick.
	/// </summary>
	private List<int> routeHistory = new List<int>();

	/// <summary>
	/// Static scratch buffer shared by every instance, with one slot for each bit of an int mask.
	/// </summary>
	private static int[] candidate;

	public CharacterState_Decoparts_HalloweenCastle(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_HalloweenCastle)
	{
	}

	static CharacterState_Decoparts_HalloweenCastle()
	{
		RandomActionTargets = new HalloweenCastle.ActionType[4]
		{
			HalloweenCastle.ActionType.LookAround,
			HalloweenCastle.ActionType.LookAt,
			HalloweenCastle.ActionType.Wait,
			HalloweenCastle.ActionType.Sleep
		};
		candidate = new int[32];
		HalloweenCastle.ActionType mask = (HalloweenCastle.ActionType)0;
		foreach (HalloweenCastle.ActionType target in RandomActionTargets)
		{
			mask |= target;
		}
		randomActionTargetMask = mask;
	}

	public override void OnFinished()
	{
		if (castle != null)
		{
			castle.Release();
		}
		base.OnFinished();
	}

	private Vector3 _TransformPoint(Vector3 p)
	{
		return castle.TransformPoint(p);
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		SetRotate(0f);
		animeManager.SetActiveShadow(true);
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (HalloweenCastle.RoutineParam)param_;
		castle = (HalloweenCastle)decoparts;
		castle.Assign();
		GotoWalkLiner(castle.TransformPoint(castle.relayPoint));
		yield return null;
		HalloweenCastle.Route route = _GetRandomRoute(castle.relayRouteMask);
		while (true)
		{
			HalloweenCastle.Action[] actions = route.actions;
			foreach (HalloweenCastle.Action action in actions)
			{
				// Refreshed at every action, so lastUseTime marks when the route's latest action
				// started.
				route.lastUseTime = GameController.GetNowTime();
				HalloweenCastle.ActionType type = action.type;
				Vector3 p = _TransformPoint(action.point);
				if (action.randomPosition > 0f)
				{
					// Scatters the target inside a circle, with z set to a tenth of the y offset.
					// Example: radius 0.5 and a sample of (0.4, -0.6) give an offset of (0.2,
					// -0.3, -0.03).
					Vector3 randomOffset = (Vector3)(UnityEngine.Random.insideUnitCircle * action.randomPosition);
					randomOffset.z = randomOffset.y * 0.1f;
					p += randomOffset;
				}
				// One action can combine flags. The door opens before the move and closes after
				// it, and only one move runs, with Walk taking priority over Run and Run over
				// Jump.
				if ((type & HalloweenCastle.ActionType.OpenDoor) != 0)
				{
					castle.OpenDoor();
				}
				if ((type & HalloweenCastle.ActionType.Walk) != 0)
				{
					GotoWalkLinerNoNormalize(p);
					yield return null;
				}
				else if ((type & HalloweenCastle.ActionType.Run) != 0)
				{
					GotoRunningLinerNoNormalize(p);
					yield return null;
				}
				else if ((type & HalloweenCastle.ActionType.Jump) != 0)
				{
					SetLookDirection(p);
					PlayJumpMotionAsync(p);
					yield return null;
				}
				if ((type & HalloweenCastle.ActionType.CloseDoor) != 0)
				{
					castle.CloseDoor();
				}
				if ((type & HalloweenCastle.ActionType.Escape) != 0)
				{
					// Escape ends the whole routine instead of moving on to the next action.
					BackToHomeOrEscape(_TransformPoint(action.paramPoint), 2);
					yield return null;
					yield break;
				}
				// Collects the idle flags set on this action, picks one at random and draws a
				// duration between paramFloat1 and paramFloat2. Wait uses half of that duration
				// and Sleep double. The whole branch, gimmick included, is skipped while an abort
				// is requested.
				if ((type & randomActionTargetMask) != 0 && !RequestingAbort())
				{
					List<HalloweenCastle.ActionType> randomActionList = new List<HalloweenCastle.ActionType>();
					HalloweenCastle.ActionType[] randomActionTargets = RandomActionTargets;
					foreach (HalloweenCastle.ActionType actionType in randomActionTargets)
					{
						if ((type & actionType) != 0)
						{
							randomActionList.Add(actionType);
						}
					}
					float randomParam = UnityEngine.Random.Range(action.paramFloat1, action.paramFloat2);
					switch (randomActionList[UnityEngine.Random.Range(0, randomActionList.Count)])
					{
					case HalloweenCastle.ActionType.LookAround:
						LookAround(randomParam, true, 1f);
						yield return null;
						break;
					case HalloweenCastle.ActionType.LookAt:
						animeManager.PlayLoop(CharaAnime.Wait, false);
						SetLookDirection(_TransformPoint(action.paramPoint));
						WaitForSecondWithRequestingAbort(randomParam);
						yield return null;
						break;
					case HalloweenCastle.ActionType.Wait:
						animeManager.PlayLoop(CharaAnime.Wait, false);
						WaitForSecondWithRequestingAbort(randomParam * 0.5f);
						yield return null;
						break;
					case HalloweenCastle.ActionType.Sleep:
						PlayAnimeAsync(CharaAnime.SleepBegin, false);
						yield return null;
						PlaySleepingAnimeWithRequestingAbort(randomParam * 2f);
						yield return null;
						PlayAnimeAsync(CharaAnime.SleepEnd, false);
						yield return null;
						break;
					}
					if (action.gimik != 0)
					{
						castle.PlayGimik(action.gimik);
						WaitAsync(0.3f, true);
						yield return null;
					}
				}
			}
			// After the last action, a requested abort or an exitParsent-percent roll ends the
			// visit, but only when the route has no follow-ups. A route with follow-ups always
			// continues, and a route with none that is not exiting goes back to the relay routes.
			int nextRoutes = route.nextRoutes;
			if (RequestingAbort() || UnityEngine.Random.Range(0, 100) < castle.exitParsent)
			{
				if (nextRoutes == 0)
				{
					GotoRunningOrWalkNoNormalizeIfAbort(routineParam.entryPoint);
					yield return null;
					QuitCurrentState();
					yield return null;
					yield break;
				}
			}
			if (nextRoutes == 0)
			{
				nextRoutes = castle.relayRouteMask;
			}
			route = _GetRandomRoute(nextRoutes);
		}
	}

	private HalloweenCastle.Route _GetRandomRoute(int mask)
	{
		int routeIndex = 0;
		HalloweenCastle.Route[] routes = castle.routes;
		if (RequestingAbort())
		{
			int disableRouteMask = 0;
			int index = 0;
			// Builds the mask of returnRoute routes allowed by mask, and that mask is the set the
			// next route is drawn from.
			for (int bitMask = 1; index < routes.Length; index++, bitMask <<= 1)
			{
				if ((bitMask & mask) != 0 && routes[index].returnRoute)
				{
					disableRouteMask |= bitMask;
				}
			}
			routeIndex = _GetRandomRouteIndex(disableRouteMask);
		}
		else
		{
			// Up to three draws with the history bits cleared. Example: mask 0b1011 with history
			// [0] leaves 0b1010. A draw is retried when more than one candidate remains and
			// GetDiffTime reports under 1 for the chosen route. If all three draws are retried,
			// the last pick still stands.
			for (int tryCount = 0; tryCount < 3; tryCount++)
			{
				int validMask = mask;
				foreach (int historyIndex in routeHistory)
				{
					validMask &= ~(1 << (historyIndex & 0x1F));
				}
				routeIndex = _GetRandomRouteIndex(validMask);
				if (routeIndex != -1 && (validMask & (validMask - 1)) != 0 && GameController.GetDiffTime(routes[routeIndex].lastUseTime) < 1)
				{
					continue;
				}
				if (routeIndex != -1)
				{
					break;
				}
			}
		}
		// If the history filtered out every candidate, the draw is repeated on the full mask.
		if (routeIndex == -1)
		{
			routeIndex = _GetRandomRouteIndex(mask);
		}
		if (!routes[routeIndex].disableHistory)
		{
			routeHistory.Add(routeIndex);
		}
		// Keeps at most four entries in the history by dropping the oldest.
		if (routeHistory.Count > 4)
		{
			routeHistory.RemoveAt(0);
		}
		return routes[routeIndex];
	}

	/// <summary>
	/// Gathers the index of each set bit into the candidate buffer and returns one at random, or -1
	/// when no bit matches a route.
	/// </summary>
	private int _GetRandomRouteIndex(int mask)
	{
		if (mask == 0)
		{
			return -1;
		}
		int validCnt = 0;
		int index = 0;
		for (int bitMask = 1; index < castle.routes.Length; index++, bitMask <<= 1)
		{
			if ((bitMask & mask) != 0)
			{
				candidate[validCnt++] = index;
			}
		}
		if (validCnt == 0)
		{
			return -1;
		}
		return candidate[UnityEngine.Random.Range(0, validCnt)];
	}
}
