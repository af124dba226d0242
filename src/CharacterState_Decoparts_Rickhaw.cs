/*
 * Lets a cat take part in the rickshaw decoration. The cat jumps to the jump point, registers with
 * the Rickhaw through Assign and waits there for partners. Once a rider is assigned and more than
 * one partner is present, it jumps to its ride point and acts by characterIndex: index 0 runs the
 * rickshaw turns while indexes 1 and 2 sit. Index 0 holds rickhaw.m_IsPlaying true through its
 * turns, and the sitters stay down until that flag goes false, so this shared flag ends the ride
 * for everyone. Release and Finish hand the slot back when the state ends or the decoration is
 * moved.
 */
using System;
using System.Collections;
using ex2D;
using UnityEngine;
using Random = UnityEngine.Random;

public class CharacterState_Decoparts_Rickhaw : CharacterState_DecopartsBase
{
    private Rickhaw rickhaw;
    private Rickhaw.RoutineParam param;

    public CharacterState_Decoparts_Rickhaw(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_Rickhaw)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();
        // Both fields are set in DecopartsRoutine; before that there is nothing to release.
        if ((this.rickhaw != null) && (this.param != null))
        {
            this.rickhaw.Release(this, this.param);
            this.rickhaw.Finish(this.param);
        }
    }

    private CharacterState_Decoparts_Rickhaw _GetPartner()
    {
        return this.rickhaw.GetPartner(this.param);
    }

    private int _GetPartnerCount()
    {
        return this.rickhaw.GetPartnerCount(this.param);
    }

    private IEnumerator _Wait()
    {
        base.animeManager.PlayLoop(CharaAnime.Wait, false);
        float actionTimer = 0f;
        Debug.Log("rickhaw.m_IsRiderAssign:" + this.rickhaw.m_IsRiderAssign);
        // Waiting ends on an abort, when maxWaitTime runs out, or when exactly three partners are
        // counted, whichever comes first.
        for (float limit = this.rickhaw.maxWaitTime; (!RequestingAbort() && (limit > 0f)) && (this._GetPartnerCount() != 3); limit -= Time.deltaTime)
        {
            float dt = Time.deltaTime;
            // actionTimer starts at 0, so the first frame already takes an action. After that one
            // happens every waitActionInterval seconds.
            actionTimer -= dt;
            if (actionTimer < 0f)
            {
                // If no character is on its way to the decoration, another free cat is called
                // over. Otherwise limit shrinks by half the timer's overshoot: an actionTimer of
                // -0.02 takes 0.01 off the remaining wait.
                if (decoparts.GetGotoDecopartsChara() == 0)
                {
                    character.GotoFreeCatToDecoparts(this.objManager, false, 1);
                }
                else
                {
                    limit += actionTimer * 0.5f;
                }
                if (actionTimer < 0f)
                {
                    if (this.decoparts.GetGotoDecopartsChara() == 0)
                    {
                        this.character.GotoFreeCatToDecoparts(this.objManager, false, 1);
                    }
                    else
                    {
                        limit += actionTimer * 0.5f;
                    }
                    Character.DIRECTION beforeDirection = this.character.Direction;
                    // Each action picks a random left/right and front/back facing. The image is
                    // refreshed only when the facing actually changed.
                    this.character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
                    this.character.SetFrontOrBack(UnityEngine.Random.Range(0, 2) == 0);
                    actionTimer = this.rickhaw.waitActionInterval;
                    if (this.character.Direction != beforeDirection)
                    {
                        base.animeManager.UpdateImage();
                    }
                }
            }
            yield return null;
        }
        // Ending the wait with no partner plays the heartbroken animation.
        if (this._GetPartner() == null)
        {
            this.PlayAnimeAsync(CharaAnime.Heartbroken, 3, false);
            yield return null;
        }
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        this.param = (Rickhaw.RoutineParam) param_;
        this.rickhaw = (Rickhaw) this.decoparts;
        this.playing = true;
        if (!RequestingAbort())
        {
            KeepGotoNoNormalize(param.jumpPoint);
            yield return null;
            this.rickhaw.Assign(this, this.param);
            RunAsyncAndBlockedResume(this._Wait(), null, null);
            yield return null;
            // Riding needs an assigned rider and at least two partners. Otherwise the cat goes
            // straight to Release and walks back to the entry point.
            if (!RequestingAbort() && (rickhaw.m_IsRiderAssign && (this._GetPartnerCount() > 1)))
            {
                character.SetFront();
                SetLookDirection(this.decoparts.GetCenter());
                SetLookDirection(this.param.ridePoint);
                this.PlayJumpMotionAsync(this.param.ridePoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
                yield return null;
                SetPosition(this.param.ridePoint);
                if (this.param.characterIndex == 1 || this.param.characterIndex == 2)
                {
                    this.SetLookDirection(this.decoparts.GetCenter());
                    this.PlayAnimeAndMoveAsync(CharaAnime.Sitdown, this.param.ridePoint, animeManager.GetAnimeLength(CharaAnime.Sitdown));
                    yield return null;
                    animeManager.PlayLoop(CharaAnime.Sit, false);
                    // Indexes 1 and 2 stay seated until index 0 clears m_IsPlaying or an abort is
                    // requested.
                    while (!RequestingAbort() && rickhaw.m_IsPlaying)
                    {
                        yield return null;
                    }
                    this.PlayAnimeAndMoveAsync(CharaAnime.Situp, this.param.ridePoint, animeManager.GetAnimeLength(CharaAnime.Situp));
                    yield return null;
                    yield return null;
                }
                else if (this.param.characterIndex == 0)
                {
                    // The int overload of Random.Range excludes maxTurm, so 2 and 5 give 2, 3 or 4
                    // turns.
                    int randomTurm = UnityEngine.Random.Range(this.param.minTurm, this.param.maxTurm);
                    for (int turmCount = 0; turmCount < randomTurm; turmCount ++)
                    {
                        // Setting m_IsPlaying at the start of each turn keeps the sitters seated
                        // while index 0 works.
                        rickhaw.m_IsPlaying = true;
                        this.SetLookDirection(this.param.lookPoint);
                        this.character.SetFront();
                        base.animeManager.PlayLoop(CharaAnime.HalfSitting, false);
                        yield return null;
                        this.WaitForSecondWithRequestingAbort(0.5f);
                        yield return null;
                        // IsOnRickhaw is true only across the standby and Rickshaw loops of a
                        // turn. It is cleared once more after the loop, together with m_IsPlaying,
                        // which lets the sitters get up.
                        this.rickhaw.IsOnRickhaw(true); 
                        this.PlayLoop(CharaAnime.Standby_Rickshaw);
                        this.WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(2.0f, 5.0f));
                        yield return null;
                        this.PlayLoop(CharaAnime.Rickshaw);
                        this.WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(this.param.minSitTime, this.param.maxSitTime));
                        yield return null;
                        this.rickhaw.IsOnRickhaw(false);
                        base.animeManager.PlayLoop(CharaAnime.HalfSitting, false);
                        yield return null;
                        this.WaitForSecondWithRequestingAbort(0.5f);
                        yield return null;
                        this.PlayAnimeAsync(CharaAnime.FarmCare, false);
                        yield return null;
                    }
                    this.rickhaw.IsOnRickhaw(false);
                    rickhaw.m_IsPlaying = false;
                }
                this.SetLookDirection(this.param.jumpPoint);
                this.PlayJumpMotionAsync(this.param.jumpPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
                yield return null;
            }
            Debug.Log("characharacharacharacharacharacharacharacharachara:" + param.characterIndex);
            // The slot is released before the walk back. OnFinished calls Release again when the
            // state ends.
            this.rickhaw.Release(this, this.param);
            playing = false;
            GotoWalkLinerNoNormalize(param.entryPoint, null, 1f);
            yield return null;
        }
        else
        {
            // If an abort is requested before the routine starts, riding is skipped: the cat plays
            // the heartbroken animation and walks back to the entry point.
            playing = false;
            this.PlayAnimeAsync(CharaAnime.Heartbroken, 3, false);
            yield return null;
            GotoWalkLinerNoNormalize(param.entryPoint, null, 1f);
            yield return null;
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
        // Clears playing and hands the slot back right after the base moving routine is started,
        // the same release-and-finish pair that OnFinished uses.
        playing = false;
        if ((rickhaw != null) && (param != null))
        {
            rickhaw.Release(this, param);
            rickhaw.Finish(param);
        }
        yield return null;
    }
}
