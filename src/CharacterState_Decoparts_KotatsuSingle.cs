/*
 * Runs a single-seat kotatsu visit. The character walks to the start point, the decoration swaps
 * its sprite, and for the Sit action the character sits for a random time, stands and walks back
 * to the entry point before the sprite is restored. The decoration and its parameter are kept in
 * fields so that OnFinished and OnDecopartsMoving can call Finish on the same objects.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_KotatsuSingle : CharacterState_DecopartsBase
{
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public CharacterState_Decoparts_KotatsuSingle(Character chara, CharacterAnimeManager anime, object param, bool resume)
    : base(chara, anime, CharacterState.Decoparts_KotatsuSingle)
    {
    }

    // 他のステートに遷移する時一回だけ呼ばれる。デストラクタ代わり。
    public override void OnFinished()
    {
        // Finish only runs when DecopartsRoutine has already stored both the decoration and the
        // parameter.
        if(m_deco != null && m_param != null)
        {
            m_deco.Finish(m_param);
        }

        base.OnFinished();
    }

    KotatsuSingle m_deco;
    KotatsuSingle.RoutineParam m_param;

    protected override IEnumerator OnDecopartsMoving()
    {
        if(m_deco != null)
        {
            // Finish is called before the base move handling. The method returns the base
            // enumerator directly, so this runs as soon as it is called.
            m_deco.Finish(m_param);
        }
        return base.OnDecopartsMoving();
    }
    
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        // デコの初期値を格納(後々わかりやすく使う用)
        m_deco = (KotatsuSingle)decoparts;
        m_param = (KotatsuSingle.RoutineParam)param_;

        KeepGotoNoNormalize(m_param.sitStartPoint);

        //入口に入る.
        yield return null;

        // The sprite is changed only after the character reaches the sit start point.
        m_deco.ChangeSprite(true); // スプライト変更

        if (m_param.actionType == KotatsuSingle.ActionType.Sit)
        {
            // 入る➞座る➞たつ➞出て行く
            SetLookDirection(m_param.lookPoint);
            PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, m_param.sitPoint, m_deco.sittingTime); //座る
            yield return null;
            SetLookDirection(m_param.lookPoint);
            PlayLoop(CharaAnime.Sit2);
            // The seated time is picked each visit between the decoration's min and max, and
            // either bound can come up.
            float sitTime = UnityEngine.Random.Range(m_deco.minSitTime, m_deco.maxSitTime);
            WaitForSecondWithRequestingAbort(sitTime);
            yield return null;
            SetLookDirection(m_param.lookPoint);
            PlayAnimeAndMoveAsync(CharaAnime.Situp2, m_param.sitEndPoint, m_deco.sittingTime); //立つ
            yield return null;
            GotoWalkLinerNoNormalize(m_param.entryPoint);
            yield return null;
        }
        // Reached for every action type. For anything other than Sit, the sprite is swapped and
        // then restored straight away.
        m_deco.ChangeSprite(false);// スプライト戻す
        yield break;
    }
}
