/*
 * Drives a pet through the sakura tree house as a small state machine. DecopartsRoutine loops on
 * an action type: the first comes from the routine parameter, and after that each step routine
 * stores the next one in actionType until NUM ends the loop. The usual order is IN, CHANGE, one
 * room action, then OUT. IN walks the entry segments. CHANGE asks the house for a route by index,
 * marks it ready and runs the route path. OUT retraces everything back to the entry point. A room
 * action falls back to CHANGE when the house leaves READY and the route's room no longer matches
 * the house's play-room flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_SakuraTreeHouse : CharacterState_DecopartsBase
{
	/// <summary>
	/// The house's SakuraTreeHouse component, fetched in DecopartsRoutine; every step routine calls
	/// into it.
	/// </summary>
	SakuraTreeHouse m_Decoparts;
	SakuraTreeHouse.RoutineParam routineParam;
	/// <summary>
	/// Route chosen by the last ChangeRoutine; OUT and every room action read its path end and
	/// point, so they need a CHANGE that found a route before them.
	/// </summary>
	SakuraTreeHouse.RouteParam routeParam;
	/// <summary>
	/// Next step, written by each step routine as its last act and read by the DecopartsRoutine
	/// loop; it starts at NUM, the loop's stop value.
	/// </summary>
	SakuraTreeHouse.ActionType actionType = SakuraTreeHouse.ActionType.NUM;

	public CharacterState_Decoparts_SakuraTreeHouse (
	    Character chara,
	    CharacterAnimeManager anime,
	    object param,
	    bool resume
		)
		: base (chara, anime, CharacterState.Decoparts_SakuraTreeHouse)
	{
	}

	/// <summary>
	/// Finish hands back the slot only once DecopartsRoutine has run, since routineParam stays null
	/// before then; the shadow is restored in either case.
	/// </summary>
	public override void OnFinished ()
	{

		RestoreShadow ();

		if (decoparts != null && routineParam != null) {
			((SakuraTreeHouse)decoparts).Finish (routineParam.useFlag, character, routineParam.index);
		}

		base.OnFinished ();
	}

	/// <summary>
	/// When the house is moved, the shadow comes back and the house's scale and rotation return to
	/// identity before the base moving routine runs.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving ()
	{

		RestoreShadow ();
		if (decoparts != null) {
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler (Vector3.zero);
		}

		RunAsyncAndBlockedResume (base.OnDecopartsMoving ());
		yield return null;
	}
		
	protected override IEnumerator DecopartsRoutine (object param_, bool resumed)
	{
		routineParam = (SakuraTreeHouse.RoutineParam)param_;
		m_Decoparts = decoparts.GetComponent<SakuraTreeHouse> ();

		// After the first pass, the step is whatever actionType holds when the step routine
		// returns, so a routine that returns without setting it leaves the previous choice in
		// place. Example: IN sets CHANGE, CHANGE sets the route's type such as PLAYROOM_POOL,
		// PoolRoutine sets OUT, OutRoutine sets NUM and the loop exits.
		for (var type = routineParam.actionType; type != SakuraTreeHouse.ActionType.NUM; type = actionType) {
			
			switch (type) {
			case SakuraTreeHouse.ActionType.IN :
			    RunAsyncAndBlockedResume (InRoutine (routineParam, resumed));
				yield return null;
				break;
			case SakuraTreeHouse.ActionType.OUT:
			    RunAsyncAndBlockedResume (OutRoutine (routineParam, resumed));
				yield return null;
				break;
			
			case SakuraTreeHouse.ActionType.CHANGE:
			    RunAsyncAndBlockedResume (ChangeRoutine (routineParam, resumed));
				yield return null;
				break;
			//Bathroom
			case SakuraTreeHouse.ActionType.BATHROOM_WASH1:
			case SakuraTreeHouse.ActionType.BATHROOM_WASH2:
			   // Both wash types run WashRoutine, which takes all its positions from routeParam.
			   RunAsyncAndBlockedResume (WashRoutine (routineParam, resumed));
				yield return null;
				break;

			case SakuraTreeHouse.ActionType.BATHROOM_BATH1:
			case SakuraTreeHouse.ActionType.BATHROOM_BATH2:
			   RunAsyncAndBlockedResume (BathRoutine (routineParam, resumed));
				yield return null;
				break;
			//Playroom
			case SakuraTreeHouse.ActionType.PLAYROOM_SHEET:
			    RunAsyncAndBlockedResume (SitRoutine (routineParam, resumed));
				yield return null;
				break;

			case SakuraTreeHouse.ActionType.PLAYROOM_POOL:
			   RunAsyncAndBlockedResume (PoolRoutine (routineParam, resumed));
				yield return null;
				break;

			case SakuraTreeHouse.ActionType.PLAYROOM_RED:
			case SakuraTreeHouse.ActionType.PLAYROOM_GREEN:
			    RunAsyncAndBlockedResume (JumpRoutine (routineParam, resumed));
				yield return null;
				break;
			//Terrace
			case SakuraTreeHouse.ActionType.TERRACE_LEFT1:
			case SakuraTreeHouse.ActionType.TERRACE_LEFT2:
			   // Left and right terrace types share RoofRoutine; the flag only changes which way
			   // the pet faces.
			   RunAsyncAndBlockedResume (RoofRoutine (routineParam, resumed, true));
				yield return null;
				break;
			
			case SakuraTreeHouse.ActionType.TERRACE_RIGHT1:
			case SakuraTreeHouse.ActionType.TERRACE_RIGHT2:
			   RunAsyncAndBlockedResume (RoofRoutine (routineParam, resumed, false));
				yield return null;
				break;
			}
		}
	}

	/// <summary>
	/// Walks the two entry segments, inPoints then outPoints, idles for one Wait loop and hands
	/// over to CHANGE; OutRoutine walks the same points in reverse.
	/// </summary>
	IEnumerator InRoutine (SakuraTreeHouse.RoutineParam param, bool resumed)
	{
        GotoRunningLinerNoNormalize(routineParam.inPoints);
		yield return null;

		//enter start
		SetPosition (routineParam.outPoints[0]);
        // The SetPosition just before this puts the pet straight onto outPoints[0], so the end of
        // inPoints and the start of outPoints need not meet.
        GotoRunningLinerNoNormalize(routineParam.outPoints);
		yield return null;

		PlayLoop (CharaAnime.Wait);
		yield return null;

		actionType = SakuraTreeHouse.ActionType.CHANGE;
	}

	IEnumerator ChangeRoutine (SakuraTreeHouse.RoutineParam param, bool resumed)
	{
		// Takes a ref lock on the house; each action routine releases it with DecRefLock once the
		// pet has reached its spot. If no route is returned, the early exit releases the lock.
		m_Decoparts.IncRefLock ();

		// Routes are looked up by the routine parameter's index; a null result releases the lock
		// and returns without choosing a new action.
		routeParam = m_Decoparts.GetRouteParam (routineParam.index);

		if (routeParam == null) {
			m_Decoparts.DecRefLock ();
			yield break;
		}


		// The pet idles in place for as long as the house reports its fade-out flag.
		while (m_Decoparts.CheckFadeOutFlag()) {
			PlayLoop (CharaAnime.Wait);
			yield return null;
		}

		// Non-roof routes mark the index ready under whichever room the house's play-room flag
		// selects right now, not the route's own kind; roof routes mark it NONE.
		if (routeParam.kind != SakuraTreeHouse.Kind.ROOF) {

			if (m_Decoparts.GetPlayRoomFlag()) {
				m_Decoparts.SetReadyFlag(routineParam.index ,SakuraTreeHouse.Kind.PLAYROOM);
			} else {
				m_Decoparts.SetReadyFlag(routineParam.index ,SakuraTreeHouse.Kind.BATHROOM);
			}

		} else {
			m_Decoparts.SetReadyFlag(routineParam.index ,SakuraTreeHouse.Kind.NONE);
		}

		GotoRunningLinerNoNormalize(TransformPoint(routeParam.path));
		yield return null;

		// The route's type picks the room action that the loop runs next.
		actionType = routeParam.type;
		yield return null;
	}

	IEnumerator OutRoutine (SakuraTreeHouse.RoutineParam param, bool resumed)
	{

		// Clears this index's ready mark, then retraces IN and CHANGE backwards: reversed route
		// path, reversed outPoints, a SetPosition to the last inPoint, reversed inPoints, and
		// finally the entry point.
		m_Decoparts.SetReadyFlag(routineParam.index ,SakuraTreeHouse.Kind.NONE);

		// new List copies the points, so Reverse leaves routeParam.path in its original order.
		List<Vector3> path = new List<Vector3> (TransformPoint(routeParam.path));
		path.Reverse ();

		GotoRunningLinerNoNormalize(path.ToArray());
		yield return null;

		// Reversing a copy keeps routineParam.outPoints in order for a later IN.
		path = new List<Vector3> (routineParam.outPoints);
		path.Reverse ();
        GotoRunningLinerNoNormalize(path.ToArray());
		yield return null;

		//enter start
		path = new List<Vector3> (routineParam.inPoints);
		path.Reverse ();

		SetPosition (path [0]);
        GotoRunningLinerNoNormalize(path.ToArray());
		yield return null;

        GotoRunningLinerNoNormalize(routineParam.entryPoint);
		yield return null;

		actionType = SakuraTreeHouse.ActionType.NUM;
	}

	/// <summary>
	/// Returns false only when the route's room disagrees with the house's play-room flag: a
	/// PLAYROOM route while the flag is off, or a BATHROOM route while it is on. Any other kind,
	/// such as ROOF, passes.
	/// </summary>
	bool CheckRoom (SakuraTreeHouse.RouteParam param)
	{
		if (param.kind == SakuraTreeHouse.Kind.PLAYROOM && !m_Decoparts.GetPlayRoomFlag() ) {
			return false;
		}

		if (param.kind == SakuraTreeHouse.Kind.BATHROOM && m_Decoparts.GetPlayRoomFlag() ) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Jumps from the route end onto the point and sits for 20 to 30 seconds. It then stands, plays
	/// a care animation, turns round and jumps back before handing over to OUT.
	/// </summary>
	IEnumerator BathRoutine (SakuraTreeHouse.RoutineParam param, bool resumed)
	{
		var fromPosition = TransformPoint (routeParam.path [routeParam.path.Length - 1]);
		var toPosition = TransformPoint (routeParam.point);
		var stayPosition = toPosition;


		PlayJumpMotionAsync (toPosition);
		yield return null;

		// The pet faces Left on a turned house and Right otherwise; the exit later flips this.
		if (decoparts.IsTurned ()) {
			character.Direction = Character.DIRECTION.Left;
		} else {
			character.Direction = Character.DIRECTION.Right;
		}

		character.SetFront ();

		animeManager.Play (CharaAnime.Sitdown);

		m_Decoparts.DecRefLock ();

		float sitt = 0.0f;
		float sittime = UnityEngine.Random.Range (20.0f, 30.0f);

		while (sitt < sittime) {
			// Leaving early needs both a room mismatch and the house out of READY; CHANGE then
			// takes the pet from where it sits.
			if (!CheckRoom(routeParam) && !m_Decoparts.IsState(SakuraTreeHouse.State.READY)) {
				actionType = SakuraTreeHouse.ActionType.CHANGE;
				yield break;
			}

			sitt += Time.deltaTime;
			// Reapplied every frame to hold the pet on the point during the sit.
			SetPosition(stayPosition);
			yield return null;
		}

		animeManager.PlayLoop(CharaAnime.Sit);
		yield return null;

		// Raised by 0.6 on y before the stand-up animation plays.
		SetPosition (stayPosition+new Vector3(0.0f,0.6f,0.0f));
		animeManager.Play(CharaAnime.Situp);
		yield return null;

		PlayAnimeAsync(CharaAnime.FarmCare);
		yield return null;

		if (decoparts.IsTurned ()) {
			character.Direction = Character.DIRECTION.Right;
		} else {
			character.Direction = Character.DIRECTION.Left;
		}

		character.SetFront ();

		PlayJumpMotionAsync (fromPosition);
		yield return null;

		actionType = SakuraTreeHouse.ActionType.OUT;
	}

	/// <summary>
	/// Unlike the other room actions there is no jump: the pet slides from the route end to the
	/// point over 0.2 seconds, shakes for 8 to 16 seconds, then slides back.
	/// </summary>
	IEnumerator WashRoutine(SakuraTreeHouse.RoutineParam param, bool resumed){

		var sitPosition = TransformPoint (routeParam.point);
		var toPosition = TransformPoint (routeParam.path [routeParam.path.Length - 1]);

		if (decoparts.IsTurned ()) {
			character.Direction = Character.DIRECTION.Left;
		} else {
			character.Direction = Character.DIRECTION.Right;
		}

		character.SetFront ();

		animeManager.Play (CharaAnime.Sitdown2);

		float t = 0.0f;
		float time = 0.2f;

		while (t < time) {
			t += Time.deltaTime;

			// Vector3.Lerp clamps its factor to 0..1, so an overshoot on the last frame (t = 0.21
			// gives 1.05) still lands on sitPosition; at 60 frames per second the slide takes
			// about 12 frames.
			SetPosition (Vector3.Lerp (toPosition, sitPosition, t / time));
			yield return null;
		}
		animeManager.PlayLoop (CharaAnime.Sit2);

		SetPosition (sitPosition);

		m_Decoparts.DecRefLock ();

		float time2 = 0.0f;
		float time3 = UnityEngine.Random.Range (8.0f, 16.0f);
		while (time2 < time3) {
			time2 += Time.deltaTime;
			// Tested right after adding the frame time, so the final frame leaves before the
			// interrupt test and the animation call.
			if (time2 >= time3) {
				break;
			}
			if (!CheckRoom(routeParam) && !m_Decoparts.IsState(SakuraTreeHouse.State.READY)) {
				actionType = SakuraTreeHouse.ActionType.CHANGE;
				yield break;
			}

			PlayLoop (CharaAnime.SitShake);
			yield return null;
		}

		animeManager.Play (CharaAnime.Situp2);
		t = 0.0f;
		time = 0.2f;

		while (t < time) {
			t += Time.deltaTime;

			SetPosition (Vector3.Lerp (sitPosition, toPosition, t / time));
			yield return null;
		}
		SetPosition (toPosition);
		yield return null;

		actionType = SakuraTreeHouse.ActionType.OUT;
	}

	/// <summary>
	/// Walks halfway from the route end to the point and slides the rest in 0.2 seconds. After
	/// sitting 5 to 10 seconds it slides back to halfway and walks to the route end.
	/// </summary>
	IEnumerator SitRoutine(SakuraTreeHouse.RoutineParam param, bool resumed){
		var fromPosition = TransformPoint (routeParam.path [routeParam.path.Length - 1]);
		var toPosition = TransformPoint (routeParam.point);
		// Example: a route end of (0, 0, 0) and a point of (2, 1, 0) give a middle of (1, 0.5, 0).
		var middlePosition = Vector3.Lerp (fromPosition, toPosition, 0.5f);

        KeepGotoNoNormalize(middlePosition);
		yield return null;

		if (decoparts.IsTurned ()) {
			character.Direction = Character.DIRECTION.Left;
		} else {
			character.Direction = Character.DIRECTION.Right;
		}

		character.SetFront ();

		animeManager.Play (CharaAnime.Sitdown);

		float t = 0.0f;
		float time = 0.2f;

		while (t < time) {
			t += Time.deltaTime;

			SetPosition (Vector3.Lerp (middlePosition, toPosition, t / time));
			yield return null;
		}
		animeManager.PlayLoop (CharaAnime.Sit);
		SetPosition (toPosition);

		m_Decoparts.DecRefLock ();

		t = 0.0f;
		time = UnityEngine.Random.Range (5.0f, 10.0f);
		while (t < time) {
			t += Time.deltaTime;
			if (!CheckRoom(routeParam) && !m_Decoparts.IsState(SakuraTreeHouse.State.READY)) {
				actionType = SakuraTreeHouse.ActionType.CHANGE;
				yield break;
			}

			yield return null;
		}

		// Turns left or right toward the route end before standing up.
		SetLookDirectionLR (fromPosition);
		animeManager.Play (CharaAnime.Situp);
		t = 0.0f;
		time = 0.2f;

		while (t < time) {
			t += Time.deltaTime;

			SetPosition (Vector3.Lerp (toPosition, middlePosition, t / time));
			yield return null;
		}

		SetPosition (middlePosition);

        GotoWalkLinerNoNormalize(fromPosition);
		yield return null;

		actionType = SakuraTreeHouse.ActionType.OUT;
	}

	/// <summary>
	/// Jumps onto the point, sits swinging its legs for 10 to 20 seconds, then turns round and
	/// jumps back. The house's leaf particles follow its READY state each frame and are switched
	/// off on both ways out of the sit.
	/// </summary>
	IEnumerator PoolRoutine(SakuraTreeHouse.RoutineParam param, bool resumed){
		
		var fromPosition = TransformPoint (routeParam.path [routeParam.path.Length - 1]);
		var toPosition = TransformPoint (routeParam.point);

		if (decoparts.IsTurned ()) {
			character.Direction = Character.DIRECTION.Left;
		} else {
			character.Direction = Character.DIRECTION.Right;
		}
			
		character.SetFront ();
			
		yield return null;

		PlayJumpMotionAsync (toPosition);
		yield return null;

		animeManager.Play (CharaAnime.Sitdown);
			
		float t = 0.0f;
		float time = UnityEngine.Random.Range (10.0f, 20.0f);
		animeManager.PlayLoop (CharaAnime.LegSwing);

		m_Decoparts.DecRefLock ();

		t = 0.0f;
		time = UnityEngine.Random.Range (10.0f, 20.0f);
		while (t < time) {
			
			if (!CheckRoom(routeParam) && !m_Decoparts.IsState(SakuraTreeHouse.State.READY)) {
				
				m_Decoparts.SetEmitLeafParticle(false);

				actionType = SakuraTreeHouse.ActionType.CHANGE;
				yield break;
			}
			if (!m_Decoparts.IsState(SakuraTreeHouse.State.READY)) {
				
				m_Decoparts.SetEmitLeafParticle(false);
			} else {
					
				m_Decoparts.SetEmitLeafParticle(true);
			}

			t += Time.deltaTime;

			yield return null;
		}

		animeManager.Play (CharaAnime.Situp);


		t = 0.0f;
		time = 0.2f;

		m_Decoparts.SetEmitLeafParticle(false);

		yield return null;

		if (decoparts.IsTurned ()) {
			character.Direction = Character.DIRECTION.Right;
		} else {
			character.Direction = Character.DIRECTION.Left;
		}

		character.SetFront ();

		yield return null;

		PlayJumpMotionAsync (fromPosition);
		yield return null;

		actionType = SakuraTreeHouse.ActionType.OUT;
	}

	/// <summary>
	/// Jumps onto the point and plays Dance, FastDance and Glad in turn for 5 to 9 cycles, because
	/// the int overload of Random.Range excludes its upper bound. The interrupt test runs once
	/// after each full cycle.
	/// </summary>
	IEnumerator JumpRoutine(SakuraTreeHouse.RoutineParam param, bool resumed){
		var fromPosition = TransformPoint (routeParam.path [routeParam.path.Length - 1]);
		var toPosition = TransformPoint (routeParam.point);


		if (decoparts.IsTurned ()) {
			character.Direction = Character.DIRECTION.Left;
		} else {
			character.Direction = Character.DIRECTION.Right;
		}


		character.SetFront ();

		yield return null;

		PlayJumpMotionAsync (toPosition);
		yield return null;

		m_Decoparts.DecRefLock ();

		int time = 0;
		int limit = UnityEngine.Random.Range (5, 10);
		while (time < limit) {
			time++;

			PlayAnimeAsync (CharaAnime.Dance);
			yield return null;
			PlayAnimeAsync (CharaAnime.FastDance);
			yield return null;
			PlayAnimeAsync (CharaAnime.Glad);
			yield return null;

			if (!CheckRoom (routeParam) && !m_Decoparts.IsState (SakuraTreeHouse.State.READY)) {
			
				m_Decoparts.SetEmitLeafParticle (false);

				actionType = SakuraTreeHouse.ActionType.CHANGE;
				yield break;
			}


			yield return null;
		}

		if (decoparts.IsTurned ()) {
			character.Direction = Character.DIRECTION.Right;
		} else {
			character.Direction = Character.DIRECTION.Left;
		}

		character.SetFront ();

		yield return null;

		PlayJumpMotionAsync (fromPosition);
		yield return null;

		actionType = SakuraTreeHouse.ActionType.OUT;
	}

	/// <summary>
	/// Turns to the house front, then to its back, and waits for READY. It then drops onto a spot
	/// in line with the point, jumps up and dances 5 to 9 cycles with no interrupt test. Finally it
	/// faces front, waits for READY again and comes back down under a touch lock.
	/// </summary>
	IEnumerator RoofRoutine(SakuraTreeHouse.RoutineParam param, bool resumed, bool left){
		var fromPosition = TransformPoint (routeParam.path [routeParam.path.Length - 1]);
		// middlePosition keeps the route end's x and y but takes the point's z; the swap happens
		// before TransformPoint, so it is done in route coordinates.
		var middlePosition = routeParam.path [routeParam.path.Length - 1];
		var toPosition = TransformPoint (routeParam.point);

		middlePosition.z = routeParam.point.z;

		middlePosition = TransformPoint (middlePosition);

		if (decoparts.IsTurned (  )) {
			character.Direction = Character.DIRECTION.Left;
		} else {
			character.Direction = Character.DIRECTION.Right;
		}

		character.SetFront ();

		yield return null;

		// Back facing by side and turn state: left uses BackRight on a turned house and Back
		// otherwise, and right is the mirror of that.
		if (left) {
			if (decoparts.IsTurned ()) {
				character.Direction = Character.DIRECTION.BackRight;
			} else {
				character.Direction = Character.DIRECTION.Back;
			}
		} else {
			if (decoparts.IsTurned ()) {
				character.Direction = Character.DIRECTION.Back;
			} else {
				character.Direction = Character.DIRECTION.BackRight;
			}
		}
	
		character.SetBack ();

		yield return null;

		m_Decoparts.DecRefLock ();

		// The ref lock is already released, so the pet idles here until the house is READY before
		// it moves onto the terrace.
		while (!m_Decoparts.IsState (SakuraTreeHouse.State.READY)) {
			PlayLoop (CharaAnime.Wait);
			yield return null;
		}

		// SetPosition places the pet at middlePosition with no walk.
		SetPosition (middlePosition);

		yield return null;

		PlayJumpMotionAsync (toPosition);
		yield return null;

		int time = 0;
		int limit = UnityEngine.Random.Range (5, 10);
		while (time < limit) {
			time++;

			PlayAnimeAsync (CharaAnime.Dance);
			yield return null;
			PlayAnimeAsync (CharaAnime.FastDance);
			yield return null;
			PlayAnimeAsync (CharaAnime.Glad);
			yield return null;

		}

		// Front facing for the way down: left faces Left on a turned house and Right otherwise,
		// and right is the mirror.
		if (left) {
			if (decoparts.IsTurned ()) {
				character.Direction = Character.DIRECTION.Left;
			} else {
				character.Direction = Character.DIRECTION.Right;
			}
		} else {
			if (decoparts.IsTurned ()) {
				character.Direction = Character.DIRECTION.Right;
			} else {
				character.Direction = Character.DIRECTION.Left;
			}
		}

		character.SetFront ();

		yield return null;

		while (!m_Decoparts.IsState (SakuraTreeHouse.State.READY)) {
			PlayLoop (CharaAnime.Wait);
			yield return null;
		}

		// The touch lock is held only for the jump down and the move back onto the route end.
		m_Decoparts.IncRefTouchLock ();

		PlayJumpMotionAsync (middlePosition);
		yield return null;

		// Puts the pet back on the route end, where OutRoutine's reversed route path begins.
		SetPosition (fromPosition);
		yield return null;

		m_Decoparts.DecRefTouchLock ();
			
		actionType = SakuraTreeHouse.ActionType.OUT;
	}
}
