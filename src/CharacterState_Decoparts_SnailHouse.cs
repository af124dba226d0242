/*
 * Drives a character through a visit to a snail-house deco part. DecopartsRoutine turns the
 * param's offsets into positions relative to the part and picks an action from entryIndex. It then
 * keeps handing that action coroutine to RunAsyncAndBlockedResume until actionType becomes END.
 * Each action walks the character along the action points in order, pauses, walks back through
 * them to the exit point, and sets actionType to END as its last step. routineParam and actionType
 * are fields so OnFinished and OnDecopartsMoving can reach the entry index and release the part
 * when the visit is cut short.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_SnailHouse : CharacterState_DecopartsBase
{
    /// <summary>
    /// Stays null until DecopartsRoutine casts its param, and OnFinished and OnDecopartsMoving test
    /// for null. Before the routine has started, they therefore skip every step that needs it.
    /// </summary>
    private SnailHouse.RoutineParam routineParam = null;
	/// <summary>
	/// Chooses which action coroutine the routine loop runs. Each action sets it to END as its last
	/// step, which ends the loop.
	/// </summary>
	SnailHouse.ActionType actionType;

	Vector3 defaultPosition = Vector3.zero;
	
	public CharacterState_Decoparts_SnailHouse(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_SnailHouse)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();			

		// Releases the entry slot the routine was given. This is skipped when the routine never
		// ran, since entryIndex comes from routineParam.
		if (decoparts != null && routineParam != null)
		{
			((SnailHouse)decoparts).Finish(routineParam.entryIndex);
		}
		
		RestoreShadow();
	}

	protected override IEnumerator OnDecopartsMoving()
	{		
		if (decoparts != null && routineParam != null)
		{
			// Snaps the character to the entry point before the part is moved. It uses the part's
			// current local position as the base, the same way DecopartsRoutine builds its
			// positions.
			SetPosition(decoparts.transform.localPosition + routineParam.entryPoint);
		}

		if (decoparts != null)
		{
			// The part's scale and rotation are reset before the Finish overload with no index is
			// called.
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);		
			
			((SnailHouse)decoparts).Finish();
		}
						
		RestoreShadow();

		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (SnailHouse.RoutineParam)param_;

		defaultPosition = GetPosition();
		// Every routine point is an offset from the part's local position. For example, a part at
		// (10,0,0) with entryPoint (1,0,0) gives an entry position of (11,0,0).
		Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		List<Vector3> actionPosition = routineParam.actionPoint;
		// The offsets are written back into the same list instance, so routineParam.actionPoint
		// holds part-relative positions from here on. The actions index it up to [5], so it needs
		// at least six entries.
		for (int actionNum = actionPosition.Count, i = 0; i < actionNum; i++)
		{
			actionPosition[i] = decoparts.transform.localPosition + actionPosition[i];
		}		
		Vector3 exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;
		
		// Entry slots 0 to 2 start the in-house action. Any other index sets END at once, so the
		// loop below exits on its first pass and the character does nothing at the part.
		switch (routineParam.entryIndex)
		{
			case 0:
			case 1:
			case 2:
				//中から
				actionType = SnailHouse.ActionType.IN_HOUSE;
				break;
			default:
				actionType = SnailHouse.ActionType.END;
                break;
		}
					
		// Each pass hands the current action to RunAsyncAndBlockedResume and yields. The loop only
		// ends when actionType reads END at the top of a pass.
		while (true)
		{
			if (actionType == SnailHouse.ActionType.IN_HOUSE)
			{
				RunAsyncAndBlockedResume(_ActionInHouse(entryPosition, actionPosition, exitPosition));
			}
			else if (actionType == SnailHouse.ActionType.IN_HOUSE_TO_DECK)
			{
				RunAsyncAndBlockedResume(_ActionInHouseToDeck(entryPosition, actionPosition, exitPosition));
			}
			else if (actionType == SnailHouse.ActionType.DECK)
			{
				RunAsyncAndBlockedResume(_ActionToDeck(entryPosition, actionPosition, exitPosition));
			}
			else if (actionType == SnailHouse.ActionType.END)
				break;
			
			yield return null;
		}
		
		yield break;
	}
	
	/// <summary>
	/// Walks from point 0 through points 1 to 3 and pauses 0.5 s in the wait pose. It goes on to
	/// points 4 and 5, sits for 20 to 40 s facing point 4, then retraces 4 to 0 and leaves by the
	/// exit point.
	/// </summary>
	protected IEnumerator _ActionInHouse(Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition)
	{
		SetPosition(actionPosition[0]);
		SetLookDirection(actionPosition[1]);
		GotoRunningLinerNoNormalize(actionPosition[1]);
			
		yield return null;

		SetLookDirection(actionPosition[2]);
		GotoRunningLinerNoNormalize(actionPosition[2]);
			
		yield return null;

		SetLookDirection(actionPosition[3]);
		GotoRunningLinerNoNormalize(actionPosition[3]);
			
		yield return null;
		
		animeManager.PlayLoop(CharaAnime.Wait);
		SetLookDirection(actionPosition[4]);
		
		// The pause adds Time.deltaTime each frame until the total passes 0.5 s, so it lasts at
		// least 0.5 s and ends on the first frame past it.
		float t_wait = 0f;
		while (0.5f > t_wait)
		{
			t_wait += Time.deltaTime;
			yield return null;
		}
		
		GotoRunningLinerNoNormalize(actionPosition[4]);
			
		yield return null;

		GotoRunningLinerNoNormalize(actionPosition[5]);
			
		yield return null;

		animeManager.PlayLoop(CharaAnime.Sit);
		SetLookDirection(actionPosition[4]);

		// The sit time is drawn once per visit, anywhere from 20 to 40 seconds.
		float time_wait = Random.Range(20f, 40f);
		t_wait = 0f;
		while (time_wait > t_wait)
		{
			t_wait += Time.deltaTime;
			yield return null;
		}

		
		SetLookDirection(actionPosition[4]);
		GotoRunningLinerNoNormalize(actionPosition[4]);
			
		yield return null;

		SetLookDirection(actionPosition[3]);
		GotoRunningLinerNoNormalize(actionPosition[3]);
			
		yield return null;

		SetLookDirection(actionPosition[2]);
		GotoRunningLinerNoNormalize(actionPosition[2]);
			
		yield return null;

		SetLookDirection(actionPosition[1]);
		GotoRunningLinerNoNormalize(actionPosition[1]);
			
		yield return null;
		
		SetLookDirection(actionPosition[0]);
		GotoRunningLinerNoNormalize(actionPosition[0]);	
			
		yield return null;

		SetLookDirection(exitPosition);
		GotoRunningLinerNoNormalize(exitPosition);
			
		yield return null;
		
		
		// Setting END here is what lets DecopartsRoutine leave its loop.
		actionType = SnailHouse.ActionType.END;		
	}

	/// <summary>
	/// Follows the same path as _ActionInHouse, but opens the house door before stepping to point 4
	/// and closes it after. It waits 1.5 to 2 s, opens the deck door, and waits 20 to 30 s at point
	/// 5 in the wait pose. On the way back it closes the deck door, pauses 0.5 s, and reopens the
	/// door to pass to point 3. It closes the door again before heading to the exit.
	/// </summary>
	protected IEnumerator _ActionInHouseToDeck(Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition)
	{
		SetPosition(actionPosition[0]);
		SetLookDirection(actionPosition[1]);
		GotoRunningLinerNoNormalize(actionPosition[1]);
			
		yield return null;

		SetLookDirection(actionPosition[2]);
		GotoRunningLinerNoNormalize(actionPosition[2]);
			
		yield return null;

		SetLookDirection(actionPosition[3]);
		GotoRunningLinerNoNormalize(actionPosition[3]);
			
		yield return null;
		
		animeManager.PlayLoop(CharaAnime.Wait);
		SetLookDirection(actionPosition[4]);
		
		float t_wait = 0f;
		while (0.5f > t_wait)
		{
			t_wait += Time.deltaTime;
			
			yield return null;
		}
		
		// The cast assumes decoparts is a SnailHouse, as every other cast in this class does.
		SnailHouse deckHouse = (SnailHouse)decoparts;
		
		deckHouse.OpenDoor();
		
		GotoRunningLinerNoNormalize(actionPosition[4]);
			
		yield return null;

		deckHouse.CloseDoor();
		SetLookDirection(actionPosition[4]);

		float time_wait = Random.Range(1.5f, 2f);
		t_wait = 0f;
		while (time_wait > t_wait)
		{
			t_wait += Time.deltaTime;
			yield return null;
		}
		
		deckHouse.OpenDeckDoor();
		
		GotoRunningLinerNoNormalize(actionPosition[5]);
			
		yield return null;
		
		animeManager.PlayLoop(CharaAnime.Wait);
		time_wait = Random.Range(20f, 30f);
		t_wait = 0f;
		while (time_wait > t_wait)
		{
			t_wait += Time.deltaTime;
			yield return null;
		}

		SetLookDirection(actionPosition[4]);
		GotoRunningLinerNoNormalize(actionPosition[4]);
			
		yield return null;

		deckHouse.CloseDeckDoor();
		
		SetLookDirection(actionPosition[3]);
		
		t_wait = 0f;
		while (0.5f > t_wait)
		{
			t_wait += Time.deltaTime;
			
			yield return null;
		}
		
		deckHouse.OpenDoor();
		SetLookDirection(actionPosition[3]);
		GotoRunningLinerNoNormalize(actionPosition[3]);
			
		yield return null;

		deckHouse.CloseDoor();

		SetLookDirection(actionPosition[2]);
		GotoRunningLinerNoNormalize(actionPosition[2]);
			
		yield return null;

		SetLookDirection(actionPosition[1]);
		GotoRunningLinerNoNormalize(actionPosition[1]);
			
		yield return null;

		SetLookDirection(actionPosition[0]);
		GotoRunningLinerNoNormalize(actionPosition[0]);
			
		yield return null;

		deckHouse.CloseDoor();
		SetLookDirection(exitPosition);
		GotoRunningLinerNoNormalize(exitPosition);
			
		yield return null;
		
		
		actionType = SnailHouse.ActionType.END;		
	}

	/// <summary>
	/// Walks points 0 to 3, steps on to point 4, and waits 20 to 30 s, then retraces 3 to 0 and
	/// leaves by the exit point. It touches no doors and goes no further than point 4.
	/// </summary>
	protected IEnumerator _ActionToDeck(Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition)
	{
		SetPosition(actionPosition[0]);
		SetLookDirection(actionPosition[1]);
		GotoRunningLinerNoNormalize(actionPosition[1]);
			
		yield return null;

		SetLookDirection(actionPosition[2]);
		GotoRunningLinerNoNormalize(actionPosition[2]);
			
		yield return null;

		SetLookDirection(actionPosition[3]);
		GotoRunningLinerNoNormalize(actionPosition[3]);
			
		yield return null;

		// The facing stays on point 3 while the character moves to point 4.
		SetLookDirection(actionPosition[3]);
		GotoRunningLinerNoNormalize(actionPosition[4]);
			
		yield return null;
		
		animeManager.PlayLoop(CharaAnime.Wait);
		float time_wait = Random.Range(20f, 30f);
		float t_wait = 0f;
		while (time_wait > t_wait)
		{
			t_wait += Time.deltaTime;
			yield return null;
		}

		SetLookDirection(actionPosition[3]);
		GotoRunningLinerNoNormalize(actionPosition[3]);
			
		yield return null;

		SetLookDirection(actionPosition[2]);
		GotoRunningLinerNoNormalize(actionPosition[2]);
			
		yield return null;

		SetLookDirection(actionPosition[1]);
		GotoRunningLinerNoNormalize(actionPosition[1]);
			
		yield return null;
		
		SetLookDirection(actionPosition[0]);
		GotoRunningLinerNoNormalize(actionPosition[0]);	
			
		yield return null;

		SetLookDirection(exitPosition);
		GotoRunningLinerNoNormalize(exitPosition);
			
		yield return null;
		
		
		actionType = SnailHouse.ActionType.END;		
	}	
}
