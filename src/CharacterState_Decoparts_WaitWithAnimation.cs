/*
 * Walks a character to the decoration's wait point, starts the decoration's animation and waits a
 * random time facing lookPoint. It then plays one reaction, stops the animation and walks back to
 * the entry point.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_WaitWithAnimation : CharacterState_DecopartsBase
{
    private WaitWithAnimation m_Decoparts;
    private WaitWithAnimation.RoutineParam m_Param;

    public CharacterState_Decoparts_WaitWithAnimation(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_WaitWithAnimation)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();


        // Finish runs only if DecopartsRoutine has already stored both the decoration and its
        // parameters.
        if(m_Decoparts != null && m_Param != null)
        {
            m_Decoparts.Finish();
        }
    }

    //アニメーションを起動させて待機する処理
    protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
    {
        m_Decoparts = (WaitWithAnimation)decoparts;
        m_Param = (WaitWithAnimation.RoutineParam)_param;
        // Parameter points are offsets from the decoration's local position.
        Vector3 entryPoint = decoparts.transform.localPosition + m_Param.entryPoint;
        Vector3 waitPoint = decoparts.transform.localPosition + m_Param.waitPoint;
        Vector3 lookPoint = decoparts.transform.localPosition + m_Param.lookPoint;

        SetLookDirection(waitPoint);

        KeepGotoNoNormalize(waitPoint);
        yield return null;

        m_Decoparts.StartPlayAnimation();
        SetLookDirection(lookPoint);
        animeManager.PlayLoop(CharaAnime.Wait);
        WaitForSecondWithRequestingAbort(Random.Range(m_Param.minWaitTime, m_Param.maxWaitTime));
        yield return null;

        // Random.Range(0, 100) < 50 holds for 50 of its 100 integer results, so Glad and Turn are
        // equally likely.
        if (Random.Range(0, 100) < 50)
        {
            PlayAnimeAsync(CharaAnime.Glad, 3, false);
            yield return null;
        }
        else
        {
            PlayAnimeAsync(CharaAnime.Turn, 2, false);
            yield return null;
        }

        m_Decoparts.EndPlayAnimation();
        SetLookDirection(entryPoint);
        GotoWalkLiner(entryPoint);
        yield return null;
    }
}
