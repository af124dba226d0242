/*
 * Runs a squirrel house where each visitor takes one of three actions (climb, song or sleep), each
 * with its own move route, and a bit per action in m_useBit marks which are taken. IsUsable checks
 * reach from an entry point in x and y only and picks a free action with GetFreeAction. It
 * reserves that action's bit and returns the route in the house's parent space; Finish clears the
 * bit. A coroutine started in Awake plays idle animations at random intervals, and TapAction fires
 * the particles and tree animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SquirrelHouse : DecopartsManager {

    /// <summary>
    /// Values 0 to 2 name actions and are used as bit positions. The BIT_ values are those bits as
    /// masks, and MAX means no free action.
    /// </summary>
    public enum ActionType
    {
    	CLIMB 	= 0,
    	SONG	= 1,
    	SLEEP	= 2,
    	MAX		= 3,
    	
    	BIT_CLIMB	= 1 << 0,
    	BIT_SONG	= 1 << 1,
    	BIT_SLEEP	= 1 << 2,
    	BIT_ALL		= BIT_CLIMB | BIT_SONG | BIT_SLEEP,
    }

	[SerializeField]
	public Vector3[] m_entryPoints;
	[SerializeField]
	private Vector3[] m_climbPoints;
	[SerializeField]
	private Vector3[] m_songPoints;
	[SerializeField]
	private Vector3[] m_sleepPoints;
    [SerializeField]
    private SequencialAnime[] m_animeList;

    [SerializeField]
    private ParticleSystem[] m_particles;
    [SerializeField]
    private SequencialAnime m_treeAnime;


	public class RoutineParam
	{
		public ActionType type;
		public Vector3 entryPoint;
		public Vector3[] movePoints;
	}

	/// <summary>
	/// Bit (1 &lt;&lt; type) is set while that action is taken.
	/// </summary>
	private int m_useBit;

	protected override void Awake()
	{
		base.Awake();
		m_useBit = 0;
        // Stopping first keeps a single OnUpdate loop running.
        StopCoroutine("OnUpdate");
		StartCoroutine("OnUpdate");
	}

    public override void TapAction()
    {
        base.TapAction();
        // Every particle system plays on each tap, while the tree animation is not restarted if it
        // is already playing.
        foreach(ParticleSystem t in m_particles)
        {
            t.Play();
        }
        if(!m_treeAnime.IsPlaying())
        {
            m_treeAnime.Play();
        }
    }

	public override bool IsBusy()
	{
		return m_useBit != 0;
	}

	public override bool IsAllBusy()
	{
		// Full only when all three action bits are set.
		return (m_useBit & (int)ActionType.BIT_ALL) == (int)ActionType.BIT_ALL;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		int bit = (1 << entryPointIndex);
		return (m_useBit & bit) == bit;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_entryPoints);
	}

	public void Finish(ActionType _type)
	{
		// For example, Finish(SLEEP) clears bit 1 << 2 = 4.
		m_useBit &= ~(1 << (int)_type);
	}
	
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		Vector3 diff = chara.transform.localPosition - transform.localPosition;

		if(IsAllBusy())
		{
			return null;
		}

		for (int i = 0; i < m_entryPoints.Length; i++)
		{
			Vector3 entryPoint = RevisionTurn(m_entryPoints[i]);

			// The z component is left out, so only x and y decide whether the character is in
			// reach.
			Vector2 v2D = new Vector2(entryPoint.x, entryPoint.y) - new Vector2(diff.x, diff.y);
			
			if(v2D.sqrMagnitude > Decoparts.ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			
			ActionType actionType =  GetFreeAction();

			// With no free action, no other entry point can help, so the search stops.
			if(actionType == ActionType.MAX)
			{
				break;
			}
			
			Vector3[] movePoints = GetRoutePoints(actionType);
			if(movePoints == null)
			{
				continue;
			}
			
			m_useBit |= (1 << (int)actionType);

            // Route points are relative to the house, so adding its local position puts them in
            // the same space as chara.transform.localPosition.
            Vector3 basePos = transform.localPosition;

            RoutineParam param = new RoutineParam();
            param.type = actionType;
			param.entryPoint = entryPoint + basePos;
			param.movePoints = RevisionTurn(movePoints);
            for (int n = 0; n < param.movePoints.Length; ++n)
                param.movePoints[n] += basePos;

			return base.CreateParam(CharacterState.Decoparts_SquirrelHouse, param);
		}
		return null;
	}

	
	/// <summary>
	/// An unknown type yields null, and IsUsable then moves on to the next entry point.
	/// </summary>
	private Vector3[] GetRoutePoints(ActionType _type)
	{
		switch(_type)
		{
			case ActionType.CLIMB:
				return m_climbPoints;
			case ActionType.SONG:
				return m_songPoints;
			case ActionType.SLEEP:
				return m_sleepPoints;
            default:
                return null;
		}
	}
	
	/// <summary>
	/// Returns MAX when all three action bits are set.
	/// </summary>
	public ActionType GetFreeAction()
	{
		if(IsFreeAction(ActionType.BIT_ALL))
		{
			if(IsFreeAction(ActionType.SONG))
			{
				return ActionType.CLIMB;
			}
			if(IsFreeAction(ActionType.SLEEP))
			{
				return ActionType.SONG;
			}
			if(IsFreeAction(ActionType.BIT_SLEEP))
			{
				return ActionType.SLEEP;
			}
		}
		return ActionType.MAX;
	}

	/// <summary>
	/// True unless every bit in _typeBit is set in m_useBit.
	/// </summary>
	private bool IsFreeAction(ActionType _typeBit)
	{
		return ((m_useBit & (int)_typeBit) != (int)_typeBit);
	}

    /// <summary>
    /// Gives each entry of m_animeList its own countdown of 3 to 10 seconds, plays the animation
    /// when its countdown runs out and draws a new one. It checks once per frame for as long as the
    /// coroutine runs.
    /// </summary>
    private IEnumerator OnUpdate()
    {
        float[] times = new float[m_animeList.Length];
        for(int i = 0 ; i < times.Length ; i++)
        {
            times[i] = Random.Range(3.0f, 10.0f);
        }

        while(true)
        {
            for(int i = 0 ; i < times.Length ; i++)
            {
                times[i] -= Time.deltaTime;
                if(times[i] <= 0)
                {
                    if(m_animeList.Length > i)
                    {
                        m_animeList[i].Play();
                    }
                    times[i] = Random.Range(3.0f, 10.0f);
                }
            }
            yield return null;
        }
    }
}
