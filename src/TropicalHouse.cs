/*
 * Lets characters claim a house decoration through one of several entry points, and gives each one
 * its own placed copy of that entry's scripted route. The int used is a bitmask: bit i is set
 * while entry i is taken. IsUsable sets the bit, and Finish clears it, so callers must pass
 * RoutineParam.useFlag back to Finish when the routine ends. When simultaneousUse is off, any set
 * bit blocks every entry. OpenDoor and CloseDoor are coroutines that swap the two door objects
 * after about a second.
 */
using UnityEngine;
using System.Collections;

public class TropicalHouse : DecopartsManager
{
	[System.SerializableAttribute()]
	public class Route : System.ICloneable
	{
		public Vector3 p;
		public ActionType actionType;
		public float charaRotate;
		public bool reversePoint;
		public bool inSideDoorAction;
		public bool closeDoorAction;
		public bool outSideDoorAction;
		public float runningSpeed = 1.0f;
		public bool end;
		public object Clone() { return MemberwiseClone(); }
	}

	[System.SerializableAttribute()]
	public class RoutineParam : System.ICloneable
	{
		/// <summary>
		/// Copies each element, not just the array, so changes to the copy leave the serialized
		/// routes untouched. A null array or element throws.
		/// </summary>
		static private Route[] RoutesClone(Route[] routes)
		{
			Route[] ret = new Route[routes.Length];
			for(int i = 0; ret.Length > i; ++i)
			{
				ret[i] = (Route)routes[i].Clone();
			}
			return ret;
		}

		public Route[] routes;
		public Route[] action;
		public Route[] exit;
		public int useFlag;
		public Vector3 entryPoint;
		public object Clone()
		{
			// MemberwiseClone alone would share the three arrays with m_param. IsUsable rewrites
			// each Route.p in place, so the arrays are cloned again here.
			RoutineParam ret = (RoutineParam)MemberwiseClone();
			ret.routes = RoutesClone(routes);
			ret.action = RoutesClone(action);
			ret.exit = RoutesClone(exit);
			return ret;
		}
	}
	
	[SerializeField]
    public enum ActionType
	{
		JUMP= 0,
		LOW_WALK,
		WALK,
		ACTION,
		RUN
	};
	public Vector3 baseOffset = new Vector3(0f,0f,0.012f);
    public float jumpSpeed = 7.2f;
	public float endParsent = 30f;
	public float waitTimeOnTop = 0.5f;
	public float reverseParsent = 100f;

	
	public Vector3[] entryPoints;
	public Vector3 reverseBaseOffset;
	public Vector3 sitdownOffset;
	public Vector3 jumpOffset;
	public float sitdownTime;
	public int maxUseCount;
	public RoutineParam[] m_param;
    [SerializeField]
	private CharacterState currentState = CharacterState.Decoparts_TropicalHouse;

	[SerializeField]
	private bool simultaneousUse;
	
	[SerializeField]
	private TapSound m_soundAction;
	
	// ドアギミック用
	[SerializeField]
	private GameObject openDoor;
	[SerializeField]
	private GameObject closeDoor;
	private bool _isDoorOpend = false;
	public bool isDoorOpend{ 
		get{ return _isDoorOpend; }
	}

	[SerializeField]
	private System.Collections.Generic.Stack<int>	m_playIndex = new System.Collections.Generic.Stack<int>();
	public float roomPersent = 50f;
    public float minPlayTime = 10;
    public float maxPlayTime = 20;
    private int used;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

    public override bool IsBusy()			// 入室に使用しない
    {
        return used != 0;
    }

    public override bool IsAllBusy()	//有効なエントリーポイントが全部埋まっている
    {
        // Example with three entries and simultaneous use: the full mask is (1<<3)-1 = 7, so the
        // house is all busy only when used equals 7.
        return ( !simultaneousUse && used != 0 ) || ( simultaneousUse && used == ( ( 1 << entryPoints.Length ) - 1 ));
    }


    public override bool IsPlayingAnimation()
		// 又は使用中
	{
		return !simultaneousUse ? IsBusy() : IsAllBusy();
	}
	
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {

        if (simultaneousUse)
        {
            // Shift binds tighter than &, so this tests bit entryPointIndex of used.
            return ((1 << entryPointIndex & used) != 0);
        }


        return used != 0;
    }
	
	void Awake()
	{
		base.Awake();
        used = 0;
	}

	public void Finish( int pUseFlag )				// 任意のエントリーからの使用を終了しエントリー可能にする
    {
        // Clears only the bits in pUseFlag, so other entries stay claimed. A value of 0 changes
        // nothing.
        used &= ~pUseFlag;
	}


    public void ResetDoor()
    {
        _isDoorOpend = false;

    }
	public IEnumerator OpenDoor()
	{
		float t_wait = 0f;
		// Waits until about one second of frame time has passed before swapping the door objects.
		while( t_wait < 1.0f  )
		{
			t_wait += Time.deltaTime;
			yield return null;
		}

		closeDoor.SetActive( false );
		openDoor.SetActive( true );
		_isDoorOpend = true;
		
		yield return null;
	}

	public IEnumerator CloseDoor()
	{
		float t_wait = 0f;
		while( t_wait < 1.0f  )
		{
			t_wait += Time.deltaTime;
			yield return null;
		}
		closeDoor.SetActive( true );
		openDoor.SetActive( false );
		_isDoorOpend = false;

		yield return null;
	}

	public void PlayRandomSE()
	{
		if( m_soundAction != null )
		{
			m_soundAction.PlayForceRandomSE();
		}
	}

	private void _NormalizeRoutes( Route[] routes )
	{
		for( int i = 0; i < routes.Length; ++i )
		{
			// Overwrites p in place with the TransformPoint result, so it must only be given
			// cloned arrays.
			routes[i].p = TransformPoint( routes[i].p );
		}
	}
			
	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		if (!simultaneousUse && used != 0)
		{
			return null;
		}

		//エントリー可能か？
			//近傍に猫がいるか？

		Vector3 localDelta = chara.transform.localPosition - transform.localPosition;
		// Compares the character's offset from this object, in the parent's local space, against
		// each entry point after RevisionTurn. The first free entry within
		// ENTRY_DISTANCE_LIMIT_SQR, which is a squared distance, wins.
		for(int i = 0; entryPoints.Length > i; ++i)
		{
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);
            int useFlag = 1 << i;
            if (( useFlag & used ) != 0)
            {
                continue;
            }
			if ((entryPoint - localDelta).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

            // The bit is claimed before the param is built, so later IsUsable calls skip this
            // entry. m_param needs an element for every entry point.
            used |= useFlag;

			RoutineParam		param	= (RoutineParam)m_param[i].Clone();
			_NormalizeRoutes( param.routes );
			_NormalizeRoutes( param.action );
			_NormalizeRoutes( param.exit );
            param.useFlag = useFlag;
			param.entryPoint = TransformPoint( entryPoints[i] );
			return CreateParam( CharacterState.Decoparts_TropicalHouse, param );
		}
		// Reached when every entry is taken or none is close enough.
		return null;
	}

}
