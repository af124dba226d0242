/*
 * Drives a character through a hot-water deco part in which it stands in place and plays a looping
 * animation while the part is in its PLAY state. DecopartsRoutine casts the parameter, caches the
 * component and runs FrontRoutine or BackRoutine by action type. Both routines walk the character
 * via path points to a jump into position, call SetReady with the slot index, and poll until the
 * part reports PLAY. While PLAY lasts, every frame places a named child transform from GetPoint
 * using the animation's current frame and spawns a ripple on some passes through frame 0. Once
 * PLAY ends, the character jumps back out to a path point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


// Character state DecoPart HotSpring16HotWater
public class CharacterState_Decoparts_HotSpring16HotWater : CharacterState_DecopartsBase
{
    HotSpring16HotWater m_Decoparts;
    HotSpring16HotWater.RoutineParam routineParam;
    HotSpring16HotWater.RouteParam routeParam;
    HotSpring16HotWater.ActionType actionType = HotSpring16HotWater.ActionType.NUM;

    public CharacterState_Decoparts_HotSpring16HotWater(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_HotSpring16HotWater)
    {
    }

    /// <summary>
    /// Restores the shadow, then reports the use only when both the part and routineParam exist;
    /// routineParam is set only by DecopartsRoutine.
    /// </summary>
    public override void OnFinished()
    {
        // 影を元に戻す
        RestoreShadow();

        // 取得開始時に「n回目で使用した」扱いになる
        if (decoparts != null && routineParam != null)
        {
            ((HotSpring16HotWater)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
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
        // The cast throws InvalidCastException for any other parameter type; the field is also
        // read by OnFinished.
        routineParam = (HotSpring16HotWater.RoutineParam)param_;
        m_Decoparts = decoparts.GetComponent<HotSpring16HotWater>();

        // Action types other than FRONT and BACK match no case, so nothing happens for them.
        switch (routineParam.actionType)
        {
            case HotSpring16HotWater.ActionType.FRONT:
                RunAsyncAndBlockedResume(FrontRoutine(routineParam, resumed));
                yield return null;

                break;

            case HotSpring16HotWater.ActionType.BACK:
                RunAsyncAndBlockedResume(BackRoutine(routineParam, resumed));
                yield return null;

                break;
        }
    }

    IEnumerator FrontRoutine(HotSpring16HotWater.RoutineParam param, bool resumed)
    {
        // メインルートへ戻る
        GotoRunningLiner(param.entryPoint, true);
        yield return null;

        // 配置1へ移動
        GotoRunningLinerNoNormalize(TransformPoint(param.param.path[0]), true);
        yield return null;

        // 配置位置補正
        GotoRunningLinerNoNormalize(TransformPoint(param.param.path[1]), true);
        yield return null;

        // イタズラ開始
        if (!decoparts.IsTurned())
        {
            // Facing follows the part's turned flag: Left when not turned, Right when turned.
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }

        PlayJumpMotionAsync(TransformPoint(param.param.path[2]));
        yield return null;

        animeManager.PlayLoop(CharaAnime.Wait);
        // SetReady marks this slot as waiting; the loop below has no timeout, so the character
        // holds the Wait loop until the part reaches PLAY.
        m_Decoparts.SetReady(param.index);

        while (true)
        {
            if (m_Decoparts.IsState(HotSpring16HotWater.STATE.PLAY))
            {
                break;
            }

            yield return null;
        }

        // Either the animation component or the ITAFront child may be missing; the loop below then
        // only waits for PLAY to end, without ripples or child positioning.
        exSpriteAnimation anim = character.GetComponent<exSpriteAnimation>();
        animeManager.PlayLoop(CharaAnime.HotWaterItaFront);
        Transform trans = character.transform.FindChild("ITAFront");

        // Counts the frames on which the animation shows frame 0; a ripple is made when the count
        // before incrementing is a multiple of 5, so on the 1st, 6th, 11th and later such frames.
        int count = 0;

        while (true)
        {
            if (anim != null && trans != null)
            {
                // 波紋を出す
                if (anim.GetCurFrameIndex() == 0)
                {
                    if (count % 5 == 0)
                    {
                        m_Decoparts.CreateRipple(character.transform.position, param.index);
                    }

                    count++;
                }

                // The child's local position is taken from the part each frame for the current
                // animation frame index, so it tracks the animation.
                trans.localPosition = m_Decoparts.GetPoint(character, anim.GetCurFrameIndex());
            }

            yield return null;

            // PLAY is checked after the yield, so the body runs at least once after the state
            // turns to PLAY.
            if (!m_Decoparts.IsState(HotSpring16HotWater.STATE.PLAY))
            {
                break;
            }
        }

        if (!decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.BackRight;
        }
        else
        {
            character.Direction = Character.DIRECTION.Back;
        }

        // The front routine ends at path[1], not at the entry point.
        PlayJumpMotionAsync(TransformPoint(param.param.path[1]));
        yield return null;
    }

    IEnumerator BackRoutine(HotSpring16HotWater.RoutineParam param, bool resumed)
    {
        // メインルートへ戻る
        GotoRunningLiner(param.entryPoint, true);
        yield return null;

        // 配置1へ移動
        GotoRunningLinerNoNormalize(TransformPoint(param.param.path[0]), true);
        yield return null;

        // イタズラ開始
        if (!decoparts.IsTurned())
        {
            // In the back variant the approach stops at path[0], and the jump to path[1] is the
            // final position.
            character.Direction = Character.DIRECTION.BackRight;
        }
        else
        {
            character.Direction = Character.DIRECTION.Back;
        }

        PlayJumpMotionAsync(TransformPoint(param.param.path[1]));
        yield return null;

        animeManager.PlayLoop(CharaAnime.Wait);
        m_Decoparts.SetReady(param.index);

        while (true)
        {
            if (m_Decoparts.IsState(HotSpring16HotWater.STATE.PLAY))
            {
                break;
            }

            yield return null;
        }

        exSpriteAnimation anim = character.GetComponent<exSpriteAnimation>();
        animeManager.PlayLoop(CharaAnime.HotWaterItaBack);
        // Uses the ITABack child and HotWaterItaBack animation; apart from that, the loop matches
        // the front routine's ripple and positioning logic.
        Transform trans = character.transform.FindChild("ITABack");

        int count = 0;

        while (true)
        {
            if (anim != null && trans != null)
            {
                // 波紋を出す
                if (anim.GetCurFrameIndex() == 0)
                {
                    if (count % 5 == 0)
                    {
                        m_Decoparts.CreateRipple(character.transform.position, param.index);
                    }

                    count++;
                }

                trans.localPosition = m_Decoparts.GetPoint(character, anim.GetCurFrameIndex());
            }

            yield return null;

            if (!m_Decoparts.IsState(HotSpring16HotWater.STATE.PLAY))
            {
                break;
            }
        }

        if (!decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }

        // The back routine ends at path[0], not at the entry point.
        PlayJumpMotionAsync(TransformPoint(param.param.path[0]));
        yield return null;
    }
}
