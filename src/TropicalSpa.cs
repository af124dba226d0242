/*
 * Lets characters claim one of several spa seats, each described by a serialized Action whose
 * EntryPoint is also that seat's entry point. Occupancy is a bitmask with bit i set while
 * action[i] is in use. IsUsable claims a bit and stores it as RoutineParam.useMask, which must be
 * handed back to Finish. Each claim gets a deep-cloned Action whose points are passed through
 * RevisionTurn, so the serialized data is left unchanged. CreateRipple spawns the ripple prefab as
 * a child at a given point.
 */
using UnityEngine;
using System.Linq;

public class TropicalSpa : DecopartsManager
{
	[SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_TropicalSpa;
    [SerializeField]
    private float minPlayTime = 10f;
    [SerializeField]
    private float maxPlayTime = 24f;

    [SerializeField]
    private Vector3 exitPoint;

	public enum ACTION_TYPE {
		MOVE = 0,
		DIVE_INTO_THE_BED = 1,
		LEG_SWING = 2,
		EXIT = 3,
		FOOT_BATH = 4,
		NORMAL_SIT = 5,
		NORMAL_SLEEP = 6,
	};
	
	[System.SerializableAttribute()]
	public class ActionParam : System.ICloneable
	{
		public Vector3		nextPoint;	// localPosition
		public CharaAnime	nextAnime;
		public ACTION_TYPE	actionType;
		public Vector3 nextPointOffset;
		public bool UseDirectionFront = false;
		public bool UseDirectionBack = false;
		public object Clone() { return MemberwiseClone(); }
	}

	[System.SerializableAttribute()]
	public class Action
	{
		public Vector3				EntryPoint;	// localPosition
		public Vector3				ExitPoint;
		public ActionParam[]		actionParams;
        public Vector3              rippleOffset;

		public object Clone()
		{
			// Clones actionParams again so that IsUsable's rewrite of nextPoint does not reach the
			// serialized array. A null actionParams throws.
			Action ret = (Action)MemberwiseClone();
			ret.actionParams = ActionParamClone(actionParams);
			return ret;
		}

		static private ActionParam[] ActionParamClone(ActionParam[] param)
		{
			ActionParam[] ret = new ActionParam[param.Length];
			for(int i = 0; ret.Length > i; ++i)
			{
				ret[i] = (ActionParam)param[i].Clone();
			}
			return ret;
		}
	}
	
	[SerializeField]
	private Action[]			action;

	public class RoutineParam
	{
		public Action action;
		public Vector3 exitPoint;
		public GameObject ripple;
		public Vector3 ripplePoint;
		public Vector3 ripplePoint1;
		public int index;
        public int useMask;
	}

	private int	used;
	
	[SerializeField]
	private GameObject		m_Ripple;
	
	private Animation		m_animation;
	private Animation CachedAnimation
	{
		get
		{
			if(null == m_animation)
			{
				m_animation = GetComponent<Animation>();
			}
			return m_animation;
		}
	}
	private Vector3[]		m_entryPoints;
	/// <summary>
	/// Built from action on first access and then cached, so later changes to action are not
	/// reflected.
	/// </summary>
	private Vector3[] entryPoints { get {
		if(null == m_entryPoints)
		{
			m_entryPoints = GetEntryPointArray();
		}
		return m_entryPoints;
	} }
	
	private Transform m_trans;
	public Transform CachedTrans
	{
		get
		{
			if(null == m_trans)
			{
				m_trans = transform;
			}
			return m_trans;
		}
	}	
	public float GetPlayTime()
	{
		// Picks a random float between minPlayTime and maxPlayTime.
		return Random.Range( minPlayTime, maxPlayTime );
	}
	
	private Vector3[] GetEntryPointArray()
	{
		return action.Select( x => x.EntryPoint ).ToArray();
	}
		
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}
	
	public override bool IsBusy()			// 入室に使用しない
	{
		return used != 0;
	}
	
	public override bool IsAllBusy()
	{
		// Example with two actions: the mask is 3, so all busy means bits 0 and 1 of used are both
		// set.
		int mask = ( 1 << entryPoints.Length ) - 1;
		return ( used & mask ) == mask;
	}
	
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return ( used & ( 1 << entryPointIndex )) != 0;
	}

	public override bool IsPlayingAnimation()
		// 又は使用中
	{
		return IsAllBusy();
	}
	
	protected override void Awake()
	{
		base.Awake();
		used = 0;
	}
	
	public void Finish( int useMask )
	{
        // Clears just the bits of useMask and leaves other seats claimed.
        used &= ~useMask;
	}
	
	public void CreateRipple(Vector3 pPoint)
	{
		if(null != m_Ripple)
		{
			GameObject o = DecopartsUtil.PrefabController.CloneAsChildren(m_Ripple, transform, DecopartsUtil.CloneMode.FollowParent);
			// Places the ripple at pPoint relative to this object's localPosition, and resets the
			// ripple's world rotation.
			o.transform.localPosition = pPoint - transform.localPosition;
			o.transform.rotation = Quaternion.identity;
			o.SetActive(true);
		}
	}

	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		Vector3 localDelta = chara.transform.localPosition - transform.localPosition;
		// Free seats are tried in array order. The first whose turned entry point lies within
		// ENTRY_DISTANCE_LIMIT_SQR of the character wins.
		for(int i = 0; action.Length > i; ++i)
		{
            int useFlag = 1 << i;
			if (( used & useFlag ) != 0)
			{
				continue;
			}

			var param = new RoutineParam();

			//アクションセットをとる
			param.action = action[i].Clone() as Action;
			var entryPoint = param.action.EntryPoint;
			entryPoint = RevisionTurn(entryPoint);
			if ((entryPoint - localDelta).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			// The exit point comes from the shared exitPoint field, not from the chosen Action's
			// ExitPoint.
			param.exitPoint = RevisionTurn(exitPoint);

			for(int u = 0; u < param.action.actionParams.Length; ++u)
			{
				param.action.actionParams[u].nextPoint = RevisionTurn(param.action.actionParams[u].nextPoint);
			}
			param.action.EntryPoint = entryPoint;
			param.ripple = m_Ripple;
            param.index = i;
            param.useMask = useFlag;

            // The seat is claimed only after every check passes, so a skipped seat stays free. The
            // method returns null below when no seat qualifies.
            used |= param.useMask;
			return CreateParam(changeState, param);
		}

		return null;
	}
}
