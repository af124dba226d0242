/*
 * Hands out the slots of a pool prop to characters, one slot per configured Action, and records
 * which slots are taken in a bitmask. IsUsable clones the first free action whose entry point lies
 * within ENTRY_DISTANCE_LIMIT_SQR of the character. It runs the clone's points through
 * RevisionTurn, claims that action's bit and wraps the copy with CreateParam under changeState.
 * Finish clears the bits it is given, so passing RoutineParam.usemask frees that slot again. The
 * busy queries read the same mask, and Awake resets it and initializes the HugePoolBoard
 * component.
 */
using UnityEngine;
using System;
using System.Linq;

public class HugePool : DecopartsManager
{
	public enum ACTION_TYPE
	{
		MOVE = 0,
		DIVE,
		LEG_SWING,
		SWIM_START,
		SWIM,
		SWIM_AFTER_DIVE,
		EXIT,
		CLIMB,
		GLAD,
	}

	private const int SWIMMING_INDEX = 2;
    public int SWIM_INDEX
    {
        get { return SWIMMING_INDEX; }
    }

    private int[] DIVING_INDEX = { 3, 6, 7 };

	[System.Serializable]
	public class Action
	{
		public UnityEngine.Vector3 EntryPoint;
		public UnityEngine.Vector3 ExitPoint;
		public ActionParam[] actionParams;
		public UnityEngine.GameObject water;
		public UnityEngine.GameObject water_end;
		public float waterZOffset;
		public UnityEngine.Vector3 rippleOffset;

		private static ActionParam[] ActionParamClone( ActionParam[] param ) {
			var ret = new ActionParam[param.Length];
			for ( int i = 0; i < ret.Length; i++ )
				ret[i] = (ActionParam)param[i].Clone();
			return ret;
		}
	
		/// <summary>
		/// MemberwiseClone copies fields shallowly, so the actionParams array is copied element by
		/// element; without this, IsUsable would overwrite nextPoint in the serialized action every
		/// time it is claimed.
		/// </summary>
		public object Clone() {
			Action action = (Action)this.MemberwiseClone();
			action.actionParams = ActionParamClone(this.actionParams);
			return action;
		}
	}

	[System.Serializable]
	public class ActionParam : System.ICloneable
	{
		public Vector3 nextPoint;
		public Vector3 nextPointOffset;
		public CharaAnime nextAnime;
		public ACTION_TYPE actionType;

		public System.Object Clone()
		{
			return this.MemberwiseClone();
		}
	}

	public class RoutineParam {
		public Action action;
		public Vector3 exitPoint;
		public GameObject ripple;
		public int index;
		public int usemask;
	}

	[SerializeField]
	private Action[] action;
	[SerializeField]
	private GameObject m_Ripple;
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_HugePool;
	/// <summary>
	/// Bitmask of claimed actions: bit i is set while action[i] is in use, e.g. 0b101 means actions
	/// 0 and 2 are taken.
	/// </summary>
	private int used;
	public bool Swimming;
    [SerializeField]
    private Animation m_boardAnimation;
    public Animation BoardAnimation
    {
        get { return m_boardAnimation; }
    }
	private Vector3[] m_entryPoints;
    /// <summary>
    /// Built from the action array on first read and then reused, so later edits to action are not
    /// reflected here.
    /// </summary>
    private Vector3[] entryPoints {
        get {
            if (m_entryPoints == null)
            {
                m_entryPoints = GetEntryPointArray();
            }
            return m_entryPoints;
        }
    }

    private Transform m_trans;
    public Transform CacheTrans
    {
        get
        {
            if (m_trans == null)
            {
                m_trans = transform;
            }
            return m_trans;
        }
    }

    private HugePoolBoard m_board;
    public HugePoolBoard poolBoard
    {
        get
        {
            if (m_board == null)
            {
                m_board = GetComponent<HugePoolBoard>();
            }
            return m_board;
        }
    }

    private Vector3[] GetEntryPointArray()
    {
        return action.Select(x => x.EntryPoint).ToArray();
    }

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn( entryPoints );
    }

	public override bool IsBusy()
	{
		return 0 != used;
	}

    public override bool IsAllBusy() {
        // One bit per entry point, e.g. 3 entry points give (1 << 3) - 1 = 7; the pool is all busy
        // only when every one of those bits is set in used.
        int m = ( 1 << entryPoints.Length) - 1;
        return ( used & m ) == m;
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex) {
        return ( used & ( 1 << entryPointIndex ) ) != 0;
    }

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	protected override void Awake() {
		base.Awake();
		used = 0;
		Swimming = false;

        // Board init
        poolBoard.Initialize();
    }

	public void Finish( int useMask ) {
		// Clears only the bits in useMask, and bits that are already clear stay clear.
		used &= ~useMask;
	}

	public bool IsDiving( int index ) {
		foreach( var d in DIVING_INDEX ) {
			if( d == index ) return true;
		}
		return false;
	}

    /// <summary>
    /// Scans actions in order and claims the first one that is both free and close enough, so a
    /// character near two free entries gets the lower index; returns null when no action qualifies.
    /// </summary>
    protected override DecopartsManager.Param IsUsable( Character chara )
    {
        var charaPoint = chara.transform.localPosition - CacheTrans.localPosition;
        for ( int i = 0; i < action.Length; i++ ) {
            var mask = 1 << i;
            if ( 0 != ( used & mask ) ) continue;
            var param = new HugePool.RoutineParam();
            param.action = action[i].Clone() as Action;
            var entryPoint = param.action.EntryPoint;
            entryPoint = RevisionTurn( entryPoint );

            var validLen = entryPoint - charaPoint;
            if ( validLen.sqrMagnitude > HugePool.ENTRY_DISTANCE_LIMIT_SQR )
                continue;
            // Only each nextPoint and the EntryPoint go through RevisionTurn; ExitPoint and
            // nextPointOffset in the copy keep their authored values.
            for( int j = 0; j < param.action.actionParams.Length; j++ )
            {
                param.action.actionParams[j].nextPoint = RevisionTurn( param.action.actionParams[ j ].nextPoint );
            }
            param.action.EntryPoint = entryPoint;

            param.ripple = m_Ripple;
            param.index = i;
            param.usemask = mask;
            used |= param.usemask;
            return CreateParam( changeState, param );
        }
        return null;
    }
}
