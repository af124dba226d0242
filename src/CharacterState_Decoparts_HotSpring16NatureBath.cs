/*
 * Drives a character through a nature-bath deco part with two behaviours. BATH_LEFT and BATH_RIGHT
 * both run BathRoutine with a boolean that mirrors every facing. That routine sets the part's leaf
 * flag, makes a ripple, jumps in, sits for 10 to 20 seconds, then jumps back out and clears the
 * flag. STAND runs StandRoutine, which jumps onto path[1], idles for 5 to 10 seconds with
 * occasional random dances, and jumps back to path[0]. OnFinished restores the shadow and reports
 * the use, and OnDecopartsMoving resets the part's transform before the base moving routine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


// Character state DecoPart HotSpring16NatureBath
public class CharacterState_Decoparts_HotSpring16NatureBath : CharacterState_DecopartsBase
{
    HotSpring16NatureBath m_Decoparts;
    HotSpring16NatureBath.RoutineParam routineParam;
    HotSpring16NatureBath.RouteParam routeParam;
    HotSpring16NatureBath.ActionType actionType = HotSpring16NatureBath.ActionType.NUM;

    public CharacterState_Decoparts_HotSpring16NatureBath(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_HotSpring16NatureBath)
    {
    }

    /// <summary>
    /// Restores the shadow, then calls Finish only when both the part and routineParam exist;
    /// routineParam is set in DecopartsRoutine.
    /// </summary>
    public override void OnFinished()
    {
        // 影を元に戻す
        RestoreShadow();

        // 取得開始時に「n回目で使用した」扱いになる
        if (decoparts != null && routineParam != null)
        {
            ((HotSpring16NatureBath)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
        }

        base.OnFinished();
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        // 影を元に戻す
        RestoreShadow();

        // The part's scale and rotation are reset before the base moving routine is handed over.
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
        // The cast throws InvalidCastException for any other parameter type.
        routineParam = (HotSpring16NatureBath.RoutineParam)param_;
        m_Decoparts = decoparts.GetComponent<HotSpring16NatureBath>();

        // The bath cases pass a fixed boolean in place of the resume flag: true for BATH_LEFT and
        // false for BATH_RIGHT. STAND receives the real flag but does not use it.
        switch (routineParam.actionType)
        {
            case HotSpring16NatureBath.ActionType.BATH_LEFT:
                RunAsyncAndBlockedResume(BathRoutine(routineParam, true));
                yield return null;

                break;

            case HotSpring16NatureBath.ActionType.BATH_RIGHT:
                RunAsyncAndBlockedResume(BathRoutine(routineParam, false));
                yield return null;

                break;

            case HotSpring16NatureBath.ActionType.STAND:
                RunAsyncAndBlockedResume(StandRoutine(routineParam, resumed));
                yield return null;

                break;
        }
    }

    IEnumerator BathRoutine(HotSpring16NatureBath.RoutineParam param, bool resumed)
    {
        GotoRunningLiner(param.entryPoint, true);
        yield return null;

        GotoRunningLinerNoNormalize(TransformPoint(param.param.path[0]), true);
        yield return null;

        if (resumed)
        {
            // BATH_LEFT on a part that is not turned faces Back and on a turned part faces
            // BackRight; BATH_RIGHT swaps them.
            if (!decoparts.IsTurned())
            {
                character.Direction = Character.DIRECTION.Back;
            }
            else
            {
                character.Direction = Character.DIRECTION.BackRight;
            }
        }
        else
        {
            if (decoparts.IsTurned())
            {
                character.Direction = Character.DIRECTION.Back;
            }
            else
            {
                character.Direction = Character.DIRECTION.BackRight;
            }
        }

        // 葉フラグON
        m_Decoparts.SetLeafFlag(true);
        // 波紋を呼び出す
        m_Decoparts.CreateRipple(TransformPoint(param.param.path[1]));

        // The ripple is made at path[1] before the jump to that same point is started.
        PlayJumpMotionAsync(TransformPoint(param.param.path[1]));
        HideShadow();
        yield return null;

        // 配置位置の前まで移動
        PlayAnimeAndMoveAsync(CharaAnime.Sitdown, TransformPoint(param.param.path[2]), -1.0f);
        HideShadow();
        yield return null;

        animeManager.PlayLoop(CharaAnime.Sit);

        // The seated facing follows the same mirroring: BATH_LEFT when not turned faces Left,
        // while BATH_RIGHT when not turned faces Right.
        if (resumed)
        {
            if (!decoparts.IsTurned())
            {
                character.Direction = Character.DIRECTION.Left;
            }
            else
            {
                character.Direction = Character.DIRECTION.Right;
            }
        }
        else
        {
            if (decoparts.IsTurned())
            {
                character.Direction = Character.DIRECTION.Left;
            }
            else
            {
                character.Direction = Character.DIRECTION.Right;
            }
        }

        // The bath wait lasts 10 to 20 seconds of frame time.
        float time = UnityEngine.Random.Range(10.0f, 20.0f);
        while (time > 0.0f)
        {
            time -= Time.deltaTime;
            yield return null;
        }

        // 椅子を離れる
        PlayAnimeAndMoveAsync(CharaAnime.Situp, TransformPoint(param.param.path[1]), -1.0f);
        HideShadow();
        yield return null;

        if (resumed)
        {
            // The leaving facing is the reverse of the seated one for each variant.
            if (decoparts.IsTurned())
            {
                character.Direction = Character.DIRECTION.Left;
            }
            else
            {
                character.Direction = Character.DIRECTION.Right;
            }
        }
        else
        {
            if (!decoparts.IsTurned())
            {
                character.Direction = Character.DIRECTION.Left;
            }
            else
            {
                character.Direction = Character.DIRECTION.Right;
            }
        }

        PlayJumpMotionAsync(TransformPoint(param.param.path[0]));
        HideShadow();
        yield return null;

        // 葉フラグOFF
        m_Decoparts.SetLeafFlag(false);

        // The shadow comes back only when the routine reaches its end.
        RestoreShadow();
    }

    IEnumerator StandRoutine(HotSpring16NatureBath.RoutineParam param, bool resumed)
    {
        GotoRunningLiner(param.entryPoint, true);
        yield return null;

        GotoRunningLinerNoNormalize(TransformPoint(param.param.path[0]), true);
        yield return null;

        if (!decoparts.IsTurned())
        {
            // StandRoutine ignores its resumed argument, so facing depends only on the turned
            // flag: Back when not turned, BackRight when turned.
            character.Direction = Character.DIRECTION.Back;
        }
        else
        {
            character.Direction = Character.DIRECTION.BackRight;
        }

        // 道中「ヘヘーン」
        PlayJumpMotionAsync(TransformPoint(param.param.path[1]));
        yield return null;

        if (!decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }

        // The integer-free float range gives an idle time of 5 to 10 seconds.
        float time = UnityEngine.Random.Range(5.0f, 10.0f);
        // 待機
        animeManager.PlayLoop(CharaAnime.Wait);
        while (time > 0.0f)
        {
            time -= Time.deltaTime;

            // 時々腰振りしたりぷーいしたりする
            int rand = UnityEngine.Random.Range(0, 100);
            if (rand <= 1)
            {
                PlayAnimeAsync(CharaAnime.HipDance);
                // Each dance pass subtracts one frame's deltaTime but yields twice, so the extra
                // yield is not counted against the idle time.
                yield return null;
                animeManager.PlayLoop(CharaAnime.Wait);
            }
            else if (rand <= 2)
            {
                PlayAnimeAsync(CharaAnime.Glad, 3);
                yield return null;
                animeManager.PlayLoop(CharaAnime.Wait);
            }

            yield return null;
        }

        // The exit facing is reversed from the idle facing: Right when not turned, Left when
        // turned.
        if (decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }

        PlayJumpMotionAsync(TransformPoint(param.param.path[0]));
        yield return null;
    }
}
