/*
 * Drives a character through a wood-tub deco part. Only the IN action type runs InRoutine; other
 * types end at once. The routine walks to the entry point and to path[0], sits down onto path[1]
 * with the shadow hidden, and sits for a random 10 to 20 seconds with occasional shakes. It then
 * stands up back to path[0] and walks to the entry point. OnFinished reports the use through
 * Finish, and OnDecopartsMoving resets the part's transform before the base moving routine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


// Character state DecoPart HotSpring16WoodTub
public class CharacterState_Decoparts_HotSpring16WoodTub : CharacterState_DecopartsBase
{
    HotSpring16WoodTub m_Decoparts;
    HotSpring16WoodTub.RoutineParam routineParam;
    HotSpring16WoodTub.RouteParam routeParam;
    HotSpring16WoodTub.ActionType actionType = HotSpring16WoodTub.ActionType.NUM;

    public CharacterState_Decoparts_HotSpring16WoodTub(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_HotSpring16WoodTub)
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
            ((HotSpring16WoodTub)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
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
        routineParam = (HotSpring16WoodTub.RoutineParam)param_;
        m_Decoparts = decoparts.GetComponent<HotSpring16WoodTub>();

        switch (routineParam.actionType)
        {
            case HotSpring16WoodTub.ActionType.IN:
                RunAsyncAndBlockedResume(InRoutine(routineParam, resumed));
                yield return null;

                break;

            default:
                break;
        }
    }

    IEnumerator InRoutine(HotSpring16WoodTub.RoutineParam param, bool resumed)
    {
        GotoRunningLiner(param.entryPoint, true);
        yield return null;

        
        GotoRunningLinerNoNormalize(TransformPoint(param.param.path[0]), true);
        yield return null;

        // Facing follows the turned flag: Left when not turned, Right when turned; it is not
        // changed again before leaving.
        if (!decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }

        // 配置位置の前まで移動
        PlayAnimeAndMoveAsync(CharaAnime.Sitdown, TransformPoint(param.param.path[1]), -1.0f);
        HideShadow();
        yield return null;

        // HideShadow is called again after the Sit loop starts, keeping the shadow hidden while
        // seated.
        animeManager.PlayLoop(CharaAnime.Sit);
        HideShadow();
        yield return null;

        float time = UnityEngine.Random.Range(10.0f, 20.0f);
        while (time > 0.0f)
        {
            time -= Time.deltaTime;

            // ぶるぶるする
            if (UnityEngine.Random.Range(0, 100) <= 1)
            {
                PlayAnimeAsync(CharaAnime.SitShake, 2);
                yield return null;
                // The Sit loop is restarted after each shake so the idle pose resumes.
                animeManager.PlayLoop(CharaAnime.Sit);
            }

            yield return null;
        }

        // 椅子を離れる
        PlayAnimeAndMoveAsync(CharaAnime.Situp, TransformPoint(param.param.path[0]), -1.0f);
        // Unlike the approach, the shadow is restored as soon as the stand-up move starts.
        RestoreShadow();
        yield return null;

        // The return to the entry point uses the NoNormalize variant, unlike the first approach to
        // it.
        GotoRunningLinerNoNormalize(param.entryPoint, true);
        yield return null;
    }
}
