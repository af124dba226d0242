/*
 * Drives a character through one scripted visit to a DeckHouse decoration. DecopartsRoutine stores
 * the routine parameters and turns the entry, action and exit points into positions offset by the
 * decoration's local position. It then picks one action from the decoration type and the entry
 * index, and loops until that action ends. Each of the three action coroutines walks the character
 * along the action points, opens and closes doors on the DeckHouse, idles for a random time, walks
 * back out, and finally sets actionType to END, which breaks the loop. OnFinished and
 * OnDecopartsMoving use the stored parameters to call DeckHouse.Finish and restore the shadow.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_DeckHouse : CharacterState_DecopartsBase
{
	/// <summary>
	/// Set by DecopartsRoutine and null until then, or when the parameter is not a RoutineParam,
	/// which is why OnFinished and OnDecopartsMoving check it before using it.
	/// </summary>
	private DeckHouse.RoutineParam routineParam;
	/// <summary>
	/// Chosen in DecopartsRoutine, read by its loop on each pass, and overwritten with END by the
	/// running action coroutine as its last step.
	/// </summary>
	private DeckHouse.ActionType actionType;

	/// <summary>
	/// Captured from GetPosition when DecopartsRoutine starts.
	/// </summary>
	private Vector3 defaultPosition = Vector3.zero;

	//------------------------------------------------------------------------------
	public CharacterState_Decoparts_DeckHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
	:base(chara, anime, CharacterState.Decoparts_DeckHouse)
	{
	}

	//------------------------------------------------------------------------------
	public override void OnFinished()
	{
		base.OnFinished();
		// Hands the entry index to DeckHouse.Finish, and is skipped when the routine never stored
		// its parameters.
		if(decoparts != null && routineParam != null) (decoparts as DeckHouse).Finish(routineParam.entryIndex);
		RestoreShadow();
	}

	//------------------------------------------------------------------------------
	protected override IEnumerator OnDecopartsMoving()
	{
		// Puts the character back on the entry point, computed the same way as in
		// DecopartsRoutine: the decoration's local position plus routineParam.entryPoint.
		if(decoparts != null && routineParam != null)
		{
			SetPosition(decoparts.transform.localPosition + routineParam.entryPoint);
		}
		if(decoparts != null)
		{
			// Resets the decoration's scale and rotation before Finish is called without an entry
			// index.
			decoparts.transform.localScale    = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			(decoparts as DeckHouse).Finish();
		}
		RestoreShadow();
		// The base moving routine runs only after the cleanup above.
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	//------------------------------------------------------------------------------
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		// 時間がないので直値計算
		routineParam = param_ as DeckHouse.RoutineParam;

		DeckHouse sakuraPond = decoparts as DeckHouse;

		defaultPosition = GetPosition();

		// Points are stored relative to the decoration, so they are offset by its local position;
		// e.g. a decoration at (10,0,5) with entryPoint (1,0,0) gives (11,0,5).
		var     entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		var     actionPosition = routineParam.actionPoint;
		int     actionNum = actionPosition.Count;
		Vector3 exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;

        // Rewrites the list in place, so routineParam.actionPoint itself now holds the offset
        // positions.
        for (int i = 0; i < actionNum; i++)
        {
            actionPosition[i] = decoparts.transform.localPosition + actionPosition[i];
        }

		// NORMAL_DECK maps entry index 0 to IN_HOUSE, 1 to DECK and 2 to IN_HOUSE_TO_DECK; any
		// other index gives END, which makes the loop below exit at once.
		if (sakuraPond.currentDecoType == DeckHouse.DecoType.NORMAL_DECK)
		{
	        switch(routineParam.entryIndex)
	        {
	        case 0: actionType = DeckHouse.ActionType.IN_HOUSE; break;
	        case 2: actionType = DeckHouse.ActionType.IN_HOUSE_TO_DECK; break;
	        case 1: actionType = DeckHouse.ActionType.DECK; break;
	        default: actionType = DeckHouse.ActionType.END; break;
	        }
		}
		else if(sakuraPond.currentDecoType == DeckHouse.DecoType.FESLOGHOUSE)
		{
	        // FESLOGHOUSE passes the exit point through RevisionTurn before offsetting it.
	        exitPosition = decoparts.transform.localPosition + sakuraPond.RevisionTurn(routineParam.exitPoint);
			// Even indices, 0 included, go into the house and odd ones go to the deck; e.g. index
			// 3 gives 3 % 2 = 1, so DECK. Other decoration types leave actionType unchanged.
			if (routineParam.entryIndex == 0 || routineParam.entryIndex % 2 == 0)
			{
				actionType = DeckHouse.ActionType.IN_HOUSE;
			}
			else
			{
				actionType = DeckHouse.ActionType.DECK;
			}
		}

		// Repeats once per frame until actionType is END.
		while (true)
		{
		    if(actionType == DeckHouse.ActionType.IN_HOUSE)
		    {
				RunAsyncAndBlockedResume(_ActionInHouse(entryPosition, actionPosition, exitPosition));
		    }
		    else if(actionType == DeckHouse.ActionType.IN_HOUSE_TO_DECK)
		    {
				RunAsyncAndBlockedResume(_ActionInHouseToDeck(entryPosition, actionPosition, exitPosition));
		    }
		    else if(actionType == DeckHouse.ActionType.DECK)
		    {
				RunAsyncAndBlockedResume(_ActionToDeck(entryPosition, actionPosition, exitPosition));
		    }
		    else if(actionType == DeckHouse.ActionType.END)
		    {
				break;
		    }

			yield return null;
		}
	}

	/// <summary>
	/// Needs at least six action points. Walks 0→1→2→3, waits 1 s facing point 4, passes the door
	/// to 4 and goes on to 5, sits for 20–40 s, then retraces 4→3→2→1→0 and leaves to the exit
	/// point.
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

	    SetLookDirection(actionPosition[4]);
	    yield return null;
	    animeManager.PlayLoop(CharaAnime.Wait);
		// Timed waits add Time.deltaTime each frame, so a 1 s wait lasts about one second whatever
		// the frame rate, e.g. about 60 frames at 60 fps.
		float t_wait = 0;
		while(1.0f > t_wait)
		{
			t_wait += Time.deltaTime;
			yield return null;
		}

		var deckHouse = decoparts as DeckHouse;

		// The door is opened before the move into the house and closed right after it.
		deckHouse.OpenDoor();

		GotoRunningLinerNoNormalize(actionPosition[4]);
		yield return null;
		deckHouse.CloseDoor();

		GotoRunningLinerNoNormalize(actionPosition[5]);
		yield return null;

		animeManager.PlayLoop(CharaAnime.Sit);
		SetLookDirection(actionPosition[4]);

	    // The sitting time is drawn anew on each visit, between 20 and 40 seconds.
	    float time_wait = UnityEngine.Random.Range(20.0f, 40.0f);
		t_wait = 0;
		while(time_wait > t_wait)
		{
			t_wait += Time.deltaTime;
			yield return null;
		}

		SetLookDirection(actionPosition[4]);
		GotoRunningLinerNoNormalize(actionPosition[4]);
		yield return null;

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

		// Ends the loop in DecopartsRoutine.
		actionType = DeckHouse.ActionType.END;
	}

    /// <summary>
    /// Also needs six action points. Walks to point 2, waits 0.5 s, goes through the door to 3 and
    /// on to 4, then waits 1.5–2 s. It opens the deck door and stands at 5 for 20–30 s, walks back
    /// 4→3→2→1→0 closing the deck door and the house door on the way, and leaves to the exit point.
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

	    animeManager.PlayLoop(CharaAnime.Wait);
		float t_wait = 0;
		while(0.5f > t_wait)
		{
			t_wait += Time.deltaTime;
			yield return null;
		}

		var deckHouse = decoparts as DeckHouse;

		deckHouse.OpenDoor();

	    GotoRunningLinerNoNormalize(actionPosition[3]);
		yield return null;

		deckHouse.CloseDoor();

		SetLookDirection(actionPosition[4]);
		yield return null;
		GotoRunningLinerNoNormalize(actionPosition[4]);
		yield return null;

		SetLookDirection(actionPosition[5]);

	    float time_wait = UnityEngine.Random.Range(1.5f, 2.0f);
		t_wait = 0;
		while(time_wait > t_wait)
		{
			t_wait += Time.deltaTime;
			yield return null;
		}

		// The deck door opens only after the short pause spent facing point 5.
		deckHouse.OpenDeckDoor();
		GotoRunningLinerNoNormalize(actionPosition[5]);
		yield return null;

		animeManager.PlayLoop(CharaAnime.Wait);

	    time_wait = UnityEngine.Random.Range(20.0f, 30.0f);
		t_wait = 0;
		while(time_wait > t_wait)
		{
			t_wait += Time.deltaTime;
			yield return null;
		}

		SetLookDirection(actionPosition[4]);
		GotoRunningLinerNoNormalize(actionPosition[4]);
		yield return null;

		deckHouse.CloseDeckDoor();

		SetLookDirection(actionPosition[3]);
		GotoRunningLinerNoNormalize(actionPosition[3]);
		yield return null;

		SetLookDirection(actionPosition[2]);
		t_wait = 0;
		while(0.5f > t_wait)
		{
			t_wait += Time.deltaTime;
			yield return null;
		}

		deckHouse.OpenDoor();

		SetLookDirection(actionPosition[2]);
		GotoRunningLinerNoNormalize(actionPosition[2]);
		yield return null;

		deckHouse.CloseDoor();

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

		actionType = DeckHouse.ActionType.END;
	}

	/// <summary>
	/// Needs at least five action points. Runs to the entry point instead of snapping to point 0,
	/// goes through points 0 to 4, waits 20–30 s, walks back 3→2→1→0 and exits.
	/// </summary>
	protected IEnumerator _ActionToDeck(Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition)
	{
		var deckHouse = decoparts as DeckHouse;
		GotoRunningLinerNoNormalize(entryPosition);
		yield return null;
		SetLookDirection(actionPosition[0]);

		GotoRunningLinerNoNormalize(actionPosition[0]);
		yield return null;
		SetLookDirection(actionPosition[1]);

		GotoRunningLinerNoNormalize(actionPosition[1]);
		yield return null;

		SetLookDirection(actionPosition[2]);

		GotoRunningLinerNoNormalize(actionPosition[2]);
		yield return null;

		SetLookDirection(actionPosition[3]);

		GotoRunningLinerNoNormalize(actionPosition[3]);
		yield return null;

		// Outside FESLOGHOUSE the character faces point 3 while moving on to 4.
		if (deckHouse.currentDecoType != DeckHouse.DecoType.FESLOGHOUSE)
		{
			SetLookDirection(actionPosition[3]);
		}
		GotoRunningLinerNoNormalize(actionPosition[4]);
	    yield return null;

	    float time_wait = UnityEngine.Random.Range(20.0f, 30.0f);

		// For FESLOGHOUSE the look-around coroutine is started with time_wait, while the loop
		// below waits for the same time_wait.
		if (deckHouse.currentDecoType == DeckHouse.DecoType.FESLOGHOUSE)
		{
			RunAsyncAndBlockedResume(_WaitForOthers(time_wait));
		}
		else
		{
			animeManager.PlayLoop(CharaAnime.Wait);
		}
		float t_wait = 0;
		while(time_wait > t_wait)
		{
			t_wait += Time.deltaTime;
			yield return null;
		}

		SetLookDirection(actionPosition[3]);
		GotoRunningLinerNoNormalize(actionPosition[3]);
		yield return null;
		SetLookDirection(actionPosition[2]);
		// On a FESLOGHOUSE with entry index 1, the step to point 2 is a jump with the default
		// speed and height instead of a run.
		if (deckHouse.currentDecoType == DeckHouse.DecoType.FESLOGHOUSE && routineParam.entryIndex == 1)
		{
			// 村人ジャンプ
			PlayJumpMotionAsync(actionPosition[2], DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		}
		else
		{
			GotoRunningLinerNoNormalize(actionPosition[2]);
		}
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
		actionType = DeckHouse.ActionType.END;
	}

	//------------------------------------------------------------------------------
	private IEnumerator _WaitForOthers(float time)
	{
		animeManager.PlayLoop(CharaAnime.Wait);

		float actionTimer = 0;
		float limit = time;
		while (limit > 0)
		{
			// 右みるか左みるか
			var dt = Time.deltaTime;
			limit -= dt;
			// actionTimer starts at 0, so it already drops below 0 on the first frame and a
			// direction is picked at once.
			actionTimer -= dt;

			if (actionTimer < 0)
			{
				var beforeDirection = character.Direction;
				character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
				character.SetFrontOrBack(UnityEngine.Random.Range(0, 2) == 0);

				actionTimer = 1.5f;
				// The image is refreshed only when the random pick changed the direction.
				if (character.Direction != beforeDirection)
				{
					animeManager.UpdateImage();
				}
			}

			yield return null;
		}
	}
}
