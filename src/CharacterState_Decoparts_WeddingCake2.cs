/*
 * Runs a character up to a wedding cake, turns it to face the cake and has it cheer twice. Each
 * cheer is preceded by a heart animation request for its index. The character then walks back out,
 * and all points are offsets from the decoration's local position.
 */
using System.Collections;
using UnityEngine;

//! ウェディングケーキ2
public class CharacterState_Decoparts_WeddingCake2 : CharacterState_DecopartsBase
{
    WeddingCake2.RoutineParam param = null;

    public
    CharacterState_Decoparts_WeddingCake2
    (
        Character chara,
        CharacterAnimeManager anime,
        object param,
        bool resume
    )
    : base(chara, anime, CharacterState.Decoparts_WeddingCake2)
    {
    }

    //! 終了処理
    public override void OnFinished()
    {
        base.OnFinished();

        if (decoparts != null && param != null)
        {
            ((WeddingCake2)decoparts).Finish(param.useMask);
        }
    }

    //! メインルーチン
    protected override
    System.Collections.IEnumerator
    DecopartsRoutine
    (
        object _param,
        bool    resumed
    )
    {
        param = (WeddingCake2.RoutineParam)_param;

        // The look, entry and action points are stored relative to the cake, so moving the cake
        // moves the whole route with it.
        var basePosition    = decoparts.transform.localPosition;
        var lookPoint       = basePosition + param.lookPoint;
        var entryPoint      = basePosition + param.entryPoint;
        var actionPoint     = basePosition + param.actionPoint;

        // 開始である
        GotoRunningLinerNoNormalize(actionPoint, false, 1.0f, false);
        yield return null;

        // 登場したらケーキの方を向く
        SetLookDirection(lookPoint);

        this.animeManager.PlayLoop(CharaAnime.Wait, false);
        yield return null;

        // The character stands for half a second before the first heart and for one second between
        // the two cheers.
        yield return new WaitForSeconds(0.5f);

        ((WeddingCake2)decoparts).RequestHeartAnimation(param.index);

        PlayAnimeAsync(CharaAnime.Glad, 4);
        yield return null;


        this.animeManager.PlayLoop(CharaAnime.Wait, false);
        yield return new WaitForSeconds(1.0f);

        ((WeddingCake2)decoparts).RequestHeartAnimation(param.index);

        PlayAnimeAsync(CharaAnime.Glad, 4);
        yield return null;

        // 退場
        GotoWalkLiner(entryPoint);
        yield return null;
    }
}
