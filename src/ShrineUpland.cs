/*
 * Hands out a fixed set of per-visitor routines for a decoration whose queue is run by an
 * ExtendedQueueSystem. Each RoutineParam template in paramList is a slot. Assign claims the first
 * free slot by setting its bit in m_Used, deep-clones the template and moves all of its points
 * into world space through TransformPoint, and Finish releases the bit and the count again.
 * Admission from the queue is gated by the acceptable flag: AcceptableFromQueue closes it after
 * each admission and Finish or Accept reopen it, so characters are let in one at a time. Entry
 * points, per-entry busy checks and usability are delegated to the queue component found in Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShrineUpland : DecopartsManager {
    public enum MoveState {
        WAIT,
        ACTION,
        FINISH,
        ABORT,
    }

    [Serializable]
    public class ActionParam : ICloneable {
        public Vector3 p;
        public CharaAnime anime;
        public bool isFront;
        public bool isRight;
        public bool isStay;
        public bool isEnd;
        public float charaRotate;
        public float speed = 1.0f;

        /// <summary>
        /// A shallow copy is enough for these value fields, and RoutineParam.Clone relies on it so
        /// that transformed positions land in the copy.
        /// </summary>
        public System.Object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    [Serializable]
    public class RoutineParam : ICloneable
    {
        public Vector3 entryPoint;
        public Vector3 endPoint;
        public Vector3 exitPoint;
        public List<ActionParam> actions;

        public int index;
        /// <summary>
        /// Single bit naming the paramList slot this copy came from; Assign sets it, and it is what
        /// Finish clears from m_Used.
        /// </summary>
        public int useMask;

        private static ActionParam[] ActionClone(ActionParam[] actions)
        {
            ActionParam[] ret = new ActionParam[actions.Length];
            for(int i = 0; i < ret.Length; ++i)
                ret[i] = (ActionParam)actions[i].Clone();

            return ret;
        }

        private static Vector3 PosClone(Vector3 pos)
        {
            return new Vector3(pos.x, pos.y, pos.z);
        }

        public System.Object Clone()
        {
            // MemberwiseClone carries index and useMask across; the points and the actions list
            // are then replaced so that Assign's transforms never write into the serialized
            // template.
            var clone = (RoutineParam)this.MemberwiseClone();

            clone.entryPoint = PosClone(this.entryPoint);
            clone.endPoint = PosClone(this.endPoint);
            clone.exitPoint = PosClone(this.exitPoint);
            // Each ActionParam is cloned into a new list, so editing p on the copy leaves
            // paramList untouched.
            clone.actions = new List<ActionParam>(ActionClone(this.actions.ToArray()));

            return clone;
        }
    }

    private ExtendedQueueSystem queue;

    /// <summary>
    /// Bit i is set while paramList[i] is handed out.
    /// </summary>
    private int m_Used = 0;
    /// <summary>
    /// Number of slots handed out; Assign and Finish keep it in step with m_Used.
    /// </summary>
    private int m_UseCount = 0;
    [SerializeField]
    private UnityEngine.Animation bellAnimation;
    [SerializeField]
    private string beginAnimName = string.Empty;
    [SerializeField]
    private string endAnimName = string.Empty;
    [SerializeField]
    public RoutineParam[] paramList;
    [SerializeField]
    public bool EditBaseParam = true;
    [SerializeField]
    public bool EditActionParam = true;
    /// <summary>
    /// Admission gate: true when the next queued character may enter.
    /// </summary>
    bool acceptable = true;

    public override UnityEngine.Vector3[] GetEntryPoints()
    {
        return queue.GetEntryPoints();
    }

    public override bool IsBusy()
    {
        // Always false; occupancy is judged through the queue system and AcceptableFromQueue
        // instead.
        return false;
    }

    public override bool IsAllBusy()
    {
        return false;
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return queue.IsBusyByEntryPoint(entryPointIndex);
    }

    public override bool UsedQueueSystem()
    {
        return true;
    }

    protected override Param IsUsable(Character chara)
    {
        return queue.IsUsable(chara);
    }

    public override bool AcceptableFromQueue()
    {
        // Returns true at most once until reopened, because a successful check closes the gate, so
        // a second call before Finish or Accept gives false even with slots free.
        bool result = acceptable && !this._Full();

        if(result)
        {
            this.acceptable = false;
        }

        return result;
    }

    protected override void Awake()
    {
        base.Awake();
        this.acceptable = true;
        this.m_UseCount = 0;

        // Must run before any entry-point, busy or usable query, since they all go through queue.
        this.queue = this.GetComponent<ExtendedQueueSystem>();
    }

    public void Finish(int useFlag)
    {
        this.acceptable = true;
        this.m_UseCount--;
        this.m_Used &= ~useFlag;
    }

    private bool _Full()
    {
        // True once every slot is taken; with 3 templates, counts 0 to 2 are not full and 3 is.
        return this.m_UseCount > this.paramList.Length - 1;
    }

    public void Accept()
    {
        if(!this._Full())
        {
            this.acceptable = true;
        }
    }

    public void PlayBellAnimation()
    {
        // Both clip names are required even though each call plays only one of them.
        if(this.bellAnimation == null || this.beginAnimName == string.Empty || this.endAnimName == string.Empty)
            return;

        // Stopping first restarts the clip from its start even when it is already playing.
        this.bellAnimation.Stop();
        this.bellAnimation.Play(this.beginAnimName);
    }


    public void StopBellAnimation()
    {
        if(this.bellAnimation == null || this.beginAnimName == string.Empty || this.endAnimName == string.Empty)
            return;

        this.bellAnimation.Stop();
        this.bellAnimation.Play(this.endAnimName);
    }

    public RoutineParam Assign(Character chara)
    {
        for(int i = 0; i < this.paramList.Length; ++i)
        {
            int mask = 1 << i;
            
            // Free slot found; the template is cloned so that transformed points do not pile up on
            // it across uses.
            if((mask & this.m_Used) == 0)
            {
                var param = (RoutineParam)this.paramList[i].Clone();

                this.m_Used |= mask;

                param.entryPoint = this.TransformPoint(param.entryPoint);
                param.endPoint = this.TransformPoint(param.endPoint);
                param.exitPoint = this.TransformPoint(param.exitPoint);
                param.useMask = mask;
                // ToArray copies only references, so the ActionParam objects inside param.actions
                // are the ones transformed.
                _NormalizeActionParams(param.actions.ToArray());

                this.m_UseCount++;
                return param;
            }
        }

        // Reached only when every slot bit is already set.
        return null;
    }

    private void _NormalizeActionParams(ActionParam[] actions)
    {
        for(int i = 0; i < actions.Length; ++i)
        {
            actions[i].p = this.TransformPoint(actions[i].p);
        }
    }

    private void _NormalizePositions(Vector3 pos)
    {
        pos = this.TransformPoint(pos);
    }

    private void _NormalizePositions(List<Vector3> poses)
    {
        for(int i = 0; i < poses.Count; ++i)
        {
            poses[i] = this.TransformPoint(poses[i]);
        }
    }
}
