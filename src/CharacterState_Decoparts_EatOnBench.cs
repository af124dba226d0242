/*
 * Seats a character on a bench decoration. Depending on the parameters, it eats dango, watermelon
 * or barbecue in three bites, or simply sits for a while. DecopartsRoutine caches the decoration,
 * parameters and positions, then walks to a point partway between the entry and the seat. It runs
 * _SitDownToPos, _MainAction and _SitUpToPos in that order, then walks back to the entry point.
 * The shadow is hidden, and playing is true, only from sitting down until standing up.
 * OnDecopartsMoving and OnFinished restore the shadow and this slot's food, and OnFinished also
 * passes the use mask to Finish.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_EatOnBench : CharacterState_DecopartsBase
{
    private EatOnBench m_Deco;
    private EatOnBench.RoutineParam m_Param;
    private Vector3 m_BasePos;
    private Vector3 m_EntryPos;
    private Vector3 m_ActionPos;
    /// <summary>
    /// Point on the line from entry to seat where sitting starts. Sit-down and sit-up both slide
    /// between it and m_ActionPos.
    /// </summary>
    private Vector3 m_ActionStartPos;
    private EatOnBench.EatType m_Type;
    /// <summary>
    /// Food slot on the bench, passed to every decoration animation call. It stays 0 until
    /// DecopartsRoutine runs.
    /// </summary>
    private int m_Index;

    public CharacterState_Decoparts_EatOnBench(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_EatOnBench)
    {
    }

    /// <summary>
    /// Runs the base moving behaviour, then restores the shadow and this slot's food via
    /// AppearDango, and clears playing.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());

        // 影つける
        animeManager.SetActiveShadow(true);

        // 消す前のだんごなど
        if (m_Deco != null)
        {
            m_Deco.AppearDango(m_Index);
        }

        playing = false;

        yield return null;
    }

    public override void OnFinished()
    {
        base.OnFinished();

        // 影つける
        animeManager.SetActiveShadow(true);
        if (m_Deco != null)
        {
            if (m_Param != null)
            {
                m_Deco.Finish(m_Param.useMask);
            }
            m_Deco.AppearDango(m_Index);
        }
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_Deco = (EatOnBench)decoparts;
        m_Param = (EatOnBench.RoutineParam)param_;

        m_BasePos = decoparts.transform.localPosition;
        m_EntryPos = m_BasePos + m_Param.entryPoint;
        m_ActionPos = m_BasePos + m_Param.sitPoint;
        // Lerps from entry to seat by sitStartTiming. For example, entry (0,0,0), seat (2,0,0) and
        // timing 0.25 give (0.5,0,0).
        m_ActionStartPos = UnityEngine.Vector3.Lerp(m_EntryPos, m_ActionPos, m_Param.sitStartTiming);
        m_Index = m_Param.index;
        m_Type = m_Param.eatType;

        KeepGotoNoNormalize(m_ActionStartPos);
        yield return null;

        // スキップさせない
        SetDirection(false);
        // 影つけない
        animeManager.SetActiveShadow(false);
        
        playing = true;

        // The phases must run in this order, because sit-up slides back from m_ActionPos to the
        // m_ActionStartPos where sit-down began.
        RunAsyncAndBlockedResume(_SitDownToPos());
        yield return null;
        RunAsyncAndBlockedResume(_MainAction());
        yield return null;
        RunAsyncAndBlockedResume(_SitUpToPos());
        yield return null;

        playing = false;

        // 影つける
        animeManager.SetActiveShadow(true);
        GotoWalkLinerNoNormalize(m_EntryPos);
        yield return null;
    }
    private IEnumerator _SitDownToPos()
    {

        // Only barbecue sets a facing before sitting: right when the entry lies left of the seat
        // on x, otherwise left, including when the x values are equal.
        if(m_Param.eatType == EatOnBench.EatType.BBQ)
        {
            if (m_EntryPos.x < m_ActionPos.x)
            {
                character.Direction = Character.DIRECTION.RIGHT;
            }
            else 
            {
                character.Direction = Character.DIRECTION.LEFT;
            }
        }

        animeManager.Play(CharaAnime.Sitdown);

        // Slides from the start point to the seat over sitTime seconds; with sitTime 0.5, after
        // 0.25 s the character is halfway. Vector3.Lerp clamps t to 0..1, so an overshooting last
        // frame stays on the seat, and the final SetPosition lands it exactly. A sitTime of zero
        // or less skips the loop and snaps straight to the seat.
        float total = 0.0f;
        float limit = m_Param.sitTime;
        while (total < limit)
        {
            total += Time.deltaTime;
            SetPosition(Vector3.Lerp(m_ActionStartPos, m_ActionPos, total / limit));
            yield return null;
        }
        SetPosition(m_ActionPos);
        yield return null;
    }

    private IEnumerator _MainAction()
    {

        // Every branch ends in break, so the body runs at most once, and it is skipped entirely if
        // an abort is already requested.
        while (!RequestingAbort())
        {
            // もしゃもしゃモードの場合
            if (m_Param.isEatMode && m_Param.eatType == EatOnBench.EatType.DANGO)
            {
                // Dango eating has three bites, passing frame indices 0, 1 and 2 to the decoration
                // with matching character animations, each separated by a random 1 to 3 second
                // wait. The food then vanishes and the character stays seated for minSittingTime.
                m_Deco.PlayAnime(m_Index, 0, CharaAnime.Wait);
                WaitForSecond(2.0f);
                yield return null;

                // ケーキ
                PlayAnimeAsync(CharaAnime.EatBegin, false);
                m_Deco.PlayAnime(m_Index, 0, CharaAnime.EatBegin);
                yield return null;
                PlayLoop(CharaAnime.EatWait);
                m_Deco.PlayAnime(m_Index, 0, CharaAnime.EatWait);
                yield return null;
                WaitForSecond(UnityEngine.Random.Range(1.0f, 3.0f));
                yield return null;
                PlayAnimeAsync(CharaAnime.EatMiddle, false);
                m_Deco.PlayAnime(m_Index, 1, CharaAnime.EatMiddle);
                yield return null;
                PlayLoop(CharaAnime.EatWait);
                m_Deco.PlayAnime(m_Index, 0, CharaAnime.EatWait);
                yield return null;
                WaitForSecond(UnityEngine.Random.Range(1.0f, 3.0f));
                yield return null;
                PlayAnimeAsync(CharaAnime.EatMiddle, false);
                m_Deco.PlayAnime(m_Index, 2, CharaAnime.EatMiddle);
                yield return null;
                PlayLoop(CharaAnime.EatWait);
                m_Deco.PlayAnime(m_Index, 0, CharaAnime.EatWait);
                yield return null;

                WaitForSecond(UnityEngine.Random.Range(1.0f, 3.0f));
                yield return null;
                PlayAnimeAsync(CharaAnime.EatEnd, false);
                m_Deco.PlayAnime(m_Index, 0, CharaAnime.EatEnd);
                yield return null;
                PlayLoop(CharaAnime.Sit);
                m_Deco.VanishDangoAll(m_Index);
                yield return null;

                WaitForSecond(1.0f);
                yield return null;
                WaitForSecondWithRequestingAbort(m_Param.minSittingTime);
                yield return null;

                // もっちゃもっちゃのループを抜ける
                break;
            }

            // スイカモード　もっちゃもっちゃモードの場合
            if (m_Param.isEatMode && m_Param.eatType == EatOnBench.EatType.SUIKA)
            {
                // Watermelon follows the same three-bite pattern through PlaySuikaAnime, but uses
                // frame index 1 for both middle bites and their waits, and 2 for the end.
                WaitForSecond(2.0f);
                yield return null;

                // スイカ
                PlayAnimeAsync(CharaAnime.EatBegin, false);
                m_Deco.PlaySuikaAnime(m_Index, 0, CharaAnime.EatBegin );
                yield return null;
                PlayLoop(CharaAnime.EatWait);
                m_Deco.PlaySuikaAnime(m_Index, 0, CharaAnime.EatWait);
                yield return null;
                WaitForSecond(UnityEngine.Random.Range(1.0f, 3.0f));
                yield return null;
                PlayAnimeAsync(CharaAnime.EatMiddle, false);
                m_Deco.PlaySuikaAnime(m_Index, 1, CharaAnime.EatMiddle);
                yield return null;
                PlayLoop(CharaAnime.EatWait);
                m_Deco.PlaySuikaAnime(m_Index, 1, CharaAnime.EatWait);
                yield return null;
                WaitForSecond(UnityEngine.Random.Range(1.0f, 3.0f));
                yield return null;
                PlayAnimeAsync(CharaAnime.EatMiddle, false);
                m_Deco.PlaySuikaAnime(m_Index, 1, CharaAnime.EatMiddle);
                yield return null;
                PlayLoop(CharaAnime.EatWait);
                m_Deco.PlaySuikaAnime(m_Index, 1, CharaAnime.EatWait);
                yield return null;

                WaitForSecond(UnityEngine.Random.Range(1.0f, 3.0f));
                yield return null;
                PlayAnimeAsync(CharaAnime.EatEnd, false);
                m_Deco.PlaySuikaAnime(m_Index, 2, CharaAnime.EatEnd);
                yield return null;
                PlayLoop(CharaAnime.Sit);
                m_Deco.VanishSuikaAll(m_Index);
                yield return null;

                WaitForSecond(1.0f);
                yield return null;
                WaitForSecondWithRequestingAbort(m_Param.minSittingTime);
                yield return null;

                // もっちゃもっちゃのループを抜ける
                break;
            }

            // BBQモード　もっちゃもっちゃモードの場合
            if (m_Param.isEatMode && m_Param.eatType == EatOnBench.EatType.BBQ)
            {
                // Barbecue repeats the dango sequence's frame indices through PlayBBQAnime.
                WaitForSecond(2.0f);
                yield return null;

                // 焼肉
                PlayAnimeAsync(CharaAnime.EatBegin, false);
                m_Deco.PlayBBQAnime(m_Index, 0, CharaAnime.EatBegin);
                yield return null;
                PlayLoop(CharaAnime.EatWait);
                m_Deco.PlayBBQAnime(m_Index, 0, CharaAnime.EatWait);
                yield return null;
                WaitForSecond(UnityEngine.Random.Range(1.0f, 3.0f));
                yield return null;
                PlayAnimeAsync(CharaAnime.EatMiddle, false);
                m_Deco.PlayBBQAnime(m_Index, 1, CharaAnime.EatMiddle);
                yield return null;
                PlayLoop(CharaAnime.EatWait);
                m_Deco.PlayBBQAnime(m_Index, 0, CharaAnime.EatWait);
                yield return null;
                WaitForSecond(UnityEngine.Random.Range(1.0f, 3.0f));
                yield return null;
                PlayAnimeAsync(CharaAnime.EatMiddle, false);
                m_Deco.PlayBBQAnime(m_Index, 2, CharaAnime.EatMiddle);
                yield return null;
                PlayLoop(CharaAnime.EatWait);
                m_Deco.PlayBBQAnime(m_Index, 0, CharaAnime.EatWait);
                yield return null;

                WaitForSecond(UnityEngine.Random.Range(1.0f, 3.0f));
                yield return null;
                PlayAnimeAsync(CharaAnime.EatEnd, false);
                m_Deco.PlayBBQAnime(m_Index, 0, CharaAnime.EatEnd);
                yield return null;
                PlayLoop(CharaAnime.Sit);
                m_Deco.VanishDangoAll(m_Index);
                yield return null;

                WaitForSecond(1.0f);
                yield return null;
                WaitForSecondWithRequestingAbort(m_Param.minSittingTime);
                yield return null;

                // もっちゃもっちゃのループを抜ける
                break;
            }

            // もっちゃもっちゃモードでない場合
            animeManager.PlayLoop(CharaAnime.Sit);
            WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(m_Param.minSittingTime, m_Param.maxSittingTime));
            yield return null;
            break;
        }
        yield return null;
    }
    /// <summary>
    /// Mirrors _SitDownToPos over the same sitTime, sliding from the seat back to the sit-start
    /// point. The walk to the entry therefore begins from that point.
    /// </summary>
    private IEnumerator _SitUpToPos()
    {

        animeManager.Play(CharaAnime.Situp);

        float total = 0.0f;
        float limit = m_Param.sitTime;
        while (total < limit)
        {
            total += Time.deltaTime;
            SetPosition(Vector3.Lerp(m_ActionPos, m_ActionStartPos, total / limit));
            yield return null;
        }
        SetPosition(m_ActionStartPos);
        yield return null;
    }
}
