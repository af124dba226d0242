/*
 * Runs a tree-house decoration that shows one of two interiors, a playroom or a bathroom, and
 * hands a free entrance to a character standing near it. IsUsable reserves an entrance bit in used
 * and records the character in charaList, and Finish releases that bit, removes the character from
 * both lists and resets the entrance's readyFlag slot. A tap starts a state machine that Update
 * steps once per frame: fade the roof cover in, swap the room behind it, wait until no reference
 * lock is held and no entrance is flagged for the other room, then fade the cover out and return
 * to READY. Clear resets all of this on Awake, on position change and on turn change, keeping the
 * room that is currently shown.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// サクラ　ツリーハウス.
/// </summary>
public class SakuraTreeHouse : DecopartsManager
{
	/// <summary>
	/// Per-character data built by IsUsable; useFlag holds the single entrance bit that must later
	/// be passed to Finish, and inPoints and outPoints come from TransformPoint applied to the
	/// shared arrays.
	/// </summary>
	public class RoutineParam
	{
		public Kind kind;
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public Vector3[] inPoints;
		public Vector3[] outPoints;
		public ActionType actionType;
		public int index;
		public int useFlag;
	};

	/// <summary>
	/// Route entry looked up by GetRouteParam through its type field; for indices 4 to 7
	/// GetRouteParam reads elements 8 to 11 by position, so the array needs at least 12 entries for
	/// those calls.
	/// </summary>
	[System.Serializable]
	public class RouteParam
	{
		public Kind kind;
		public ActionType type;
		public Vector3[] path;
		public Vector3 point;
	};

	/// <summary>
	/// Value stored in each readyFlag slot; NONE means the entrance has no room pending.
	/// </summary>
	public enum Kind
	{
		NONE,
		ROOF,
		PLAYROOM,
		BATHROOM,

		NUM
	};

	public enum ActionType
	{
		IN,
		OUT,
		ROOF1,
		ROOF2,
		TERRACE_LEFT1,
		TERRACE_LEFT2,
		TERRACE_RIGHT1,
		TERRACE_RIGHT2,
		PLAYROOM_SHEET,
		PLAYROOM_POOL,
		PLAYROOM_RED,
		PLAYROOM_GREEN,
		BATHROOM_WASH1,
		BATHROOM_WASH2,
		BATHROOM_BATH1,
		BATHROOM_BATH2,
		BATHROOM_BATH3,
		CHANGE,

		NUM
	};

	/// <summary>
	/// READY waits for a tap; each CHANGE_*1 step lasts one frame, each *2 step fades the roof
	/// cover in, and each *3 step waits on locks and then fades it out.
	/// </summary>
	public enum State
	{
		READY,
		CHANGE_PLAYROOM1,
		CHANGE_PLAYROOM2,
		CHANGE_PLAYROOM3,
		CHANGE_BATHROOM1,
		CHANGE_BATHROOM2,
		CHANGE_BATHROOM3,

		NUM
	};

	[SerializeField]
	public Vector3[] entryPoints;

	[SerializeField]
	public Vector3[] inPoints;

	[SerializeField]
	public Vector3[] outPoints;

	[SerializeField]
	public Vector3[] actionPoints;

	[SerializeField]
	public RouteParam[] routeParam;

	[SerializeField]
	public Vector3 redBarPosition;

	[SerializeField]
	public Vector3 greenBarPosition;

	[SerializeField]
	private GameObject RippleEffectPrefab;

	[SerializeField]
	private GameObject PlayRoomFront;

	[SerializeField]
	private GameObject PlayRoomBack;

	[SerializeField]
	private GameObject BathRoomFront;

	[SerializeField]
	private GameObject BathRoomBack;

	[SerializeField]
	private exSprite RoofOpen;

	[SerializeField]
	private exSprite RoofClose;

	[SerializeField]
	private ParticleEmitter LeafParticleEmitter;

	[SerializeField]
	private ParticleEmitter[] TapLeafParticleEmitter;
	
	private State Astate;

	/// <summary>
	/// Bit i set means entryPoints[i] is reserved by a character.
	/// </summary>
	private int used;
	private float waitTime;
	private List<Character> charaList = new List<Character>();
	private List<Character> charaWaitList = new List<Character>();
	private bool playRoomFlag;
	/// <summary>
	/// While refLockCount is above zero the CHANGE_*3 steps hold before fading out; while
	/// touchLockCount is above zero TapAction starts no room change.
	/// </summary>
	private int refLockCount;
	private int touchLockCount;
	/// <summary>
	/// One Kind per entrance, written by SetReadyFlag, reset to NONE by Finish and scanned by
	/// CheckAnotherRoom.
	/// </summary>
	private Kind[] readyFlag;
	/// <summary>
	/// True from an accepted tap until the cover is fully opaque and the room has been swapped.
	/// </summary>
	private bool fadeOutFlag;
	/// <summary>
	/// Set once a *3 step begins fading out, so locks taken after that point no longer pause the
	/// fade.
	/// </summary>
	private bool fadeInFlag;

	private void Clear
	(
		
	)
	{
		Astate = State.READY;
		used = 0;
		waitTime = 0.0f;
		refLockCount = touchLockCount = 0;
		// Reallocated so its length always matches entryPoints, with every slot NONE.
		readyFlag = new Kind[entryPoints.Length];
		fadeOutFlag = false;
		fadeInFlag = false;

		charaList.Clear();
		charaWaitList.Clear();

		SetEmitLeafParticle( false );

		// Reapplies the current room to the four room objects rather than switching to the other
		// one.
		ChangeRoom( playRoomFlag );

		// A hidden cover leaves the roof looking open, matching READY.
		if( RoofClose != null ){ RoofClose.gameObject.SetActive( false ); }
	}

	public bool CheckFadeOutFlag()
	{
		return fadeOutFlag;
	}

	public void SetReadyFlag( int index, Kind flag )
	{
		readyFlag[index] = flag;
	}

	public Kind IsReadyFlag( int index )
	{
		return readyFlag[index];
	}

	public bool GetPlayRoomFlag()
	{
		return playRoomFlag;
	}

	public void SetEmitLeafParticle( bool emit )
	{
		if( LeafParticleEmitter != null )
		{
			LeafParticleEmitter.emit = emit;
		}
	}

	/// <summary>
	/// Maps an index to a route for the room being shown: playroom 0 sheet, 1 pool, 2 green, 3 red;
	/// bathroom 0 wash1, 1 bath1, 2 wash2, 3 bath2.
	/// </summary>
	public RouteParam GetRouteParam( int index )
	{
		
		for( int i = 0; i < routeParam.Length; i++ )
		{
			if( playRoomFlag )
			{
				if( ( index == 0 ) &&
					( routeParam[i].type == ActionType.PLAYROOM_SHEET ) )
				{
					return routeParam[i];
				}

				else if( ( index == 1 ) &&
						 ( routeParam[i].type == ActionType.PLAYROOM_POOL ) )
				{
					return routeParam[i];
				}

				else if( ( index == 2 ) &&
						 ( routeParam[i].type == ActionType.PLAYROOM_GREEN ) )
				{
					return routeParam[i];
				}

				else if( ( index == 3 ) &&
						 ( routeParam[i].type == ActionType.PLAYROOM_RED ) )
				{
					return routeParam[i];
				}	
			}
			else
			{
				if( ( index == 0 ) &&
					( routeParam[i].type == ActionType.BATHROOM_WASH1 ) )
				{
					return routeParam[i];
				}

				else if( ( index == 1 ) &&
						 ( routeParam[i].type == ActionType.BATHROOM_BATH1 ) )
				{
					return routeParam[i];
				}

				else if( ( index == 2 ) &&
						 ( routeParam[i].type == ActionType.BATHROOM_WASH2 ) )
				{
					return routeParam[i];
				}

				else if( ( index == 3 ) &&
						 ( routeParam[i].type == ActionType.BATHROOM_BATH2 ) )
				{
					return routeParam[i];
				}
			}
			
			// Indices 4 to 7 return on the first loop pass whatever the room, e.g. index 5 returns
			// routeParam[9]; an empty array or any other unmatched index falls through to null.
			if( index == 4 )
			{
				return routeParam[8];
			}

			else if( index == 5 )
			{
				return routeParam[9];
			}

			else if( index == 6 )
			{
				return routeParam[10];
			}

			else if( index == 7 )
			{
				return routeParam[11];
			}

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

	public void AddCharacterWait
	(
		Character chara
	)
	{
		if( !charaWaitList.Contains( chara ) )
		{
			charaWaitList.Add(chara);
		}
	}

	public void RemoveCharacterWait
	(
		Character chara
	)
	{
		if( charaWaitList.Contains( chara ) )
		{
			charaWaitList.Remove(chara);
		}
	}

	public bool CheckCharacterWait
	(
		Character chara
	)
	{
		return charaWaitList.Contains( chara );
	}

	/// <summary>
	/// True when an entrance is flagged for the room not shown, e.g. playroom shown with readyFlag
	/// {NONE, BATHROOM} gives true.
	/// </summary>
	public bool CheckAnotherRoom()
	{
		if( playRoomFlag )
		{
			for( int i = 0; i < readyFlag.Length; i++ )
			{
				if( readyFlag[i] == Kind.BATHROOM )
				{
					return true;
				}
			}
		}
		else
		{
			for( int i = 0; i < readyFlag.Length; i++ )
			{
				if( readyFlag[i] == Kind.PLAYROOM )
				{
					return true;
				}
			}
		}

		return false;
	}

	public bool CheckRecLock()
	{
		if(	refLockCount == 0 )
		{
			return false;
		}

		return true;
	}

	public void IncRefLock()
	{
		refLockCount++;
	} 

	/// <summary>
	/// Clamped so an extra decrement leaves the count at zero instead of below it.
	/// </summary>
	public void DecRefLock()
	{
		refLockCount--;
		if( refLockCount < 0 )
		{
			refLockCount = 0;
		} 
	}

	public void IncRefTouchLock()
	{
		touchLockCount++;
	}

	public void DecRefTouchLock()
	{
		touchLockCount--;
		if( touchLockCount < 0 )
		{
			touchLockCount = 0;
		} 
	}

	/// <summary>
	/// Shows the chosen room's front and back objects and hides the other pair; null references are
	/// skipped, and playRoomFlag is updated in every case.
	/// </summary>
	public void ChangeRoom
	(
		bool playRoom
	)
	{
		if( playRoom )
		{
			if( PlayRoomFront != null )
			{
				PlayRoomFront.SetActive( true );
			}

			if( PlayRoomBack != null )
			{
				PlayRoomBack.SetActive( true );
			}

			if( BathRoomFront != null )
			{
				BathRoomFront.SetActive( false );
			}

			if( BathRoomBack != null )
			{
				BathRoomBack.SetActive( false );
			}
		}
		else
		{
			if( PlayRoomFront != null )
			{
				PlayRoomFront.SetActive( false );
			}
			
			if( PlayRoomBack != null )
			{
				PlayRoomBack.SetActive( false );
			}
			
			if( BathRoomFront != null )
			{
				BathRoomFront.SetActive( true );
			}
			
			if( BathRoomBack != null )
			{
				BathRoomBack.SetActive( true );
			}
		}

		playRoomFlag = playRoom;
	}

	protected override void OnChangePosition()
	{
		Clear();
	}

	protected override void OnChangeTurn()
	{
		Clear();
	}

	/// <summary>
	/// index must be within readyFlag; clearing a useFlag bit that is not set changes nothing.
	/// </summary>
	public void Finish(int useFlag, Character chara, int index)
	{
		used &= ~useFlag;
		
		if ( charaList.Contains(chara) ) {
			charaList.Remove(chara);
		}
		
		if( charaWaitList.Contains(chara) )
		{
			charaWaitList.Remove(chara);
		}

		SetReadyFlag( index, Kind.NONE );
	}

	public bool IsState
	(
		State check
	)
	{
		if( Astate == check )
		{
			return true;
		}

		return false;
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		// Entrance indices are shuffled by swapping each position with a random one, so when
		// several free entrances are close enough, which one is taken varies; each index still
		// appears exactly once.
		int[] tmp = new int[entryPoints.Length];
		for( int i = 0; i < tmp.Length; i++ )
		{
			tmp[i] = i;
		}
		
		for( int j = 0; j < tmp.Length; j++ )
		{
			int rand = Random.Range( 0, tmp.Length );
			int work = tmp[j];
			tmp[j] = tmp[rand];
			tmp[rand] = work;
		}

		// Offset of the character from the house in local space.
		Vector3 charaPosition = ( chara.transform.localPosition - transform.localPosition );

		for (int i = 0; i < entryPoints.Length; ++i)
		{
			int index = tmp[i];
			// The distance test uses the turn-adjusted point, while the parameter below gets
			// TransformPoint of the unadjusted point.
			Vector3 entryPoint = RevisionTurn(entryPoints[index]);
			int bit = 1 << index;
			
			// 使用中
			if ((bit & used) != 0) {
				continue;
			}
			
			// キャラクターと入口の距離が短い
			float a;
			Vector2 b;
			// Only x and y count, compared squared against 1.5 (radius about 1.22): an offset of
			// (1, 0.5) gives 1.25 and is accepted, (1, 1) gives 2 and is skipped.
			Vector3 c = ( entryPoint - charaPosition );
			b = new Vector2( c.x, ( entryPoint - charaPosition ).y );
			a = b.sqrMagnitude;

			if( a > 1.5f )
			{
				continue;
			}

			// この入り口は使われる確定
			used |= bit;
			RoutineParam param = new RoutineParam();
			param.kind = Kind.NONE;
			param.index = index;
			param.useFlag = bit;
			param.entryPoint = TransformPoint(entryPoints[index]);
			param.actionType = ActionType.IN;
			param.inPoints = TransformPoint(inPoints);
			param.outPoints = TransformPoint(outPoints);

			// Keeps charaList free of duplicates when the same character enters again.
			if( !charaList.Contains(chara) ) {
				charaList.Add(chara);
			}
			
			return CreateParam(CharacterState.Decoparts_SakuraTreeHouse, param);
		}
		
		return null;
	}
	
	/// <summary>
	/// The leaf effect plays on every tap; a room change starts only from READY with no touch lock,
	/// and targets the room not currently shown.
	/// </summary>
	public override void TapAction()
	{
		base.TapAction();

		TapLeafEffect();

		if( ( Astate == State.READY ) &&
			( touchLockCount == 0 ) )
		{
			fadeOutFlag = true;

			if( !playRoomFlag )
			{
				Astate = State.CHANGE_PLAYROOM1;
			}
			else
			{
				Astate = State.CHANGE_BATHROOM1;
			}
		}
	}

	private void TapLeafEffect()
	{
		if(TapLeafParticleEmitter == null || TapLeafParticleEmitter.Length == 0)
		{
			return;
		}

		// The integer overload of Random.Range excludes its upper bound, so id is always a valid
		// emitter index.
		int id = UnityEngine.Random.Range(0, TapLeafParticleEmitter.Length);
		TapLeafParticleEmitter[id].Emit();
	}

	protected override void Update()
	{
		base.Update();

		switch( Astate )
		{
		case State.READY:
			ExecStateReady();
			break;
		case State.CHANGE_PLAYROOM1:
			ExecStateChangePlayRoom1();
			break;
		case State.CHANGE_PLAYROOM2:
			ExecStateChangePlayRoom2();
			break;
		case State.CHANGE_PLAYROOM3:
			ExecStateChangePlayRoom3();
			break;
		case State.CHANGE_BATHROOM1:
			ExecStateChangeBathRoom1();
			break;
		case State.CHANGE_BATHROOM2:
			ExecStateChangeBathRoom2();
			break;
		case State.CHANGE_BATHROOM3:
			ExecStateChangeBathRoom3();
			break;
		}
	}

	private void ExecStateReady()
	{
	}

	/// <summary>
	/// The bathroom is still the room shown here; the cover starts fully transparent and active so
	/// the next step can fade it in.
	/// </summary>
	private void ExecStateChangePlayRoom1()
	{
		ChangeRoom( false );

		if( RoofOpen != null )
		{
			RoofOpen.gameObject.SetActive( true );
		}

		if( RoofClose != null )
		{
			Color c = RoofClose.color;
			c.a = 0.0f;
			RoofClose.color = c;
			RoofClose.gameObject.SetActive( true );
		}
		
		Astate = State.CHANGE_PLAYROOM2;
	}

	private void ExecStateChangePlayRoom2()
	{
		// Once the cover is opaque the playroom is switched in behind it.
		if( UpdateRoof( false, 1.5f ) ) 
		{
			fadeOutFlag = false;
			ChangeRoom( true );
			Astate = State.CHANGE_PLAYROOM3;
		}
	}

	/// <summary>
	/// Before the fade begins, waits while a reference lock is held or an entrance is flagged for
	/// the bathroom; after that, fades out each frame until transparent and then returns to READY.
	/// </summary>
	private void ExecStateChangePlayRoom3()
	{
		if( !fadeInFlag )
		{
			if( CheckRecLock() )
			{
				return;
			}
			
			if( CheckAnotherRoom() )
			{
				return;
			}
		}

		fadeInFlag = true;
		if( UpdateRoof( true, 1.5f ) ) 
		{
			fadeInFlag = false;
			Astate = State.READY;
		}
	}

	/// <summary>
	/// Same as the playroom path with the rooms exchanged: the playroom is shown while the cover is
	/// made transparent and activated.
	/// </summary>
	private void ExecStateChangeBathRoom1()
	{
		ChangeRoom( true );

		if( RoofOpen != null )
		{
			RoofOpen.gameObject.SetActive( true );
		}
		
		if( RoofClose != null )
		{
			Color c = RoofClose.color;
			c.a = 0.0f;
			RoofClose.color = c;
			RoofClose.gameObject.SetActive( true );
		}

		Astate = State.CHANGE_BATHROOM2;
	}

	private void ExecStateChangeBathRoom2()
	{
		// Once the cover is opaque the bathroom is switched in behind it.
		if( UpdateRoof( false, 1.5f ) ) 
		{
			fadeOutFlag = false;
			ChangeRoom( false );
			Astate = State.CHANGE_BATHROOM3;
		}
	}
	
	private void ExecStateChangeBathRoom3()
	{
		// Waits while a reference lock is held or an entrance is flagged for the playroom, then
		// fades out to READY.
		if( !fadeInFlag )
		{
			if( CheckRecLock() )
			{
				return;
			}

			if( CheckAnotherRoom() )
			{
				return;
			}
		}

		fadeInFlag = true;
		if( UpdateRoof( true, 1.5f ) ) 
		{
			fadeInFlag = false;
			Astate = State.READY;
		}
	}

	/// <summary>
	/// Moves the cover alpha by deltaTime times speed, up when closing and down when opening; at
	/// 1.5 a full fade takes about 0.67 seconds. Returns true on the frame the alpha reaches 1 or
	/// 0, hiding the cover after an opening fade.
	/// </summary>
	private bool UpdateRoof
	(
		bool open,
		float speed = 1.5f
	)
	{
		bool end = false;

		if( RoofClose != null )
		{
			Color c = RoofClose.color;

			if( !open )
			{
				c.a += Time.deltaTime * speed;

				if( c.a >= 1.0f )
				{
					end = true;
				}
			}
			else
			{
				c.a -= Time.deltaTime * speed;

				if( c.a <= 0.0f )
				{
					end = true;
				}
			}

			RoofClose.color = c;
		}

		if( end )
		{
			if( !open )
			{
				if( RoofClose != null )
				{
					RoofClose.gameObject.SetActive( true );
				}
			}
			else
			{
				if( RoofClose != null )
				{
					RoofClose.gameObject.SetActive( false );
				}
			}
			return true;
		}

		return false;
	}

	/// <summary>
	/// Spawns the ripple as a child of the house at world position pos and plays its sound; returns
	/// false when no prefab is set or instancing yields null.
	/// </summary>
	public bool PlayRippleEffect(Vector3 pos)
	{
		if (RippleEffectPrefab == null) {
			return false;
		}

		GameObject obj = Instantiate(RippleEffectPrefab);

		if( obj == null ) {
			return false;
		}

		obj.SetParent(transform);
		obj.transform.position = pos;

		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple, -1);
		
		return true;
	}
};
