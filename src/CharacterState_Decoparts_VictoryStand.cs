/*
 * Drives one character through a victory-stand decoration, either as a performer on the stand or
 * as an audience member. DecopartsRoutine registers the character with the stand and walks it in.
 * It then sends performers through _Wait and _PlayerRoutine, and audience members through
 * _AudienceRoutine. The performer reaches every audience state through GetAudience and sets its
 * playAnime flag to release each cheer and its quit flag to end them. OnFinished undoes the toss
 * tilt and the hidden shadow, and releases the character from the stand.
 */
using UnityEngine;

public class CharacterState_Decoparts_VictoryStand : CharacterState_DecopartsBase
{
    /// <summary>
    /// Caps both the toss loop in _TossedAction and the cheer loop in _AudienceRoutine, so each of
    /// the three tosses raises one playAnime signal that one cheer consumes.
    /// </summary>
    private const int MAX_TOSS_COUNT = 3;

    private VictoryStand VicStand;
    private VictoryStand.RoutineParam param;
    private bool abort;
    /// <summary>
    /// Set on audience instances by the First performer's _ForceToQuitAudience. Every wait and
    /// cheer loop in _AudienceRoutine checks it and falls through to the walk back.
    /// </summary>
    private bool quit;
    /// <summary>
    /// Written by another instance's _HaltAudienceWaiting and cleared here after each wait. A
    /// signal that arrives mid-cheer stays set and releases the next wait at once.
    /// </summary>
    private bool playAnime;
    private const float MAX_TOSS_TIME = 2f;
    /// <summary>
    /// Set only after the First performer has run _TossedAction; _PlayerRoutine then adds a jump
    /// back to landingPoint and a Glad animation.
    /// </summary>
    private bool TossHasDone;

    public CharacterState_Decoparts_VictoryStand(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_VictoryStand)
    {
    }

    /// <summary>
    /// Runs however the routine ends. It resets any tilt left by _TossedAction and turns the shadow
    /// back on. It releases and finishes the stand only if DecopartsRoutine got far enough to set
    /// both VicStand and param.
    /// </summary>
    public override void OnFinished()
    {
        base.OnFinished();

        if (character != null)
        {
            character.transform.rotation = Quaternion.Euler(Vector3.zero);
        }

        animeManager.SetActiveShadow(true);

        if (VicStand != null && param != null)
        {
            VicStand.Release(this, param);
            VicStand.Finish(param);
        }
    }

    protected override System.Collections.IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();
        SetRotate(0f);

