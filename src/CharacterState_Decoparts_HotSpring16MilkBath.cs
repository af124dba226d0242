/*
 * Drives a character through a milk-bath deco part. IN1 and IN2 both run In1Routine, which jumps
 * in to path[0], sits down onto path[1] and sits for a random 10 to 20 seconds. It then stands up
 * to path[0] and jumps back to the entry point. The two types differ only in facing, which the
 * boolean argument mirrors at every turn. The shadow is hidden after each move starts and restored
 * at the end, while OnFinished and OnDecopartsMoving also restore it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


// Character state DecoPart HotSpring16MilkBath
public class CharacterState_Decoparts_HotSpring16MilkBath : CharacterState_DecopartsBase
{
    HotSpring16MilkBath m_Decoparts;
    HotSpring16MilkBath.RoutineParam routineParam;
    HotSpring16MilkBath.RouteParam routeParam;
    HotSpring16MilkBath.ActionType actionType = HotSpring16MilkBath.ActionType.NUM;

    public CharacterState_Decoparts_HotSpring16MilkBath(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_HotSpring16MilkBath)
    {
    }

    /// <summary>
    /// Restores the shadow even when the routine stopped partway, then calls Finish only when both
    /// the part and routineParam exist.
    /// </summary>
    public override void OnFinished()
    {
        // 影を元に戻す
        RestoreShadow();

        // 取得開始時に「n回目で使用した」扱いになる
        if (decoparts != null && routineParam != null)
        {
            ((HotSpring16MilkBath)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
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
        routineParam = (HotSpring16MilkBath.RoutineParam)param_;
        m_Decoparts = decoparts.GetComponent<HotSpring16MilkBath>();

        // The boolean passed here carries the IN1 or IN2 choice, not the state's resume flag: true
        // for IN1 and false for IN2.
        switch (routineParam.actionType)
        {
            case HotSpring16MilkBath.ActionType.IN1:
                RunAsyncAndBlockedResume(In1Routine(routineParam, true));
                yield return null;

                break;

            case HotSpring16MilkBath.ActionType.IN2:
                RunAsyncAndBlockedResume(In1Routine(routineParam, false));
                yield return null;

                break;

            default:
                break;
        }
    }

    IEnumerator In1Routine(HotSpring16MilkBath.RoutineParam param, bool resumed)
    {
        GotoRunningLiner(param.entryPoint, true);
        yield return null;

        // 道中「なにか？」
        if (resumed)
        {
            // IN1 on a part that is not turned faces Back and on a turned part faces BackRight;
            // IN2 swaps these.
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

        PlayJumpMotionAsync(TransformPoint(param.param.path[0]));
        // HideShadow is called after each async move is started, and again after the next one.
        HideShadow();
        yield return null;

        // 配置位置の前まで移動
        PlayAnimeAndMoveAsync(CharaAnime.Sitdown, TransformPoint(param.param.path[1]), -1.0f);
        HideShadow();
        yield return null;

        animeManager.PlayLoop(CharaAnime.Sit);

        // The seated facing also depends on the variant: IN1 when not turned faces Left, while IN2
        // when not turned faces Right.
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

        // The sitting wait lasts 10 to 20 seconds of frame time.
        float time = UnityEngine.Random.Range(10.0f, 20.0f);
        while (time > 0.0f)
        {
            time -= Time.deltaTime;
            yield return null;
        }

        // 椅子を離れる
        PlayAnimeAndMoveAsync(CharaAnime.Situp, TransformPoint(param.param.path[0]), -1.0f);
        HideShadow();
        yield return null;

        if (resumed)
        {
            // The leaving facing is the reverse of the seated one: IN1 when not turned sits facing
            // Left and leaves facing Right.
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

        // 道中「なんてね」
        PlayJumpMotionAsync(param.entryPoint);
        HideShadow();
        yield return null;

        // The shadow comes back only when the routine reaches its end.
        RestoreShadow();
    }
}
