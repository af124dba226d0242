/*
 * Drives a character through one visit to a RascalWoodHouse decoration as a coroutine state.
 * DecopartsRoutine casts the decoration and the routine parameters, may open the box, and runs the
 * character to the entry point. It then hands off to one route coroutine chosen by the parameter's
 * action type and ends with a short emote. Each route turns parameter offsets into positions by
 * adding them to the decoration's local position, asks the decoration to lock its own animation,
 * and moves the character with jumps, walks or per-frame Lerp loops. m_Param and m_Decoparts are
 * shared by the routes, SyncAnime, the partner wait and OnFinished, which uses m_Param to tell the
 * decoration the visit ended.
 */
using UnityEngine;

public class CharacterState_Decoparts_RascalWoodHouse : CharacterState_DecopartsBase 
{
	/// <summary>
	/// Set when DecopartsRoutine runs and stays null before that; OnFinished skips the decoration's
	/// Finish call while it is null.
	/// </summary>
	private RascalWoodHouse.RoutineParam m_Param = null;
	private RascalWoodHouse m_Decoparts;
	/// <summary>
	/// Offset added to the decoration's local position when OnDecopartsMoving re-places the
	/// character.
	/// </summary>
	private Vector3 m_EndPoint = Vector3.zero;
	/// <summary>
	/// Read by _RandomAnimation: when true the closing emote is Angry instead of a random pick.
	/// </summary>
	private bool m_Angry = false;
	/// <summary>
	/// Raised when _ArchRoute binds this state to the decoration and cleared when _Wait ends; _Wait
	/// only keeps looping while it is true.
	/// </summary>
	private bool m_SyncInitialize = false;
     
