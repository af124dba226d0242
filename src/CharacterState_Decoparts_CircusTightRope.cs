/*
 * Moves one character through the tightrope-and-cycle act of a CircusTightRope decoration.
 * DecopartsRoutine runs the character to the entry point and hands the route list to _GoRoutes.
 * _GoRoutes moves the character step by step and sets the cycleTurn and exit flags, which choose
 * the rest of DecopartsRoutine. When cycleTurn is set, an actor fades the cycle sprites in, the
 * character waits on the decoration, and the slide routes run. Actors then fade the cycles out and
 * jump to the tumble point, while waiting visitors jump and drum for four seconds. Progress is
 * shared with the decoration through m_Param.State and m_Param.ready.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 綱渡りデコパーツ.
/// </summary>
public class CharacterState_Decoparts_CircusTightRope : CharacterState_DecopartsBase
{
	/// <summary>
	/// Set at the start of DecopartsRoutine, so it stays null until the routine has run; OnFinished
	/// checks for this before calling Finish.
	/// </summary>
	private CircusTightRope.RoutineParam m_Param;
	private CircusTightRope m_Decoparts;

	/// <summary>
	/// Starts as JUMP, not CYCLE, so the first CYCLE step always takes the one-time branch in
	/// _GoRoutes that shows the bar. The field outlives each _GoRoutes call, so the slide routes
	/// see the last type from the main routes.
	/// </summary>
	private CircusTightRope.ActionType beforeActionType = CircusTightRope.ActionType.JUMP;

	/// <summary>
	/// Set by _GoRoutes when a route ends or a visitor tumbles. DecopartsRoutine reads it twice:
	/// false hands the character to GotoDecoparts, and true plays the leaving motion and walks off.
	/// </summary>
	public bool exit = false;		// 初回退室フラグ
	/// <summary>
	/// Set by a route with cycleTurn and cleared by DecopartsRoutine before the cycle section runs.
	/// </summary>
	public bool cycleTurn = false;    // サイクルへの折り返しフラグ
	public bool standBy = false;	// 待機フラグ
	public bool visit = false;		// 訪問フラグ
	/// <summary>
	/// Copied from CanTumble in the actor branch. _GoRoutes only stops at canTumble routes when
	/// this is true.
	/// </summary>
	public bool tumblePer = false;	// 落下確率フラグ

	public CharacterState_Decoparts_CircusTightRope( Character chara, CharacterAnimeManager anime, object param, bool resume )
		: base ( chara, anime, CharacterState.Decoparts_CircusTightRope)
	{
	}
    /// <summary>
    /// Restores the shadow and rotation changed during the act, then releases the decoration's slot
    /// using the flag and index from the routine parameter.
    /// </summary>
    public override void OnFinished()
    {
		RestoreShadow();
        base.OnFinished();

		SetRotate(0.0f);

        if (decoparts != null && m_Param != null) {
            ((CircusTightRope)decoparts).Finish(m_Param.useFlag, m_Param.index);
        }
    }

	/// <summary>
	/// This method has no yield, so the reset lines run as soon as it is called, before the base
	/// enumerator it returns is advanced.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving() 
	{
		RestoreShadow ();
		SetRotate(0.0f);
		animeManager.SetActiveShadow(true);
		if (decoparts != null) {
			((CircusTightRope)decoparts).KillPlay (); 
		}

		return base.OnDecopartsMoving();
	}

	// Decoparts
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed) 
    {
        m_Decoparts = (CircusTightRope)decoparts;
        m_Param = (CircusTightRope.RoutineParam)param_;

        // All three points are relative to the decoration's local position. endPoint is the
        // decoration position itself, where the character walks when it leaves.
        Vector3 entryPoint = m_Decoparts.transform.localPosition + m_Param.entryPoint;
        Vector3 tumblePoint = m_Decoparts.transform.localPosition + m_Param.tumblePoint;
        Vector3 endPoint = m_Decoparts.transform.localPosition + Vector3.zero;

        yield return null;

		SetLookDirection(entryPoint);
		GotoRunningLiner(entryPoint, false, true);
		yield return null;

        // Route steps may set cycleTurn or exit and stop early. The branches below depend on those
        // flags.
        RunAsyncAndBlockedResume(_GoRoutes(m_Param.routes), null);

        yield return null;

        // ReSharper disable once ConditionIsAlwaysTrueOrFalse
        if (!RequestingAbort())
        {
            // !最初の1回だけ
            if (cycleTurn == true) { 
                // Cleared first so that the cycle section runs only once per cycleTurn.
                cycleTurn = false;                
                m_Decoparts.AddHasRoute( m_Param );			
				animeManager.PlayLoop(CharaAnime.Wait, false);
                // とりあえずWaitと待機モーション繰り返し
                yield return new WaitForSeconds(m_Decoparts.waitTimeOnTop);

                // A Glad motion and a look-around fill the time while the cycle route is not yet
                // ready.
                if( !(m_Decoparts.CanReadyCycleRoute() ) ){
                    PlayAnimeAsync(CharaAnime.Glad, 1, false);	//「たのしー」
                    yield return null;                           
                    animeManager.PlayLoop(CharaAnime.Wait, false);
                    LookAround(2.0f, true, 1);
                }

                yield return null;

                // サイクル一度目だけサイクルを見せる
                if ( m_Param.Ctype == CircusTightRope.CharacterType.ACTOR ) {

					// Decides once, for this act, whether the canTumble routes will pause and end
					// visitors.
					tumblePer = m_Decoparts.CanTumble();

                    float fadeTime = 0.2f;
                    // Each sprite fades in over 0.2 s. From the second sprite on, the cycle
                    // transform also slides from its start position toward the first cycle route
                    // point, and z is lowered by 1 so it draws in front.
                    Vector3 _startPoint = m_Decoparts.RevisionTurn(m_Decoparts.CycleInitPosition + m_Decoparts.CycleOffset);
                    Vector3 _endPoint = m_Decoparts.RevisionTurn(m_Decoparts.cycleRoute[ 0 ]);
                    exSprite[] cycles = m_Decoparts.CycleList;
                    int _i = 0;
                    // Sprites are handled one after another, so n sprites take about n × 0.2 s in
                    // total.
                    for (int i = 0; i < cycles.Length; ++i ){
                        _i = i;
                        cycles[i].enabled = true;
                        for (float _t = 0; _t < fadeTime; _t += Time.deltaTime) {
                            // The first sprite fades in where it stands, and only later sprites
                            // move the cycle transform.
                            if( _i != 0 ){
                                Vector3 cyclePoint = Vector3.Lerp(_startPoint, _endPoint, _t / fadeTime);
                                cyclePoint.z += -1; 
                                m_Decoparts.CycleTransform.localPosition = cyclePoint;
                            }
                            cycles[i].color = Color.Lerp(new Color(1, 1, 1, 0), Color.white, _t / fadeTime);
                            yield return null;
                        }
                        cycles[i].color = Color.white;

                        if( _i != 0 ){
                            // _endPoint is not reset between sprites, so each later sprite lowers
                            // z by a further 1. For example, with a base z of 0, the second sprite
                            // ends at -1 and the third at -2.
                            _endPoint.z += -1;
                            m_Decoparts.CycleTransform.localPosition = _endPoint; 
                            m_Decoparts.PlayCycleAnime();//バーのアニメーションを再生
                        }
                    }
                    // ready and Playing tell the decoration and the other characters that the
                    // cycle is shown. Waiting visitors key off this state.
                    m_Decoparts.CycleAnime(false);
                    m_Param.ready = true;
                    m_Decoparts.Playing = true; 
                    yield return null;
                }else{
                    m_Param.ready = true;
                    yield return null;
                }

                // Faces the character toward the audience while it waits for the cycle route.
                if (!m_Decoparts.CanReadyCycleRoute()) { //上を行くか
                    UpdateCharacterDivision(false);
                }
                // Leaves the loop as soon as either the cycle route is ready or an actor character
                // is assigned.
                while ( !m_Decoparts.CanReadyCycleRoute() && m_Decoparts.ActorChara == null ) { 
					animeManager.PlayLoop(CharaAnime.Wait, false);
					yield return null;
				}
                // beforeActionType carries over from the main routes into these slide steps.
                RunAsyncAndBlockedResume( _GoRoutes( m_Param.slides ), null); //スライド
                yield return null;
                m_Param.State = CircusTightRope.ActionState.CYCLEEND;
                yield return null;
            }

            // 2回目以降（のユーザー)
            if (visit == true) {
            }

            // ユーザー側
            if (exit == false) {
				// Without a set exit flag, the character is handed to the GotoDecoparts state
				// aimed at objManager, and this state exits.
				character.ChangeState(
					CharacterState.GotoDecoparts,
					new CharacterState_GotoDecoparts.TargetParam( objManager ) );

                yield return null;

                Exit();

				yield return null;
			}

            // CIRCUST TIGHTROPE JUMP
            if (m_Param.Ctype == CircusTightRope.CharacterType.ACTOR) {

            // The fade-out runs through RunAsyncAndBlockedResume while the drum loop plays. The
            // jump to the tumble point follows.
            animeManager.PlayLoop(CharaAnime.DrumNoTool, false);
			RunAsyncAndBlockedResume(_FadeOut(), null);				
			yield return null;

            SetLookDirection(tumblePoint);
            PlayJumpMotionAsync(tumblePoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);

            yield return null;
            }
            else if (m_Param.Ctype == CircusTightRope.CharacterType.WAITVISITOR)
            { // WAIT VISITOR JUMP
                // Visitors report VISITOR before jumping so that the decoration sees them as
                // visiting.
                m_Param.State = CircusTightRope.ActionState.VISITOR;

                SetLookDirection(tumblePoint);
                PlayJumpMotionAsync(tumblePoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);

                yield return null;
                float _t = 0;
                float wait = 4.0f;

                // Drums for 4 s of frame time and keeps facing the audience each frame.
                while ( _t < wait )
                {
                    _t += Time.deltaTime;
                    animeManager.PlayLoop(CharaAnime.DrumNoTool, false);

                    UpdateCharacterDivision(false);
                    yield return null;
                }
            }

            // ユーザー側
            if (exit == true) {
                // リピートしない、画面外に消える
                switch (UnityEngine.Random.Range(0, 2))
                {
                    // ガッツポーズ
                    case 0:
                        // Random.Range(0, 2) on ints returns 0 or 1, so Glad and FarmCare each
                        // play with a one-in-two chance.
                        PlayAnimeAsync(CharaAnime.Glad, 2, false);

                        yield return null;
                        break;
                    case 1:
                        PlayAnimeAsync(CharaAnime.FarmCare, 2, false);
                        yield return null;
                        break;
                }

                // Clears ready before walking away, so the cycle is no longer marked as ready.
                m_Param.ready = false;

				animeManager.SetActiveShadow(true);

                // endPoint equals the decoration position, so the character walks back onto the
                // decoration's origin.
                SetLookDirection(endPoint);
                GotoWalkLiner(endPoint);

                yield return null;
            }
        }
    }

    /// <summary>
    /// Mirrors facing: entering faces back and turns left when the decoration has turned, or right
    /// when it has not. Otherwise the character faces front with the sides swapped.
    /// </summary>
    private void UpdateCharacterDivision(bool IsEnteringRoom) { 
         if (IsEnteringRoom) {
            character.SetBack();
            if (objManager.HasTurned) {
                character.SetLeft();
            } else {
                character.SetRight();
            }
        } else {
            character.SetFront();
            // ユーザー側
            if (objManager.HasTurned) {
                character.SetRight();
            }
            else {
                character.SetLeft();
            }           
        }    
    }

    /// <summary>
    /// 訪問のルート
    /// </summary>
    /// <param name="tumblePosition">落下の座標.</param>
    /// <param name="visitPosition">訪問の座標.</param>
    /// <returns></returns>
    IEnumerator _VisitRoute( Vector3 tumblePosition, Vector3 visitPosition )
    {      
        // Jumps to the tumble point, runs to the visit point, then cheers from behind, facing the
        // actor until every route has ended. ActorChara must be set for the whole wait loop,
        // because each frame reads its position.
        m_Param.State = CircusTightRope.ActionState.VISITOR;

        SetLookDirection(tumblePosition);
        PlayJumpMotionAsync(tumblePosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;

        SetLookDirection(visitPosition);
        GotoRunningLiner(visitPosition, false, true);
        yield return null;

        while( !m_Decoparts.GetAllEndedRoute() ) { 
            // If the character's x is left of the actor's, it faces right, otherwise left. BACK is
            // always added.
            character.Direction = (GetPosition().x < m_Decoparts.ActorChara.transform.localPosition.x)
                ? (Character.DIRECTION.RIGHT | Character.DIRECTION.BACK)
                : (Character.DIRECTION.LEFT | Character.DIRECTION.BACK);
            animeManager.PlayLoop(CharaAnime.Glad, false);
            yield return null;
        }
        yield return null;
        // Setting exit sends DecopartsRoutine's later branch into the leaving motion.
        exit = true; 
		yield return null;
    }

    /// <summary>
    /// Stops the cycle animation and fades each cycle sprite from white to transparent in turn.
    /// </summary>
    private IEnumerator _FadeOut() {
        m_Decoparts.CycleAnime(false);
        exSprite[] cycles = m_Decoparts.CycleList;
        // At 2 s per sprite, three sprites take about 6 s.
        float fadeTime = 2.0f;
        for (int i = 0; i < cycles.Length; ++i ){
            for( float _t = 0 ; _t < fadeTime; _t += Time.deltaTime ){
                cycles[i].color = Color.Lerp(Color.white, new Color(1, 1, 1, 0), _t / fadeTime); 
                yield return null;
            }
            // The sprite is disabled once its fade has ended.
            cycles[i].enabled = false;
        }
        // Puts the cycle back at its start position, adjusted for the decoration's turn, ready for
        // the next fade-in.
        m_Decoparts.CycleTransform.localPosition = m_Decoparts.RevisionTurn(m_Decoparts.CycleInitPosition);
    }

	// ReSharper disable once UnusedParameter.Local
    private IEnumerator _GoRoutes(CircusTightRope.Route[] routes, bool reverse = false)
	{
		// Each route moves the character from its current position to route.point plus BaseOffset.
		// A route can stop the whole list early by tumbling, by cycleTurn or by end.
		for( int index = 0 ; index < routes.Length; ++index ) {
	        CircusTightRope.Route route = routes[ index ];
	        CircusTightRope.ActionType moveType = route.type;
	        Vector3 fromPosition = GetPosition();

        	// BaseOffset is added to every route point, so route data is relative to the
        	// decoration.
        	Vector3 toPosition = (route.point + m_Decoparts.BaseOffset);
		    float moveSpeed = character.WalkSpeed;
		    CharaAnime animeType = CharaAnime.Run;
		    bool skipTransform = false;

		    // IsSetFront below overrides this with a plain left or right, chosen by the
		    // decoration's turn.
		    character.Direction = _GetDirection(fromPosition, toPosition);

			if( route.IsSetFront ){
				character.Direction = m_Decoparts.IsTurned() ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT;
			}

			// バーを隠す
			if( route.barHidden ){
				m_Decoparts.VisibleBar(false);
			}

            if (!m_Param.ready && m_Param.Ctype == CircusTightRope.CharacterType.WAITVISITOR && m_Decoparts.Playing)
            {
			}

		    switch (moveType)
		    {
		        case CircusTightRope.ActionType.RUN:
		            // For example, RunningSpeed 2 and route.runningSpeed 1.5 give a speed of 3. A
		            // 4-unit move then takes about 1.33 s in the shared move code below.
		            moveSpeed = character.RunningSpeed * route.runningSpeed;
		            animeType = CharaAnime.Run;
		            break;

		        case CircusTightRope.ActionType.JUMP:
                       
		            Vector3 jOffset = Vector3.zero;

                        // JUMP always faces left, or right when the decoration is turned, and
                        // jumps at the decoration's jumpSpeed. skipTransform stops the generic
                        // move below.
                        character.Direction = !m_Decoparts.IsTurned() ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT;
                        PlayJumpMotionAsync(toPosition + jOffset, m_Decoparts.jumpSpeed, DEFAULT_JUMP_HEIGHT);
                        yield return null;
                        skipTransform = true;
                        break;

		        case CircusTightRope.ActionType.ACTION:
                    // Actors and visitors face opposite ways during ACTION and CYCLE steps, so
                    // they face each other.
                    if (m_Param.Ctype == CircusTightRope.CharacterType.ACTOR) {
                        character.Direction = !m_Decoparts.IsTurned() ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT;
                    } else {
                        character.Direction = !m_Decoparts.IsTurned() ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT;                  
                    }
                   
                    PlayJumpMotionAsync(toPosition, m_Decoparts.jumpSpeed, DEFAULT_JUMP_HEIGHT);
                    yield return null;
                    skipTransform = true;
                    break;

		        case CircusTightRope.ActionType.CYCLE:

					// サイクル上昇
                    animeManager.SetActiveShadow(false);

                    // Actors stand on the cycle. Other characters play RockMan.
                    animeType = (m_Param.Ctype == CircusTightRope.CharacterType.ACTOR) ? CharaAnime.CycleStand : CharaAnime.RockMan;

                    if (m_Param.Ctype == CircusTightRope.CharacterType.ACTOR)
                    {
                        character.Direction = !m_Decoparts.IsTurned() ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT;
                    }
                    else
                    {
                        character.Direction = !m_Decoparts.IsTurned() ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT;                   
                    }
					animeManager.PlayLoop(animeType, false);

					// SPをサイクル一回目に前に持ってくる
					if (beforeActionType != CircusTightRope.ActionType.CYCLE) {                        
                        // Only the actor pushes the cycle back by z + 1 and shows the bar and the
                        // cycle animation, on the first CYCLE step after another step type.
                        if (m_Param.Ctype == CircusTightRope.CharacterType.ACTOR) {
                            Vector3 pos = m_Decoparts.CycleTransform.localPosition;
						    pos.z += 1;
						    m_Decoparts.CycleTransform.localPosition = pos;

                            m_Decoparts.VisibleBar(true);	// バー見せる
                            m_Decoparts.VisibleAnimeCycle(true);
                        }
						
						yield return null;
					}                    

                    // The step reports CYCLEMOVE, then waits for the decoration to signal that the
                    // cycle may start.
                    m_Param.State = CircusTightRope.ActionState.CYCLEMOVE;

					while (!m_Decoparts.GetStateCycleStart()) {
						yield return null;
					}

                    float t = 0;
                    if (m_Param.Ctype == CircusTightRope.CharacterType.ACTOR)
                    {
                        animeManager.PlayLoop(CharaAnime.CycleMove, false);
                        m_Decoparts.CycleAnime(true);

	                    // cyclePoints is indexed by the route index, so an actor's CYCLE step must
	                    // not be at index 0, and cyclePoints must be at least as long as routes.
	                    Vector3 _cycleBefore = m_Decoparts.RevisionTurn(m_Param.cyclePoints[index - 1]);
	                    Vector3 _cycleNext = m_Decoparts.RevisionTurn(m_Param.cyclePoints[index]);
	                    // The duration uses only x and y. For example, a 3-unit move at cycleSpeed
	                    // 1.5 takes 2 s, and the cycle and the character move along in step.
	                    float time = ((Vector2)(toPosition - fromPosition)).magnitude / route.cycleSpeed;
	                    while (t < time) {
	                        t += Time.deltaTime;
	                        Vector3 cyclePoint = Vector3.Lerp(_cycleBefore, _cycleNext, t / time);
	                        Vector3 charaPoint = Vector3.Lerp(fromPosition, toPosition, t / time);
	                        SetPosition(charaPoint);
	                        m_Decoparts.CycleTransform.localPosition = cyclePoint;

	                        // After half the move (1 s in the example above), SetRope is called
	                        // every frame with this route's ropeReset value.
	                        if (t > time / 2)
	                        {
	                            if (route.ropeReset)
	                            {
	                                m_Decoparts.SetRope(index, true);
	                            }
	                            else 
	                            {
	                                m_Decoparts.SetRope(index, false); 
	                            }
	                        }
	                        yield return null;
	                    }
	                    // Snaps both to their exact targets, since the last lerp step may stop
	                    // short.
	                    m_Decoparts.CycleTransform.localPosition = _cycleNext;
	                    SetPosition(toPosition);

	                    m_Decoparts.CycleAnime(false);
	                    m_Param.State = CircusTightRope.ActionState.CYCLESTOP;
	                    animeManager.PlayLoop(CharaAnime.CycleBegin, false);
	                }
	                else
	                {
	                    // Adding the actor's position back to _p gives toPosition again. The
	                    // visitor therefore follows its own route point, timed by the same
	                    // distance over cycleSpeed rule. ActorChara must be set here.
	                    Vector3 _p = (toPosition - m_Decoparts.ActorChara.transform.localPosition);
	                    Vector3 _toPosition = m_Decoparts.ActorChara.transform.localPosition + _p;

	                    float time = ((Vector2)(_toPosition - fromPosition)).magnitude / route.cycleSpeed;
	                    while (t < time) {
	                        t += Time.deltaTime;
	                        Vector3 charaPoint = Vector3.Lerp(fromPosition, _toPosition, t / time);

	                        SetPosition(charaPoint);
	                        yield return null;
	                    }
	                    SetPosition(_toPosition);
	                    m_Param.State = CircusTightRope.ActionState.CYCLESTOP;
	                }
	                yield return null;
	                skipTransform = true;
	                break;

		    }

		    // Only RUN and the default case reach this. The duration is the 2D distance divided by
		    // moveSpeed, which is WalkSpeed unless RUN changed it.
		    if (!skipTransform)
		    {
			    if (animeType == CharaAnime.Run) 
			    {
			        PlayLoopAnimeAndTransformAsync(animeType, toPosition, 0, ((Vector2)(toPosition - fromPosition)).magnitude / moveSpeed);
			    }
			    else {
			        PlayAnimeAndTransformAsync(animeType, toPosition, 0, ((Vector2)(toPosition - fromPosition)).magnitude / moveSpeed);
			    }

			    yield return null;
		    }

	        // 落下できるか
	        if (route.canTumble && tumblePer) {
	            // Pauses for a quarter of the decoration's PlayingTime before deciding whether a
	            // visitor stops here.
	            float _t = 0;
				while (_t < m_Decoparts.PlayingTime / 4) {
					_t += Time.deltaTime;
					yield return null;
				}
	            if (m_Param.Ctype == CircusTightRope.CharacterType.WAITVISITOR) {
	                // When every character slot is filled, every visitor except index 1 ends here.
	                // Otherwise every visitor except index 0 ends. The visitor always leaves
	                // _GoRoutes at this point, and the actor carries on.
	                if (m_Decoparts.HasRoute.Count == m_Decoparts.MaxCharacterCount)
	                {
	                    if (m_Param.index != 1) { route.end = true; exit = true; }
	                }
	                else if (m_Decoparts.HasRoute.Count != m_Decoparts.MaxCharacterCount)
	                {
	                    if (m_Param.index != 0) { route.end = true; exit = true; }
	                }
	                yield break;
	            }
	        }

	        // サイクルへ折り返す
	        if (route.cycleTurn == true)
	        {
				// Ends the route list and lets DecopartsRoutine run the cycle section.
				cycleTurn = true;
				yield break;
			}

	        // 終了
	        if (route.end == true)
	        {
				exit = true;
				yield break;
			}

			// Updated only for steps that did not break out, so the next step can tell whether it
			// follows a CYCLE.
			beforeActionType = moveType;
	    }
	}

	private Character.DIRECTION _GetDirection( Vector3 from, Vector3 to )
	{
		// Returns BACK unless the target is more than 0.3 below. For example, from.y 1 to y 0.8
		// gives BACK, and to y 0.5 gives FRONT. Equal x counts as LEFT.
		var d = (from.x < to.x ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT)
		      | (from.y < to.y + 0.3f ? Character.DIRECTION.BACK : Character.DIRECTION.FRONT);
		return d;
	}
}
