/*
 * Runs a decoration part where characters claim entry points as bits in m_Used, and a lever-driven
 * timer sends boxes down a conveyor belt from a pool of up to ten ToyWorkShop_Train objects.
 * IsUsable sets a character's bit and returns its route data. Finish clears that bit, and once no
 * bit remains it stops the BGM and resets everything through Clear. While the lever flag is set,
 * Update releases boxes on a timer and recycles any box that reports it has finished. Each box
 * calls GetBeltLinePos every frame to map its progress fraction onto the polyline in BeltLineData.
 * Moving, turning or unfixing the part also calls Clear.
 */
using UnityEngine;
using System.Collections.Generic;

public class ToyWorkShop : DecopartsManager
{
	public Vector3[] entryPoints;
	public RouteParam[] routeParam;
	public exSpriteAnimation BeltFrontAnimation;
	public exSpriteAnimation BeltBackAnimation;
	public BeltLineParam[] BeltLineData;
	public GameObject ToyTrain;
	public Transform BaseTrans;
	public int ProductionCount;
	public float ProductionTime;
	
	public enum ActionType
	{
		WORK1 = 0,
		WORK2,
		NUM,
	};

	/// <summary>
	/// Bit i is set while entry point i is claimed; IsUsable sets it, Finish clears it and IsActive
	/// tests it.
	/// </summary>
	private int m_Used;
	private int m_PrevUsed;
	private float m_WaitTime;
	private float m_WaitTimeMax;
	/// <summary>
	/// Sum of the 2D segment lengths between consecutive BeltLineData points, computed once in
	/// Awake from the un-turned positions; GetBeltLinePos scales it by the progress fraction.
	/// </summary>
	private float m_BeltLineDistance;
	private int m_ProductionCount;
	private float m_ProductionTime;
	
	private bool m_LeverFlag;
	private bool m_PressRequestFlag;

	private List<Character> m_CharaList = new List<Character>();

	private List<ToyWorkShop_Train> m_PresentBoxList = new List<ToyWorkShop_Train>();
	
	[System.Serializable]
	public class RouteParam
	{
		public ActionType		type;
		public Vector3[]		path;
		public int				index;
	}

	public class RoutineParam
	{
		public Vector3			entryPoint;
		public Vector3			actionPoint;
		public ActionType		actionType;
		public int				index;
		public int				useFlag;

		public ToyWorkShop.RouteParam param;
	}

	[System.Serializable]
	public class BeltLineParam
	{
		public ToyWorkShop_Train.BOX_STATE	state;
		public Vector3						pos;
	};

	/// <summary>
	/// Resets counters and flags, empties the character list, stops both belt animations at frame 0
	/// and re-inits every pooled box, which hides it and marks it unused.
	/// </summary>
	private void Clear( bool smoke = true )
	{
		m_Used = 0;
		m_PrevUsed = 0;
		m_WaitTime = 0.0f;
		m_WaitTimeMax = 0.0f;
		m_ProductionCount = 0;
		m_ProductionTime = 0.0f;
		m_LeverFlag = false;
		m_PressRequestFlag = false;

		m_CharaList.Clear();
		BeltActive(false);
		for( int i = 0; i < m_PresentBoxList.Count; i++ )
		{
			m_PresentBoxList[i].Init( this );
		}
	}

	public void PlayBGM()
	{
		// BGM開始
		PlayBGM( true );

	}

