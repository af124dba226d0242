/*
 * Gives a character one of several entry points on this decoration, and m_Used keeps one bit for
 * each entry point. IsUsable tries the entry points in shuffled order and takes the first unused
 * one near the character. It sets that entry point's bit, records the character and returns a
 * BreadCornet state parameter carrying the route. Finish clears the bit and drops the character.
 * Clear wipes all of this on Awake, a move or a turn.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

public class BreadCornet : DecopartsManager
{
	public enum ActionType
	{ 
		BRIDGE1,
		UNDER,
		NUM
	}

    /// <summary>
    /// Passed to the character's routine; useFlag must come back to Finish to free the entry point.
    /// </summary>
    public class RoutineParam
    {
        public ActionType		actionType;
        public Vector3			entryPoint;
        public Vector3			actionPoint;
        public int				index;
        public int				useFlag;
        public RouteParam		routeParam;
    }

    [System.Serializable]
    public class RouteParam
    {
        public ActionType		type;
        public Vector3[]		path;
    }

    public Vector3[]			entryPoints;
    public RouteParam[]			routeParam;

    /// <summary>
    /// Bit j set means entryPoints[j] is taken, so index 2 uses mask 4.
    /// </summary>
    private int					m_Used;
    private int					m_PrevUsed;
    private float				m_WaitTime;
    private float				m_WaitTimeMax;
    private List<Character>		m_CharaList = new List<Character>();

    private void Clear()
    {
        m_Used			= 0;
        m_PrevUsed		= 0;
        m_WaitTime		= 0f;
        m_WaitTimeMax	= 0f;
        m_CharaList.Clear();
    }

	/// <summary>
	/// Linear scan returning the first route whose type matches, or null when none does.
	/// </summary>
	public RouteParam GetRouteParam(ActionType type)
	{
		for (int i = 0; i < routeParam.Length; ++i)
		{
			if (routeParam[i].type == type) return routeParam[i];
		}

		return null;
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
 		m_Used	&= ~useFlag;
        if (m_CharaList.Contains(chara))
        {
            m_CharaList.Remove(chara);
        }
    }

    protected override Param IsUsable(Character chara)
    {
		int[] indices = new int[entryPoints.Length];
		
		int i;
		for (i = 0; i < indices.Length; ++i)
		{
			indices[i] = i;
		}

		int j;
		int t;
		// Swaps each slot with a random one, so free entry points are not always tried in the same
		// order.
		for (i = 0; i < indices.Length; ++i)
		{
			j = UnityEngine.Random.Range(0, indices.Length);
			t = indices[i];
			indices[i] = indices[j];
			indices[j] = t;
		}
	
        for (i = 0; i < entryPoints.Length; ++i)
		{
            j = indices[i];
            Vector3 point = RevisionTurn(entryPoints[j]);
				int index = j;
                int useFlag = 1 << index;

                if ((m_Used & useFlag) != 0)    continue;

                // Only x and y of the turn-corrected entry point minus the character's offset
                // count. An offset of (1, 1.5) gives 3.25 and passes the 3.3 limit, while (2, 0)
                // gives 4 and is skipped.
                Vector3 charaToEntory = point - (chara.transform.localPosition - transform.localPosition);
                Vector2 dir = new Vector2(charaToEntory.x, (point - (chara.transform.localPosition - transform.localPosition)).y);
                float sqr = dir.sqrMagnitude;
                if (sqr > 3.3f)         continue;

                m_Used |= useFlag;

                // The route is read from routeParam at the entry point's index, so the two arrays
                // must line up.
                RoutineParam routineParam = new RoutineParam()
                {
                    index			= j,
                    useFlag			= useFlag,
                    entryPoint		= TransformPoint(entryPoints[j]),
                    actionType		= routeParam[index].type,
					routeParam		= GetRouteParam(routeParam[index].type),
                };

                if (!m_CharaList.Contains(chara))
                {
                    m_CharaList.Add(chara);
                }
                return CreateParam(CharacterState.Decoparts_BreadCornet, routineParam);
        }

        return null;
    }

    protected override void Update()
    {
        base.Update();
    }
}
