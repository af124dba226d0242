/*
 * Walks the character to the sit point of a snow dome, pauses the dome with OnActionStart, then
 * has the character crouch or sleep for a random time. It then resumes the dome with OnActionEnd
 * and walks back to the entry point. The dome component and the parameter are stored by
 * DecopartsRoutine, and OnFinished and OnDecopartsMoving call Finish with the parameter's useMask
 * once they are set.
 */
using System.Collections;
using UnityEngine;

//======================================================================================================
public class CharacterState_Decoparts_SnowDome : CharacterState_DecopartsBase
{
    SnowDome m_deco = null;

    SnowDome.RoutineParam param;

    public CharacterState_Decoparts_SnowDome(Character chara, CharacterAnimeManager anime, object param, bool resume) :
        base(chara, anime, CharacterState.Decoparts_SnowDome)
    {

    }

    //-------------------------------------------------------------------------------------
    protected override IEnumerator OnDecopartsMoving()
    {
        // The base moving routine is started first; the character's playing flag is then cleared
        // and its shadow shown.
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        playing = false;

        animeManager.SetActiveShadow(true);

        // m_deco is set only by DecopartsRoutine, and param is set right after it, so Finish runs
        // only once the routine has started.
        if (m_deco != null)
        {
            m_deco.Finish(param.useMask);
        }

        yield return null;
    }

    //-------------------------------------------------------------------------------------
    public override void OnFinished()
    {
        base.OnFinished();

        if (decoparts != null && param != null)
        {
            ((SnowDome)decoparts).Finish(param.useMask);
        }
    }

    //-------------------------------------------------------------------------------------
    protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
    {
        // The dome is taken as a SnowDome component on the part rather than by casting the part.
        m_deco = decoparts.GetComponent<SnowDome>();
        param = (SnowDome.RoutineParam)_param;
        Vector3 basePosition = decoparts.transform.localPosition;
        // The entry and sit points are offsets from the part's local position.
        Vector3 entryPoint = basePosition + param.entryPoint;
        Vector3 sitEndPoint = basePosition + param.sitPoint;

        // 目的地へ移動開始
        character.SetFront();
        SetDirection(false);

        GotoWalkLinerNoNormalize(sitEndPoint);
        yield return null;

        m_deco.OnActionStart(); // コンポーネントを停止

       

        int random = param.sleepPro;
        // Random.Range(0, 100) gives 0 to 99, and the character crouches when the roll is greater
        // than sleepPro. A sleepPro of 99 or more therefore always chooses sleep, and a negative
        // value always chooses crouch.
        if (Random.Range(0, 100) > random)
        {
            // うずくまる
            animeManager.PlayLoop(CharaAnime.Crouch);
            WaitForSecondWithRequestingAbort(Random.Range(param.minActionTime, param.maxActionTime)); // 一定秒待つ
            yield return null;

        }
        else
        {
            // 寝る
            SetLookDirectionLR(decoparts.transform.localPosition);
            PlayAnimeAsync(CharaAnime.SleepBegin);
            yield return null;

            animeManager.PlayLoop(CharaAnime.SleepingOpenEye);

            WaitForSecondWithRequestingAbort(Random.Range(param.minActionTime, param.maxActionTime)); // 一定秒待つ
            yield return null;

        }

        // The dome resumes before the character walks away, whichever activity was played.
        m_deco.OnActionEnd(); // コンポーネントを再開

        // スノードームの入口に戻る
        GotoWalkLiner(entryPoint);
        yield return null;
    }
}