	public bool IsActive( int index )
	{
		// Example: index 2 gives mask 4; with m_Used = 5 (bits 0 and 2) the test is non-zero and
		// the result is true.
		if( (m_Used & ( 1 << index )) != 0 )
		{
			return true;
		}
		return false;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	protected override void Awake()
	{
		base.Awake();
		Clear();
		m_BeltLineDistance = 0.0f;
		// N points make N-1 segments, and with fewer than two points the length stays 0. Example:
		// (0,0), (3,4), (3,10) gives 5 + 6 = 11.
		for( int i = 0; i < BeltLineData.Length - 1; i++ ) 
		{
			m_BeltLineDistance += Vector2.Distance( BeltLineData[i].pos, BeltLineData[i + 1].pos );
		}

		// Clones are parented under BaseTrans at its local origin; a clone without a
		// ToyWorkShop_Train is left active but not pooled. The pool size caps how many boxes can
		// be on the belt at once.
		for( int i = 0; i < 10; i++ )
		{
			ToyWorkShop_Train train = null;
			GameObject trainObject = Instantiate(ToyTrain);
			if(trainObject != null)
			{
				trainObject.transform.parent = BaseTrans;
				trainObject.transform.localPosition = Vector3.zero;
				trainObject.SetActive(true);
				train = trainObject.GetComponent<ToyWorkShop_Train>();
			}
			if(train != null)
			{

				train.Init(this);
				m_PresentBoxList.Add(train);
			}
		}
	}

	protected override void OnChangePosition()
	{
		// 設置状態が変わった時(FIX/UNFIX)や
		// 位置、Turnが変わった時に使われるメソッド。
		Clear();
	}

	protected override void OnChangeTurn()
	{
		// 設置状態が変わった時(FIX/UNFIX)や
		// 位置、Turnが変わった時に使われるメソッド。
		Clear();
	}

	public void Finish(int useFlag, Character chara, int index)
	{
		// Clears only the bits in useFlag, so other characters' claims stay in place.
		m_Used &= ~useFlag;

		if( m_CharaList.Contains( chara ) )
		{
			m_CharaList.Remove( chara );
		}

		// The full reset runs only when the last claimed point finishes, so boxes already on the
		// belt are pulled back then.
		if( m_Used == 0 )
		{
			StopBGM();
			// すべてのねこちゃん完了したら
			Clear( false );
		}
	}

	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		// Character offset from the part, compared against turned entry points in the same space.
		Vector3 pos = chara.transform.localPosition - transform.localPosition;
		
		// 距離をとる
		for( int i = 0; i < entryPoints.Length; i++ )
		{
			int index = i;
			Vector3 entryPoint = RevisionTurn( entryPoints[index] );
			int useFlag = ( 1 << index );

			if( ( useFlag & m_Used ) != 0 )
			{	// すでに使われているので
				continue;
			}

			// Only x and y count, and 4.0 is a squared limit of 2 units. Example: an offset of
			// (1.5, 1.5) gives 4.5 and is skipped.
			float distance = ( (Vector2)( entryPoint - pos ) ).sqrMagnitude;
			if( distance > 4.0f )
			{	// 近くにいないねこちゃんはfalse
				// A free entry point that is too far is skipped, so later points are still tried.
				continue;
			}

			// 配置
			m_Used |= useFlag;
		
			//使用申請
			RoutineParam chaState = new RoutineParam();
			{
				// routeParam is indexed by the same index as entryPoints, so it needs at least as
				// many entries.
				chaState.actionType = routeParam[index].type;
				chaState.index		= index;
				chaState.useFlag	= useFlag;
				chaState.entryPoint = TransformPoint( entryPoints[index] );
				chaState.param		= routeParam[index];
			}

			if( !m_CharaList.Contains( chara ) )
			{
				m_CharaList.Add( chara );
			}	

			// The first free point in range wins and the character stays in m_CharaList until
			// Finish.
			return CreateParam( CharacterState.Decoparts_ToyWorkShop, chaState );
		}

		// 使えないので
		return null;
	}

	public override void TapAction()
	{
		base.TapAction();
	}

	protected override void Update()
	{
		base.Update();

		// ますは設置されていない時は使用不可能とする
		if ( !( objManager.IsFixed() ) )
		{	//消された時
			Clear();
			return;
		}

		if(m_LeverFlag)
		{
			// Example: with ProductionTime 2 and ProductionCount 3, a box is released about every
			// 2 s and the lever drops after the third. If no pooled box is free, the timer and
			// count stay put and the release is retried next frame.
			m_ProductionTime += Time.deltaTime;
			if(m_ProductionTime >= ProductionTime)
			{
				if(CreatePresentBox() == false)
				{
					return;
				}
				m_ProductionTime = 0.0f;
				m_ProductionCount++;
				if(m_ProductionCount >= ProductionCount)
				{
					m_ProductionCount = 0;
					m_LeverFlag = false;
				}
			}
		}

		// A box that has reached the belt end is re-inited, which returns it to the pool.
		for( int i = 0; i < m_PresentBoxList.Count; i++ )
		{
			if(m_PresentBoxList[i].CheckFinish() == true)
			{
				m_PresentBoxList[i].Init(this);
			}
		}

	}

	/// <summary>
	/// Takes the first unused box, rewinds it to the belt start and then marks it used so its
	/// Update starts moving it; SetUsed must follow Init because Init clears the flag.
	/// </summary>
	private bool CreatePresentBox()
	{
		for( int i = 0; i < m_PresentBoxList.Count; i++)
		{
			if(m_PresentBoxList[i].IsUsed() == false)
			{
				m_PresentBoxList[i].Init(this);
				m_PresentBoxList[i].SetUsed(true);
				return true;

			}
		}	
		return false;
	}

