/*
 * Sends a character to a piano-like decoration. The character runs to the entry point, waits until
 * the decoration allows sitting, walks to the seat, and waits for the performance. Seat index 0
 * then plays, and other seats wait. The character shows hearts and a glad reaction and leaves the
 * way it came. Progress depends on GetState polling: the routine waits for SITWAIT and then for
 * LIGHT1. After ten seconds without a seat, the decoration is switched to StandAlone, and the
 * character then goes to a spot away from the decoration instead of the seat.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_LoversSanctuary : CharacterState_DecopartsBase
{
    private LoversSanctuary.RoutineParam m_Param;
    private LoversSanctuary              m_Decoparts;
    
    /// <summary>
    /// Every cached position is a routine offset plus the decoration's local position, and all of
    /// them are worked out once at the start.
    /// </summary>
    private Vector3 m_BasePosition    = Vector3.zero;
    private Vector3 m_EntryPosition   = Vector3.zero;
    private Vector3 m_SitPosition     = Vector3.zero;
    private Vector3 m_SitStartPosition= Vector3.zero;

    public CharacterState_Decoparts_LoversSanctuary(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_LoversSanctuary)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();

        if (decoparts != null && m_Param != null)
        {
            ((LoversSanctuary)decoparts).Finish(m_Param.useMask);
        }
    }

    protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
    {
        m_Param = (LoversSanctuary.RoutineParam)_param;

        m_BasePosition = decoparts.transform.localPosition;
        // For example, a base of (2, 0, 0) and an entry offset of (-3, 0, 0) give an entry
        // position of (-1, 0, 0).
        m_EntryPosition = m_Param.entryPoint + m_BasePosition;
        m_SitStartPosition = m_Param.sitStartPoint + m_BasePosition;
        m_SitPosition = m_Param.sitPoint + m_BasePosition;

        // 相手の中からとってくる
        m_Decoparts = (LoversSanctuary)decoparts;
        
        GotoRunningLinerNoNormalize(m_EntryPosition); //入口に入る
        yield return null;

        //デコパートが演奏時に向きが変わる場合があるため
        //Play前に座ってOKか確認し、キャラクターの向きを調整
        if (m_Decoparts.IsTurned())
        {
            // IsTurned is checked each time the facing is set, because the decoration can turn
            // during the performance.
            character.Direction = Character.DIRECTION.Back;
        }
        else
        {
            character.Direction = Character.DIRECTION.BackRight;
        }

        //ピアノから座る事を許可してくれるまで待つ
        float waitTime = 0;
        // Asks for a seat, then polls every frame until the decoration reaches SITWAIT. There is
        // no other way out of this loop.
        m_Decoparts.SetSitDown(m_Param.useMask, true);
        while (m_Decoparts.GetState() != LoversSanctuary.STATE.SITWAIT)
        {
            waitTime += Time.deltaTime;
            // After 10 seconds this sets StandAlone and LockFlag, and it keeps setting them on
            // every frame until SITWAIT arrives.
            if (waitTime >= 10)
            {
                m_Decoparts.StandAlone = true;
                m_Decoparts.LockFlag = true;
            }

            PlayLoop(CharaAnime.Wait);
            yield return null;
        }

        // A StandAlone character goes to the stand-alone spot instead of the seat, and is sent
        // there again on the way out.
        if (m_Decoparts.StandAlone)
        {
            //誰もやる人がいなかった場合ピアノから相当離れた場所にいく
            GotoWalkLinerNoNormalize(m_BasePosition + m_Decoparts.GetStandAlonePos());
            yield return null;
        }
        else
        {
            //座る場所まで移動(開始地点)
            GotoWalkLinerNoNormalize(m_SitStartPosition);
            yield return null;
            //座る場所まで移動
            GotoWalkLinerNoNormalize(m_SitPosition);
            yield return null;
        }

        //落としてもキャラクターが演奏できる方向へ向く
        if (m_Decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.Back;
        }
        else
        {
            character.Direction = Character.DIRECTION.BackRight;
        }

        //曲が開始するまで待つ
        m_Decoparts.SetSitDown(m_Param.useMask, true);
        
        while (m_Decoparts.GetState() != LoversSanctuary.STATE.LIGHT1)
        {
            PlayLoop(CharaAnime.Wait);
            yield return null;
        }
        
        
        // Only seat 0, or the StandAlone case, plays the performing motion. Other seats wait 1.05
        // seconds, which keeps the following steps close in time.
        if (m_Decoparts.StandAlone || m_Param.index == 0)
        {
            //演奏開始
            if (m_Decoparts.IsTurned())
            {
                character.Direction = Character.DIRECTION.Back;
            }
            else
            {
                character.Direction = Character.DIRECTION.BackRight;
            }
            PlayAnimeAsync(CharaAnime.PaintNonBlush);  //演奏モーション
            yield return null;
        }
        else
        {
            WaitForSecondWithRequestingAbort(1.05f);
            yield return null;
        }

        //ハートが出るまで(演奏に合わせるため)一秒弱待つ
        WaitForSecondWithRequestingAbort(1.00f);
        yield return null;

        //ハート出す
        m_Decoparts.CreateHeartEffect(m_SitPosition + new Vector3(0, 2.0f, -1.0f));

        //演奏で喜んでる照れてるのを見せるために一秒待つ。
        WaitForSecondWithRequestingAbort(1.00f);
        yield return null;

        //演奏で喜んでる照れてるのを見せる
        if (m_Decoparts.IsTurned())
        {
            // The character turns to the side for the glad reaction, and the side flips when the
            // decoration is turned.
            character.Direction = Character.DIRECTION.Right;
        }
        else
        {
            character.Direction = Character.DIRECTION.Left;
        }

        if (m_Param.index == 0)
        {
            // エフェクトが見えすぎちゃうので、0の時だけに制限！
            m_Decoparts.StartGladEffect();
        }

        // The glad motion is played five times in a row, with a yield after each one.
        PlayAnimeAsync(CharaAnime.Glad);  //照れたモーション
        yield return null;
        PlayAnimeAsync(CharaAnime.Glad);  //照れたモーション
        yield return null;
        PlayAnimeAsync(CharaAnime.Glad);  //照れたモーション
        yield return null;
        PlayAnimeAsync(CharaAnime.Glad);  //照れたモーション
        yield return null;
        PlayAnimeAsync(CharaAnime.Glad);  //照れたモーション
        yield return null;

        if (m_Decoparts.StandAlone)
        {
            //誰もやる人がいなかった場合ピアノから相当離れた場所に座っているので、歩いて帰る
            GotoWalkLinerNoNormalize(m_BasePosition + m_Decoparts.GetStandAlonePos());
            yield return null;
        }
        else
        {
            GotoRunningLinerNoNormalize(m_SitStartPosition);  //座る場所から出る
            yield return null;
        }

        // Every path ends with a run back to the entry point.
        GotoRunningLinerNoNormalize(m_EntryPosition); //座る場所から出る
        yield return null;
    }
}
