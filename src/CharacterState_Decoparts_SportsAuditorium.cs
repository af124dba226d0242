/*
 * Drives a character through a sports auditorium decoration. It follows the decoration's route
 * list, does a standing or seated wait with a cheering sequence, and then either reverses along
 * the route or leaves. DecopartsRoutine runs _GoRoutes, which moves the character to each route
 * point shifted by m_BaseOffset. _GoRoutes sets the shared flag actionSuccess when a wait route
 * finishes, or exit when it reaches a route marked end. DecopartsRoutine reads those flags
 * afterwards to choose between reversing, handing off to the GotoDecoparts state, and walking back
 * to the entry point.
 */
using System;
using UnityEngine;

public class CharacterState_Decoparts_SportsAuditorium : CharacterState_DecopartsBase
{
    private SportsAuditorium.RoutineParam m_Param;

    private SportsAuditorium m_Decoparts;

    /// <summary>
    /// Set by _GoRoutes at a route marked end. DecopartsRoutine then plays a closing animation and
    /// walks to the entry point instead of changing state.
    /// </summary>
    public bool exit;

    /// <summary>
    /// Set by _GoRoutes after a wait route's cheering cycles complete. DecopartsRoutine clears it
    /// and runs the reverse routes.
    /// </summary>
    public bool actionSuccess;

