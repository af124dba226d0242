/*
 * Moves a character into the black cat shelter house decoration and back out. It crawls from the
 * entry point to the middle point, turns the house light on, sits at the action point for a random
 * time, stands up, turns the light off, crawls out and walks to the entry point. The crawl, sit
 * and stand-up legs are each a time-based Vector3.Lerp over a duration taken from the routine
 * parameter. OnDecopartsMoving resets the house's transform and forces its light off, and
 * OnFinished calls Finish with useFlag.
 */
using UnityEngine;
using System.Collections;
/// <summary>
/// デコパーツ行動ステート/ブラックキャットシェルターハウス
/// </summary>
public class CharacterState_Decoparts_BlackCatHouse : CharacterState_DecopartsBase
{
    /** ハウス  */
    private BlackCatHouse igloo = null;

    /** デコパーツルーチンパラメータ */
    private BlackCatHouse.RoutineParam routineParam = null;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public CharacterState_Decoparts_BlackCatHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
    :base(chara, anime, CharacterState.Decoparts_BlackCatHouse)
    {
    }

    /// <summary>
    /// 終了
    /// </summary>
    public override void OnFinished()
    {
        base.OnFinished();

        if (decoparts != null && routineParam != null)
        {
            ((BlackCatHouse)decoparts).Finish(routineParam.useFlag);
        }
    }

    /// <summary>
    /// デコパーツ移動が割り込まれた
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        if (igloo != null)
        {
            igloo.transform.localScale = Vector3.one;
            igloo.transform.localRotation = Quaternion.Euler(Vector3.zero);
            igloo.SetLightForce(false);
        }
        RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);
        yield return null;
    }
    
    /// <summary>
    /// デコパーツルーチン
    /// </summary>
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        igloo = (BlackCatHouse)decoparts;
        routineParam = (BlackCatHouse.RoutineParam)param_;

        Vector3 basePosition = decoparts.transform.localPosition;
        Vector3 fromPosition   = basePosition + routineParam.entryPoint;
        Vector3 middlePosition = basePosition + routineParam.middlePoint;
        Vector3 toPosition = basePosition + routineParam.actionPoint;

        // デフォルトの向きを決定する(目的地の向き)
        character.Direction = (fromPosition.x < middlePosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left;
        // クロールで入る
        animeManager.PlayLoop(CharaAnime.CrawlBack);
        float passTime = 0.0f;
        float maxTime = routineParam.crawlTime;
        // Each leg runs while elapsed time is below its duration. Lerp clamps the factor, so the
        // last frame lands on the target, and a duration of 0 skips the leg.
        while (passTime < maxTime)
        {
            passTime += Time.deltaTime;
            SetPosition(Vector3.Lerp(fromPosition, middlePosition, passTime / maxTime));
            yield return null;
        }

        igloo.SetLight(true);

        // 向きは移動の向き
        Character.DIRECTION sitDirection =
            ((middlePosition.x < toPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left)
          | ((middlePosition.y < toPosition.y) ? Character.DIRECTION.Top : Character.DIRECTION.Bottom)
          ;
        // The sitting direction ORs a horizontal part with a vertical part. For example, from
        // middle (0,0) to an action point at (1,2) it is Right | Top, and equal coordinates give
        // Left or Bottom.
        character.Direction = sitDirection;
        // 座る動きをつける
        animeManager.Play(CharaAnime.Sitdown, null);
        passTime = 0.0f;
        maxTime = routineParam.actionTime;
        while (passTime < maxTime)
        {
            passTime += Time.deltaTime;
            SetPosition(Vector3.Lerp(middlePosition, toPosition, passTime / maxTime));
            yield return null;
        }
        animeManager.PlayLoop(CharaAnime.Sit);
        SetPosition(toPosition);

        // 座る時間
        WaitForSecondWithRequestingAbort(Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
        yield return null;
        
        SetLookDirectionLR(fromPosition, false);
        animeManager.Play(CharaAnime.Situp, null);
        passTime = 0.0f;
        maxTime = routineParam.situpTime;
        while (passTime < maxTime)
        {
            passTime += Time.deltaTime;
            SetPosition(Vector3.Lerp(toPosition, middlePosition, passTime / maxTime));
            yield return null;
        }
        SetPosition(middlePosition);

        igloo.SetLight(false);

        // クロールで出る
        animeManager.PlayLoop(CharaAnime.CrawlFront);
        passTime = 0.0f;
        maxTime = routineParam.crawlTime;
        while (passTime < maxTime)
        {
            passTime += Time.deltaTime;
            SetPosition(Vector3.Lerp(middlePosition, fromPosition, passTime / maxTime));
            // Once the crawl passes the adjust time fraction, z is overridden. For example, with
            // crawlTime 2 and adjustExitPoint.time 0.5, from 1 s onward the position's z becomes
            // fromPosition.z times zValue.
            if (igloo.EnableAdjustPoint && maxTime * igloo.adjustExitPoint.time < passTime)
            {
                var position = GetPosition();
                position.z = fromPosition.z * igloo.adjustExitPoint.zValue;
                SetPosition(position);
            }
            yield return null;
        }

        // 歩いて帰る
        GotoWalkLinerNoNormalize(fromPosition);
        yield return null;
    }

}
