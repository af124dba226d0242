/*
 * Sends a character to a CommonDeco decoration. It runs along the parameter's movePoints, faces
 * viewPos, idles and gazes for a while, then walks to endPoint. OnFinished and OnDecopartsMoving
 * reset the shadow and rotation and call Finish with the parameter's index.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// デコパーツ行動ステート/ボブスレー
/// </summary>
public class CharacterState_Decoparts_Bobsled : CharacterState_DecopartsBase
{
    /// <summary>
    /// デコパーツルーチンパラメータ
    /// </summary>
    private CommonDeco.RoutineParam m_param = null;
    /// <summary>
    /// 共通デコパーツ
    /// </summary>
    private CommonDeco m_deco = null;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public CharacterState_Decoparts_Bobsled(Character chara, CharacterAnimeManager anime, object param, bool resume)
    :base(chara, anime, CharacterState.Decoparts_Bobsled)
    {
    }

    /// <summary>
    /// 終了
    /// </summary>
    public override void OnFinished()
    {
        RestoreShadow();
        base.OnFinished();
        SetRotate(0f);
        if (m_deco != null &&
            m_param != null)
        {
            // フラグを立てて、終了
            m_deco.Finish(m_param.index);
        }
    }

    /// <summary>
    /// デコパーツ移動が割り込まれた
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        // This method has no yield, so its cleanup runs as soon as it is called, and it returns
        // the base class routine itself rather than wrapping it.
        RestoreShadow();
        SetRotate(0f);
        animeManager.SetActiveShadow(true);

        if (m_deco != null &&
            m_param != null)
        {
            // フラグを立てて、終了
            m_deco.Finish(m_param.index);
        }

        return base.OnDecopartsMoving();
    }

    /// <summary>
    /// デコパーツルーチン
    /// </summary>
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_deco = (CommonDeco)decoparts;
        m_param = (CommonDeco.RoutineParam)param_;

        GotoRunningLinerNoNormalize(m_param.movePoints);
        yield return null;

        SetLookDirection(m_param.viewPos);
        PlayLoop(CharaAnime.Wait);

        RunAsyncAndBlockedResume(WaitView(), null);
        yield return null;

        GotoWalkLinerNoNormalize(m_param.endPoint);
        yield return null;
    }

    IEnumerator WaitView()
    {
        // The timer drops by 1 per pass, not by frame time, so waitTime 3 gives four passes (3, 2,
        // 1, 0). Each pass plays GladMute2 with a 30% chance (rand 0 to 29); otherwise it waits
        // one second in the Wait loop.
        for (float timer = m_param.waitTime; timer >= 0f; timer--)
        {
            int rand = Random.Range(0, 100);

            if (rand < 30)
            {
                // 見とれる
                PlayAnimeAsync(CharaAnime.GladMute2, 2);
                yield return null;
            }
            else
            {
                // 待機
                PlayLoop(CharaAnime.Wait);
                WaitForSecondWithRequestingAbort(1f);
                yield return null;
            }
        }
    }
}