    public CharacterState_Decoparts_SportsAuditorium(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_SportsAuditorium)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();
        // Both checks are needed because the state can finish before DecopartsRoutine has stored
        // m_Param; the routine's useFlag and index are handed back to the decoration's Finish.
        if (decoparts != null && m_Param != null)
        {
            ((SportsAuditorium)decoparts).Finish(m_Param.useFlag, m_Param.index);
        }
    }

    protected override System.Collections.IEnumerator OnDecopartsMoving()
    {
        RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);
        playing = false;
        RestoreShadow();
        if (decoparts != null)
        {
            ((SportsAuditorium)decoparts).KillPlay();
        }
        yield return null;
    }

    protected override System.Collections.IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_Decoparts = (SportsAuditorium)decoparts;
        // The explicit cast throws if param_ is a non-null object of another type.
        m_Param = (SportsAuditorium.RoutineParam)param_;
        playing = true;
        RunAsyncAndBlockedResume(_GoRoutes(m_Param.routes));
        yield return null;
        animeManager.PlayLoop(CharaAnime.Wait, false);
        yield return new WaitForSeconds(m_Decoparts.m_WaitTimeOnTop);
        yield return null;
        if (!RequestingAbort())
        {
            if (actionSuccess)
            {
                actionSuccess = false;
                RunAsyncAndBlockedResume(_GoRoutes(m_Param.reverse, true));
                yield return null;
            }
            // Without an end route, the character switches to the GotoDecoparts state targeting
            // objManager instead of walking out.
            if (!exit)
            {
                character.ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.TargetParam(objManager, null), false);
                yield return null;
                Exit();
                yield return null;
            }
            // Integer Range(0, 2) returns 0 or 1, so one of the two animations always plays.
            switch (UnityEngine.Random.Range(0, 2))
            {
                case 0:
                    animeManager.Play(CharaAnime.Surprise, null, false);
                    yield return null;
                    break;
                case 1:
                    animeManager.Play(CharaAnime.FarmCare, null, false);
                    yield return null;
                    break;
            }
            if (exit)
            {
                SetLookDirection(m_Param.entryPoint);
                base.GotoWalkLiner(m_Param.entryPoint + m_Decoparts.m_BaseOffset);
                yield return null;
            }
        }
    }

    private System.Collections.IEnumerator _GoRoutes(SportsAuditorium.Route[] routes, bool reverse = false)
    {
        for (int index = 0; index < routes.Length; index++)
        {
            SportsAuditorium.Route route = routes[index];
            Vector3 fromPosition = GetPosition();
            Vector3 toPosition = route.point + m_Decoparts.m_BaseOffset;
            float moveSpeed = character.WalkSpeed;
            CharaAnime animeType = CharaAnime.Walk;
            // Facing is set before the switch, so for any action type other than RUN, JUMP or WAIT
            // the character only turns toward the next point and does not move.
            character.Direction = _GetDirection(fromPosition, toPosition);
            switch (route.actionType)
            {
                case SportsAuditorium.ActionType.RUN:
                    // Duration is the 2D distance divided by speed, with z dropped by the Vector2
                    // cast. A 3-by-4 step is 5 units; with RunningSpeed 2 and runningSpeed 1.25
                    // the speed is 2.5, giving 2 seconds.
                    moveSpeed = character.RunningSpeed * route.runningSpeed;
                    animeType = CharaAnime.Run;
                    PlayLoopAnimeAndTransformAsync(animeType, toPosition, 0f, ((Vector2)(toPosition - fromPosition)).magnitude / moveSpeed);
                    yield return null;
                    break;
                case SportsAuditorium.ActionType.JUMP:
                    Vector3 jOffset = m_Decoparts.RevisionTurn(m_Decoparts.m_JumpOffset);
                    PlayJumpMotionAsync(toPosition + jOffset, m_Decoparts.m_JumpSpeed, DEFAULT_JUMP_HEIGHT, null);
                    yield return null;
                    break;
                case SportsAuditorium.ActionType.WAIT:
                    character.Direction = (((!m_Decoparts.IsTurned()) ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT));
                    // When GetSitDownPercent is false the character waits standing. Otherwise it
                    // slides to sitPoint, which, unlike route points, gets no base offset.
                    if (!m_Decoparts.GetSitDownPercent())
                    {
                        animeType = CharaAnime.Wait;
                        animeManager.PlayLoop(CharaAnime.Wait, false);
                    }
                    else
                    {
                        toPosition = m_Param.sitPoint;
                        animeManager.Play(CharaAnime.Sitdown, null, false);
                        float t3 = 0f;
                        float time3 = 0.2f;
                        // The Lerp factor grows to 1 over 0.2 seconds from the current position,
                        // easing toward the target. Vector3.Lerp clamps the factor, so the last
                        // frame lands exactly on the target.
                        while (t3 < time3)
                        {
                            t3 += Time.deltaTime;
                            SetPosition(Vector3.Lerp(GetPosition(), toPosition, t3 / time3));
                            yield return null;
                        }
                        animeType = CharaAnime.Sit;
                    }
                    // Registers this route as the decoration's current last route for this index
                    // and marks it active. The chosen loop animation is then held until the
                    // decoration reports the last route's action.
                    m_Decoparts.SetCurrentLastRoute(route, m_Param.index);
                    route.action = true;
                    while (!m_Decoparts.GetLastRouteAction())
                    {
                        animeManager.PlayLoop(animeType, false);
                        yield return null;
                    }
                    toPosition = m_Param.sitPoint;
                    animeManager.PlayLoop(CharaAnime.Situp, false);
                    {
                        float t = 0f;
                        {
                            float time = 0.2f;
                            while (t < time)
                            {
                                t += Time.deltaTime;
                                SetPosition(Vector3.Lerp(GetPosition(), (toPosition + m_Decoparts.RevisionTurn(m_Decoparts.m_SitOffset)), t / time));
                                yield return null;
                            }
                        }
                    }
                    animeManager.PlayLoop(CharaAnime.Wait, false);
                    yield return new WaitForSeconds(m_Decoparts.m_WaitTimeOnTop);
                    m_Decoparts.Playing = true;
                    int i = 0;
                    int count = m_Decoparts.m_AnimationCount;
                    yield return new WaitForSeconds(m_Param.interval);
                    // Each cycle plays Glad, then pauses m_WaitTimeOnTop*2 + interval/4. With a
                    // top wait of 0.5 and an interval of 2, that pause is 1.5 seconds per cycle.
                    while (i < count)
                    {
                        PlayAnimeAsync(CharaAnime.Glad, 2, false);
                        yield return new WaitForSeconds(animeManager.GetAnimeLength(CharaAnime.Glad));
                        animeManager.PlayLoop(CharaAnime.Wait, false);
                        yield return new WaitForSeconds(m_Decoparts.m_WaitTimeOnTop * 2f + m_Param.interval / 4f);
                        i++;
                    }
                    // The yield break ends the whole route walk, so later routes and the end check
                    // are skipped.
                    actionSuccess = true;
                    yield break;
            }
            if (route.end)
            {
                exit = true;
                yield break;
            }
        }
    }

    private Character.DIRECTION _GetDirection(Vector3 from, Vector3 to)
    {
        // The horizontal and vertical results are combined as flags. x gives LEFT when the target
        // lies to the right, else RIGHT. y gives DOWN unless the start is at least 0.3 above the
        // target. From (0,0) to (1,0.1) this yields LEFT|DOWN; from (2,1) to (1,0) both parts give
        // RIGHT.
        Character.DIRECTION dirType = ((!(from.x < to.x)) ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT) | ((!(from.y < to.y + 0.3f)) ? Character.DIRECTION.RIGHT : Character.DIRECTION.DOWN);
        return dirType;
    }
}
