/*
 * Takes a character through a paired visit to a statue decoration. It runs to the entry point and
 * then to the sit-from point, registers with the statue through Assign, and waits in _Wait for a
 * partner. If a partner appears before an abort, it slides into the seat over toSitTime, sits for
 * a random time, slides back out and walks to the exit point. The statue and param captured in
 * DecopartsRoutine are shared with OnFinished, which releases and finishes the statue, and with
 * OnDecopartsMoving, which puts the character back at the stored entry point.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_DrarivanCupidStatue : CharacterState_DecopartsBase
{
    private DrarivanCupidStatue m_Decoparts = null;
    private DrarivanCupidStatue.RoutineParam m_Param = null;
    /// <summary>
    /// Copied from the param in DecopartsRoutine so OnDecopartsMoving can return the character
    /// there; it stays zero until the routine has run.
    /// </summary>
    private Vector3 m_EntryPos = Vector3.zero;

    public CharacterState_Decoparts_DrarivanCupidStatue(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_DrarivanCupidStatue)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();

        RestoreShadow();

        // Both fields are set only by DecopartsRoutine, so a state that finishes before the
        // routine starts skips Release and Finish.
        if (m_Decoparts != null && m_Param != null)
        {
            m_Decoparts.Release(this, m_Param);
            m_Decoparts.Finish(m_Param);
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        SetPosition(m_EntryPos);

        RestoreShadow();
        if (decoparts != null)
        {
            // Puts the decoration back to unit scale and zero rotation before the base moving
            // routine runs.
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }

        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        // param_ must be a DrarivanCupidStatue.RoutineParam; the cast throws on any other type.
        m_Param = (DrarivanCupidStatue.RoutineParam)param_;
        m_Decoparts = (DrarivanCupidStatue)decoparts;

        m_EntryPos = m_Param.entryPoint;
        var fromPosition = m_Param.entryPoint;
        var sitFromPosition = m_Param.sitFromPoint;
        var sitToPosition = m_Param.sitToPoint;
        var exitPosition = m_Param.exitPoint;

        GotoRunningLinerNoNormalize(fromPosition);

        yield return null;

        GotoRunningLinerNoNormalize(sitFromPosition);

        yield return null;

        playing = true;

        // Assign registers this state under m_Param, and _GetPartner later looks up the partner
        // with the same param.
        m_Decoparts.Assign(this, m_Param);

        // _Wait returns once a partner exists, an abort is requested, or maxWaitTimeSec runs out.
        RunAsyncAndBlockedResume(_Wait());
        yield return null;

        if (!RequestingAbort() && _GetPartner() != null)
        {
            // Example: entry (0,0) and sit-from (1,0.5) give LEFT (0 < 1) and FRONT (0 < 0.8), so
            // the result is LEFT|FRONT; the 0.3 margin still gives FRONT when the sit-from point
            // is up to 0.3 below the entry.
            character.Direction = 
                (fromPosition.x < sitFromPosition.x ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT) | 
                (fromPosition.y < sitFromPosition.y + 0.3f ? Character.DIRECTION.FRONT : Character.DIRECTION.BACK);
            animeManager.Play(CharaAnime.Sitdown2, null);

            var now = 0f;
            var limit = m_Param.toSitTime;
            // now/limit can go past 1 on the last frame, but Vector3.Lerp clamps it, and the
            // SetPosition after the loop snaps to the exact seat; if toSitTime is 0 or less, the
            // loop is skipped.
            while (now < limit)
            {
                now += Time.deltaTime;
                SetPosition(Vector3.Lerp(sitFromPosition, sitToPosition, now / limit));
                yield return null;
            }

            animeManager.PlayLoop(CharaAnime.Sit2);

            SetPosition(sitToPosition);

            WaitForSecondWithRequestingAbort(Random.Range(m_Param.minSittingTime, m_Param.maxSittingTime));
            yield return null;

            animeManager.Play(CharaAnime.Situp2, null);

            now = 0f;
            limit = m_Param.fromSitTime;
            while (now < limit)
            {
                now += Time.deltaTime;
                SetPosition(Vector3.Lerp(sitToPosition, sitFromPosition, now / limit));
                yield return null;
            }
        }

        // Cleared on both paths, including when no partner arrived and the character never sat.
        playing = false;

        GotoWalkLinerNoNormalize(exitPosition);

        yield return null;
    }

    private CharacterState_Decoparts_DrarivanCupidStatue _GetPartner()
    {
        return m_Decoparts.GetPartner(m_Param);
    }

    private IEnumerator _Wait()
    {
        animeManager.PlayLoop(CharaAnime.Wait);

        // actionTimer starts at 0, so the first frame already runs a wait action.
        var actionTimer = 0f;
        var limit = m_Param.maxWaitTimeSec;
        while (_GetPartner() == null && !RequestingAbort() && limit > 0f)
        {
            var dt = Time.deltaTime;
            actionTimer -= dt;
            limit -= dt;
            if (actionTimer < 0.0f)
            {
                // With nobody heading to the decoration, another free cat is sent to it. Otherwise
                // the timer's small negative overshoot trims half its size from the remaining
                // wait, e.g. -0.02 removes 0.01 s.
                if (decoparts.GetGotoDecopartsChara() == 0)
                {
                    character.GotoFreeCatToDecoparts(objManager, false, 1);
                }
                else
                {
                    limit += actionTimer * 0.5f;
                }

                var beforeDirection = character.Direction;

                character.SetLeftOrRight(Random.Range(0, 2) == 0);
                character.SetFrontOrBack(Random.Range(0, 2) == 0);

                actionTimer = m_Param.waitActionInterval;

                // Redraws the image only when the random left/right and front/back picks changed
                // the direction.
                if (character.Direction != beforeDirection)
                {
                    animeManager.UpdateImage();
                }
            }

            yield return null;
        }

        // Reached without a partner after a timeout or an abort, so the character plays the
        // heartbroken animation instead of sitting.
        if (_GetPartner() == null)
        {
            PlayAnimeAsync(CharaAnime.Heartbroken, 3);
            yield return null;
        }
    }
}