    /// <summary>
    /// The param and resume arguments are not stored here; the routine parameter arrives later
    /// through DecopartsRoutine.
    /// </summary>
    public CharacterState_Decoparts_RascalWoodHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_RascalWoodHouse)
    {
    }

	/// <summary>
	/// Restores the shadow and rotation before notifying the decoration, so the character gets its
	/// normal look back even if the route was cut short.
	/// </summary>
	public override void OnFinished()
	{
		RestoreShadow();
		base.OnFinished();
		SetRotate(0);
        animeManager.SetActiveShadow(true);
        // Both checks are needed: the decoration may be gone, and m_Param is still null if the
        // routine never started.
        if (decoparts != null && m_Param != null)
		{
			((RascalWoodHouse)decoparts).Finish(m_Param.useFlag,m_Param);
		}
    }

	/// <summary>
	/// Runs when the decoration is moved mid-visit: the decoration's scale and rotation are reset
	/// and the character is placed at the decoration's new local position plus m_EndPoint before
	/// the base handling.
	/// </summary>
	protected override System.Collections.IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		SetRotate(0);
        animeManager.SetActiveShadow(true);
        if (decoparts != null)
        {
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			SetPosition(decoparts.transform.localPosition + m_EndPoint);
			((RascalWoodHouse)decoparts).DecopartsMoved();
		}
		return base.OnDecopartsMoving();
	}
     
    protected override System.Collections.IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
		// Cached in fields because SyncAnime, _GetPartner, _Wait and OnFinished read them later,
		// outside this coroutine.
		m_Decoparts = (RascalWoodHouse)decoparts;
		m_Param     = (RascalWoodHouse.RoutineParam)param_;

		//入口座標//
		var entryPoint = m_Decoparts.transform.localPosition + m_Param.entryPoint;

		// 箱から登場 //
		RascalWoodHouse.ActionType type = m_Param.actionType;
		// For the box act the box is started before the run to the entry point, and the yield
		// gives it one frame first.
		if(type == RascalWoodHouse.ActionType.BOX_ACT)
		{
			m_Decoparts.InaboxStart();
			yield return null;
		}
		GotoRunningLiner(entryPoint);
		animeManager.PlayLoop(CharaAnime.Wait);
		// Idles for twice the decoration's WaitTimeOnTop before the route begins; for example, 1.5
		// gives 3 seconds.
		yield return new WaitForSeconds(m_Decoparts.WaitTimeOnTop * 2f);

		// At most one route runs per visit; an action type not listed here goes straight to the
		// closing emote. Each route is passed to RunAsyncAndBlockedResume and followed by a yield,
		// the same pairing used for every queued action in this state.
		switch(type)
		{
			case RascalWoodHouse.ActionType.IN_HOUSE_ACT:
				RunAsyncAndBlockedResume(_HouseInSitRoutes(m_Param,m_Decoparts));
				yield return null;
				break;
			case RascalWoodHouse.ActionType.UPPER_TREE_ACT:
				RunAsyncAndBlockedResume(_UpperTreeRoute(m_Param,m_Decoparts));
				yield return null;
				break;
			case RascalWoodHouse.ActionType.SIDE_ACT:
				RunAsyncAndBlockedResume(_SideTreeRoute(m_Param,m_Decoparts));
				yield return null;
				break;
			case RascalWoodHouse.ActionType.BED_ACT:
				RunAsyncAndBlockedResume(_BedRoute(m_Param,m_Decoparts));
				yield return null;
				break;
			case RascalWoodHouse.ActionType.CYCLE_ACT:
				RunAsyncAndBlockedResume(_CycleRoute(m_Param,m_Decoparts));
				yield return null;
				break;
			case RascalWoodHouse.ActionType.CYCLE_BACKWARD_ACT:
				RunAsyncAndBlockedResume(_CycleBackWardRoute(m_Param,m_Decoparts));
				yield return null;
				break;
			case RascalWoodHouse.ActionType.ARCH_ACT:
				RunAsyncAndBlockedResume(_ArchRoute(m_Param,m_Decoparts));
				yield return null;
				break;
			case RascalWoodHouse.ActionType.BOX_ACT:
				RunAsyncAndBlockedResume(_BoxRoute(m_Param,m_Decoparts));
				yield return null;
				break;
		}
		// Every visit ends with one short emote after the route.
		RunAsyncAndBlockedResume(_RandomAnimation());
		yield return null;
	}

	//家の中で座りコース//
	private System.Collections.IEnumerator _HouseInSitRoutes(RascalWoodHouse.RoutineParam pParam,RascalWoodHouse decoparts)
	{
		// Reassigns the shared fields from the arguments, so the route works from whatever
		// parameters and decoration it is given.
		m_Param = pParam;
		m_Decoparts = (RascalWoodHouse)decoparts;
		var entryPosition = m_Decoparts.transform.localPosition + m_Param.entryPoint;
		var thresholdPosition = m_Decoparts.transform.localPosition + m_Param.thresholdPoint;
		var middlePosition = m_Decoparts.transform.localPosition + m_Param.middlePoint;
		var stayPosition = m_Decoparts.transform.localPosition + m_Param.stayPoint;
		animeManager.PlayLoop(CharaAnime.Wait);
		SetLookDirection(thresholdPosition);
		yield return new WaitForSeconds(0.5f);
		// Locks the decoration's animation and waits until it stops animating before jumping in,
		// so the jump starts only after the decoration is still.
		m_Decoparts.RequestLockAnimation(true);
		while(m_Decoparts.IsAnimating() == true)
			yield return null;
		// Both jumps on the house route use height 1.7, while the other routes use
		// DEFAULT_JUMP_HEIGHT.
		PlayJumpMotionAsync(thresholdPosition, speed: DEFAULT_JUMP_SPEED, height: 1.7f);
		yield return null;
		animeManager.PlayLoop(CharaAnime.Wait);
		SetLookDirection(middlePosition);
		yield return new WaitForSeconds(0.5f);
		// The door opens before the run into the house and closes once the character is inside;
		// the return trip repeats the open and close pair.
		m_Decoparts.OpenDoor();
		// 真ん中まで移動
		animeManager.PlayLoop(CharaAnime.Run);
		// Frame-driven Lerp over stayPointReachTime. Vector3.Lerp clamps t, so the last frame
		// lands exactly on middlePosition. Example: with limit 1 and frames of 0.4, t goes 0.4,
		// 0.8, then 1.2 clamped to 1. A limit of 0 or less skips the loop and leaves the character
		// where it was.
		for(float now = 0f,limit = m_Param.stayPointReachTime;now < limit;)
		{
			now += Time.deltaTime;
			var position = Vector3.Lerp(thresholdPosition,middlePosition,now / limit);
			SetPosition(position);
			yield return null;
		}
		yield return null;
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
		SetLookDirection(stayPosition);
		GotoRunningLiner(stayPosition);
		yield return null;
		animeManager.PlayLoop(CharaAnime.Sit);
		// Sits for the decoration's play time before running back out.
		WaitForSecondWithRequestingAbort(m_Decoparts.GetPlayTime());
		yield return null;
		animeManager.PlayLoop(CharaAnime.Run);
		SetLookDirection(middlePosition);
		for(float now = 0f,limit = m_Param.stayPointReachTime;now < limit;)
		{
			now += Time.deltaTime;
			var position = Vector3.Lerp(stayPosition,middlePosition,now / limit);
			SetPosition(position);
			yield return null;
		}
		yield return null;
		m_Decoparts.OpenDoor();
		// The exit target is the threshold shifted by ThresholdPointReverseOffset passed through
		// RevisionTurn; the final jump back to the entry starts from there.
		var point = thresholdPosition + m_Decoparts.RevisionTurn(m_Decoparts.ThresholdPointReverseOffset);
		animeManager.PlayLoop(CharaAnime.Run);
		SetLookDirection(thresholdPosition);
		for(float now = 0f,limit = m_Param.stayPointReachTime;now < limit;)
		{
			now += Time.deltaTime;
			var position = Vector3.Lerp(middlePosition,point,now / limit);
			SetPosition(position);
			yield return null;
		}
		yield return null;
		animeManager.PlayLoop(CharaAnime.Wait);
		SetLookDirection(entryPosition);
		yield return new WaitForSeconds(0.5f);
		// Jumps from just inside the threshold back to the entry point, then closes the door and
		// unlocks the decoration.
		PlayJumpMotionAsync(entryPosition, speed: DEFAULT_JUMP_SPEED, height: 1.7f);
		yield return null;
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
		yield return null;
	}

	//頂点部の枝の上から//
	private System.Collections.IEnumerator _UpperTreeRoute(RascalWoodHouse.RoutineParam pParam,RascalWoodHouse decoparts)
	{
		m_Param = pParam;
		m_Decoparts = (RascalWoodHouse)decoparts;
		var basePosition = m_Decoparts.transform.localPosition;
		var entryPosition = basePosition + m_Param.entryPoint;
		var thresholdPosition = basePosition + m_Param.thresholdPoint;
		var middlePosition = basePosition + m_Param.middlePoint;
		var stayPosition = basePosition + m_Param.stayPoint;
		animeManager.PlayLoop(CharaAnime.Wait);
		SetLookDirection(thresholdPosition);
		yield return new WaitForSeconds(0.5f);
		m_Decoparts.RequestLockAnimation(true);
		while(m_Decoparts.IsAnimating() == true)
			yield return null;
		PlayJumpMotionAsync(thresholdPosition, speed: DEFAULT_JUMP_SPEED, height:DEFAULT_JUMP_HEIGHT);
		yield return null;
		// Sitting faces FRONT_LEFT when the decoration is not turned and FRONT_RIGHT when it is.
		var sitDirection = m_Decoparts.IsTurned() == false ? Character.DIRECTION.FRONT_LEFT : Character.DIRECTION.FRONT_RIGHT;
		// Random.Range with int arguments excludes the upper bound, so rand is 0 or 1: an even
		// pick between sleeping and sitting.
		var rand = UnityEngine.Random.Range(0,2);
		if(rand == 0)
		{
			character.Direction = sitDirection;
			animeManager.Play(CharaAnime.SleepBegin);
			// Both branches glide from middlePosition to the rest spot over
			// thresholdPointReachTime while the begin animation plays, then snap to the exact spot
			// before the looping pose.
			for(float t = 0f,time = m_Param.thresholdPointReachTime;t < time;){
				t += Time.deltaTime;
				SetPosition(Vector3.Lerp(middlePosition,stayPosition,t / time));
				yield return null;
			}
			animeManager.PlayLoop(CharaAnime.Sleeping);
			SetPosition(stayPosition);
			WaitForSecondWithRequestingAbort(m_Decoparts.GetPlayTime());
			yield return null;
			animeManager.Play(CharaAnime.SleepEnd);
			for(float t = 0f,time = m_Param.thresholdPointReachTime;t < time;){
				t += Time.deltaTime;
				SetPosition(Vector3.Lerp(stayPosition,thresholdPosition,t / time));
				yield return null;
			}
			SetPosition(thresholdPosition);
		}
		else
		{
			// The sit spot is the stay point plus SitOffset passed through RevisionTurn, so it
			// differs from where the sleep branch rests.
			Vector3 position = stayPosition + m_Decoparts.RevisionTurn(m_Decoparts.SitOffset);
			character.Direction = sitDirection;
			animeManager.Play(CharaAnime.Sitdown);
			for(float t = 0f,time = m_Param.thresholdPointReachTime;t < time;){
				t += Time.deltaTime;
				SetPosition(Vector3.Lerp(middlePosition,position,t / time));
				yield return null;
			}
			animeManager.PlayLoop(CharaAnime.Sit);
			SetPosition(position);
			WaitForSecondWithRequestingAbort(m_Decoparts.GetPlayTime());
			yield return null;
			animeManager.Play(CharaAnime.Situp);
			for(float t = 0f,time = m_Param.thresholdPointReachTime;t < time;){
				t += Time.deltaTime;
				SetPosition(Vector3.Lerp(position,thresholdPosition,t / time));
				yield return null;
			}
			SetPosition(thresholdPosition);
		}
		// Both branches end snapped to the threshold, from which the character jumps back to the
		// entry point.
		yield return null;
		SetLookDirection(entryPosition);
		PlayJumpMotionAsync(entryPosition, speed: DEFAULT_JUMP_SPEED, height:DEFAULT_JUMP_HEIGHT);
		yield return null;
	}

	//横の枝での座りコース//
	private System.Collections.IEnumerator _SideTreeRoute(RascalWoodHouse.RoutineParam pParam,RascalWoodHouse decoparts)
	{
		m_Param = pParam;
		m_Decoparts = (RascalWoodHouse)decoparts;
		var entryPosition = m_Decoparts.transform.localPosition + m_Param.entryPoint;
		var thresholdPosition = m_Decoparts.transform.localPosition + m_Param.thresholdPoint;
		var stayPosition = m_Decoparts.transform.localPosition + m_Param.stayPoint;
		animeManager.PlayLoop(CharaAnime.Wait);
		SetLookDirection(thresholdPosition);
		yield return new WaitForSeconds(0.5f);
		m_Decoparts.RequestLockAnimation(true);
		while(m_Decoparts.IsAnimating() == true)
			yield return null;
		GotoWalkLiner(thresholdPosition);
		yield return null;
		SetLookDirection(stayPosition);
		yield return null;
		// SetBack is applied both before and after the half-sitting pause.
		character.SetBack();
		var time = 2f;
		var _t = 0f;
		animeManager.PlayLoop(CharaAnime.HalfSitting);
		// Counts frame time instead of using WaitForSeconds; the pose holds for about 2 seconds.
		while(_t < time)
		{
			_t += Time.deltaTime;
			yield return null;
		}
		character.SetBack();
		// Plays random music actions for the decoration's play time, then walks back through the
		// threshold to the entry point.
		RunAsyncAndBlockedResume(_WaitAction(m_Decoparts.GetPlayTime()));
		yield return null;
		SetLookDirection(thresholdPosition);
		GotoWalkLiner(thresholdPosition);
		yield return null;
		SetLookDirection(entryPosition);
		GotoWalkLiner(entryPosition);
		yield return null;
	}

	//ベッドの上のコース//
	private System.Collections.IEnumerator _BedRoute(RascalWoodHouse.RoutineParam pParam,RascalWoodHouse decoparts)
	{
		m_Param = pParam;
		m_Decoparts = (RascalWoodHouse)decoparts;
		var basePosition = m_Decoparts.transform.localPosition;
		var entryPosition = basePosition + m_Param.entryPoint;
		var thresholdPosition = basePosition + m_Param.thresholdPoint;
		var middlePosition = basePosition + m_Param.middlePoint;
		var stayPosition = basePosition + m_Param.stayPoint;
		SetLookDirection(thresholdPosition);
		animeManager.UpdateImage();
		animeManager.PlayLoop(CharaAnime.Wait);
		yield return new WaitForSeconds(0.5f);
		m_Decoparts.RequestLockAnimation(true);
		while(m_Decoparts.IsAnimating() == true)
			yield return null;
		PlayJumpMotionAsync(thresholdPosition, speed: DEFAULT_JUMP_SPEED, height:DEFAULT_JUMP_HEIGHT);
		yield return null;
		// Unlike the other routes, a turned decoration gives FRONT_LEFT here and an unturned one
		// FRONT_RIGHT.
		var sitDirection = m_Decoparts.IsTurned() ? Character.DIRECTION.FRONT_LEFT : Character.DIRECTION.FRONT_RIGHT;
		character.Direction = sitDirection;
		animeManager.Play(CharaAnime.SleepBegin);
		for(float t = 0f,time = m_Param.thresholdPointReachTime;t < time;){
			t += Time.deltaTime;
			SetPosition(Vector3.Lerp(thresholdPosition,stayPosition,t / time));
			yield return null;
		}
		animeManager.PlayLoop(CharaAnime.Sleeping);
		SetPosition(stayPosition);
		WaitForSecondWithRequestingAbort(m_Decoparts.GetPlayTime());
		yield return null;
		animeManager.Play(CharaAnime.SleepEnd);
		// Getting up glides to middlePosition rather than to the threshold, and the jump back to
		// the entry starts from there.
		for(float t = 0f,time = m_Param.thresholdPointReachTime;t < time;){
			t += Time.deltaTime;
			SetPosition(Vector3.Lerp(stayPosition,middlePosition,t / time));
			yield return null;
		}
		SetPosition(middlePosition);
		SetLookDirection(entryPosition);
		PlayJumpMotionAsync(entryPosition, speed: DEFAULT_JUMP_SPEED, height:DEFAULT_JUMP_HEIGHT);
		yield return null;
	}

	//滑車のコース//
	private System.Collections.IEnumerator _CycleRoute(RascalWoodHouse.RoutineParam pParam,RascalWoodHouse decoparts)
	{
		m_Param = pParam;
		m_Decoparts = (RascalWoodHouse)decoparts;
		var basePosition = m_Decoparts.transform.localPosition;
		var entryPosition = basePosition + m_Param.entryPoint;
		var thresholdPosition = basePosition + m_Param.thresholdPoint;
		var stayPosition = basePosition + m_Param.stayPoint;
		SetLookDirection(thresholdPosition);
		animeManager.UpdateImage();
		animeManager.PlayLoop(CharaAnime.Wait);
		yield return new WaitForSeconds(0.5f);
		m_Decoparts.RequestLockAnimation(true);
		while(m_Decoparts.IsAnimating() == true)
			yield return null;
		PlayJumpMotionAsync(thresholdPosition, speed: DEFAULT_JUMP_SPEED, height:DEFAULT_JUMP_HEIGHT);
		yield return null;
		var sitDirection = m_Decoparts.IsTurned() == false ? Character.DIRECTION.FRONT_LEFT : Character.DIRECTION.FRONT_RIGHT;
		character.Direction = sitDirection;
		animeManager.Play(CharaAnime.CycleBegin);
		for(float t = 0f,time = m_Param.thresholdPointReachTime;t < time;){
			t += Time.deltaTime;
			SetPosition(Vector3.Lerp(thresholdPosition,stayPosition,t / time));
			yield return null;
		}
		animeManager.PlayLoop(CharaAnime.CycleMove);
        // The decoration's cycle animation runs only while the character stays at the stay point
        // in the CycleMove loop, and it is switched off before the jump out.
        m_Decoparts.SetCycleAnimation(true);
		SetPosition(stayPosition);
		WaitForSecondWithRequestingAbort(m_Decoparts.GetPlayTime());
		yield return null;
        m_Decoparts.SetCycleAnimation(false);
        SetLookDirection(entryPosition);
		PlayJumpMotionAsync(entryPosition, speed: DEFAULT_JUMP_SPEED, height:DEFAULT_JUMP_HEIGHT);
		yield return null;
	}

	//滑車のコース//
	private System.Collections.IEnumerator _CycleBackWardRoute(RascalWoodHouse.RoutineParam pParam,RascalWoodHouse decoparts)
	{
		m_Param = pParam;
		m_Decoparts = (RascalWoodHouse)decoparts;
		var basePosition = m_Decoparts.transform.localPosition;
		var entryPosition = basePosition + m_Param.entryPoint;
		var thresholdPosition = basePosition + m_Param.thresholdPoint;
		var stayPosition = basePosition + m_Param.stayPoint;
		SetLookDirection(thresholdPosition);
		animeManager.UpdateImage();
		animeManager.PlayLoop(CharaAnime.Wait);
		yield return new WaitForSeconds(0.5f);
		m_Decoparts.RequestLockAnimation(true);
		while(m_Decoparts.IsAnimating() == true)
			yield return null;
		PlayJumpMotionAsync(thresholdPosition, speed: DEFAULT_JUMP_SPEED, height:DEFAULT_JUMP_HEIGHT);
		yield return null;
		var sitDirection = m_Decoparts.IsTurned() == false ? Character.DIRECTION.FRONT_LEFT : Character.DIRECTION.FRONT_RIGHT;
		character.Direction = sitDirection;
		// Follows the same path as the cycle route but uses the sit-down, sit and sit-up
		// animations without the decoration's cycle animation, and returns to the threshold before
		// the jump.
		animeManager.Play(CharaAnime.Sitdown);
		for(float t = 0f,time = m_Param.thresholdPointReachTime;t < time;){
			t += Time.deltaTime;
			SetPosition(Vector3.Lerp(thresholdPosition,stayPosition,t / time));
			yield return null;
		}
		animeManager.PlayLoop(CharaAnime.Sit);
		SetPosition(stayPosition);
		WaitForSecondWithRequestingAbort(m_Decoparts.GetPlayTime());
		yield return null;
		character.Direction = sitDirection;
		animeManager.Play(CharaAnime.Situp);
		for(float t = 0f,time = m_Param.thresholdPointReachTime;t < time;){
			t += Time.deltaTime;
			SetPosition(Vector3.Lerp(stayPosition,thresholdPosition,t / time));
			yield return null;
		}
		SetPosition(thresholdPosition);
		yield return null;
		SetLookDirection(entryPosition);
		PlayJumpMotionAsync(entryPosition, speed: DEFAULT_JUMP_SPEED, height:DEFAULT_JUMP_HEIGHT);
		yield return null;
	}

	//花に飛び込んだとき//
	private System.Collections.IEnumerator _ArchRoute(RascalWoodHouse.RoutineParam pParam,RascalWoodHouse decoparts)
	{
		m_Param = pParam;
		m_Decoparts = (RascalWoodHouse)decoparts;
		var basePosition = m_Decoparts.transform.localPosition;
		var middlePosition = basePosition + m_Param.middlePoint;
		var endPosition = basePosition + m_Param.stayPoint;

		//モデルの紐付け//
		m_Decoparts.Assign(this,m_Param);
		// Set right after binding to the decoration; this flag lets _Wait keep waiting for the
		// partner.
		m_SyncInitialize = true;
		//2秒くらいは待機//
		LookAround(UnityEngine.Random.Range(0.5f,2f));
		yield return null;
		// Switches the decoration into run mode for this parameter set, then marks it playing and
		// waits 2 seconds before the character starts walking.
		m_Decoparts.SetRunMode(m_Param);
		yield return null;
		m_Decoparts.Playing = true;
		WaitForSecondWithRequestingAbort(2f);
		yield return null;
		//ポイント箇所の取得//
		var routes = m_Param.aroundRoute;
		//滞在時間の総合計//
		var totalTime = 0f;
		// Only the parameter with index 0 reads the play time and stores it on the decoration as
		// SetTotalTime; the others read that shared value in the loop below.
		if(m_Param.index == 0)
		{
   			totalTime = m_Decoparts.GetPlayTime();
			m_Decoparts.SetTotalTime = totalTime;
		}
		if(routes.Length > 0)
		{
			for(var i = 0 ; i < routes.Length; ++i)
			{
				// A null route entry ends the whole coroutine at once, skipping the run back
				// through the middle and end positions.
				if(routes[i] == null)
					yield break;
				var route = routes[i];
				var fromPosition = GetPosition();
				var toPosition   = route.Point;
				// Used as a rate: each walk lasts the planar distance divided by half of
				// thresholdPointReachTime. Example: a reach time of 4 gives 2, and a move of 3 in
				// x and 4 in y, length 5, lasts 2.5 seconds. The Vector2 cast drops z from the
				// distance.
				var speed = m_Param.thresholdPointReachTime / 2f;
				character.Direction = _GetDirection(fromPosition,toPosition);
				// A new action animation is picked for each leg; SyncAnime plays whatever value is
				// stored here.
				m_Decoparts.ActionAnime = m_Decoparts.GetRandomAnime();
				PlayLoopAnimeAndTransformAsync(CharaAnime.Walk,toPosition,0f,((Vector2)(toPosition - fromPosition)).magnitude / speed);
				yield return null;
				if(route.LateAction == true)
				{
					SetPosition(GetPosition());
					animeManager.PlayLoop(CharaAnime.Wait);
					WaitForSecondWithRequestingAbort(1f);
					animeManager.PlayLoop(m_Decoparts.ActionAnime);
					// Each late action waits an equal share of the total; for example, 30 seconds
					// over 5 routes gives 6 seconds per stop.
					WaitForSecondWithRequestingAbort(m_Decoparts.SetTotalTime / routes.Length);
					yield return null;
				}
				// A route marked End stops the walk early and goes on to the exit run.
				if(route.End == true)
				{
					yield return null;
					break;
				}
			}
			yield return null;
		}
		SetLookDirection(middlePosition);
		GotoRunningLiner(middlePosition);
		yield return null;
		SetLookDirection(endPosition);
		GotoRunningLiner(endPosition);
		yield return null;
		yield return null;
	}

	//箱から登場＿からの出窓、家の中//
	private System.Collections.IEnumerator _BoxRoute(RascalWoodHouse.RoutineParam pParam,RascalWoodHouse decoparts)
	{
		m_Param = pParam;
		m_Decoparts = (RascalWoodHouse)decoparts;
		var thresholdPosition = m_Decoparts.transform.localPosition + m_Param.thresholdPoint;
		var middlePosition = m_Decoparts.transform.localPosition + m_Param.middlePoint;

		SetLookDirection(thresholdPosition);
		GotoRunningLiner(thresholdPosition);
		animeManager.UpdateImage();
		yield return null;
		SetLookDirection(middlePosition);
		animeManager.UpdateImage();
		yield return null;
		character.SetBack();
		animeManager.PlayLoop(CharaAnime.HalfSitting);

		{
			var _t = 0f;
			// Holds the half-sitting pose for about 1.6 seconds of frame time before the box
			// opens.
			var time = 1.6f;
			while(_t < time)
			{
				_t += Time.deltaTime;
				yield return null;
			}
		}

		// The starting value is always replaced, because the switch below covers both results of
		// the int Range(0, 2).
		var anime = animeManager.CurrentAnime;
		switch(UnityEngine.Random.Range(0,2))
		{
			case 0:
				anime = CharaAnime.Surprise;
				break;
			case 1:
				anime = CharaAnime.Glad;
				break;
		}
		// The callback asks the decoration for its box effect once the box has opened.
		m_Decoparts.InaboxOpen(pCallback:() => { m_Decoparts.InaboxEffect(); });
		animeManager.PlayLoop(anime);
		{
			var _t = 0f;
			// The emote lasts its clip length scaled by DelayTime; for example, a 1-second clip
			// with DelayTime 1.5 holds 1.5 seconds.
			var time = animeManager.GetAnimeLength(anime) * m_Decoparts.DelayTime;
			while(_t < time)
			{
				_t += Time.deltaTime;
				yield return null;
			}
		}
		SetLookDirection(thresholdPosition);
		animeManager.PlayLoop(CharaAnime.FarmCare);
		WaitForSecondWithRequestingAbort(1f);
		m_Decoparts.InaboxClose();
		yield return null;
		SetLookDirection(thresholdPosition);
		GotoWalkLinerNoNormalize(thresholdPosition, speedRate: 1.0f);
		yield return null;
	}
	
	/// <summary>
	/// Cycles random music actions until pInterval seconds of frame time pass. A new action is
	/// picked whenever _actionTime is 0 and plays for four lengths of its clip, so a 0.5-second
	/// clip gives a 2-second turn. Once _actionTime passes that interval it resets to 0, and the
	/// next frame picks again.
	/// </summary>
	private System.Collections.IEnumerator _WaitAction(float pInterval)
	{
		var _playTime      = pInterval;
		var _nowTime       = 0f;
		var _actionTime    = 0f;
		var _actionInterval = 0f;
		while(_nowTime < _playTime)
		{
			if(_actionTime == 0f)
			{
				// The int Range(0, 3) returns 0, 1 or 2, matching the three cases.
				switch(UnityEngine.Random.Range(0,3))
				{
					//シンセ(首なし)//
					case 0:
						_actionInterval = animeManager.GetAnimeLength(CharaAnime.GladMute) * 4f;
						animeManager.PlayLoop(CharaAnime.GladMute);
						break;
					//ドラム//
					case 1:
						_actionInterval = animeManager.GetAnimeLength(CharaAnime.DrumNoTool) * 4f;
						animeManager.PlayLoop(CharaAnime.DrumNoTool);
						break;
					//音符ダンス//
					case 2:
						_actionInterval = animeManager.GetAnimeLength(CharaAnime.Dance) * 4f;
						animeManager.PlayLoop(CharaAnime.Dance);
						break;
				}
			}
			_nowTime    += Time.deltaTime;
			_actionTime += Time.deltaTime;
			if(_actionInterval < _actionTime)
			{
				_actionTime = 0f;
			}
			yield return null;
		}
		yield return null;
	}

	/// <summary>
	/// Plays the action animation the decoration currently holds, as last chosen per leg in
	/// _ArchRoute.
	/// </summary>
	private void _SyncAnime()
	{
		animeManager.PlayLoop(m_Decoparts.ActionAnime);
		return;
	}

	/// <summary>
	/// Public entry that lets code outside this state trigger _SyncAnime.
	/// </summary>
	public void SyncAnime()
	{
		_SyncAnime();
	}

	/// <summary>
	/// Switches to the Wait loop and reapplies the character's current position.
	/// </summary>
	public void OnWait()
	{
		animeManager.PlayLoop(CharaAnime.Wait);
		SetPosition(GetPosition());
		return;
	}

	private System.Collections.IEnumerator _RandomAnimation()
	{
		// The angry flag overrides the random pick; otherwise one of three emotes is chosen
		// evenly.
		if(m_Angry == true)
		{
			PlayAnimeAsync(CharaAnime.Angry);
			yield return null;
		}
		else
		{
			switch(Random.Range(0,3))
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
		}
		yield return null;
	}

	//方向取得//
	private Character.DIRECTION _GetDirection(Vector3 from,Vector3 to)
	{
		// Combines two flags with bitwise OR. The x comparison gives FRONT_RIGHT when the target
		// is to the right and FRONT_LEFT otherwise; the y comparison, with a 0.3 margin, gives
		// BACK_LEFT or FRONT_LEFT. Example: from (0, 0) to (1, -0.2), both 0 < 1 and 0 < 0.1 hold,
		// so the result is FRONT_RIGHT | BACK_LEFT.
		var dir = 
			((from.x < to.x) ? Character.DIRECTION.FRONT_RIGHT : Character.DIRECTION.FRONT_LEFT) |
			((from.y < to.y + 0.3f) ? Character.DIRECTION.BACK_LEFT : Character.DIRECTION.FRONT_LEFT);
		return dir;
	}

	private CharacterState_Decoparts_RascalWoodHouse _GetPartner()
	{
		// The decoration resolves the partner from this state's parameter; null means no partner
		// is present yet.
		return m_Decoparts.GetPartner(m_Param);
	}

	/// <summary>
	/// Waits in place for a partner while all of these hold: the sync flag is set, no partner
	/// exists, no abort is requested, the MaxWaitTimeSecond budget lasts, and the partner is not in
	/// the RUN state.
	/// </summary>
	private System.Collections.IEnumerator _Wait()
	{
		animeManager.PlayLoop(CharaAnime.Wait);
		var actionTimer = 0f;
		var limit = m_Decoparts.MaxWaitTimeSecond;
		while(m_SyncInitialize == true && _GetPartner() == null && RequestingAbort() == false && limit > 0f && m_Decoparts.GetPartnerState(m_Param) != RascalWoodHouse.CharaState.RUN)
		{
			float dt = Time.deltaTime;
			// actionTimer starts at 0, so the first frame already runs the idle action; after that
			// it repeats every waitActionInterval seconds.
			actionTimer -= dt;
			limit       -= dt;
			if(actionTimer < 0f)
			{
				//脱走しなかったら//
				if(decoparts.GetGotoDecopartsChara() == 0)
				{
					//フリ猫に向かう//
					character.GotoFreeCatToDecoparts(objManager,false,1);
				}
				else
				{
					// actionTimer is negative here, so this trims the remaining limit by half the
					// overshoot; for example, -0.02 lowers limit by 0.01.
					limit += actionTimer * 0.5f;
				}
				var beforeDirection = character.Direction;
				// Picks a random left-or-right and front-or-back facing, and redraws the image
				// only when the facing actually changed.
				character.SetLeftOrRight(UnityEngine.Random.Range(0,2) == 0);
				character.SetFrontOrBack(UnityEngine.Random.Range(0,2) == 0);
				actionTimer = m_Param.waitActionInterval;
				if(character.Direction != beforeDirection)
				{
					animeManager.UpdateImage();
				}
			}
			yield return null;
		}
		// Clears the flag so a later wait starts fresh; if the partner still has not appeared,
		// Heartbroken plays.
		m_SyncInitialize = false;
		//案の定ダメだった時//
		if(_GetPartner() == null)
		{
			PlayAnimeAsync(CharaAnime.Heartbroken,3);
			yield return null;
		}
	}
}
