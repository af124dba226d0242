/*
 * Drives a character through a melt-fishing deco part. DecopartsRoutine first runs the character
 * to the part's entry point. It then picks one of three routes from the param's action type, and
 * each route moves the character through entry, threshold, middle and stay points given as offsets
 * from the part's local position. The ACTOR route repeats a rod cast-and-catch cycle, VISITOR
 * characters watch that actor and react while the part's Fishing flag is on, and the pond routes
 * jump onto the water and bob with the board. m_Param, m_Decoparts and m_Point carry route data to
 * OnFinished and OnDecopartsMoving.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_MeltFishing : CharacterState_DecopartsBase
{
    private Winter15sMeltFishing m_Decoparts = null;
    private Winter15sMeltFishing.RoutineParam m_Param = null;
    /// <summary>
    /// Set when a visitor gave up waiting for an actor; the route then skips the closing random
    /// animation.
    /// </summary>
    private bool m_AngryFlag = false;
    /// <summary>
    /// Entry position recorded by the actor and pond-actor routes and restored by
    /// OnDecopartsMoving; the pond-visitor route never assigns it, so it keeps whatever an earlier
    /// route set, initially zero.
    /// </summary>
    private Vector3 m_Point = Vector3.zero;

	public CharacterState_Decoparts_MeltFishing(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_MeltFishing){

	}

    public override void OnFinished(){
        base.OnFinished();

        // Finish receives the param's useFlag and index only after a routine has stored m_Param,
        // so a state finished before DecopartsRoutine ran skips the call.
        if( decoparts != null && m_Param != null )
        {
            (decoparts as Winter15sMeltFishing).Finish(m_Param.useFlag, m_Param.index);
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        // Puts the character back at the recorded entry point and clears the part's scale and
        // rotation before the base moving routine runs; Reset only happens once a route has stored
        // its param.
        SetPosition(m_Point);
        
        if( decoparts != null )
        {
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);

            if( m_Param != null )
            {
                (decoparts as Winter15sMeltFishing).Reset();
            }
        }

        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
        // param_ is expected to be a RoutineParam; every route point is an offset added to the
        // deco part's local position.
        m_Param = param_ as Winter15sMeltFishing.RoutineParam;
        m_Decoparts = decoparts as Winter15sMeltFishing;
        var entryPosition = decoparts.transform.localPosition + m_Param.entryPoint;

        GotoRunningLiner(entryPosition); yield return null;

        // ACTOR and VISITOR share one route that branches internally on actionType; any other
        // action type runs no route after the entry walk.
        switch( m_Param.actionType )
        {
        case Winter15sMeltFishing.ActionType.ACTOR:
        case Winter15sMeltFishing.ActionType.VISITOR:
            RunAsyncAndBlockedResume(_MeltFishingRoute(m_Param, m_Decoparts)); yield return null;
            break;

        case Winter15sMeltFishing.ActionType.POND_ACTOR:
            RunAsyncAndBlockedResume(_PondRoute(m_Param, m_Decoparts)); yield return null;
            break;

        case Winter15sMeltFishing.ActionType.POND_VISITOR:
            RunAsyncAndBlockedResume(_PondVisitorRoute(m_Param, m_Decoparts)); yield return null;
            break;
        }

        yield return null;
	}

    /// <summary>
    /// Walks to the threshold and then the middle point, sits facing a direction derived from entry
    /// versus middle, idles for the part's play time, then walks back out through the threshold to
    /// the entry point.
    /// </summary>
    private IEnumerator _PondVisitorRoute(Winter15sMeltFishing.RoutineParam pParam, Winter15sMeltFishing decoparts)
    {
        m_Param = pParam;
        m_Decoparts = decoparts;

        var entryPosition = m_Decoparts.transform.localPosition + m_Param.entryPoint;
        var thresholdPosition = m_Decoparts.transform.localPosition + m_Param.thresholdPoint;
        var middlePosition = m_Decoparts.transform.localPosition + m_Param.middlePoint;

        animeManager.PlayLoop(CharaAnime.Wait);

        SetLookDirection(thresholdPosition);
        yield return new WaitForSeconds(0.5f);
        GotoWalkLiner(thresholdPosition); yield return null;

        // 座るときの向き.
        Character.DIRECTION sitDirection = 0;
        {
            // The direction flags are OR-ed together: for entry (1, 2) and middle (3, 1.5), 1 < 3
            // adds LEFT and 2 >= 1.8 adds SIDE; with neither, the direction stays 0.
            if( entryPosition.x < middlePosition.x ) sitDirection |= Character.DIRECTION.LEFT;

            if( entryPosition.y >= (middlePosition.y + 0.3f) ) sitDirection |= Character.DIRECTION.SIDE;
        }

        SetLookDirection(middlePosition);
        GotoWalkLiner(middlePosition); yield return null;

        // 座ってください.
        character.Direction = sitDirection;

        // 待っててください.
        RunAsyncAndBlockedResume(_WaitAction(m_Decoparts.GetPlayTime(), false, ()=>{
            }
        )); // wait.
        // The empty callback still makes _WaitAction spend one extra frame each time it picks a
        // new idle animation.
        yield return null;

        // 座る前の位置に戻ってください.
        SetLookDirection(thresholdPosition);
        GotoWalkLiner(thresholdPosition); yield return null;

        // ここに向かってください.
        SetLookDirection(entryPosition);
        GotoWalkLiner(entryPosition); yield return null;

        // 休憩終わり、ランダムアニメしてください.
        RunAsyncAndBlockedResume(_RandomAnimation()); yield return null;
    }

    /// <summary>
    /// Jumps onto the water at the threshold and slides to a stay point shifted by the part's
    /// amplitude offset. It sits there and follows the board's wave for the play time, then slides
    /// back and jumps out to the entry point.
    /// </summary>
    private IEnumerator _PondRoute(Winter15sMeltFishing.RoutineParam pParam, Winter15sMeltFishing decoparts)
    {
        m_Param = pParam;
        m_Decoparts = decoparts;
        m_Point = m_Decoparts.transform.localPosition + m_Param.entryPoint;

        var entryPosition = m_Decoparts.transform.localPosition + m_Param.entryPoint;
        var thresholdPosition = m_Decoparts.transform.localPosition + m_Param.thresholdPoint;
        var middlePosition = m_Decoparts.transform.localPosition + m_Param.middlePoint;
        var stayPosition = m_Decoparts.transform.localPosition + m_Param.stayPoint;

        // 座る位置まで移動.
        SetLookDirection(thresholdPosition);
        // The landing callback runs after _JumpToPoint turns the shadow back on, so the shadow
        // ends up off while the character sits on the water.
        RunAsyncAndBlockedResume(_JumpToPoint(thresholdPosition, false, false, null, ()=>{
                m_Decoparts.RippeCreate();
                animeManager.SetActiveShadow( false );
            }
        )); yield return null;

        // 座るときの向き.
        Character.DIRECTION sitDirection = 0;
        {
            // Unlike the pond visitor, direction here compares middle against stay: LEFT when
            // middle is left of stay, SIDE when middle is at least 0.3 higher.
            if( middlePosition.x < stayPosition.x ) sitDirection |= Character.DIRECTION.LEFT;

            if( middlePosition.y >= (stayPosition.y + 0.3f) ) sitDirection |= Character.DIRECTION.SIDE;
        }

        // The stay point is shifted by the turn-corrected amplitude offset so the sitting spot
        // follows the board.
        Vector3 revisionStayPosition = stayPosition + m_Decoparts.RevisionTurn(m_Decoparts.AmplitudeOffset);

        character.Direction = sitDirection;
        animeManager.Play(CharaAnime.Sitdown);

        // 座るまで時間かかってください.
        {
            float now = 0.0f;
            float limit = m_Param.thresholdPointReachTime;
            
            // Vector3.Lerp clamps its fraction, so the last frame's overshoot lands on the target;
            // a zero reach time skips the loop and the SetPosition below still places the
            // character.
            while( now < limit )
            {
                now += Time.deltaTime;

                SetPosition( Vector3.Lerp(middlePosition, revisionStayPosition, now / limit) ); // middle to stay.
                yield return null;
            }
        }
        SetPosition(revisionStayPosition);
        yield return null;

        // 座ってください.
        animeManager.PlayLoop(CharaAnime.Sit);

        // 波に合わせて動く動いて.
        Transform baseTransform = m_Decoparts.BoardAmplitude.BaseTransform;
        float time = 0.0f;
        float playtime = m_Decoparts.GetPlayTime();
        
        // Ends at play time or on an abort request; time gains one frame's delta per iteration,
        // and an iteration spans two frames whenever the wave offset is applied.
        while( time < playtime && !RequestingAbort() )
        {
            time += Time.deltaTime;

            if( m_Decoparts.HasAmplitude() && baseTransform != null )
            {
                var revisionStayPos = GetPosition();
                var revisionCharacterPos = character.transform.localPosition;
                // Adds half of the board's Diff to the character's current height on each such
                // frame, taking x from GetPosition and keeping the current z.
                revisionStayPos.y = (revisionCharacterPos.y + (m_Decoparts.BoardAmplitude.Diff * 0.5f));
                revisionStayPos.z = character.transform.localPosition.z;

                character.transform.localPosition = revisionStayPos;

                yield return null;
            }

            yield return null;
        }

        yield return null;

        // 座ってる状態からそのままの状態で立ってください.
        animeManager.Play(CharaAnime.Situp);

        // なめらかに浮いて.
        {
            float now = 0.0f;
            float limit = m_Param.thresholdPointReachTime;

            while( now < limit )
            {
                now += Time.deltaTime;

                // Rises from the unshifted stay position straight to the threshold, over the same
                // reach time used for sitting down.
                SetPosition( Vector3.Lerp(stayPosition, thresholdPosition, now / limit) ); // stay to middle.

                yield return null;
            }
        }
        SetPosition(thresholdPosition);
        yield return null;

        SetLookDirection(entryPosition);
        // Front-facing and reversed for the way out; this time the ripple is made at takeoff,
        // before the arc.
        RunAsyncAndBlockedResume(_JumpToPoint(entryPosition, true, true, ()=>{
                m_Decoparts.RippeCreate();
            }
        )); yield return null;

        // しばらくはランダムでいて.
        RunAsyncAndBlockedResume(_RandomAnimation()); yield return null;
    }

    /// <summary>
    /// Both action types approach through threshold and middle. The actor then slides to the stay
    /// point, sits and repeats a cast cycle. A visitor runs to the stay point and watches the
    /// actor, reacting while the part's Fishing flag is on.
    /// </summary>
    private IEnumerator _MeltFishingRoute(Winter15sMeltFishing.RoutineParam pParam, Winter15sMeltFishing decoparts)
    {
        m_Param = pParam;
        m_Decoparts = decoparts;
        m_Point = m_Decoparts.transform.localPosition + m_Param.entryPoint;

        var entryPosition = m_Decoparts.transform.localPosition + m_Param.entryPoint;
        var thresholdPosition = m_Decoparts.transform.localPosition + m_Param.thresholdPoint;
        var middlePosition = m_Decoparts.transform.localPosition + m_Param.middlePoint;
        var stayPosition = m_Decoparts.transform.localPosition + m_Param.stayPoint;

        // ここ見てください.
        SetLookDirection(m_Decoparts.GetCenterPoint());

        // 待っててください.
        animeManager.PlayLoop(CharaAnime.Wait);
        yield return new WaitForSeconds(0.5f);

        // Integer Random.Range gives 0 to 99, so with TumblePercent 80 the rolls 81 to 99 (19 in
        // 100) take the tumbling run to the threshold and the rest run there normally.
        if( Random.Range(0, 100) > m_Decoparts.TumblePercent )
        {
            RunAsyncAndBlockedResume(_TumbleAction(entryPosition, thresholdPosition), null); yield return null;
        }
        else
        {
            // ぼくこっち.
            SetLookDirection(thresholdPosition);
            GotoRunningLiner(thresholdPosition); yield return null;
        }

        // ぼくここ.
        SetLookDirection(middlePosition);
        GotoRunningLiner(middlePosition); yield return null;

        // 座って.
        if( m_Param.actionType == Winter15sMeltFishing.ActionType.ACTOR )
        {
            animeManager.PlayLoop( CharaAnime.Sitdown );
            // Faces LEFT when the part is turned; otherwise the direction flags are cleared.
            character.Direction = ((m_Decoparts.IsTurned() == true) ? Character.DIRECTION.LEFT : 0);

            // いいとこまでいく
            float now = 0.0f;
            float limit = m_Param.thresholdPointReachTime;
            
            while( now < limit )
            {
                now += Time.deltaTime;
                SetPosition( Vector3.Lerp(middlePosition, stayPosition, now / limit) ); // start position -> end position.
                yield return null;
            }
            yield return null;
        }
        else if( m_Param.actionType == Winter15sMeltFishing.ActionType.VISITOR )
        {
            SetLookDirection(stayPosition);
            GotoRunningLiner(stayPosition); yield return null;
        }

        // playing stays true through the actor's cycle or the visitor's watching and is cleared
        // before the way out.
        playing = true;

        if( m_Param.actionType == Winter15sMeltFishing.ActionType.ACTOR )
        {
            float playTime = m_Decoparts.GetPlayTime();
            float time = 0.0f;
            float actionTime = 0.0f;
            float actionInterval = 0.0f;
            float beginTime = animeManager.GetAnimeLength(CharaAnime.TeaPourBegin);
            // The middle pose counts as 14 of its animation loops when sizing the wait between
            // casts.
            float middleTime = animeManager.GetAnimeLength(CharaAnime.TeaPourMiddle) * 14.0f;
            float endTime = animeManager.GetAnimeLength(CharaAnime.TeaPourEnd);
            float _end = 0.0f;
            float _begin = 0.0f;
            bool _fish = false;
            bool _pond = m_Decoparts.HasDecopartsPond();

            animeManager.SetActiveShadow(false);

            // Example: begin 0.5 s, middle 0.25 s (3.5 s after the ×14) and end 0.5 s give a 4.5 s
            // idle before each cast.
            actionInterval = (beginTime + middleTime + endTime);
            animeManager.PlayLoop(CharaAnime.Sit);
            // This random 1 to 2 second pause happens before the play-time counter starts.
            yield return new WaitForSeconds(Random.Range(1.0f, 2.0f));

            while( time < playTime && !RequestingAbort() )
            {
                // actionTime is zero at the start and right after each cast, so this block runs
                // once per cycle. It shows the catch from the previous cast if there was one,
                // clears Fishing and stows the rod, then hides the fish again after a second that
                // play time does not count.
                if( actionTime == 0 )
                {
                    if( _fish == true )
                    {
                        _fish = false;
                        m_Decoparts.FishAnime(true);
                    }

                    animeManager.PlayLoop(CharaAnime.TeaPourMiddle);
                    m_Decoparts.Fishing = false;
                    m_Decoparts.VisibleRodInit(true);

                    if( _pond == true )
                    {
                        m_Decoparts.VisibleRodSetPosition();
                        m_Decoparts.VisibleRodFlipH();
                    }

                    m_Decoparts.VisibleRod(false);
                    m_Decoparts.RodAnime(false);

                    yield return new WaitForSeconds(1.0f);
                    m_Decoparts.FishAnime(false);
                    yield return null;
                }

                time += Time.deltaTime;
                actionTime += Time.deltaTime;

                // A cast starts once the idle time passes the interval; the cast and the
                // FishEndTime hold that follows add nothing to time, so the session lasts longer
                // in real time than GetPlayTime.
                if( actionInterval < actionTime )
                {
                    _begin = _end = 0.0f;

                    for( int i = 0; i < m_Decoparts.FishRod.Length; ++ i )
                    {
                        var _rod = m_Decoparts.FishRod[i];
                        var _go = _rod.Go;

                        // Rods start at their move offset, or its turned variant when the part is
                        // turned, and the loop below brings them to their start positions.
                        _go.transform.localPosition = ((m_Decoparts.IsTurned() == false) ? _rod.MoveOffset : _rod.TurnMoveOffset);
                    }

                    animeManager.PlayLoop(CharaAnime.TeaPourBegin);
                    // Visitors read Fishing to switch from sitting to reaction animations while
                    // the cast is in progress.
                    m_Decoparts.Fishing = true;

                    // _begin / beginTime runs from 0 to 1 across the begin animation's length and
                    // drives sprite offset, scale and rod position together. Pond parts lerp
                    // toward a turn-corrected start position instead of the raw one.
                    while( _begin < beginTime )
                    {
                        _begin += Time.deltaTime;

                        m_Decoparts.VisibleRodInit(false);

                        for( int i = 0; i < m_Decoparts.FishRod.Length; ++ i )
                        {
                            var _rod = m_Decoparts.FishRod[i];
                            var _go = _rod.Go;

                            if( m_Decoparts.IsTurned() == true )
                            {
                                _rod.Sprite.HFlip();

                                _rod.Sprite.offset = Vector2.Lerp(_rod.TurnBeginOffset, _rod.TurnBaseOffset, _begin / beginTime);
                                _rod.Sprite.scale = Vector2.Lerp(_rod.TurnBeginScale, _rod.TurnBaseScale, _begin / beginTime);
                            }
                            else
                            {
                                _rod.Sprite.offset = Vector2.Lerp(_rod.BeginOffset, _rod.BaseOffset, _begin / beginTime);
                                _rod.Sprite.scale = Vector2.Lerp(_rod.BeginScale, _rod.BaseScale, _begin / beginTime);
                            }

                            if( _pond == false )
                            {
                                _go.transform.localPosition = Vector3.Lerp(((m_Decoparts.IsTurned() == false) ? _rod.MoveOffset : _rod.TurnMoveOffset), _rod.StartPosition, (_begin / beginTime));
                            }
                            else
                            {
                                _go.transform.localPosition = Vector3.Lerp(((m_Decoparts.IsTurned() == false) ? _rod.MoveOffset : _rod.TurnMoveOffset), m_Decoparts.RevisionTurn(_rod.StartPosition), (_begin / beginTime));
                            }
                        }

                        m_Decoparts.RodAnime(true);
                        m_Decoparts.VisibleRod(true);

                        yield return null;
                    }

                    animeManager.PlayLoop(CharaAnime.TeaPourMiddle);

                    // Holds the middle pose for FishEndTime, then flags a catch that the next pass
                    // through the reset block at the loop top shows.
                    while( _end < m_Decoparts.FishEndTime )
                    {
                        _end += Time.deltaTime;

                        yield return null;
                    }

                    _fish = true;
                    actionTime = 0.0f;
                    yield return null;
                }

                yield return null;
            }

            {
                if( _pond == false )
                {
                    m_Decoparts.VisibleRodInit(false);
                }
                else
                {
                    m_Decoparts.VisibleRodClearPosition();
                }

                m_Decoparts.VisibleRod(false);
                m_Decoparts.RodAnime(false);
                m_Decoparts.ResetRodPosition();
                // Clearing Actor ends any visitor's watching loop, which only runs while Actor is
                // set.
                m_Decoparts.Actor = null;
            }

            animeManager.PlayLoop(CharaAnime.Sit);
            yield return new WaitForSeconds(Random.Range(1.0f, 3.0f));
        }
        else if( m_Param.actionType == Winter15sMeltFishing.ActionType.VISITOR )
        {
            SetLookDirection(m_Decoparts.GetCenterPoint());
            yield return null;

            // 見てるふり.
            float playTime = (m_Decoparts.GetPlayTime() / 2);
            float waitTime = m_Decoparts.WaitTime;
            float time = 0.0f;

            // Waits up to WaitTime for an actor to be assigned, looking around meanwhile; an abort
            // request also ends the wait.
            while( time < waitTime && !RequestingAbort() && m_Decoparts.Actor == null ) // wait actor
            {
                time += Time.deltaTime;
                LookAround(Random.Range(1.0f, 2.0f), true, 1.0f);

                yield return null;
            }

            {
                // With no actor after the wait, the visitor sulks. m_AngryFlag then suppresses the
                // closing random animation, and the watching loop below does not run because it
                // needs an Actor.
                if( m_Decoparts.Actor == null )
                {
                    PlayAngryOrHeartBrokenAnimeAsync();
                    m_AngryFlag = true;
                    yield return null;
                }
            }

            // visitor
            {
                time = 0.0f;
                float interval = 0.0f;
                float timer = (playTime / 10);

                // Each iteration spans two frames but adds only one frame's delta to time. While
                // Fishing is on, one of three reactions is chosen at random each iteration;
                // otherwise the visitor loops HalfSitting.
                while( time < playTime && !RequestingAbort() && m_Decoparts.Actor != null ) // 時間まで笑い続けます.自分釣れなかったらすねます.
                {
                    SetLookDirection(m_Decoparts.Actor.transform.localPosition);
                    time += Time.deltaTime;

                    if( m_Decoparts.Fishing == true )
                    {    
                        switch( Random.Range(0, 3) )
                        {
                        case 0: PlayAnimeAsync(CharaAnime.GladMute, 2); break;
                        case 1: PlayAnimeAsync(CharaAnime.FarmCare, 2); break;
                        case 2: PlayAnimeAsync(CharaAnime.SurpriseMute, 2); break;
                        }
                    }
                    else
                    {
                        animeManager.PlayLoop(CharaAnime.HalfSitting);
                    }

                    yield return null;

                    interval += Time.deltaTime;

                    if( interval > timer )
                    {
                        interval = 0.0f;
                    }

                    yield return null;
                }

                yield return null;
            }
        }

        playing = false;

        // 座ってる状態からそのままの状態で立ってください.
        if( m_Param.actionType == Winter15sMeltFishing.ActionType.ACTOR )
        {
            // なめらかに浮いて.
            animeManager.PlayLoop(CharaAnime.Situp);

            {
                float now = 0.0f;
                // Standing up uses stayPointReachTime, whereas sitting down used
                // thresholdPointReachTime.
                float limit = m_Param.stayPointReachTime;
                
                while( now < limit )
                {
                    now += Time.deltaTime;
                    SetPosition( Vector3.Lerp(stayPosition, middlePosition, now / limit) ); // stay to middle.
                    yield return null;
                }

                // ここで何かひとはね.
                PlayAnimeAsync(CharaAnime.Glad);
                animeManager.SetActiveShadow(false);
                yield return null;
            }
        }

        // ぼくこっち.
        SetLookDirection(thresholdPosition);
		// Both action types leave through the threshold; only a visitor who sulked skips the
		// random animation before walking back to the entry point.
		GotoRunningLiner(thresholdPosition); yield return null;

        // なめらかに浮いて終わったらここからランダムアニメって.
        if( m_AngryFlag == false )
        {
            RunAsyncAndBlockedResume(_RandomAnimation()); yield return null;
        }

        // ぼくここ.
        SetLookDirection(entryPosition);
        GotoWalkLiner(entryPosition); yield return null;
    }

    private IEnumerator _RandomAnimation()
    {
        // Integer Random.Range(0, 3) yields 0, 1 or 2, so each of the three animations has an
        // equal chance.
        switch( Random.Range(0, 3) )
        {
        case 0: PlayAnimeAsync(CharaAnime.Glad); yield return null; break;
        case 1: PlayAnimeAsync(CharaAnime.FarmCare); yield return null; break;
        case 2: PlayAnimeAsync(CharaAnime.Surprise); yield return null; break;
        }

        yield return null;
    }

    /// <summary>
    /// Runs from entry to threshold in a quarter of thresholdPointReachTime, for example 0.5 s when
    /// that time is 2 s, then plays the tumble. The caller continues from the threshold afterwards.
    /// </summary>
    private IEnumerator _TumbleAction(Vector3 entryPosition, Vector3 thresholdPosition)
    {
        // ぼくこっち.
        SetLookDirection(thresholdPosition);

        // おきにいりのまちにむかってはしっていきます.
        animeManager.PlayLoop(CharaAnime.Run);

        float now = 0.0f;
        float limit = (m_Param.thresholdPointReachTime / 4);

        while( now < limit )
        {
            now += Time.deltaTime;
            Vector3 position = Vector3.Lerp(entryPosition, thresholdPosition, now / limit);

            SetPosition(position);

            yield return null;
        }
        yield return null;

        PlayAnimeAsync(CharaAnime.Tumble);
        yield return null;

        yield break;
    }

    /// <summary>
    /// Idles for pInterval seconds, cycling random animations. Each pick lasts four loops of the
    /// chosen animation; once _actionTime passes that length it is reset to zero, so the next frame
    /// picks again. callback runs on every pick and is followed by one extra frame.
    /// </summary>
    private IEnumerator _WaitAction(float pInterval, bool back = false, System.Action callback = null)
    {
        float _playTime = pInterval;
        float _nowTime = 0.0f;

        float _actionTime = 0.0f;
        float _actionInterval = 0.0f;

        if( back == true )
        {
            character.SetBack();
        }

        while( _nowTime < _playTime )
        {
            if( _actionTime == 0 )
            {
                switch( Random.Range(0, 5) )
                {
                case 0: _actionInterval = animeManager.GetAnimeLength(CharaAnime.GladMute) * 4; animeManager.PlayLoop(CharaAnime.GladMute); break;
                case 1: _actionInterval = animeManager.GetAnimeLength(CharaAnime.DrumNoTool) * 4; animeManager.PlayLoop(CharaAnime.DrumNoTool); break;
                case 2: _actionInterval = animeManager.GetAnimeLength(CharaAnime.Dance) * 4; animeManager.PlayLoop(CharaAnime.Dance); break;
                case 3: _actionInterval = animeManager.GetAnimeLength(CharaAnime.Turn) * 4; animeManager.PlayLoop(CharaAnime.Turn); break;
                case 4: _actionInterval = animeManager.GetAnimeLength(CharaAnime.FarmCare) * 4; animeManager.PlayLoop(CharaAnime.FarmCare); break;
                }

                if( callback != null )
                {
                    callback();
                    yield return null;
                }
            }

            _nowTime += Time.deltaTime;
            _actionTime += Time.deltaTime;

            if( _actionInterval < _actionTime )
            {
                _actionTime = 0.0f;
            }

            yield return null;
        }

        yield return null;
    }

    /// <summary>
    /// Waits out Jump1, calls _onJump, then moves along a curve during Jump2 and snaps to pos. It
    /// turns the shadow back on, calls _onLand and waits out Jump3. Direction and front/back are
    /// reapplied before each phase.
    /// </summary>
    private IEnumerator _JumpToPoint(Vector3 pos, bool isFront = true, bool isReverse = false, System.Action _onJump = null, System.Action _onLand = null)
    {
        SetDirection(isReverse);
        if( isFront == true ) character.SetFront();
        else character.SetBack();

        animeManager.Play(CharaAnime.Jump1);

        while( animeManager.IsPlaying() == true )
        {
            yield return null;
        }

        if( _onJump != null )
        {
            _onJump();
        }

        // The curve runs from the current position to pos; its control point is their midpoint
        // plus twice Character.JumpVector.
        Bezier2 bezier = new Bezier2(GetPosition(), (GetPosition() + pos) * 0.5f + Character.JumpVector * 2 , pos);

        animeManager.SetActiveShadow(false);

        {
            SetDirection(isReverse);
            if( isFront == true ) character.SetFront();
            else character.SetBack();

            animeManager.Play(CharaAnime.Jump2);
            
            // Progress is elapsed time over Jump2's length, clamped to 1, so the curve completes
            // even if the animation runs longer; the SetPosition after the loop lands exactly on
            // pos.
            float time = animeManager.GetAnimeLength(CharaAnime.Jump2);
            float t = 0f;
            
            while( animeManager.IsPlaying() == true )
            {
                SetPosition(bezier.GetPointAtTime(Mathf.Clamp01(t / time)));
                yield return null;
                t += Time.deltaTime;
            }

            SetPosition(bezier.GetPointAtTime(1.0f));
        }

        animeManager.SetActiveShadow(true);

        if( _onLand != null )
        {
            _onLand();
        }

        {
            SetDirection(isReverse);
            if( isFront == true ) character.SetFront();
            else character.SetBack();

            animeManager.Play(CharaAnime.Jump3);

            while( animeManager.IsPlaying() == true )
            {
                yield return null;
            }
        }
    }
}
