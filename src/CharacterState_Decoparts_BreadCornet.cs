/*
 * Sends a character onto the cornet bread decoration. It runs to the entry point. For every action
 * type except UNDER, it then walks to the bridge start, sits, sinks along a two-point path with
 * its head accessory hidden, waits, and rises back. The path points are relative to the decoration
 * and go through TransformPoint each frame. OnFinished and OnDecopartsMoving restore the shadow
 * and re-enable the head accessory, and OnFinished also passes the character and index to the
 * decoration's Finish before the base class cleanup.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 
/// コロネパン
/// 
/// デコパーツ行動ステート
/// </summary>
public class CharacterState_Decoparts_BreadCornet : CharacterState_DecopartsBase
{
    /** コロネ  */
    private BreadCornet m_Decoparts = null;

    /** デコパーツルーチンパラメータ */
    private BreadCornet.RoutineParam routineParam = null;
    private BreadCornet.RouteParam routeParam = null;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public CharacterState_Decoparts_BreadCornet(Character chara, CharacterAnimeManager anime, object param, bool resume)
    :base(chara, anime, CharacterState.Decoparts_BreadCornet)
    {
    }

    /// <summary>
    /// 終了
    /// </summary>
    public override void OnFinished()
    {
        RestoreShadow();
        if (decoparts != null && routineParam != null)
        {
            ((BreadCornet)decoparts).Finish(routineParam.useFlag,character,routineParam.index);
        }
        // 念のため
        if (character != null && character.m_AccessoryManager != null)
        {
            character.m_AccessoryManager.SetActiveParts(true, AccessoryPart.HEAD);
        }
        base.OnFinished();
    }

    /// <summary>
    /// デコパーツ移動が割り込まれた
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();
        if (decoparts != null)
        {
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }
        if (character != null && character.m_AccessoryManager != null)
        {
            character.m_AccessoryManager.SetActiveParts(true, AccessoryPart.HEAD);
        }
        RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);
        yield return null;
    }

    /// <summary>
    /// デコパーツルーチン
    /// </summary>
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (BreadCornet.RoutineParam)param_;
        m_Decoparts = decoparts.GetComponent<BreadCornet>();
        routeParam = routineParam.routeParam;

        GotoRunningLinerNoNormalize(routineParam.entryPoint);
        yield return null;

        switch (routineParam.actionType)
        {
            // Any type other than UNDER runs BridgeRoutine. UNDER ends the routine right after the
            // entry point is reached.
            default:
                RunAsyncAndBlockedResume(BridgeRoutine(routineParam, resumed), null);
                yield return null;
                break;
            case BreadCornet.ActionType.UNDER:
                break;
        }
    }

    /// <summary>
    /// Duration of both the sink and the rise, in seconds.
    /// </summary>
    private float DROP_TIME = 2.0f;
    /// <summary>
    /// Upper bound of the random stay between sinking and rising. The lower bound is 2 s.
    /// </summary>
    private float DROP_STAY_TIME = 10.0f;
    private IEnumerator BridgeRoutine(BreadCornet.RoutineParam param, bool resumed)
    {
        GotoWalkLinerNoNormalize(TransformPoint(routeParam.path[0]));
        yield return null;

        float time = 0f;
        float max = DROP_TIME;
        Vector3 pos = Vector3.zero;
        bool hideHead = false;

        // おすわり
        animeManager.Play(CharaAnime.Sitdown, null);
        yield return null;

        if (decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.Right;
        }
        else
        {
            character.Direction = Character.DIRECTION.Left;
        }

        PlayLoop(CharaAnime.CrawlFront);
        yield return null;

        // 沈む
        while (true)
        {
            time += Time.deltaTime;
            // time is clamped to DROP_TIME, so the final frame sits exactly on path[1] before the
            // loop breaks.
            if (time >= max)
            {
                time = max;
            }

            // The head accessory is hidden at 40% of the sink (0.8 s with DROP_TIME 2) and shown
            // again at 80% of the rise (1.6 s in).
            if (!hideHead && time >= max * 0.4f)
            {
                // 頭を隠す
                hideHead = true;
                if (character != null && character.m_AccessoryManager != null)
                {
                    character.m_AccessoryManager.SetActiveParts(false, AccessoryPart.HEAD);
                }                
            }

            // Interpolation runs between the raw path points, and only the result goes through
            // TransformPoint, so the path is given relative to the decoration.
            pos = Vector3.Lerp(routeParam.path[0], routeParam.path[1], time / max);
            SetPosition(TransformPoint(pos));

            if (time >= max)
            {
                break;
            }
            yield return null;
        }

        time = 0f;

        // ランダムに出現や下がるまでの間に
        time = Random.Range(2f, DROP_STAY_TIME);

        PlayLoop(CharaAnime.CrawlFront);
        while (time > 0f)
        {
            time -= Time.deltaTime;
            yield return null;
        }

        // 元にもどる
        time = 0f;

        while (true)
        {
            time += Time.deltaTime;
            if (time >= max)
            {
                time = max;
            }

            if (hideHead && time >= max * 0.8f)
            {
                hideHead = false;
                if (character != null && character.m_AccessoryManager != null)
                {
                    character.m_AccessoryManager.SetActiveParts(true, AccessoryPart.HEAD);
                }
            }

            pos = Vector3.Lerp(routeParam.path[1], routeParam.path[0], time / max);
            SetPosition(TransformPoint(pos));

            if (time >= max)
            {
                // 元の位置にもどった
                break;
            }
            yield return null;
        }

        // The head accessory is enabled after the rise regardless of hideHead, matching the
        // cleanup in OnFinished and OnDecopartsMoving.
        if (character != null && character.m_AccessoryManager != null)
        {
            character.m_AccessoryManager.SetActiveParts(true, AccessoryPart.HEAD);
        }
    }
}
