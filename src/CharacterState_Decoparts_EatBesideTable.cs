/*
 * Sends a character to a table decoration, where it either eats a food item in four bites or
 * stands and waits, possibly getting angry. DecopartsRoutine caches the decoration, parameters and
 * positions in fields, runs _MainAction, and then walks back to the entry point. _MainAction loops
 * until an abort is requested. In eat mode it runs the bite sequence and leaves. Otherwise it
 * waits at the stay point while the chosen meat is eaten, then either plays an angry reaction and
 * leaves, or switches the shared RoutineParam into eat mode with the next use mask and loops
 * again. OnDecopartsMoving and OnFinished call Finish with the mask and restore the food.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_EatBesideTable : CharacterState_DecopartsBase
{
    private EatBesideTable m_Deco;
    private EatBesideTable.RoutineParam m_Param;
    private Vector3 m_BasePos;
    private Vector3 m_EntryPos;
    private Vector3 m_EatPos;
    private Vector3 m_StayPos;
    private int m_Index;
    private EatBesideTable.Food m_Food;
    private ObjectManager m_ObjManager;

    public CharacterState_Decoparts_EatBesideTable(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_EatBesideTable)
    {
    }

    /// <summary>
    /// Runs the base moving behaviour first, then clears playing and calls Finish with the use
    /// mask. It also restores the food's appear animation and shadow, which the bite sequence
    /// changes.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());

        playing = false;

        animeManager.SetActiveShadow(true);
        if (m_Deco != null && m_Param != null)
        {
            m_Deco.Finish(m_Param.useMask);
        }
        if (m_Food != null)
        {
            // Food animation names get the "___turn" suffix when the object manager reports
            // HasTurned, selecting a differently named clip.
            m_Food.animation.Play(!m_ObjManager.HasTurned ? m_Food.AppearAnimName : m_Food.AppearAnimName + "___turn");
            m_Food.shadow.SetActive(true);
        }
        yield return null;
    }

    public override void OnFinished()
    {
        base.OnFinished();

        // 影つける
        animeManager.SetActiveShadow(true);
        if (m_Deco != null && m_Param != null)
        {
            m_Deco.Finish(m_Param.useMask);
        }
        if (m_Food != null)
        {
            if (m_ObjManager != null)
            {
                m_Food.animation.Play(!m_ObjManager.HasTurned ? m_Food.AppearAnimName : m_Food.AppearAnimName + "___turn");
            }
            m_Food.shadow.SetActive(true);
        }
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_Deco = (EatBesideTable)decoparts;
        m_Param = (EatBesideTable.RoutineParam)param_;

        // Entry, eat and stay positions are offsets from the decoration's local position.
        m_BasePos = decoparts.transform.localPosition;
        m_EntryPos = m_BasePos + m_Param.entryPoint;
        m_EatPos = m_BasePos + m_Param.eatPoint;
        m_StayPos = m_BasePos + m_Param.stayPoint;
        m_Index = m_Param.index;
        m_Food = m_Param.food;
        m_ObjManager = m_Param.objManager;

        // playing stays true only while _MainAction runs.
        playing = true;

        RunAsyncAndBlockedResume(_MainAction());
        yield return null;

        playing = false;

        //立っている位置まで移動
        GotoWalkLinerNoNormalize(m_EntryPos);
        yield return null;
    }
    private IEnumerator _MainAction()
    {

        while (!RequestingAbort())
        {
            // もぐもぐモードの場合
            if (m_Param.isEatMode)
            {
                GotoRunningLinerNoNormalize(m_EatPos);
                yield return null;

                // 向きを調整
                SetDirection(false);

                // 待機
                PlayLoop(CharaAnime.Wait);
                yield return null;

                // Stops the food's current animation and, after the wait, hides its shadow before
                // the first bite.
                m_Food.animation.Stop();
                WaitForSecond(2.0f);
                yield return null;
                m_Food.shadow.SetActive(false);

                // 一回目
                m_Food.animation.Play(!m_ObjManager.HasTurned ? m_Food.EatAnimNames[0] : m_Food.EatAnimNames[0] + "___turn");
                PlayAnimeAsync(CharaAnime.EatFood, false);
                yield return null;
                PlayLoop(CharaAnime.EatFoodWait);
                WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(m_Param.minEatInterval, m_Param.maxEatInterval));
                yield return null;

                // 二回目 
                m_Food.animation.Play(!m_ObjManager.HasTurned ? m_Food.EatAnimNames[1] : m_Food.EatAnimNames[1] + "___turn");
                PlayAnimeAsync(CharaAnime.EatFood, false);
                yield return null;
                PlayLoop(CharaAnime.EatFoodWait);
                WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(m_Param.minEatInterval, m_Param.maxEatInterval));
                yield return null;

                // 三回目
                m_Food.animation.Play(!m_ObjManager.HasTurned ? m_Food.EatAnimNames[2] : m_Food.EatAnimNames[2] + "___turn");
                PlayAnimeAsync(CharaAnime.EatFood, false);
                yield return null;
                PlayLoop(CharaAnime.EatFoodWait);
                WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(m_Param.minEatInterval, m_Param.maxEatInterval));
                yield return null;
                // 四回目
                m_Food.animation.Play(!m_ObjManager.HasTurned ? m_Food.EatAnimNames[3] : m_Food.EatAnimNames[3] + "___turn");
                PlayAnimeAsync(CharaAnime.EatFood, false);
                yield return null;
                PlayLoop(CharaAnime.EatFoodWait);
                WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(m_Param.minEatInterval, m_Param.maxEatInterval));
                yield return null;
                // 食べ終わった後
                m_Food.animation.Play(!m_ObjManager.HasTurned ? m_Food.VanishAnimName : m_Food.VanishAnimName + "___turn");
                PlayLoop(CharaAnime.Wait);
                WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(m_Param.minEatInterval, m_Param.maxEatInterval));
                yield return null;
                PlayAnimeAsync(CharaAnime.FarmCare, false);
                yield return null;

                // もぐもぐのループを抜ける
                break;
            }

            KeepGotoNoNormalize(m_StayPos);
            yield return null;

            SetDirection(false);
            character.SetFront();

            PlayLoop(CharaAnime.Wait);
            yield return null;

            // nextIndex 0 or 1 chooses which meat to watch, and the character keeps playing Wait
            // while that meat reports eaten. Any other nextIndex skips the wait.
            if (m_Param.nextIndex == 0)
            {
                while (m_Deco.IsMeat0Eaten())
                {
                    PlayAnimeAsync(CharaAnime.Wait, false);
                    yield return null;
                }
            }
            else if (m_Param.nextIndex == 1)
            {
                while (m_Deco.IsMeat1Eaten())
                {
                    PlayAnimeAsync(CharaAnime.Wait, false);
                    yield return null;
                }
            }

            // 怒りモードに入ったかどうか
            if (m_Param.isAngryMode)
            {
                yield return null;
                PlayAnimeAsync(CharaAnime.Glad, 2, false);
                yield return null;
                PlayAnimeAsync(CharaAnime.Angry, false);
                yield return null;

                break;
            }

            yield return null;

            yield return new WaitForSeconds(0.5f);

            //もしゃもしゃモード開始
            m_Param.isEatMode = true;
            m_Deco.ChangeUseMask(m_Param.useMask, m_Param.nextUseMask);
            m_Param.useMask = m_Param.nextUseMask;
        }
        yield return null;
    }
}
