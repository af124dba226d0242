/*
 * A decoration part that admits one character, and only while the reward state is LEVEL5. It also
 * switches the giraffe body, head, tail and thicket objects on and off as that state changes.
 * Update polls GiraffeEventUtil.GetRewardState each frame and compares it with the value from the
 * previous frame, so the resets run once per change of state rather than every frame. IsUsable
 * sets the m_IsUsing flag when a character is close enough and returns a parameter for
 * CharacterState.EventBreedGiraffe_Free; Finish clears the flag again. GetNextAction and
 * GetActionParam give the character's routine a weighted random action and an editable copy of
 * that action's settings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GiraffeEventReward : DecopartsManager
{
	[SerializeField]
	public Vector3 m_EntryPoint;
	
	[SerializeField]
	public exSprite m_GiraffeBody;
	
	[SerializeField]
	public exSpriteAnimation m_GiraffeHead;
	
	[SerializeField]
	public exSpriteAnimation m_GiraffeTail;
	
	[SerializeField]
	public Animation m_Thicket;
	
	/// <summary>
	/// The single occupancy flag. IsUsable sets it, Finish and Initialize clear it, and every busy
	/// query returns it.
	/// </summary>
	private bool m_IsUsing = false;
	/// <summary>
	/// The state seen on the previous Update, used to detect the frame on which the state changes.
	/// </summary>
	private GiraffeEventUtil.STATE m_PrevState;

	
	/// <summary>
	/// RIDE to CIRCUIT are 0 to 3 and GetActionParam uses them as indices into m_ActionParamList,
	/// so that list must follow this order. NONE and WAIT are negative, so they would be out of
	/// range as indices.
	/// </summary>
	public enum ACTION_TYPE
	{
		NONE = -2,
		WAIT = -1,
		RIDE = 0,
		SING,
		TREE,
		CIRCUIT,
		MAX,
	}

	[SerializeField]
	private List<RoutineParam> m_ParamList;
	[System.Serializable]
	public class RoutineParam
	{
		/// <summary>
		/// The number of slots this entry takes in the table that GetNextAction builds, so the
		/// weights are relative to the total. For example, 30 and 70 give 30% and 70%. Zero or a
		/// negative value adds no slots.
		/// </summary>
		public int actionPercent = 0;
		public ACTION_TYPE actionType;
	}

	[SerializeField]
	public List<ActionParam> m_ActionParamList;	
	[System.Serializable]
	public class ActionParam : System.ICloneable
	{
		public ACTION_TYPE actionType;
		public List<Vector3> actionPointList = null;
		public float minActionTime = 0.0f;
		public float maxActionTime = 0.0f;
		
		private static Vector3 PosClone(Vector3 pos)
		{
			return new Vector3(pos.x, pos.y, pos.z);
		}
		
		public object Clone()
		{
			// MemberwiseClone shares the list reference, so a new list is built to let callers
			// change points without touching the serialized list. actionPointList must not be null
			// here, because the loop enumerates it.
			ActionParam clone = (ActionParam)MemberwiseClone();
			clone.actionPointList = new List<Vector3>();
			foreach(Vector3 pos in actionPointList)
			{
				clone.actionPointList.Add(PosClone(pos));
			}
			return clone;
		}		
	}
	
	// 背景が持つ状態から何の実行回数なのかを返す.
	private GiraffeEventUtil.STATE m_NowState
	{
		get{return GiraffeEventUtil.GetRewardState();}
	}
	
	private GiraffeEventUtil.STATE LEVEL4
	{
		get { return GiraffeEventUtil.STATE.LEVEL4; }
	}
	
	private GiraffeEventUtil.STATE LEVEL5
	{
		get { return GiraffeEventUtil.STATE.LEVEL5; }
	}
	
	public override Vector3[] GetEntryPoints()
	{
		//入場条件の判定用
		if( m_IsUsing )
		{
			return null;
		}

		// Only LEVEL5 offers an entry point. A null result means the part cannot be entered now.
		if( m_NowState != GiraffeEventUtil.STATE.LEVEL5 )
		{
			return null;
		}
		
		return RevisionTurn( new Vector3[] { m_EntryPoint } );
	}
	
	public Vector3 GetEntryPoint()
	{
		return TransformPoint( m_EntryPoint );
	}
	
	public ObjectManager GetObjectManager()
	{
		return objManager;
	}

	override public bool IsBusy()
	{
		return m_IsUsing;
	}

	override public bool IsAllBusy()
	{
		return IsBusy();
	}

	override public bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return IsBusy();
	}

	override public bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}
	
	public void Finish()
	{
		m_IsUsing = false;
	}

	protected override void Awake()
	{
		base.Awake();
		Initialize();
	}
	
	protected override void Update()
	{
		base.Update();
		// While objManager reports not fixed, Initialize runs on every frame, which keeps clearing
		// m_IsUsing and resetting the objects.
		if( objManager != null && !objManager.IsFixed() )
		{
			Initialize();
		}
		
		//レベル5だったら
		if( m_PrevState != LEVEL5 && m_NowState == LEVEL5 )
		{
			// This runs only on the frame when the state first becomes LEVEL5. The reset applies
			// the LEVEL5 visibility, and then the head's repeating animation starts.
			ObjectReset();
			GiraffeHeadPlay();
		}
		
		//レベル4だったら
		if( m_PrevState != LEVEL4 && m_NowState == LEVEL4 )
		{
			// On entering LEVEL4, the reset hides the body, head and tail and shows the thicket.
			ObjectReset();
		}
		
		// This must be stored after both checks. If it were stored first, neither transition would
		// ever be seen.
		m_PrevState = m_NowState;
	}

	protected override void OnChangePosition()
	{
		Initialize();
	}

	protected override void OnChangeTurn()
	{
		Initialize();
	}

	private void Initialize()
	{
		m_IsUsing = false;
		
		ObjectReset();
	}
	
	protected override Param IsUsable(Character chara)
	{
		//入場条件の判定
		if( IsAllBusy() )
		{
			return null;
		}

		if( m_NowState != GiraffeEventUtil.STATE.LEVEL5 )
		{
			return null;
		}
		
		//判定に使用するデータの作成
		Vector3 pos = chara.transform.localPosition - transform.localPosition;
		//判定
		if (((RevisionTurn(m_EntryPoint) - pos).sqrMagnitude <= ENTRY_DISTANCE_LIMIT_SQR))
		{
			
			// The flag is set before returning, so IsAllBusy turns away the next character even
			// before Finish is called.
			m_IsUsing = true;
			
			//とりあえずキャラに突っ込むパラメータを作って入れられるようにしておく.
			Param param = new Param(this, this, CharacterState.EventBreedGiraffe_Free);
			return CreateParam(CharacterState.EventBreedGiraffe_Free, param);
		}
		
		return null;
	}
	
	
	private void _NormalizePositions(Vector3 pos)
	{
		pos = TransformPoint(pos);
	}
	private void _NormalizePositions(List<Vector3> poses)
	{
		for (int i = 0; i < poses.Count; ++i)
		{
			poses[i] = TransformPoint(poses[i]);
		}
	}
	
	public override bool IsAnimationEnable()
	{
		return !IsBusy();
	}
	
	public void PlayTapAnimation()
	{
		if( !m_IsUsing && m_NowState == GiraffeEventUtil.STATE.LEVEL5 )
		{
			GetComponent<Animation>().Play( "DecopartsTap" );
		}
	}

	/// <summary>
	/// Maps each slot index to an action type. It is built once on first use, so later changes to
	/// m_ParamList are not picked up.
	/// </summary>
	private System.Collections.Generic.Dictionary< int, ACTION_TYPE > m_CachedActionPer = null; 
	public ACTION_TYPE GetNextAction( ACTION_TYPE prevActionType )
	{
		//RoutineParamのデータをもとに行動前のTypeを格納している.
		if( m_CachedActionPer == null )
		{
			// Example: RIDE with 2 and SING with 1 give {0:RIDE, 1:RIDE, 2:SING}, so there is a
			// 2/3 chance of RIDE on an unrestricted draw.
			m_CachedActionPer = new System.Collections.Generic.Dictionary< int, ACTION_TYPE >();
			int totalIndex = 0;
			
			m_ParamList.ForEach( o => 
			{
				for( int i = 0; i < o.actionPercent; i++ )
				{
					m_CachedActionPer.Add( totalIndex, o.actionType );
					totalIndex++;
				}
			});
		}

		int rand = 0;
		bool hasOther = false;
		foreach( var type in m_CachedActionPer.Values )
		{
			if( type != prevActionType ) { hasOther = true; break; }
		}
		// Rerolls until the result differs from prevActionType; if the table is empty or holds
		// only that type, prevActionType is returned.
		if( !hasOther )
		{
			return prevActionType;
		}
		// With {0:RIDE, 1:RIDE, 2:SING} and a previous action of RIDE, rolls of 0 or 1 retry, so
		// the result is SING. The hasOther scan guarantees that this loop can end.
		do
		{
			// The integer overload of Random.Range excludes the upper bound, so the roll is always
			// a valid key from 0 to Count-1.
			rand = Random.Range( 0, m_CachedActionPer.Count );
		}while( m_CachedActionPer[ rand ] == prevActionType );

		return m_CachedActionPer[ rand ];
	}

	public void ObjectReset()
	{
		// Each reset reads m_NowState on its own, so calling this resets all four objects for the
		// current state.
		ThicketsReset();		
		GiraffeBodyReset();
		GiraffeHeadReset();
		GiraffeTailReset();
	}
	
	public ActionParam GetActionParam( ACTION_TYPE type )
	{
		// The enum value is used directly as the list index. The clone lets the caller change the
		// points and times freely.
		return (ActionParam)m_ActionParamList[ (int)type ].Clone();
	}

	public void GiraffeBodyReset( )
	{
		// The body is hidden only in LEVEL4 and shown in every other state.
		if( m_NowState == GiraffeEventUtil.STATE.LEVEL4 )
		{
			m_GiraffeBody.gameObject.SetActive( false );
		}
		
		else if( m_NowState == GiraffeEventUtil.STATE.LEVEL5 )
		{
			m_GiraffeBody.gameObject.SetActive( true );
		}
		else
		{
			m_GiraffeBody.gameObject.SetActive( true );
		}
	}
	public void GiraffeBodyPlay( )
	{
	}

	public void GiraffeHeadReset( )
	{
		// LEVEL4 hides the head and LEVEL5 shows it, leaving any running coroutine alone. Any
		// other state shows it, stops the random coroutine and plays the reset clip.
		if( m_NowState == GiraffeEventUtil.STATE.LEVEL4 )
		{
			m_GiraffeHead.gameObject.SetActive( false );
		}
		else if( m_NowState == GiraffeEventUtil.STATE.LEVEL5 )
		{
			m_GiraffeHead.gameObject.SetActive( true );
		}
		else
		{
			m_GiraffeHead.gameObject.SetActive( true );
			
			if( m_GiraffeHeadRandomPlay != null )
			{
				StopCoroutine( m_GiraffeHeadRandomPlay );
			}
		
			m_GiraffeHead.Play( "GiraffeEventRewardGiraffeHeadReset" );
		}
	}
	public void GiraffeHeadPlay( )
	{
		if( m_GiraffeHeadRandomPlay != null )
		{
			StopCoroutine( m_GiraffeHeadRandomPlay );
		}
		
		// A new enumerator is stored each time, because StopCoroutine needs the same enumerator
		// that was started. Under LEVEL4 it is created but not started.
		m_GiraffeHeadRandomPlay = _GiraffeHeadRandomPlay();
		
		if( m_NowState == GiraffeEventUtil.STATE.LEVEL4 )
		{
		}
		else
		{
			StartCoroutine( m_GiraffeHeadRandomPlay );
		}
	}
	
	private System.Collections.IEnumerator m_GiraffeHeadRandomPlay = null;
	IEnumerator _GiraffeHeadRandomPlay( )
	{
		while( true )
		{
			m_GiraffeHead.Play( "GiraffeEventRewardGiraffeHeadAction" );
			// The action clip replays after a random wait of 10 to 20 seconds, until the coroutine
			// is stopped.
			yield return new WaitForSeconds( Random.Range( 10f,  20f ) );
		}
	}

	public void GiraffeTailReset( )
	{
		if( m_NowState == GiraffeEventUtil.STATE.LEVEL4 )
		{
			m_GiraffeTail.gameObject.SetActive( false );
		}
		else if( m_NowState == GiraffeEventUtil.STATE.LEVEL5 )
		{
			m_GiraffeTail.gameObject.SetActive( true );
		}
		else
		{
			m_GiraffeTail.gameObject.SetActive( true );
			
			if( m_GiraffeTailRandomPlay != null )
			{
				StopCoroutine( m_GiraffeTailRandomPlay );
			}
			
			m_GiraffeTail.Play( "GiraffeEventRewardGiraffeTailReset" );
		}
	}
	public void GiraffeTailPlay( )
	{
		if( m_GiraffeTailRandomPlay != null )
		{
			StopCoroutine( m_GiraffeTailRandomPlay );
		}
		
		m_GiraffeTailRandomPlay = _GiraffeTailRandomPlay();
		
		if( m_NowState == GiraffeEventUtil.STATE.LEVEL4 )
		{
		}
		else
		{
			StartCoroutine( m_GiraffeTailRandomPlay );
		}
	}
	private System.Collections.IEnumerator m_GiraffeTailRandomPlay = null;
	IEnumerator _GiraffeTailRandomPlay( )
	{
		while( true )
		{
			m_GiraffeTail.Play( "GiraffeEventRewardGiraffeTailAction" );
			// The tail's action clip repeats every 5 to 10 seconds.
			yield return new WaitForSeconds( Random.Range( 5f,  10f ) );
		}
	}

	public void ThicketsReset( )
	{
		// The thicket is hidden only in LEVEL5. In other states it is shown and restarted from its
		// reset clip.
		if( m_NowState == GiraffeEventUtil.STATE.LEVEL5 )
		{
			m_Thicket.gameObject.SetActive( false );
		}
		else
		{
			m_Thicket.gameObject.SetActive( true );
			m_Thicket.Stop();
			m_Thicket.Play( "GiraffeEventRewardThicketReset" );
		}
	}
	public void ThicketsFadeout( )
	{
		// In LEVEL4 and LEVEL5 the fade-out does nothing.
		if( m_NowState == GiraffeEventUtil.STATE.LEVEL4 ||
			m_NowState == GiraffeEventUtil.STATE.LEVEL5 )
		{
		}
		else
		{
			m_Thicket.Stop();
			m_Thicket.Play( "GiraffeEventRewardThicketFadeout" );
		}
	}
}
