/*
 * Drives a character through a massage-chair deco part. DecopartsRoutine handles only the IN
 * action type; any other type ends at once. In1Routine walks to the entry point and then to
 * path[0], sits down moving onto path[1], and shakes in place for a random 10 to 20 seconds. It
 * then stands up back to path[0] and runs to the entry point again. OnFinished reports the use
 * through Finish, and OnDecopartsMoving resets the part's transform before the base moving
 * routine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


// Character state DecoPart HotSpring16MassageChair
public class CharacterState_Decoparts_HotSpring16MassageChair : CharacterState_DecopartsBase
{
    HotSpring16MassageChair m_Decoparts;
    HotSpring16MassageChair.RoutineParam routineParam;
    HotSpring16MassageChair.RouteParam routeParam;
    HotSpring16MassageChair.ActionType actionType = HotSpring16MassageChair.ActionType.NUM;

    public CharacterState_Decoparts_HotSpring16MassageChair(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_HotSpring16MassageChair)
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
            ((HotSpring16MassageChair)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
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
        routineParam = (HotSpring16MassageChair.RoutineParam)param_;
        m_Decoparts = decoparts.GetComponent<HotSpring16MassageChair>();

        switch (routineParam.actionType)
        {
            case HotSpring16MassageChair.ActionType.IN:
                RunAsyncAndBlockedResume(In1Routine(routineParam, resumed));
                yield return null;

                break;

            default:
                break;
        }
    }

    IEnumerator In1Routine(HotSpring16MassageChair.RoutineParam param, bool resumed)
    {
        GotoRunningLiner(param.entryPoint, true, true);
        yield return null;

        // 配置位置の前まで移動
        GotoRunningLiner(TransformPoint(param.param.path[0]), false, true);
        yield return null;

        // Facing follows the part's turned flag: Left when not turned, Right when turned; it is
        // set again after sitting down.
        if (!decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }

        // 椅子に座る
        PlayAnimeAndMoveAsync(CharaAnime.Sitdown, TransformPoint(param.param.path[1]), -1.0f);
        yield return null;

        animeManager.PlayLoop(CharaAnime.Sit);

        if (!decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }

        // Random.Range with floats includes both ends, so the shake lasts 10 to 20 seconds.
        float time = UnityEngine.Random.Range(10.0f, 20.0f);
        while (time > 0.0f)
        {
            time -= Time.deltaTime;

            // The position is reset to the seat before each offset, so the jitter never builds up;
            // offsets of 0.015 then -0.01 in x give seat x + 0.015, then seat x - 0.01, always
            // within 0.02 of the seat.
            character.transform.localPosition = TransformPoint(param.param.path[1]);
            // ブルブル
            character.transform.localPosition += new Vector3(UnityEngine.Random.Range(-0.02f, 0.02f), UnityEngine.Random.Range(-0.02f, 0.02f), 0.0f);

            yield return null;
        }

        // 椅子を離れる
        PlayAnimeAndMoveAsync(CharaAnime.Situp, TransformPoint(param.param.path[0]), -1.0f);
        yield return null;

        // The condition is inverted from the earlier facings, so leaving turns the other way:
        // Right when not turned, Left when turned.
        if (decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }
        
        // ここまで移動
        GotoRunningLiner(param.entryPoint,false, true);
        yield return null;
    }
}