        return base.OnDecopartsMoving();
    }

    /// <summary>
    /// Marks this performer with isGetReady, then polls until everyone is ready, an abort is
    /// requested, or maxWaitTime runs out. actionTimer starts at 0, so the first frame drops it
    /// below zero and triggers an action at once; after that one fires every waitActionInterval
    /// seconds.
    /// </summary>
    private System.Collections.IEnumerator _Wait()
    {
        animeManager.PlayLoop(CharaAnime.Wait);

        VicStand.isGetReady(param, true);

        float actionTimer = 0f;
        float limit = VicStand.maxWaitTime;

        while (!VicStand.IsAllGetReadyAction() && !RequestingAbort() && (limit > 0f))
        {
            float dt = Time.deltaTime;
            actionTimer -= dt;
            limit -= dt;

            if (actionTimer < 0f)
            {
                // While no character is heading to the stand, GotoFreeCatToDecoparts is called.
                // Otherwise the limit shrinks by half the timer overshoot, e.g. actionTimer -0.02
                // takes 0.01 s off the limit.
                if (decoparts.GetGotoDecopartsChara() == 0)
                {
                    character.GotoFreeCatToDecoparts(objManager, false, 4);
                }
                else
                {
                    limit += (actionTimer * 0.5f);
                }

                Character.DIRECTION beforeDirection = character.Direction;

                character.SetLeftOrRight(Random.Range(0, 2) == 0);
                character.SetFrontOrBack(Random.Range(0, 2) == 0);
                actionTimer = VicStand.waitActionInterval;

                if (character.Direction != beforeDirection)
                {
                    animeManager.UpdateImage();
                }
            }

            yield return null;
        }

        // Reached on timeout or abort without everyone ready; _PlayerRoutine checks the same
        // condition and then takes its fallback branch.
        if (!VicStand.IsAllGetReadyAction())
        {
            PlayAnimeAsync(CharaAnime.Heartbroken, 3, false);
            yield return null;
        }
    }

    /// <summary>
    /// Audience version of _Wait: it sets no ready flag and recruits no one. Facing changes every
    /// three intervals, e.g. waitActionInterval 2 gives a turn every 6 s.
    /// </summary>
    private System.Collections.IEnumerator _WaitForOthers()
    {
        animeManager.PlayLoop(CharaAnime.Wait);

        float actionTimer = 0f;
        float limit = VicStand.maxWaitTime;

        while (!VicStand.IsAllGetReadyAction() && !RequestingAbort() && (limit > 0f))
        {
            float dt = Time.deltaTime;
            limit -= dt;
            actionTimer -= dt;

            if (actionTimer < 0f)
            {
                Character.DIRECTION beforeDirection = character.Direction;

                character.SetLeftOrRight(Random.Range(0, 2) == 0);
                character.SetFrontOrBack(Random.Range(0, 2) == 0);
                actionTimer = (VicStand.waitActionInterval * 3);

                if (character.Direction != beforeDirection)
                {
                    animeManager.UpdateImage();
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Keeps z at least 0.1 below the stand's z minus EdgeLength. Example: stand z 5 and EdgeLength
    /// 1 give minZ 4, so z 4.5 becomes 3.9 while z 3 is left alone.
    /// </summary>
    private void _RevisionZ()
    {
        Vector3 position = GetPosition();
        float minZ = decoparts.transform.localPosition.z - objManager.EdgeLength();

        if (position.z > minZ)
        {
            position.z = minZ - 0.1f;
            SetPosition(position);
        }
    }

    protected override System.Collections.IEnumerator DecopartsRoutine(object _param, bool resumed)
    {
        // Stored first so that OnFinished can release the stand if the routine stops early.
        param = (VictoryStand.RoutineParam)_param;
        VicStand = (VictoryStand)decoparts;
        playing = true;
        VicStand.Assign(this, param);

        _RevisionZ();

        if(param.type != VictoryStand.ActionType.Audience)
        {
            Vector3[] route = VicStand.getRoute(param);

            for (int i = 0; i < route.Length; ++i)
            {
                KeepGotoNoNormalize(route[i]);
                yield return null;
            }
        }
        

        KeepGotoNoNormalize(param.actionPoint);
        yield return null;

        if (param.type == VictoryStand.ActionType.Audience)
        {
            RunAsyncAndBlockedResume(_AudienceRoutine());
            yield return null;
        }
        else
        {            
            // keep走ったばかりだが、いったんwait
            RunAsyncAndBlockedResume(_Wait());
            yield return null;

            RunAsyncAndBlockedResume(_PlayerRoutine());
            yield return null;
        }
    }

    /// <summary>
    /// Waits for others unless a signal has already arrived, faces getFirstPersonPosition and waits
    /// for the first signal. With enough audience it then cheers up to MAX_TOSS_COUNT times, one
    /// cheer per signal. If not everyone is ready, or quit is already set, it plays Heartbroken2
    /// instead. Every path ends by walking back to landingPoint and releasing the stand.
    /// </summary>
    private System.Collections.IEnumerator _AudienceRoutine()
    {
        if (!playAnime && !RequestingAbort() && !quit)
        {
            RunAsyncAndBlockedResume(_WaitForOthers());
            yield return null;
        }

        if (VicStand.IsAllGetReadyAction() && !quit)
        {
            SetLookDirection(VicStand.getFirstPersonPosition());

            while (!playAnime && !RequestingAbort() && !quit)
            {
                yield return null;
            }

            playAnime = false;

            //拍手に参加
            if (VicStand.IsSufficientAudienceNum() && !quit)
            {
                float t = 0f;
                int count = 0;

                while (count < MAX_TOSS_COUNT && !RequestingAbort() && !quit)
                {
                    while (!playAnime && !RequestingAbort() && !quit)
                    {
                        yield return null;
                    }

                    playAnime = false;

                    PlayAnimeAsync(CharaAnime.Jump1);
                    yield return null;

                    if (quit)
                    {
                        break;
                    }

                    t = 0f;
                    animeManager.PlayLoop(CharaAnime.KeepSwingUpArms);
                    // The 1.6 s of raised arms plus the later 0.4 s pause total 2 s, equal to
                    // MAX_TOSS_TIME. Jump1 and SwingDownArms, whose lengths also pace each toss,
                    // keep every cheer in step with the tossed performer.
                    while (t < 1.6f && !quit) { t += Time.deltaTime; yield return null; }

                    PlayAnimeAsync(CharaAnime.SwingDownArms);
                    yield return null;

                    if (quit)
                    {
                        break;
                    }

                    animeManager.Play(CharaAnime.Wait);

                    t = 0f;
                    while (t < 0.4f && !quit) { t += Time.deltaTime; yield return null; }

                    ++count;

                    if (quit)
                    {
                        break;
                    }
                }
            }
        }
        else
        {
            PlayAnimeAsync(CharaAnime.Heartbroken2, false);
            yield return null;
        }

        _RevisionZ();

        // 定位置まで戻る
        GotoWalkLinerNoNormalize(param.landingPoint, null, 1f);

        VicStand.Release(this, param);
        playing = false;
        yield return null;
    }

    /// <summary>
    /// Sets playAnime on every non-null audience state. It is called once after the First
    /// performer's display and once at the start of each toss.
    /// </summary>
    private void _HaltAudienceWaiting()
    {
        CharacterState_Decoparts_VictoryStand[] audience = VicStand.GetAudience();

        foreach (CharacterState_Decoparts_VictoryStand rState in audience)
        {
            if (rState != null)
            {
                // 特技開始
                rState.playAnime = true;
            }
        }
    }
     
    private void _ForceToQuitAudience()
    {
        CharacterState_Decoparts_VictoryStand[] audience = VicStand.GetAudience();
        foreach (CharacterState_Decoparts_VictoryStand rState in audience)
        {
            if (rState != null)
            {
                // 強制終了
                rState.quit = true;
            }
        }
    }

    /// <summary>
    /// If everyone is ready and no abort is pending, the performer jumps to landingPoint, runs
    /// _MainAction and finally jumps to getEndPosition(characterIndex). Otherwise it goes straight
    /// to that end position. Release and playing = false come before the final moves in both
    /// branches.
    /// </summary>
    private System.Collections.IEnumerator _PlayerRoutine()
    {
        if (!RequestingAbort() && VicStand.IsAllGetReadyAction())
        {
            SetLookDirection(param.landingPoint);
            PlayJumpMotionAsync(param.landingPoint);
            yield return null;

            RunAsyncAndBlockedResume(_MainAction(param.type));
            yield return null;

            VicStand.Release(this, param);
            playing = false;
            _RevisionZ();

            character.LastUseDecopartsTime = GameController.GetNowTime();

            //着地時点を向く
            SetLookDirection(param.entryPoint);

            // After a toss, the First performer jumps back to landingPoint, faces the same side as
            // after its Turn, and plays Glad.
            if (param.type ==VictoryStand.ActionType.First && TossHasDone)
            {
                SetLookDirection(param.landingPoint);
                PlayJumpMotionAsync(param.landingPoint, 10.8f, 2.6f);
                yield return null;

                character.Direction = decoparts.IsTurned() ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT;
                PlayAnimeAsync(CharaAnime.Glad, false);
                yield return null;
            }

            

            Vector3 EndPos = VicStand.getEndPosition(param.characterIndex);
            SetLookDirection(EndPos);

            PlayJumpMotionAsync(EndPos, 10.8f, 2.6f);
            yield return null;
        }
        else
        {
            VicStand.Release(this, param);
            playing = false;
            _RevisionZ();

            character.LastUseDecopartsTime = GameController.GetNowTime();
            GotoRunningOrWalkNoNormalizeIfAbort(VicStand.getEndPosition(param.characterIndex));
            yield return null;
        }
    }

    private System.Collections.IEnumerator _MainAction(VictoryStand.ActionType type) 
    {
        int probability = VicStand.ProbabilityGetAngry;
        // Random.Range(0, 100) gives an int from 0 to 99, so ProbabilityAllSleeping 30 makes
        // AllSleep true for rolls 0..29, a 30% chance.
        bool AllSleep = VicStand.ProbabilityAllSleeping <= Random.Range(0, 100) ? false : true;

        if (type == VictoryStand.ActionType.First)
        {
            if (AllSleep)
            {
                RunAsyncAndBlockedResume(_Sleeping());
                yield return null;

                _HaltAudienceWaiting();
            }
            else
            {
                // Drums twice, flipping direction between the two, then turns and settles facing
                // the other way for a 0.3 s pause.
                PlayAnimeAsync(CharaAnime.DrumNoTool, 3, false);
                yield return null;

                character.Direction = decoparts.IsTurned() ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT;
                PlayAnimeAsync(CharaAnime.DrumNoTool, 3, false);
                yield return null;

                PlayAnimeAsync(CharaAnime.Turn, false);
                yield return null;

                character.Direction = decoparts.IsTurned() ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT;
                PlayAnimeAsync(CharaAnime.FishingSuccessWait, false);

                for (float t = 0f; t < 0.3f; t += Time.deltaTime)
                {
                    yield return null;
                }
                //拍手に参加がいたら
                if (VicStand.IsSufficientAudienceNum())
                {
                    _HaltAudienceWaiting();
                    Vector3 centerPosition = VicStand.getTossPosition();

                    SetLookDirection(centerPosition);
                    PlayJumpMotionAsync(centerPosition);
                    yield return null;

                    RunAsyncAndBlockedResume(_TossedAction());
                    yield return null;

                    TossHasDone = true;
                }
                else
                {
                    _HaltAudienceWaiting();
                }
            }

            // Every First action ends here, so audience members skip any remaining cheers and walk
            // back.
            _ForceToQuitAudience();
        }
        else if (type == VictoryStand.ActionType.Second)
        {
            //全員が寝てたら
            if (AllSleep)
            {
                RunAsyncAndBlockedResume(_Sleeping());
                yield return null;
            }
            else if (probability < Random.Range(0, 100))
            {
                //50%でおもちゃ遊び
                if (50 < Random.Range(1, 100))
                {
                    PlayAnimeAsync(CharaAnime.FarmCare, false);
                    yield return null;
                }
                else
                {
                    const int Max_Count = 3;
                    int count = 0;
                    while (count < Max_Count)
                    {
                        PlayAnimeAsync(CharaAnime.Glad, false);

                        yield return null;
                        ++count;
                    }
                }
            }
            else
            {
                PlayAnimeAsync(CharaAnime.Angry, false);
                yield return null;
            }
        }
        else if (type == VictoryStand.ActionType.Third)
        {
            if (!AllSleep)
            {
                PlayAngryOrHeartBrokenAnimeAsync();
                yield return null;
            }
            else
            {
                RunAsyncAndBlockedResume(_Sleeping());
                yield return null;
            }
        }
    }

    private System.Collections.IEnumerator _Sleeping()
    {
        animeManager.Play(CharaAnime.SleepBegin);
        yield return null;        
        animeManager.PlayLoop(CharaAnime.Sleeping);
        yield return null;

        // The sleep length is a random float between minSleepTime and maxSleepTime.
        WaitForSecondWithRequestingAbort(Random.Range(VicStand.minSleepTime, VicStand.maxSleepTime));
        yield return null;
        
        animeManager.Play(CharaAnime.Situp);
        yield return null;
    }

    /// <summary>
    /// Tilts the character 75° or 110° about z, depending on the stand's orientation, and shifts it
    /// by a fixed offset. It then repeats MAX_TOSS_COUNT times: signal the audience, wait one Jump1
    /// length, rise and fall for MAX_TOSS_TIME, and wait one SwingDownArms length.
    /// </summary>
    private System.Collections.IEnumerator _TossedAction()
    {        
        Vector3 calibratePosition;

        if (!VicStand.IsTurned())
        {
            character.transform.rotation = Quaternion.Euler(0f, 0f, 75f);
            calibratePosition = new Vector3(1.3f, 0.6f, -0.012f);
        }
        else
        {
            character.transform.rotation = Quaternion.Euler(0f, 0f, 110f);
            calibratePosition = new Vector3(1.08f, 1.15f, -0.012f);
        }

        Vector3 basePosition = character.transform.position;
        Vector3 height = Vector3.zero;
        character.transform.position = basePosition + height + calibratePosition;

        animeManager.PlayLoop(CharaAnime.Jump2);
        animeManager.SetActiveShadow(false);
        float t = 0f;
        for (int count = 0; count < MAX_TOSS_COUNT; ++count)
        {
            _HaltAudienceWaiting();
            t = 0f;
            float animeTime = animeManager.GetAnimeLength(CharaAnime.Jump1);
            while (t < animeTime)
            {
                t += Time.deltaTime;
                yield return null;
            }

            t = 0f;

            while (t < MAX_TOSS_TIME)
            {
                // With a = 1 and q = 2.5 the character peaks 2.5 units up at t = 1 s, the midpoint
                // of the arc, and is back at 0 at both ends.
                height.y = calcHeight(1f, 2.5f, Mathf.Clamp01(t / MAX_TOSS_TIME));
                character.transform.position = basePosition + height + calibratePosition;

                t += Time.deltaTime;
                yield return null;
            }

            t = 0f;
            animeTime = animeManager.GetAnimeLength(CharaAnime.SwingDownArms);

            while (t < animeTime)
            {
                t += Time.deltaTime;
                yield return null;
            }
        }

        character.transform.rotation = Quaternion.Euler(Vector3.zero);
        character.transform.position = basePosition;
        animeManager.SetActiveShadow(true);
    }

    /// <summary>
    /// Parabola over t in 0..1 that is 0 at both ends and q at t = 0.5. Example with a = 1, q =
    /// 2.5: top ≈ 1.58, and t = 0 gives -1.58² + 2.5 = 0. A non-positive a or q returns 0, which
    /// also keeps the square root defined.
    /// </summary>
    private float calcHeight(float a, float q, float t)
    {
        if (a <= 0 || q <= 0)
        {
            return 0;
        }

        float top = Mathf.Sqrt(q / a);
        float x = 2 * top * t;
        float y = -a * Mathf.Pow((x - top), 2) + q;

        return y;
    }
}
