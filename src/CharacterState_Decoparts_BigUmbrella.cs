/*
 * Sends a character under the big umbrella decoration. It walks to the sit point, then either
 * crouches or sleeps for a random time between the parameter's minActionTime and maxActionTime,
 * and walks back to the entry point. Both points are the decoration's local position plus offsets
 * from the routine parameter. OnFinished calls the umbrella's Finish with useMask once that
 * parameter has been stored.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// デコパーツ行動ステート/大きな傘
/// </summary>
public class CharacterState_Decoparts_BigUmbrella : CharacterState_DecopartsBase
{
    /** デコパーツルーチンパラメータ */
    private BigUmbrella.RoutineParam param = null;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public CharacterState_Decoparts_BigUmbrella(Character chara, CharacterAnimeManager anime, object param, bool resume)
    :base(chara, anime, CharacterState.Decoparts_BigUmbrella)
    {
    }

    /// <summary>
    /// 終了
    /// </summary>
    public override void OnFinished()
    {
        base.OnFinished();

        if( decoparts != null && param != null )
        {
            ((BigUmbrella)decoparts).Finish(param.useMask);
        }
    }

    /// <summary>
    /// デコパーツルーチン
    /// </summary>
    protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
    {
        param = (BigUmbrella.RoutineParam)_param;

        Vector3 basePosition = decoparts.transform.localPosition;
        Vector3 entryPoint   = basePosition + param.entryPoint;
        Vector3 sitEndPoint  = basePosition + param.sitPoint;

        character.SetFront();
        SetDirection( false );
        GotoWalkLinerNoNormalize(sitEndPoint);

        yield return null;

        int random = param.sleepPro;

        // Random.Range(0,100) gives 0 to 99, so the character sleeps when the roll is at most
        // sleepPro. For example, with sleepPro 30, rolls 0 to 30 (31 of 100) sleep and the rest
        // crouch.
        if( Random.Range(0,100) > random )
        {
            animeManager.PlayLoop(CharaAnime.Crouch);
    
            WaitForSecondWithRequestingAbort(Random.Range(param.minActionTime, param.maxActionTime));
            yield return null;
        }
        else
        {
            SetLookDirectionLR(decoparts.transform.localPosition);

            PlayAnimeAsync(CharaAnime.SleepBegin);
            yield return null;

            // 寝る
            animeManager.PlayLoop(CharaAnime.Sleeping);
            WaitForSecondWithRequestingAbort(Random.Range(param.minActionTime, param.maxActionTime));
            yield return null;
        }

        // 入口に戻る
        GotoWalkLiner(entryPoint);
        yield return null;
    }
}
