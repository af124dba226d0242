/*
 * Drives a character through a drum-bath deco part as a coroutine state. DecopartsRoutine casts
 * the parameter, caches the part's component and picks the IN or OUT routine from its action type.
 * Each routine runs the character to the entry point and faces it according to the part's turned
 * flag. It then switches the part's particle effects on around a random 10 to 20 second wait, and
 * the character ends back at the entry point. OnFinished restores the shadow and reports the use
 * through Finish. OnDecopartsMoving resets the part's scale and rotation before handing over to
 * the base moving routine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


// Character state DecoPart HotSpring16DrumBath
public class CharacterState_Decoparts_HotSpring16DrumBath : CharacterState_DecopartsBase
{
    HotSpring16DrumBath m_Decoparts;
    HotSpring16DrumBath.RoutineParam routineParam;
    HotSpring16DrumBath.RouteParam routeParam;
    HotSpring16DrumBath.ActionType actionType = HotSpring16DrumBath.ActionType.NUM;

    public CharacterState_Decoparts_HotSpring16DrumBath(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_HotSpring16DrumBath)
    {
    }

    /// <summary>
    /// Restores the shadow first, then reports the use only when both the part and routineParam
    /// exist; routineParam is set only in DecopartsRoutine, so a state finished before that routine
    /// ran skips Finish.
    /// </summary>
    public override void OnFinished()
    {
        // 影を元に戻す
        RestoreShadow();

        // 取得開始時に「n回目で使用した」扱いになる
        if (decoparts != null && routineParam != null)
        {
            ((HotSpring16DrumBath)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
        }

        base.OnFinished();
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        // 影を元に戻す
        RestoreShadow();

        // The scale and rotation reset runs before the base moving routine is started below, so
        // the base routine sees an identity scale and rotation.
        if (decoparts != null)
        {
            // スケールを戻す
            decoparts.transform.localScale = Vector3.one;

            // 回転量をリセット
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }

        RunAsyncAndBlockedResume(base.OnDecopartsMoving());

        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        // The cast throws InvalidCastException for any other parameter type; the stored field is
        // read again by OnFinished and by OutRoutine's IsActive check.
        routineParam = (HotSpring16DrumBath.RoutineParam)param_;
        m_Decoparts = decoparts.GetComponent<HotSpring16DrumBath>();

        // Action types other than IN and OUT match no case, so the routine ends without moving the
        // character.
        switch (routineParam.actionType)
        {
            case HotSpring16DrumBath.ActionType.IN:
                RunAsyncAndBlockedResume(InRoutine(routineParam, resumed));
                yield return null;

                break;

            case HotSpring16DrumBath.ActionType.OUT:
                RunAsyncAndBlockedResume(OutRoutine(routineParam, resumed));
                yield return null;

                break;
        }
    }

    IEnumerator InRoutine(HotSpring16DrumBath.RoutineParam param, bool resumed)
    {
        GotoRunningLiner(param.entryPoint, true);
        yield return null;

        // Facing follows the part's turned flag: BackRight when not turned, Back when turned.
        if (!decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.BackRight;
        }
        else
        {
            character.Direction = Character.DIRECTION.Back;
        }

        m_Decoparts.StartSplashParticle();

        // 道中「ドラム缶ごしに」
        PlayJumpMotionAsync(TransformPoint(param.param.path[0]));
        yield return null;

        m_Decoparts.SetSteamParticle(true);

        animeManager.PlayLoop(CharaAnime.Wait);
        yield return null;

        // After landing in the drum the facing flips to the side view: Left when not turned, Right
        // when turned.
        if (!decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }

        // Random.Range with floats includes both ends, so the soak lasts 10 to 20 seconds, counted
        // down by frame time.
        float time = UnityEngine.Random.Range(10.0f, 20.0f);
        while (time > 0.0f)
        {
            time -= Time.deltaTime;
            yield return null;
        }

        // 道中「ドラム缶を出て」
        PlayJumpMotionAsync(param.entryPoint);
        yield return null;

        // Steam is switched off only after the jump back to the entry point has been yielded.
        m_Decoparts.SetSteamParticle(false);

        yield return null;
    }

    IEnumerator OutRoutine(HotSpring16DrumBath.RoutineParam param, bool resumed)
    {
        GotoRunningLiner(param.entryPoint, true);
        yield return null;

        if (!decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.BackRight;
        }
        else
        {
            character.Direction = Character.DIRECTION.Back;
        }

        // ドラム缶を出る「いや~」
        animeManager.PlayLoop(CharaAnime.StarCake_Low_Back_02);
        yield return null;

        m_Decoparts.SetSmokeParticle(true);

        float time = UnityEngine.Random.Range(10.0f, 20.0f);
        // The wait also ends early at the first frame where IsActive returns false for
        // routineParam.index; for example, with 15 seconds drawn and IsActive turning false after
        // 4 seconds, the loop stops at about 4 seconds.
        while (time > 0.0f && m_Decoparts.IsActive(routineParam.index))
        {
            time -= Time.deltaTime;
            yield return null;
        }

        // Smoke is switched off whichever condition ended the wait.
        m_Decoparts.SetSmokeParticle(false);

        // ここまで
        GotoRunningLiner(param.entryPoint, true);
        yield return null;
    }
}
