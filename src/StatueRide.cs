/*
 * Assigns characters that come near a statue one of its entry points for a ride action, keeping a
 * bit per claimed point in m_Used and the claiming characters in m_CharaList. IsUsable takes the
 * first free point in reach and returns a Decoparts_StatueRide parameter carrying the IN route,
 * and Finish clears the bit again. Awake, OnChangePosition, OnChangeTurn and an Update in which
 * objManager is not fixed all call Clear, which drops every claim.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 銅像に立って座りながら寝る
/// </summary>
public class StatueRide : DecopartsManager
{
    public enum ActionType
    {
        IN = 0,
        NUM
    }

    /// <summary>
    /// Filled by IsUsable; the state must return useFlag to Finish, where it is cleared as a mask.
    /// </summary>
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 actionPoint;
        public ActionType actionType;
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

    private int m_Used = 0;
    private int m_PrevUsed = 0;

    private float m_WaitTime;
    private float m_WaitTimeMax;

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
    /// Linear search that returns null when no route has the type, so RoutineParam.param can be
    /// null.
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
    /// Entry point 0 maps to bit 1, and point 3 to bit 8.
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
            // Reach is tested on x and y only, within radius 2: a relative offset of (2, 1, 0)
            // gives 5 and is skipped.
            Vector3 entryPoint = RevisionTurn(entryPoints[index]);
            int bit = 1 << index;

            if ((bit & m_Used) != 0) continue;
            // An entry point that is out of reach is skipped, and the search goes on to the
            // next one.
            if (((Vector2)(entryPoint - localPosition)).sqrMagnitude > 4f) continue;

            // Claimed before the parameter is built, so the point stays taken until Finish or
            // Clear.
            m_Used |= bit;

            RoutineParam param;
            param = new RoutineParam();
            param.actionType = ActionType.IN;
            param.index = index;
            param.useFlag = bit;
            param.entryPoint = TransformPoint(entryPoints[index]);
            param.param = GetRouteParam(param.actionType);
            if (!m_CharaList.Contains(chara)) m_CharaList.Add(chara);
            return CreateParam(CharacterState.Decoparts_StatueRide, param);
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
