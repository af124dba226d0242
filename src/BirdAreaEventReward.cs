/*
 * Drives a decoration that only becomes interactive in the LEVEL5 reward state reported by
 * BirdAreaEventUtil: it accepts one character at a time and animates small birds, a peacock and
 * thickets according to that state. Update watches the state. On the frame it changes into LEVEL5,
 * it resets every object and starts the looping bird and peacock coroutines; on entering LEVEL4 it
 * only resets. IsUsable claims the single slot by setting m_IsUsing, and Finish releases it;
 * position or turn changes also release it through Initialize. GetNextAction and GetActionParam
 * feed a character's routine from the serialized tables.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class BirdAreaEventReward : DecopartsManager
{
	[SerializeField]
	public Vector3 m_EntryPoint;

	[Serializable]
	public class ReadyParam
	{
		public Vector3	lookDirection;
		public float	waitTime;
	}

	[SerializeField] public  ReadyParam m_ReadyParam;

	[Serializable]
	public class Birds
	{
		public List<Animation> m_SmallAnimation;
		public exSpriteAnimation m_Peacock;
	}
	[SerializeField] public Birds m_Birds = new Birds();

	[SerializeField]
	public List<Animation> m_Thickets;

	[Serializable]
	public class RoutineParam
	{
		public int actionPercent;
		public ACTION_TYPE actionType;
	}

	/// <summary>
	/// Weighted action table: each entry contributes actionPercent slots to m_CachedActionPer, so
	/// the values act as relative weights and need not sum to 100.
	/// </summary>
	[SerializeField]
	private List<RoutineParam> m_ParamList;

	/// <summary>
	/// Single-occupancy flag: set when IsUsable hands out a param, cleared by Finish or Initialize,
	/// and reported by every busy query.
	/// </summary>
	private bool m_IsUsing;

	/// <summary>
	/// State seen on the previous Update, so the LEVEL5 and LEVEL4 branches fire once per
	/// transition rather than every frame.
	/// </summary>
	private BirdAreaEventUtil.STATE m_PrevState;

	/// <summary>
	/// Values from LEFT_01 upward start at 0 and double as indices into m_ActionParamList in
	/// GetActionParam; NONE and WAIT are negative, so they cannot serve as such an index.
	/// </summary>
	public enum ACTION_TYPE : int
	{
		NONE = -2,
		WAIT = -1,
		LEFT_01,
		RIGHT_01,
		SONG_LEFT_01,
		SONG_RIGHT_01,
		MAX,
	}

	[Serializable]
	public class ActionParam : ICloneable
	{
		public ACTION_TYPE actionType;
		public Vector3 entryPoint;
		public float minActionTime;
		public float maxActionTime;
		public Vector3 exitPoint;
		public int index;
		public int useMask;

		private static Vector3 PosClone(Vector3 pos)
		{
			return new Vector3(pos.x, pos.y, pos.z);
		}
		/// <summary>
		/// Returns a separate ActionParam so callers can overwrite points on the result without
		/// changing the serialized entry in m_ActionParamList.
		/// </summary>
		public object Clone()
		{
			ActionParam param = (ActionParam)this.MemberwiseClone();
			param.entryPoint = PosClone(this.entryPoint);
			param.exitPoint = PosClone(this.exitPoint);
			return param;
		}
	}
	[SerializeField]
	public List<ActionParam> m_ActionParamList;

	/// <summary>
	/// Offers the entry point only while unoccupied and in LEVEL5; otherwise it returns null
	/// instead of an array.
	/// </summary>
	public override Vector3[] GetEntryPoints()
	{
		if( this.m_IsUsing == true ){ return( null ); }
		if( BirdAreaEventUtil.GetBirdAreaRewardState() != BirdAreaEventUtil.STATE.LEVEL5 ){ return( null ); }

		return RevisionTurn( new Vector3[]{this.m_EntryPoint} );
	}

	public Vector3 GetEntryPoint()
	{
		return TransformPoint (this.m_EntryPoint);
	}

	public ObjectManager GetObjectManager()
	{
		return this.objManager;
	}

	public override bool IsBusy ()
	{
		return this.m_IsUsing;
	}

	public override bool IsAllBusy ()
	{
		return this.IsBusy();
	}

	public override bool IsBusyByEntryPoint (int entryPointIndex)
	{
		return this.IsBusy();
	}

	public override bool IsPlayingAnimation ()
	{
		return this.IsAllBusy ();
	}

	public void Finish()
	{
		this.m_IsUsing = false;
	}

	protected override void Awake ()
	{
		base.Awake();

		this.Initialize();
	}

	protected override void Update()
	{
		base.Update();

		// While objManager reports not fixed, Initialize runs every frame, so any claimed slot is
		// dropped and the objects are reset until it becomes fixed.
		if( this.objManager != null && !this.objManager.IsFixed() )
		{
			this.Initialize();
		}

		// Edge check against m_PrevState: this runs only on the frame the state changes into
		// LEVEL5, so the coroutines are started once rather than restarted every frame.
		if( this.m_PrevState != BirdAreaEventUtil.STATE.LEVEL5 && BirdAreaEventUtil.GetBirdAreaRewardState() == BirdAreaEventUtil.STATE.LEVEL5 )
		{
			this.ObjectReset ();
			this.BirdsRandomPlay ();
			this.PeacockRandomPlay ();
		}
		if( this.m_PrevState != BirdAreaEventUtil.STATE.LEVEL4 && BirdAreaEventUtil.GetBirdAreaRewardState() == BirdAreaEventUtil.STATE.LEVEL4 )
		{
			this.ObjectReset ();
		}
		// Must be stored after both checks so the next frame compares against this frame's state.
		this.m_PrevState = BirdAreaEventUtil.GetBirdAreaRewardState();
	}

	protected override void OnChangePosition()
	{
		this.Initialize ();
	}

	protected override void OnChangeTurn()
	{
		this.Initialize ();
	}

	private void Initialize()
	{
		this.m_IsUsing = false;

		this.ObjectReset ();
	}

	protected override DecopartsManager.Param IsUsable (Character chara)
	{
		if( this.IsAllBusy() ){ return null; }

		BirdAreaEventUtil.STATE state = BirdAreaEventUtil.GetBirdAreaRewardState();
		if( state != BirdAreaEventUtil.STATE.LEVEL5 )
		{
			return null;
		}

		// Offset of the character from this decoration, compared with the turned entry point; the
		// squared distance avoids a square root and is checked against ENTRY_DISTANCE_LIMIT_SQR.
		Vector3 pos = chara.transform.localPosition - this.transform.localPosition;
		Vector3 ep = RevisionTurn( this.m_EntryPoint );
		Vector3 sub = ep - pos;
		if( sub.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
		{
			return( null );
		}

		// From here the decoration stays busy until Finish or Initialize clears the flag.
		this.m_IsUsing = true;

		DecopartsManager.Param param = new DecopartsManager.Param(this, this, CharacterState.EventBreedBirdArea_Free);

		return CreateParam(CharacterState.EventBreedBirdArea_Free, param);
	}

	private void _NormalizePositions(Vector3 pos)
	{
		pos = TransformPoint(pos);
	}
	private void _NormalizePositions(List<Vector3> poses)
	{
		for(int i = 0; i < poses.Count; ++i)
		{
			poses[i] = TransformPoint(poses[i]);
		}
	}

	/// <summary>
	/// Built by GetNextAction from m_ParamList on its first call; later changes to m_ParamList are
	/// not reflected.
	/// </summary>
	private Dictionary<int, ACTION_TYPE> m_CachedActionPer;
	public override bool IsAnimationEnable ()
	{
		return !IsBusy();
	}

	/// <summary>
	/// Plays the tap clip only when unoccupied and in LEVEL5.
	/// </summary>
	public void PlayTapAnimation()
	{
		if( this.m_IsUsing == false && BirdAreaEventUtil.GetBirdAreaRewardState() == BirdAreaEventUtil.STATE.LEVEL5 )
		{
			this.GetComponent<Animation>().Play("DecopartsTap");
		}
	}

	/// <summary>
	/// Draws a weighted random action different from prevActionType. Example: m_ParamList {LEFT_01
	/// 30, SONG_LEFT_01 70} builds slots 0–29 as LEFT_01 and 30–99 as SONG_LEFT_01. With
	/// prevActionType SONG_LEFT_01, only slots 0–29 are accepted, so LEFT_01 is returned. Entries
	/// with zero or negative actionPercent add no slots.
	/// </summary>
	public ACTION_TYPE GetNextAction(ACTION_TYPE prevActionType)
	{
		if(m_CachedActionPer == null)
		{
			m_CachedActionPer = new Dictionary<int, ACTION_TYPE>();
			int totalIndex = 0;
			m_ParamList.ForEach(o =>{
				for(int i = 0; i < o.actionPercent; ++i)
				{
					m_CachedActionPer.Add(totalIndex, o.actionType);
					++totalIndex;
				}
			});
		}
		int nextActionIndex = 0;
		bool hasOther = false;
		// An empty table also leaves hasOther false, so the reroll loop below only runs when some
		// slot can end it.
		foreach (var type in m_CachedActionPer.Values)
		{
			if (type != prevActionType) { hasOther = true; break; }
		}
		// Rerolls until the action differs from prevActionType; if no slot holds another type,
		// prevActionType is returned.
		if (!hasOther)
		{
			return prevActionType;
		}
		do
		{	
			nextActionIndex = UnityEngine.Random.Range(0, m_CachedActionPer.Count);
		}while(m_CachedActionPer[nextActionIndex] == prevActionType);

		return m_CachedActionPer[nextActionIndex];
	}
	private IEnumerator m_BirdsRandomPlay;
	private IEnumerator m_PeacockRandomPlay;
	private IEnumerator m_ThicketsRandomFadeout;

	public void ObjectReset()
	{
		this.BirdsReset();
		this.ThicketsReset();
		this.PeacockReset();
	}

	/// <summary>
	/// Returns a clone of the entry at the enum's numeric value, so the list order must match
	/// ACTION_TYPE from LEFT_01 (0) upward.
	/// </summary>
	public ActionParam GetActionParam(ACTION_TYPE type)
	{
		return (ActionParam)m_ActionParamList[(int)type].Clone();
	}

	/// <summary>
	/// LEVEL4 hides the small birds and LEVEL5 shows them; both leave any running coroutine alone.
	/// Every other state shows them, stops the action coroutine and plays the reset clip.
	/// </summary>
	public void BirdsReset ()
	{
		if( BirdAreaEventUtil.GetBirdAreaRewardState() == BirdAreaEventUtil.STATE.LEVEL4 )
		{
			this.m_Birds.m_SmallAnimation.ForEach( s => s.gameObject.SetActive(false) );
		}
		else if ( BirdAreaEventUtil.GetBirdAreaRewardState() == BirdAreaEventUtil.STATE.LEVEL5)
		{
			this.m_Birds.m_SmallAnimation.ForEach( s => s.gameObject.SetActive(true) );
		}else{
			this.m_Birds.m_SmallAnimation.ForEach( s => s.gameObject.SetActive(true) );
			
			if( m_BirdsRandomPlay != null ) this.StopCoroutine(m_BirdsRandomPlay);
			foreach( Animation s in this.m_Birds.m_SmallAnimation )
			{
				s.Play("BirdAreaEventRewardSmallBirdReset");
			}
		}
	}

	/// <summary>
	/// The enumerator is always replaced, but it is started only outside LEVEL4.
	/// </summary>
	public void BirdsRandomPlay()
	{
		if( m_BirdsRandomPlay != null ) this.StopCoroutine(m_BirdsRandomPlay);
		this.m_BirdsRandomPlay = _BirdsRandomPlay ();
		if( BirdAreaEventUtil.GetBirdAreaRewardState() == BirdAreaEventUtil.STATE.LEVEL4 )
		{

		}else{
			this.StartCoroutine(this.m_BirdsRandomPlay);
		}
	}

	/// <summary>
	/// Plays the action clip on one bird at a time, waiting 5 to 10 seconds before the next, and
	/// loops over the list until stopped.
	/// </summary>
	private IEnumerator _BirdsRandomPlay()
	{
		while(true)
		{
			foreach( Animation s in this.m_Birds.m_SmallAnimation )
			{
				s.Play("BirdAreaEventRewardSmallBirdAction");
				yield return new WaitForSeconds( UnityEngine.Random.Range(5.0f, 10.0f ));
			}
		}
	}

	/// <summary>
	/// Same state rules as BirdsReset, applied to the peacock.
	/// </summary>
	public void PeacockReset ()
	{
		if( BirdAreaEventUtil.GetBirdAreaRewardState() == BirdAreaEventUtil.STATE.LEVEL4 )
		{
			this.m_Birds.m_Peacock.gameObject.SetActive(false);
		}
		else if ( BirdAreaEventUtil.GetBirdAreaRewardState() == BirdAreaEventUtil.STATE.LEVEL5)
		{
			this.m_Birds.m_Peacock.gameObject.SetActive(true);
		}else{
			this.m_Birds.m_Peacock.gameObject.SetActive(true);
			
			if( m_PeacockRandomPlay != null ) this.StopCoroutine(m_PeacockRandomPlay);
			
			m_Birds.m_Peacock.Play("BirdAreaEventRewardPeacockReset");
		}
	}

	public void PeacockRandomPlay ()
	{
		if( m_PeacockRandomPlay != null ) this.StopCoroutine(m_PeacockRandomPlay);
		this.m_PeacockRandomPlay = _PeacockRandomPlay ();
		if( BirdAreaEventUtil.GetBirdAreaRewardState() == BirdAreaEventUtil.STATE.LEVEL4 )
		{

		}else{
			this.StartCoroutine(this.m_PeacockRandomPlay);
		}
	}

	/// <summary>
	/// Repeats the peacock action every 10 to 20 seconds until stopped.
	/// </summary>
	private IEnumerator _PeacockRandomPlay()
	{
		while(true)
		{
			m_Birds.m_Peacock.Play("BirdAreaEventRewardPeacockAction");
			yield return new WaitForSeconds(UnityEngine.Random.Range(10f, 20f));
		}
	}

	/// <summary>
	/// LEVEL5 hides the thickets. Every other state, LEVEL4 included, shows them, stops the
	/// fade-out coroutine and plays the reset clip.
	/// </summary>
	public void ThicketsReset()
	{
		if( BirdAreaEventUtil.GetBirdAreaRewardState() == BirdAreaEventUtil.STATE.LEVEL5 )
		{
			this.m_Thickets.ForEach( s => s.gameObject.SetActive(false) );
		}else{
			this.m_Thickets.ForEach( s => s.gameObject.SetActive(true) );
			
			if( this.m_ThicketsRandomFadeout != null ) this.StopCoroutine(m_ThicketsRandomFadeout);
			foreach( Animation s in this.m_Thickets )
			{
				s.Play("BirdAreaEventRewardThicketReset");
			}
		}
	}
	/// <summary>
	/// The enumerator is always replaced, but it is started only in states other than LEVEL4 and
	/// LEVEL5.
	/// </summary>
	public void ThicketsRandomFadeout()
	{
		if( this.m_ThicketsRandomFadeout != null ) this.StopCoroutine(m_ThicketsRandomFadeout);
		this.m_ThicketsRandomFadeout = _ThicketsRandomFadeout();
		if( BirdAreaEventUtil.GetBirdAreaRewardState() == BirdAreaEventUtil.STATE.LEVEL4 || BirdAreaEventUtil.GetBirdAreaRewardState() == BirdAreaEventUtil.STATE.LEVEL5 )
		{

		}else{
			this.StartCoroutine(this.m_ThicketsRandomFadeout);
		}
	}

	/// <summary>
	/// Plays the action clip on one thicket at a time, 5 to 30 seconds apart, looping until
	/// stopped.
	/// </summary>
	private IEnumerator _ThicketsRandomFadeout()
	{
		while(true)
		{
			foreach( Animation s in this.m_Thickets )
			{
				s.Play("BirdAreaEventRewardThicketAction");
				yield return new WaitForSeconds(UnityEngine.Random.Range(5.0f, 30f));
			}
		}
	}
}
