/*
 * Lets characters near a statue claim its entry points for a close-look action, one bit of m_Used
 * per point. IsUsable gives the first free point in reach to the character, records it in
 * m_CharaList and returns a Decoparts_StatueLook parameter with the IN route and the
 * timeMin/timeMax range. Finish hands the bit back. Clear drops every claim on Awake, after a move
 * or turn, and on each Update while objManager is not fixed.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 銅像+何かの接写
/// </summary>
public class StatueLook : DecopartsManager
{
    public enum ActionType
    {
        IN = 0,
        NUM
    }

    /// <summary>
    /// Built by IsUsable; useFlag is the bit the character must pass back to Finish to free its
    /// point.
    /// </summary>
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 actionPoint;
        public ActionType actionType;
        public float timeMin;
        public float timeMax;
        public int index;
        public int useFlag;
        public RouteParam param;
    }

    [System.Serializable]
    public class RouteParam
    {
        public ActionType type;
        public Vector3[] path;

        public int index = 0;
    }

    public Vector3[] entryPoints;
    public RouteParam[] routeParam;

    public bool reversFlag;

    private int m_Used = 0;
    private int m_PrevUsed = 0;

    private float m_WaitTime;
    private float m_WaitTimeMax;

    public float timeMin = 1.5f;
    public float timeMax = 2.0f;

    private List<Character> m_CharaList = new List<Character>();

    private void Clear()
    {
        m_Used = 0;
        m_PrevUsed = 0;

        m_WaitTime = 0f;
        m_WaitTimeMax = 0f;

        m_CharaList.Clear();
    }

    /// <summary>
    /// Returns the first route whose type matches, or null if none does; with duplicate types the
    /// earlier entry wins.
    /// </summary>
    public RouteParam GetRouteParam(ActionType type)
    {
        for (int i = 0; i < routeParam.Length; i++)
        {
            if (routeParam[i].type == type) return routeParam[i];
        }
        return null;
    }

    /// <summary>
    /// Index 2 reads bit value 4.
    /// </summary>
    public bool IsActive(int index)
    {
        if ((m_Used & (1 << index)) != 0) return true;
        else return false;
    }

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

    protected override void Awake()
    {
        base.Awake();
        Clear();
    }

    protected override void OnChangePosition()
    {
        Clear();
    }

    protected override void OnChangeTurn()
    {
        Clear();
    }

    public void Finish(int useFlag, Character chara, int index)
    {
        m_Used &= ~useFlag;

        if (m_CharaList.Contains(chara)) m_CharaList.Remove(chara);
    }

    protected override Param IsUsable(Character chara)
    {
        Vector3 localPosition = chara.transform.localPosition - transform.localPosition;

        for (int i = 0; i < entryPoints.Length; i++)
        {
            int index = i;
            // The distance check reads only x and y: an offset of (1.5, 1.5, 9) gives 4.5, over
            // the limit of 4, while (1, 1, 9) gives 2 and passes.
            Vector3 entryPoint = RevisionTurn(entryPoints[index]);
            int bit = 1 << index;

            if ((bit & m_Used) != 0) continue;
            // A free entry point out of reach is skipped, so later points are still tried.
            if (((Vector2)(entryPoint - localPosition)).sqrMagnitude > 4f) continue;

            // Setting the bit before returning keeps later calls off this point until Finish or
            // Clear.
            m_Used |= bit;

            RoutineParam param;
            param = new RoutineParam();
            param.actionType = ActionType.IN;
            param.index = index;
            param.useFlag = bit;
            param.timeMin = timeMin;
            param.timeMax = timeMax;
            param.entryPoint = TransformPoint(entryPoints[index]);
            param.param = GetRouteParam(param.actionType);
            if (!m_CharaList.Contains(chara)) m_CharaList.Add(chara);
            return CreateParam(CharacterState.Decoparts_StatueLook, param);
        }
        return null;
    }

    public override void TapAction() {
        base.TapAction();
    }

    protected override void Update()
    {
        base.Update();

        if (!objManager.IsFixed()) { Clear(); return; }
    }
}
