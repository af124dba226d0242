/*
 * Runs a character's visit to a small sports decoration, choosing one of six route coroutines by
 * the decoration's TargetDecoType. Each route turns the RoutineParam points into positions by
 * adding the decoration's local position. The character then moves in by running, walking or
 * jumping, performs an action for a random time between the decoration's minActionTime and
 * maxActionTime, and moves out. Every route calls _RandomAnimation near its end. The PaintBrush
 * child object is hidden when the routine starts and shown again in OnFinished. OnDecopartsMoving
 * resets the character's and decoration's transforms and the door.
 */
using System;
using ex2D;
using UnityEngine;
using Random = UnityEngine.Random;

public class CharacterState_Decoparts_SportsSmallDeco1 : CharacterState_DecopartsBase
{
    /// <summary>
    /// Kept as object and type-tested before use, so OnFinished and OnDecopartsMoving skip the
    /// decoration-specific calls if DecopartsRoutine never stored a RoutineParam.
    /// </summary>
    private object m_Param;

    private exSprite m_Sprite;

    public CharacterState_Decoparts_SportsSmallDeco1(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_SportsSmallDeco1)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();
        if (decoparts != null)
        {
            // Finish receives the stored useFlag only when the routine stored a RoutineParam.
            if (m_Param is SportsSmallDeco1.RoutineParam)
            {
                SportsSmallDeco1.RoutineParam param = (SportsSmallDeco1.RoutineParam)m_Param;
                if (param != null)
                {
                    ((SportsSmallDeco1)decoparts).Finish(param.useFlag);
                }
            }
            if (m_Sprite != null)
            {
                ((Behaviour)m_Sprite).enabled = true;
            }
        }
        // Runs even when there is no decoration, undoing the hide done at the start of
        // DecopartsRoutine.
        animeManager.SetActiveChildObject("PaintBrush", true);
    }

    protected override System.Collections.IEnumerator OnDecopartsMoving()
    {
        // This method contains no yield, so every reset here runs at the moment it is called,
        // before the base enumerator returned at the end is iterated.
        RestoreShadow();
        SetRotate(0f);
        animeManager.SetActiveShadow(true);
        if (decoparts != null)
        {
            // Clears the decoration's scale and rotation and places the character at the
            // decoration's local position.
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
            SetPosition(decoparts.transform.localPosition + Vector3.zero);
        }
        if (m_Param is SportsSmallDeco1.RoutineParam)
        {
            SportsSmallDeco1.RoutineParam param = (SportsSmallDeco1.RoutineParam)m_Param;
            if (param != null)
            {
                ((SportsSmallDeco1)decoparts).ResetDoor();
            }
        }
        if (m_Sprite != null)
        {
            ((Behaviour)m_Sprite).enabled = true;
        }
        return base.OnDecopartsMoving();
    }

    protected override System.Collections.IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        this.m_Param = param_;
        // Hidden for the whole visit; OnFinished shows it again.
        animeManager.SetActiveChildObject("PaintBrush", false);
        if (this.m_Param is SportsSmallDeco1.RoutineParam)
        {
            // This local shadows the field of the same name; the field keeps the untyped param_.
            SportsSmallDeco1.RoutineParam m_Param = (SportsSmallDeco1.RoutineParam)param_;
            SportsSmallDeco1 m_Decoparts = (SportsSmallDeco1)decoparts;
            // The decoration is flagged as playing before any route starts, whatever its type.
            m_Decoparts.Playing = true;
            // A TargetDecoType not listed here starts no route.
            switch (m_Decoparts.TargetDecoType)
            {
                case SportsSmallDeco1.DECOTYPE.TOBIBAKO:
                    RunAsyncAndBlockedResume(_RouteTobibako(m_Param));
                    break;
                case SportsSmallDeco1.DECOTYPE.GYMNASTICMAT:
                    RunAsyncAndBlockedResume(_RouteMat(m_Param));
                    break;
                case SportsSmallDeco1.DECOTYPE.SEVEN_DRARIVAN:
                    RunAsyncAndBlockedResume(_RouteSevenDrarivan(m_Param));
                    break;
                case SportsSmallDeco1.DECOTYPE.SREFRIGE_RATOR:
                    RunAsyncAndBlockedResume(_RouteRator(m_Param));
                    break;
                case SportsSmallDeco1.DECOTYPE.FLAGPOLE:
                    RunAsyncAndBlockedResume(_RouteFlagPole(m_Param));
                    break;
                case SportsSmallDeco1.DECOTYPE.PLATFORM:
                    RunAsyncAndBlockedResume(_RoutePlatForm(m_Param));
                    break;
            }
        }
        yield return null;
    }

    private System.Collections.IEnumerator _RouteFlagPole(SportsSmallDeco1.RoutineParam param_)
    {
        SportsSmallDeco1.RoutineParam m_Param = param_;
        SportsSmallDeco1 m_Decoparts = (SportsSmallDeco1)decoparts;
        // All route points are offsets from the decoration's local position.
        Vector3 entryPoint = decoparts.transform.localPosition + m_Param.entryPoint;
        Vector3 middlePoint = decoparts.transform.localPosition + m_Param.middlePoint;
        Vector3 actionPoint = decoparts.transform.localPosition + m_Param.actionPoint;
        GotoRunningLiner(entryPoint, false, true);
        animeManager.PlayLoop(CharaAnime.Wait, false);
        yield return new WaitForSeconds(m_Decoparts.waitTimeOnTop);
        SetLookDirection(middlePoint);
        GotoRunningLiner(middlePoint, false, true);
        yield return null;
        SetLookDirection(actionPoint);
        GotoRunningLiner(actionPoint, false, true);
        yield return null;
        playing = true;
        // Float Range returns a value between both bounds; with min 6 and max 12 it might give 9.
        // Each paint pause uses a third of it, and each FlagMove receives the whole.
        float totalTime = UnityEngine.Random.Range(m_Decoparts.minActionTime, m_Decoparts.maxActionTime);
        animeManager.PlayLoop(CharaAnime.Paint, false);
        WaitForSecondWithRequestingAbort(totalTime / 3f);
        RunAsyncAndBlockedResume(m_Decoparts.FlagMove(totalTime));
        yield return null;
        // FlagReverse is set between the two FlagMove runs. Only the second run passes a callback,
        // which calls FlagDisplayOnReset.
        m_Decoparts.FlagReverse = true;
        yield return null;
        animeManager.PlayLoop(CharaAnime.Paint, false);
        WaitForSecondWithRequestingAbort(totalTime / 3f);
        RunAsyncAndBlockedResume(m_Decoparts.FlagMove(totalTime, delegate
        {
            m_Decoparts.FlagDisplayOnReset();
        }));
        yield return null;
        playing = false;
        RunAsyncAndBlockedResume(_RandomAnimation());
        SetLookDirection(entryPoint);
        base.GotoWalkLiner(entryPoint);
        yield return null;
    }

    private System.Collections.IEnumerator _RoutePlatForm(SportsSmallDeco1.RoutineParam param_)
    {
        SportsSmallDeco1.RoutineParam m_Param = param_;
        SportsSmallDeco1 m_Decoparts = (SportsSmallDeco1)decoparts;
        Vector3 entryPoint = decoparts.transform.localPosition + m_Param.entryPoint;
        Vector3 middlePoint = decoparts.transform.localPosition + m_Param.middlePoint;
        Vector3 actionPoint = decoparts.transform.localPosition + m_Param.actionPoint;
        // The landing point is the decoration's own position shifted by -0.05 on z.
        Vector3 endPoint = decoparts.transform.localPosition + new Vector3(0f, 0f, -0.05f);
        GotoRunningLiner(entryPoint, false, true);
        animeManager.PlayLoop(CharaAnime.Wait, false);
        yield return new WaitForSeconds(m_Decoparts.waitTimeOnTop);
        SetLookDirection(middlePoint);
        GotoRunningLiner(middlePoint, false, true);
        yield return null;
        SetLookDirection(actionPoint);
        PlayJumpMotionAsync(actionPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
        yield return null;
        playing = true;
        float totalTime = UnityEngine.Random.Range(m_Decoparts.minActionTime, m_Decoparts.maxActionTime);
        float n_time = 0f;
        float actionTime = 0f;
        float interval = 0;
        // The performance type is picked once, so the same animation restarts for the whole action
        // time.
        int type = UnityEngine.Random.Range(0, 3);
        while (n_time < totalTime)
        {
            // actionTime is 0 at the start and after each reset, which is when the loop animation
            // is restarted. Its interval is ten animation lengths: a 0.8 s Sing gives 8 s, so a 20
            // s total restarts it at about 0, 8 and 16 s.
            if (actionTime == 0f)
            {
                switch (type)
                {
                    case 0:
                        interval = animeManager.GetAnimeLength(CharaAnime.Sing) * 10f;
                        animeManager.PlayLoop(CharaAnime.Sing, false);
                        break;
                    case 1:
                        interval = animeManager.GetAnimeLength(CharaAnime.DrumNoTool) * 10f;
                        animeManager.PlayLoop(CharaAnime.DrumNoTool, false);
                        break;
                    case 2:
                        interval = animeManager.GetAnimeLength(CharaAnime.Turn) * 10f;
                        animeManager.PlayLoop(CharaAnime.Turn, false);
                        break;
                }
            }
            n_time += Time.deltaTime;
            actionTime += Time.deltaTime;
            if (interval < actionTime)
            {
                actionTime = 0;
            }
            yield return null;
        }
        playing = false;
        RunAsyncAndBlockedResume(_RandomAnimation());
        SetLookDirection(endPoint);
        PlayJumpMotionAsync(endPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
        yield return null;
    }

    private System.Collections.IEnumerator _RouteTobibako(SportsSmallDeco1.RoutineParam param_)
    {
        SportsSmallDeco1.RoutineParam m_Param = param_;
        SportsSmallDeco1 m_Decoparts = (SportsSmallDeco1)decoparts;
        Vector3 entryPoint = decoparts.transform.localPosition + m_Param.entryPoint;
        Vector3 middlePoint = decoparts.transform.localPosition + m_Param.middlePoint;
        Vector3 actionPoint = decoparts.transform.localPosition + m_Param.actionPoint;
        Vector3 sitPoint = decoparts.transform.localPosition + m_Param.sitPoint;
        Vector3 endPoint = decoparts.transform.localPosition + Vector3.zero;
        // Read once before moving. When it is false, the character jumps to sitPoint and sits for
        // the action time instead, and later jumps down to middlePoint.
        bool canJumpTobibako = m_Decoparts.CanJumpTobibako();
        float totalTime = UnityEngine.Random.Range(m_Decoparts.minActionTime, m_Decoparts.maxActionTime);
        GotoRunningLiner(entryPoint, false, true);
        animeManager.PlayLoop(CharaAnime.Wait, false);
        yield return new WaitForSeconds(m_Decoparts.waitTimeOnTop * 2);
        SetLookDirection(actionPoint);
        if (canJumpTobibako)
        {
            PlayJumpMotionAsync(actionPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
            yield return null;
        }
        else
        {
            PlayJumpMotionAsync(sitPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
            yield return null;
            animeManager.Play(CharaAnime.Sitdown, null, false);
            {
                float t = 0f;
                {
                    float time = m_Param.actionTime;
                    // The sit-down and stand-up slides both last m_Param.actionTime. With an
                    // actionTime of 0 both loops are skipped and the character does not slide.
                    while (t < time)
                    {
                        t += Time.deltaTime;
                        SetPosition(Vector3.Lerp(GetPosition(), (sitPoint + m_Decoparts.sitOffset), t / time));
                        yield return null;
                    }
                }
            }
            animeManager.PlayLoop(CharaAnime.Sit, false);
            WaitForSecondWithRequestingAbort(totalTime);
            yield return null;
            animeManager.Play(CharaAnime.Situp, null, false);
            {
                float t = 0f;
                {
                    float time = m_Param.actionTime;
                    while (t < time)
                    {
                        t += Time.deltaTime;
                        SetPosition(Vector3.Lerp(GetPosition(), sitPoint, t / time));
                        yield return null;
                    }
                }
            }
            yield return null;
        }
        playing = false;
        if (!canJumpTobibako)
        {
            SetLookDirection(middlePoint);
            PlayJumpMotionAsync(middlePoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
            yield return null;
        }
        // Every branch leaves by walking to the decoration's own position.
        SetLookDirection(endPoint);
        base.GotoWalkLiner(endPoint);
        yield return null;
        RunAsyncAndBlockedResume(_RandomAnimation());
        yield return null;
    }

    private System.Collections.IEnumerator _RouteMat(SportsSmallDeco1.RoutineParam param_)
    {
        SportsSmallDeco1.RoutineParam m_Param = param_;
        SportsSmallDeco1 m_Decoparts = (SportsSmallDeco1)decoparts;
        Vector3 entryPoint = decoparts.transform.localPosition + m_Param.entryPoint;
        Vector3 middlePoint = decoparts.transform.localPosition + m_Param.middlePoint;
        Vector3 actionPoint = decoparts.transform.localPosition + m_Param.actionPoint;
        Vector3 exitPoint = decoparts.transform.localPosition + m_Param.exitPoint;
        Vector3 endPoint = decoparts.transform.localPosition + Vector3.zero;
        // Read once before moving. It decides between a tumble to the offset action point and a
        // sleep sequence there.
        bool canTumbleMat = m_Decoparts.CanTumbleMat();
        float totalTime = UnityEngine.Random.Range(m_Decoparts.minActionTime, m_Decoparts.maxActionTime);
        GotoRunningLiner(entryPoint, false, true);
        animeManager.PlayLoop(CharaAnime.Wait, false);
        yield return new WaitForSeconds(m_Decoparts.waitTimeOnTop * 2);
        GotoRunningLiner(middlePoint, false, true);
        animeManager.PlayLoop(CharaAnime.Run, false);
        yield return null;
        if (canTumbleMat)
        {
            animeManager.Play(CharaAnime.Tumble1, null, false);
            // The tumble faces LEFT|DOWN normally and DOWN when the decoration is turned.
            Character.DIRECTION tumbleDirection = ((!m_Decoparts.IsTurned()) ? (Character.DIRECTION.LEFT | Character.DIRECTION.DOWN) : Character.DIRECTION.DOWN);
            character.Direction = tumbleDirection;
            float t = 0f;
            float time = m_Param.actionTime;
            while (t < time)
            {
                t += Time.deltaTime;
                SetPosition(Vector3.Lerp(GetPosition(), (actionPoint + m_Decoparts.tumbleOffset), t / time));
                yield return null;
            }
            // After a tumble only a quarter of the random action time is spent, while the sleep
            // branch uses the full time.
            WaitForSecondWithRequestingAbort(totalTime / 4f);
            yield return null;
        }
        else
        {
            animeManager.Play(CharaAnime.SleepBegin, null, false);
            // Sleeps facing LEFT when the action point is not to the right of the entry point,
            // else RIGHT. With entry x 2 and action x 1 the result is LEFT.
            Character.DIRECTION sitDirection = ((!(entryPoint.x < actionPoint.x)) ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT);
            character.Direction = sitDirection;
            {
                float t2 = 0f;
                {
                    float time2 = m_Param.actionTime;
                    while (t2 < time2)
                    {
                        t2 += Time.deltaTime;
                        SetPosition(Vector3.Lerp(GetPosition(), (actionPoint + m_Decoparts.sleepStartOffset), t2 / time2));
                        yield return null;
                    }
                }
            }
            animeManager.PlayLoop(CharaAnime.Sleeping, false);
            WaitForSecondWithRequestingAbort(totalTime);
            yield return null;
            animeManager.Play(CharaAnime.SleepEnd, null, false);
            {
                float t2 = 0f;
                {
                    float time2 = m_Param.actionTime;
                    while (t2 < time2)
                    {
                        t2 += Time.deltaTime;
                        SetPosition(Vector3.Lerp(GetPosition(), actionPoint, t2 / time2));
                        yield return null;
                    }
                }
            }
            yield return null;
        }
        // Both branches then walk to exitPoint and on to the decoration's position.
        playing = false;
        SetLookDirection(exitPoint);
        base.GotoWalkLiner(exitPoint);
        yield return null;
        SetLookDirection(endPoint);
        base.GotoWalkLiner(endPoint);
        yield return null;
        RunAsyncAndBlockedResume(_RandomAnimation());
        yield return null;
    }

    private System.Collections.IEnumerator _RouteSevenDrarivan(SportsSmallDeco1.RoutineParam param_)
    {
        SportsSmallDeco1.RoutineParam m_Param = param_;
        SportsSmallDeco1 m_Decoparts = (SportsSmallDeco1)decoparts;
        Vector3 entryPoint = decoparts.transform.localPosition + m_Param.entryPoint;
        Vector3 middlePoint = decoparts.transform.localPosition + m_Param.middlePoint;
        Vector3 actionPoint = decoparts.transform.localPosition + m_Param.actionPoint;
        float totalTime = UnityEngine.Random.Range(m_Decoparts.minActionTime, m_Decoparts.maxActionTime);
        // Unlike the other routes, playing is set before the character walks in.
        playing = true;
        GotoRunningLiner(entryPoint, false, true);
        animeManager.PlayLoop(CharaAnime.Wait, false);
        yield return new WaitForSeconds(m_Decoparts.waitTimeOnTop * 2);
        SetLookDirection(middlePoint);
        GotoRunningLiner(middlePoint, false, true);
        yield return null;
        SetLookDirection(actionPoint);
        PlayJumpMotionAsync(actionPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
        yield return null;
        SetLookDirection(middlePoint);
        // Faces middlePoint while _WaitAction cycles random poses for totalTime.
        RunAsyncAndBlockedResume(_WaitAction(totalTime));
        yield return null;
        playing = false;
        SetLookDirection(middlePoint);
        PlayJumpMotionAsync(middlePoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
        yield return null;
        SetLookDirection(entryPoint);
        base.GotoWalkLiner(entryPoint);
        yield return null;
        RunAsyncAndBlockedResume(_RandomAnimation());
        yield return null;
    }

    private System.Collections.IEnumerator _RandomAnimation()
    {
        // Range(0, 4) gives 0 to 3. A result of 3 has no case, so no animation plays and only the
        // final frame is yielded.
        switch (UnityEngine.Random.Range(0, 4))
        {
            case 0:
                PlayAnimeAsync(CharaAnime.Glad, false);
                yield return null;
                break;
            case 1:
                PlayAnimeAsync(CharaAnime.FarmCare, false);
                yield return null;
                break;
            case 2:
                // This case chains two animations, Tumble then Surprise.
                PlayAnimeAsync(CharaAnime.Tumble, false);
                yield return null;
                PlayAnimeAsync(CharaAnime.Surprise, false);
                yield return null;
                break;
        }
        yield return null;
    }

    private System.Collections.IEnumerator _WaitAction(float pInterval)
    {
        float _playTime = pInterval;
        float _nowTime = 0f;
        float _actionTime = 0f;
        float _actionInterval = 0;
        // Unlike the platform loop, a new random pose is chosen each time the timer resets.
        // GladMute holds for two animation lengths and the others for four: a 1.5 s SigPose holds
        // for 6 s.
        while (_nowTime < _playTime)
        {
            if (_actionTime == 0f)
            {
                switch (UnityEngine.Random.Range(0, 4))
                {
                    case 0:
                        _actionInterval = animeManager.GetAnimeLength(CharaAnime.GladMute) * 2f;
                        animeManager.PlayLoop(CharaAnime.GladMute, false);
                        break;
                    case 1:
                        _actionInterval = animeManager.GetAnimeLength(CharaAnime.SigPose) * 4f;
                        animeManager.PlayLoop(CharaAnime.SigPose, false);
                        break;
                    case 2:
                        _actionInterval = animeManager.GetAnimeLength(CharaAnime.FishingSuccess) * 4f;
                        animeManager.PlayLoop(CharaAnime.FishingSuccess, false);
                        break;
                    case 3:
                        _actionInterval = animeManager.GetAnimeLength(CharaAnime.Dance) * 4f;
                        animeManager.PlayLoop(CharaAnime.Dance, false);
                        break;
                }
            }
            _nowTime += Time.deltaTime;
            _actionTime += Time.deltaTime;
            if (_actionInterval < _actionTime)
            {
                _actionTime = 0;
            }
            yield return null;
        }
        yield return null;
    }

    private System.Collections.IEnumerator _RouteRator(SportsSmallDeco1.RoutineParam param_)
    {
        SportsSmallDeco1.RoutineParam m_Param = param_;
        SportsSmallDeco1 m_Decoparts = (SportsSmallDeco1)decoparts;
        Vector3 entryPoint = decoparts.transform.localPosition + m_Param.entryPoint;
        Vector3 middlePoint = decoparts.transform.localPosition + m_Param.middlePoint;
        Vector3 actionPoint = decoparts.transform.localPosition + m_Param.actionPoint;
        GotoRunningLiner(entryPoint, false, true);
        animeManager.PlayLoop(CharaAnime.Wait, false);
        yield return new WaitForSeconds(m_Decoparts.waitTimeOnTop);
        SetLookDirection(middlePoint);
        GotoRunningLiner(middlePoint, false, true);
        yield return null;
        // The door is opened at middlePoint before walking to the action point, and closed again
        // at middlePoint on the way back.
        m_Decoparts.OpenDoor();
        yield return null;
        SetLookDirection(actionPoint);
        base.GotoWalkLiner(actionPoint);
        yield return null;
        playing = true;
        float totalTime = UnityEngine.Random.Range(m_Decoparts.minActionTime, m_Decoparts.maxActionTime);
        // Mode 0 paints for the whole time. Mode 1 calls SetBack and alternates poses until the
        // time runs out or an abort is requested.
        int getType = UnityEngine.Random.Range(0, 2);
        character.Direction = (((!m_Decoparts.IsTurned()) ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT));
        if (getType == 0)
        {
            animeManager.PlayLoop(CharaAnime.Paint, false);
            WaitForSecondWithRequestingAbort(totalTime);
            yield return null;
        }
        else if (getType == 1)
        {
            float nowTime = 0f;
            float actionTime = 0f;
            float actionInterval = 0f;
            character.SetBack();
            while (nowTime < totalTime && !RequestingAbort())
            {
                if (actionTime == 0f)
                {
                    switch (UnityEngine.Random.Range(0, 2))
                    {
                        case 0:
                            // HalfSitting holds for ten animation lengths. The other pose plays
                            // GladMute2 for three lengths of GladMute.
                            actionInterval = animeManager.GetAnimeLength(CharaAnime.HalfSitting) * 10f;
                            animeManager.PlayLoop(CharaAnime.HalfSitting, false);
                            break;
                        case 1:
                            actionInterval = animeManager.GetAnimeLength(CharaAnime.GladMute) * 3f;
                            animeManager.PlayLoop(CharaAnime.GladMute2, false);
                            break;
                    }
                }
                nowTime += Time.deltaTime;
                actionTime += Time.deltaTime;
                if (actionInterval < actionTime)
                {
                    actionTime = 0;
                }
                yield return null;
            }
            animeManager.Play(CharaAnime.Wait, null, false);
            yield return null;
        }
        playing = false;
        SetLookDirection(middlePoint);
        animeManager.Play(CharaAnime.Wait, null, false);
        // The character stands for half a second before walking back.
        yield return new WaitForSeconds(0.5f);
        SetLookDirection(middlePoint);
        base.GotoWalkLiner(middlePoint);
        yield return null;
        m_Decoparts.CloseDoor();
        yield return null;
        // Two frames pass after CloseDoor before the closing animation.
        yield return null;
        RunAsyncAndBlockedResume(_RandomAnimation());
        SetLookDirection(entryPoint);
        base.GotoWalkLiner(entryPoint);
        // Stamps the character's last decoration use with the game's current time; of these routes
        // only this one does so.
        character.LastUseDecopartsTime = GameController.GetNowTime();
        yield return null;
    }
}
