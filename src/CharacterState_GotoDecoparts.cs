/*
 * Runs a character to a free entry point of a decoration part and tries to use it. Routine
 * validates the target, then picks an entry point, either from a one-off offset or through
 * _GetNearEntryPoint. It runs there and repeats until the point is still free and the character
 * sits on it. Two interrupts either abort the state or reset the move when the chosen entry turns
 * busy. The AquireGotoDecoparts call in Routine is paired with ReleaseGotoDecoparts in OnFinished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_GotoDecoparts : CharacterStateBase
{
    public class TargetParam
    {
        public ObjectManager Obj;

        /// <summary>
        /// When set, this is used once as the first entry point and then cleared, so later passes
        /// search normally.
        /// </summary>
        public UnityEngine.Vector3? Offset;

        public TargetParam(ObjectManager obj, UnityEngine.Vector3? offset = null)
        {
            this.Obj = obj;
            this.Offset = offset;
        }
    }
    private DecopartsManager decoparts;
    /// <summary>
    /// Every component is float.MaxValue until an entry point is chosen.
    /// </summary>
    private UnityEngine.Vector3 entryPoint = new UnityEngine.Vector3(3.40282347E+38f, 3.40282347E+38f, 3.40282347E+38f);
    /// <summary>
    /// -1 means no pooled entry point is held, as after using Offset; _IsBusy then reports not
    /// busy.
    /// </summary>
    private int entryPointIndex = -1;
    public CharacterState_GotoDecoparts(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.GotoDecoparts, CharacterStateType.Free)
    {
        RoutineTraits = Character.ROUTINE_TRAITS.DelayMovedState;
        RegisterInterrupt(RequestingAbort, _AbortRoutine);
        RegisterInterruptImmediateAction(_IsBusyAndVisiable, _FaildUse);
    }

    private bool _IsBusy()
    {
        return !(this.decoparts == null) && this.entryPointIndex != -1 && (this.decoparts.IsAllBusy() || this.decoparts.IsBusyByEntryPoint(this.entryPointIndex));
    }

    private bool _GetNearEntryPoint(out UnityEngine.Vector3 entryPoint)
    {
        entryPoint = UnityEngine.Vector3.zero;
        if (this.decoparts == null || this.decoparts.IsAllBusy())
        {
            return false;
        }
        if (!this.decoparts.IsReady())
        {
            return false;
        }
        UnityEngine.Vector3[] entryPoints = this.decoparts.GetEntryPoints();
        // Distances are compared in the part's local frame. Example: character at (5,3) and part
        // at (4,2) give (1,1); entry (1,0) is 1 away squared and (-1,1) is 4 away, so index 0
        // wins.
        UnityEngine.Vector3 relativePosition = this.GetPosition() - this.decoparts.transform.localPosition;
        float nearestDistance = 3.40282347E+38f;
        UnityEngine.Vector3 nearestPoint = UnityEngine.Vector3.zero;
        int nearestIndex = -1;
        for (int i = 0; i < entryPoints.Length; i++)
        {
            if (!this.decoparts.IsBusyByEntryPoint(i))
            {
                UnityEngine.Vector3 point = entryPoints[i];
                float distance = (relativePosition - point).sqrMagnitude;
                // Using <= lets a later entry win a tie. With the queue system, the first free
                // entry is taken without checking the rest.
                if (distance <= nearestDistance)
                {
                    nearestPoint = point;
                    nearestDistance = distance;
                    nearestIndex = i;
                    if (this.decoparts.UsedQueueSystem())
                    {
                        break;
                    }
                }
            }
        }
        // The distance stays at the sentinel only when every entry was busy.
        if (nearestDistance == 3.40282347E+38f)
        {
            return false;
        }
        entryPoint = nearestPoint;
        this.entryPointIndex = nearestIndex;
        return true;
    }

    public override IEnumerator Routine(object param_, bool resumed)
    {
        CharacterState_GotoDecoparts.TargetParam param = (CharacterState_GotoDecoparts.TargetParam)param_;
        if (param.Obj == null)
        {
            QuitCurrentState();
            yield return null;
        }

        this.decoparts = param.Obj.GetComponent<DecopartsManager>();

        if (this.decoparts == null)
        {
            QuitCurrentState();
            yield return null;
        }
        decoparts.AquireGotoDecoparts();

        if (!this.decoparts.CanUsing())
        {
            QuitCurrentState();
            yield return null;
        }
        if (!this.decoparts.IsWearingEnable() && this.character.m_AccessoryManager.CanUnset())
        {
            QuitCurrentState();
            yield return null;
        }
        // On queue-based parts, the move is also reset whenever the held entry or the whole part
        // turns busy, not only on the last leg of the move.
        if (this.decoparts.UsedQueueSystem())
        {
            RegisterInterruptImmediateAction(_IsBusy, ResetMove);
        }
        RegisterMoveTarget(param.Obj);
        while (true)
        {
            entryPointIndex = -1;
            if (param.Offset.HasValue)
            {
                entryPoint = param.Offset.Value;
                param.Offset = null;
            }
            else if (!_GetNearEntryPoint(out entryPoint))
            {
                UnregisterMoveTarget();
                RunAsyncAndBlockedResume(_NoUseRoutine());
                yield return null;
            }
            GotoRunning(param.Obj, entryPoint, false);
            yield return null;
            if (IsObjectDestroyed())
            {
                PlayAnimeAsync(CharaAnime.Angry, false);
                QuitCurrentState();
                yield return null;
            }
            // Arrival counts when the entry is still free, or came from Offset, and the character
            // is adjusted onto the part position plus entryPoint. Otherwise a new entry point is
            // searched for.
            if (entryPointIndex == -1 || !this.decoparts.IsBusyByEntryPoint(entryPointIndex))
            {
                if (IsAdjusted(this.decoparts.transform.localPosition + entryPoint))
                {
                    break;
                }
            }
        }
        this.character.Escaping = false;
        UnregisterMoveTarget();
        ResetUseDecoparsTime();
        if (!RequestingAbort())
        {
            TryUseDecoparts();
        }
        QuitCurrentState();
    }
    public IEnumerator _AbortRoutine()
    {
        // The angry reaction is shown only when the next state is a working one.
        if (IsNextStateWorking())
        {
            PlayAnimeAsync(CharaAnime.Angry);
            yield return null;
        }
        QuitCurrentState();
        yield break;
    }

    public bool _IsBusyAndVisiable()
    {
        // A busy entry triggers _FaildUse only on the last linear leg of the move; _FaildUse
        // resets the move and clears the held entry.
        return MoveOnLastLinear && _IsBusy();
    }

    private void _FaildUse()
    {
        ResetMove();
        entryPointIndex = -1;
    }

    public IEnumerator _NoUseRoutine()
    {
        // Angry always plays when no part was found, and otherwise with an AngryInNouseDecoparts
        // percent chance. Sleep then follows with its own percent chance when sleeping is
        // possible; otherwise the state quits.
        if (decoparts == null || UnityEngine.Random.Range(0, 100) < this.Param.AngryInNouseDecoparts)
        {
            PlayAnimeAsync(CharaAnime.Angry, false);
            yield return null;
        }

        if (UnityEngine.Random.Range(0, 100) < this.Param.SleepInNouseDecoparts && DoesPossiableSleep())
        {
            ChangeState(CharacterState.Sleep, null);
            yield break;
        }

        QuitCurrentState();
    }

    public override void OnFinished()
    {
        if (decoparts != null)
        {
            decoparts.ReleaseGotoDecoparts();
        }

        base.OnFinished();
    }
}
