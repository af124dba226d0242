/*
 * Drives a character through a Castle decoration. The character claims the castle and walks to its
 * own slot's relay point. It then loops over routes, and each route is a list of flag-encoded
 * actions: a door, a move, one random idle act and a gimmick. The next route comes from the
 * current route's nextRoutes mask, or from the castle's relayRouteMask when that mask is empty.
 * Every target is shifted by baseOffset times the slot index, so several characters can share one
 * castle side by side. Route choice avoids recent routes and busy single-use routes. The routine
 * ends through an Escape action, or at the entry point when an exit roll or abort meets a route
 * with no next routes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static Decoration;
using GameInfo;
using com.LanroVio;

public class CharacterState_Decoparts_Castle : CharacterState_DecopartsBase {
    //--------------------------------------------------------------------------
    // Public
    public CharacterState_Decoparts_Castle( Character chara, CharacterAnimeManager anime, object param, bool resume )
        : base( chara, anime, CharacterState.Decoparts_Castle ) {
    }

    //--------------------------------------------------------------------------
    // DecopartsBase
    protected override IEnumerator OnDecopartsMoving() {
        // Clears the castle's in-use index record and waits one frame before snapping the
        // character to a normalized position.
        if( castle != null ) {
            castle.SetResetIsUsingIndex();
        }

        yield return null;

        SetPosition( NormalizePosition(GetPosition()) );

        // A character caught mid-use reacts with the angry or heartbroken animation before the
        // state ends.
        if( playing ) {
            PlayAngryOrHeartBrokenAnimeAsync();
            yield return null;
        }

        if( character != null ) {
            character.LastUseDecopartsTime = GameController.GetNowTime();
        }
        QuitCurrentState();

        yield return null;
    }

    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    // DecopartsState
    public override void OnFinished() {
        // Undoes what DecopartsRoutine set up: the usage flag, the Assign, and this character's
        // slot. castle is only set by DecopartsRoutine, so nothing is released if the routine
        // never ran.
        if( castle != null ) {
            castle.ResetUsingFlag();
            castle.Release();
            castle.SetNotUsingIndex(catIndex);
        }

        base.OnFinished();
    }

    /// <summary>
    /// Converts a castle-local point for movement. castle must already be set by DecopartsRoutine.
    /// </summary>
    private Vector3 _TransformPoint( Vector3 p ) {
        return castle.TransformPoint( p );
    }

    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    // My
    private Castle castle;
    /// <summary>
    /// Slot data for this character: index selects the baseOffset multiple, and entryPoint is where
    /// the character leaves.
    /// </summary>
    private Castle.RoutineParam routineParam;

    /// <summary>
    /// Slot index handed back to the castle in OnFinished.
    /// </summary>
    private int catIndex;

    /// <summary>
    /// The seven idle acts an action can offer. When an action's flags hold several, one is picked
    /// at random each time the action runs. The static constructor also ORs these into
    /// randomActionTargetMask.
    /// </summary>
    private static readonly Castle.ActionType[] RandomActionTargets = {
        Castle.ActionType.LookAround,
        Castle.ActionType.LookAt,
        Castle.ActionType.Wait,
        Castle.ActionType.Sleep,
        Castle.ActionType.Sit,
        Castle.ActionType.Pose,
        Castle.ActionType.Slide,
    };

    protected override IEnumerator DecopartsRoutine( object param_, bool resumed ) {
        // param_ must be a Castle.RoutineParam and decoparts a Castle. The Assign below is paired
        // with Release in OnFinished.
        routineParam = (Castle.RoutineParam)param_;
        castle = (Castle)decoparts;
        castle.Assign();

        catIndex = routineParam.index;
        // Relay target example: relayPoint (0,0,0), baseOffset (1,0,0) and index 2 give the
        // castle-local point (2,0,0) before the transform.
        GotoWalkLinerNoNormalize( castle.TransformPoint( castle.relayPoint + (castle.baseOffset * routineParam.index) ) );
        yield return null;

        // The loop below never ends by itself, only through a yield break.
        Castle.Route route = _GetRandomRoute( castle.relayRouteMask );
        while( true ) {
            for( int a=0; a<route.actions.Length; a++ ) {
                // Stamped once per action, so lastUseTime ends as the start time of the route's
                // last action, which _GetRandomRoute checks.
                route.lastUseTime = GameController.GetNowTime();

                Castle.Action action = route.actions[a];
                Castle.ActionType actionType = action.type;
                Vector3 pos = _TransformPoint( action.point + (castle.baseOffset * routineParam.index) );
                // Jitter lies in a disc of radius randomPosition, and z gets a tenth of y. For
                // example, a draw of (0.3,-0.2) adds (0.3,-0.2,-0.02). It is added after the
                // transform, so the castle's transform does not affect it.
                if( action.randomPosition > 0.0f ) {
                    Vector3 r = Random.insideUnitCircle * action.randomPosition;
                    r.z = r.y * 0.1f;
                    pos += r;
                }

                // The door opens before the move and closes only after the move has finished.
                if( (actionType & Castle.ActionType.OpenDoor) != 0 ) {
                    castle.OpenDoor();
                }

                // At most one movement runs per action: Walk beats Run, and Run beats Jump, when
                // several bits are set.
                if( (actionType & Castle.ActionType.Walk) != 0 ) {
                    GotoWalkLinerNoNormalize( pos );
                    yield return null;
                } else if( (actionType & Castle.ActionType.Run) != 0 ) {
                    GotoRunningLinerNoNormalize( pos, false );
                    yield return null;
                } else if( (actionType & Castle.ActionType.Jump) != 0 ) {
                    SetLookDirection( pos );
                    PlayJumpMotionAsync( pos, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
                    yield return null;
                }

                if( (actionType & Castle.ActionType.CloseDoor) != 0 ) {
                    castle.CloseDoor();
                }

                // Escape returns to the offset entry point and ends the routine at once, skipping
                // the remaining actions and route selection.
                if( (actionType & Castle.ActionType.Escape) != 0 ) {
                    GotoRunningOrWalkNoNormalizeIfAbort( routineParam.entryPoint + (castle.baseOffset * routineParam.index) );
                    yield return null;
                    yield break;
                }

                if( ((actionType & randomActionTargetMask) != 0) && ! RequestingAbort() ) {
                    List<Castle.ActionType> randomActionList = new List<Castle.ActionType>();
                    foreach( Castle.ActionType a2 in RandomActionTargets ) {
                        if( (actionType & a2) != 0 ) {
                            randomActionList.Add( a2 );
                        }
                    }

                    // One draw from [paramFloat1, paramFloat2] serves the act. Wait uses half of
                    // it, Sleep uses twice it, Slide ignores it, and the others use it as is. For
                    // example, a draw of 3 waits 1.5 or sleeps 6.
                    float randomParam = Random.Range( action.paramFloat1, action.paramFloat2 );

                    switch( randomActionList[ Random.Range( 0, randomActionList.Count ) ] ) {
                    case Castle.ActionType.LookAround:
                        LookAround( randomParam );
                        yield return null;
                        break;

                    case Castle.ActionType.LookAt:
                        animeManager.PlayLoop( CharaAnime.Wait );
                        // Here baseOffset is added after transforming paramPoint, unlike the move
                        // target above.
                        SetLookDirection( _TransformPoint( action.paramPoint ) + (castle.baseOffset * routineParam.index) );
                        WaitForSecondWithRequestingAbort( randomParam );
                        yield return null;
                        break;

                    case Castle.ActionType.Wait:
                        animeManager.PlayLoop( CharaAnime.Wait );
                        WaitForSecondWithRequestingAbort( randomParam*0.5f );
                        yield return null;
                        break;

                    case Castle.ActionType.Sleep:
                        PlayAnimeAsync( CharaAnime.SleepBegin );
                        yield return null;
                        PlaySleepingAnimeWithRequestingAbort( randomParam * 2f );
                        yield return null;
                        PlayAnimeAsync( CharaAnime.SleepEnd );
                        yield return null;
                        break;
                    
                    case Castle.ActionType.Sit:
                        PlayAnimeAndWaitTime( CharaAnime.Sitdown2 );
                        yield return null;
                        animeManager.PlayLoop( CharaAnime.Sit2 );
                        WaitForSecondWithRequestingAbort( randomParam );
                        yield return null;
                        PlayAnimeAndWaitTime( CharaAnime.Situp2 );
                        yield return null;
                        break;
                    
                    case Castle.ActionType.Pose:
                        // Offsets the character from its current local position by paramPoint plus
                        // the slot offset, without a castle transform.
                        Vector3 basePosition = character.transform.localPosition;
                        SetPosition( action.paramPoint + basePosition + (castle.baseOffset * routineParam.index) );
                        PlayAnimeAndWaitTime( CharaAnime.SigPoseReserve );
                        yield return null;
                        animeManager.PlayLoop( CharaAnime.SigPose );
                        WaitForSecondWithRequestingAbort( randomParam );
                        yield return null;
                        PlayAnimeAndWaitTime( CharaAnime.SigPoseReserve );
                        yield return null;
                        break;
                    
                    case Castle.ActionType.Slide:
                        Vector3 basePosition2 = character.transform.localPosition;
                        Vector3 posSlide = _TransformPoint( action.point ) + (castle.baseOffset * routineParam.index);
                        // The route's charaRotate is mirrored on a turned decoration, and the
                        // shadow is turned off before the sitting slide.
                        float rotateSlide = decoparts.IsTurned() ? -route.charaRotate : route.charaRotate;

                        SetLookDirection( _TransformPoint( action.paramPoint ) + (castle.baseOffset * routineParam.index) );
                        animeManager.SetActiveShadow( false );
                        PlayAnimeAndTransformAsync( CharaAnime.Sit, posSlide, rotateSlide, 0.6f );
                        yield return null;
                        break;
                    }

                    // A gimmick fires only for actions that ran an idle act, followed by a 0.3
                    // wait.
                    if( action.gimik != Castle.GimikType.None ) {
                        castle.PlayGimik( action.gimik );
                        WaitAsync( 0.3f );
                        yield return null;
                    }
                }
            }

            int nextMask = route.nextRoutes;
            // Random.Range(0,100) gives 0..99, so an exitParsent of 30 passes 30% of the time.
            // Leaving happens only on a route without next routes, and goes to entryPoint without
            // the slot offset.
            if( RequestingAbort() || Random.Range(0,100) < castle.exitParsent ) {
                if( nextMask == 0 ) {
                    GotoRunningOrWalkNoNormalizeIfAbort( routineParam.entryPoint );
                    yield return null;
                    QuitCurrentState();
                    yield return null;
                    yield break;
                }
            }
            // Otherwise a dead-end route leads back to the relay routes.
            if( nextMask == 0 ) {
                nextMask = castle.relayRouteMask;
            }

            // The old route's busy marks are cleared before choosing, so it can be chosen again.
            // The new route's marks are set afterwards.
            SetUsingRouteFlag( route, false );
            route = _GetRandomRoute( nextMask );
            SetUsingRouteFlag( route, true );
        }
    }

    
    /// <summary>
    /// routeHistory keeps at most _HISTSZ recent route indices, oldest first. Routes marked
    /// disableHistory are never recorded.
    /// </summary>
    const int _HISTSZ = 4;
    private List<int> routeHistory = new List<int>();

    private Castle.Route _GetRandomRoute( int mask ) {
        int r = 0;
        Castle.Route[] routes = castle.routes;

        // While aborting, only routes in mask flagged returnRoute qualify. If none qualify, r is
        // -1 and the fallback uses the whole mask.
        if( RequestingAbort() ) {
            int mask2 = 0;
            for( int i=0, m=1; i<routes.Length; ++i, m*=2 ) {
                if( (m & mask) == 0 ) continue;
                if( routes[i].returnRoute ) {
                    mask2 |= m;
                }
            }
            r = _GetRandomRouteIndex( mask2 );
        } else {
            // Up to three tries, each picking from mask minus the history routes. A pick is
            // retried when more than one bit remains (mask2 & (mask2-1) is nonzero) and its
            // lastUseTime is under 1 by GetDiffTime. The third pick is kept regardless. For
            // example, mask 0b1011 with history [0,3] leaves 0b0010, so route 1 is taken.
            for( int i=0; i<3; ++i ) {
                int mask2 = mask;
                foreach( int hi in routeHistory ) {
                    mask2 &= ~( 1 << (hi & 0x1f) );
                }

                r = _GetRandomRouteIndex( mask2 );
                if( r != -1 && ((mask2 & (mask2-1)) != 0) && GameController.GetDiffTime(routes[r].lastUseTime) < 1 ) {
                    continue;
                }

                if( r != -1 ) break;
            }
        }

        // 1つ用意されていることを前提にする。
        if( r == -1 ) { // 1つもない。
            // The fallback ignores history, recency and return flags, but still skips busy
            // single-use routes.
            r = _GetRandomRouteIndex( mask );
        }
        Debug.Log ("Index:" + r);

        if (routes[r].disableHistory == false)
            routeHistory.Add(r);
        if (routeHistory.Count > _HISTSZ)
            routeHistory.RemoveAt (0);

        return routes[r];
    }

    /// <summary>
    /// A usableSingle route records its own busy state. relationalRoute is a bitmask of route
    /// indices marked along with it, whether or not those routes are usableSingle.
    /// </summary>
    private void SetUsingRouteFlag( Castle.Route route, bool isUsing ) {
        if( route.usableSingle ) {
            route.isUsing = isUsing;
        }

        if( route.relationalRoute > 0 ) {
            for( int i=0, m=1; i<castle.routes.Length; ++i, m*=2 ) {
                if( (m & route.relationalRoute) == 0 ) continue;
                castle.routes[i].isUsing = isUsing;
            }
        }
    }

    /// <summary>
    /// Scratch buffer shared by every instance, with one entry per mask bit.
    /// </summary>
    static int[] candidate = new int[32];
    /// <summary>
    /// Bit i stands for routes[i]. Returns a uniform pick among set bits that are not busy
    /// single-use routes, or -1 if there is none. For example, mask 0b101 offers routes 0 and 2.
    /// </summary>
    private int _GetRandomRouteIndex( int mask ) {
        if( mask == 0 ) return -1;

        int l = 0;
        for( int i=0, m=1; i<castle.routes.Length; ++i, m*=2 ) {
            if( (m & mask) == 0 ) continue;
            if( castle.routes[i].usableSingle && castle.routes[i].isUsing ) {
                continue;
            }

            candidate[l++] = i;
        }

        if( l == 0 ) return -1;
        return candidate[ Random.Range(0, l) ];
    }

    static readonly Castle.ActionType randomActionTargetMask;
    /// <summary>
    /// Builds the combined mask once, so DecopartsRoutine needs a single AND to detect idle acts.
    /// </summary>
    static CharacterState_Decoparts_Castle(){
        Castle.ActionType mask = (Castle.ActionType)0;
        foreach( Castle.ActionType target in RandomActionTargets ) {
            mask |= target;
        }
        randomActionTargetMask = mask;
    }
}