	public bool IsActivePresentBox()
	{
		for( int i = 0; i < m_PresentBoxList.Count; i++ )
		{
			if(m_PresentBoxList[i].IsUsed() == true)
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// True if any used box's elapsed time lies within its Work1 window; IsWork2PresentBox does the
	/// same for Work2.
	/// </summary>
	public bool IsWork1PresentBox()
	{
		for( int i = 0; i < m_PresentBoxList.Count; i++ )
		{	
			if(m_PresentBoxList[i].CheckWork1() == true)
			{
				return true;
			}
		}
		return false;
	}
	public bool IsWork2PresentBox()
	{
		for( int i = 0; i < m_PresentBoxList.Count; i++ )
		{	
			if(m_PresentBoxList[i].CheckWork2() == true)
			{
				return true;
			}
		}
		return false;
	}

	public void SetLeverFlag(bool flag)
	{
		m_LeverFlag = flag;
	}
	public bool CheckLeverFlag()
	{
		return m_LeverFlag;
	}
	public void SetPressRequestFlag(bool flag)
	{
		m_PressRequestFlag = flag;
	}
	public bool CheckPressRequest()
	{
		return m_PressRequestFlag;
	}
	
	/// <summary>
	/// true restarts both belt animations from frame 0; false stops them and leaves them on frame
	/// 0.
	/// </summary>
	public void BeltActive(bool act)
	{
		if(act == true)
		{
			BeltBackAnimation.Stop();
			BeltBackAnimation.SetFrame("TOYWORKSHOP_RailBack", 0);
			BeltBackAnimation.PlayDefault();
			BeltFrontAnimation.Stop();
			BeltFrontAnimation.SetFrame("TOYWORKSHOP_RailFront", 0);		
			BeltFrontAnimation.PlayDefault();
		}
		else
		{
			BeltBackAnimation.Stop();
			BeltBackAnimation.SetFrame("TOYWORKSHOP_RailBack", 0);
			BeltFrontAnimation.Stop();
			BeltFrontAnimation.SetFrame("TOYWORKSHOP_RailFront", 0);		
		}
	}
	/// <summary>
	/// Walks the segments until the accumulated length reaches per times the total. Example:
	/// segment lengths 5 and 6 with per 0.5 give a target of 5.5; the first segment ends at 5, and
	/// the second gives flo = 1 - (11 - 5.5) / 6 ≈ 0.083 along it.
	/// </summary>
	public Vector3 GetBeltLinePos(float per, ref BeltLineParam prm)
	{
		float distance = 0.0f;	// 計算した距離
		float oldDistance = 0.0f;
		float checkDistance = m_BeltLineDistance * per;
		// prm ends as the start point of the chosen segment, and its state picks the box's visual.
		prm = null;

		for( int i = 0; i < BeltLineData.Length - 1; i++ ) 
		{
			prm = BeltLineData[i];
			oldDistance = Vector2.Distance( RevisionTurn(BeltLineData[i].pos), RevisionTurn(BeltLineData[i + 1].pos) );
			if( checkDistance <= ( distance + oldDistance ) )
			{
				float flo = 1.0f - ( distance + oldDistance - checkDistance ) / oldDistance;
				// Vector2.Lerp drops z, so z is interpolated separately with the same fraction.
				float z = ( BeltLineData[i + 1].pos.z - BeltLineData[i].pos.z ) * flo + BeltLineData[i].pos.z;
				Vector3 data =  Vector2.Lerp(RevisionTurn(BeltLineData[i].pos), RevisionTurn(BeltLineData[i + 1].pos), flo );
				data.z = z;
				return data ;
			}
			distance += oldDistance;
		}
		// A target beyond the last segment returns the final point, with prm left at the last
		// segment's start.
		return RevisionTurn(BeltLineData[BeltLineData.Length - 1].pos);
	}

	/// <summary>
	/// True if any box has used up its full travel time.
	/// </summary>
	public bool CheckStopPresentBox()
	{
		for(int i = 0; i < m_PresentBoxList.Count; i++)
		{
			if(m_PresentBoxList[i].CheckStop() == true)
			{
				return true;
			}
		}
		return false;
	}
	public void PressSound()
	{
		var snd = EL_Singleton<SoundManager>.GetInstance();
		snd.Play(SoundManager.SE.Casher);
	}
	
}
