/*
 * Drives a water park spot in two independent parts. Characters claim one of the configured Action
 * entries through IsUsable, which sets that entry's bit in used and gives them a turned copy of
 * the entry, leaving the serialized Action untouched; Finish clears the bit. Meanwhile Update
 * schedules fountains one at a time: it picks a random stopped fountain, waits a random delay,
 * then activates and restarts it. Every frame it also deactivates any fountain that has stopped.
 * The nearest fountain, the water transform and the ripple settings are exposed through public
 * getters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class WaterPark : DecopartsManager
{
	//================================================================
	// 定数宣言

	//================================================================
	// 公開メンバ

	//================================================================
	// 非公開メンバー
	private int used;
	private Animation m_animation;
	private Vector3[] m_entryPoints;
	private Transform m_trans;
	private float time;
	/// <summary>
	/// Fountain waiting for its delay; null means none is scheduled and Update will pick one.
	/// </summary>
	private WaterParkFountainAnimation nextActiveFountain;
	private float nextActiveTime = -1f;
	//================================================================
	// 構造体と列挙体
	//	入場地点、ネット位置のセット
	[Serializable]
	public class Action
	{
		public Vector3 entryPoint;			//リフトの下
		public ActionParam[]  actionParam;
		public Vector3 mistakePoint;		// 落下位置
		public Vector3[] mistakeExitPoint;
		public float Offset; 				//下段へのオフセット
		
		public object Clone( )
		{
			// MemberwiseClone shares array references, so actionParam is rebuilt with copied
			// elements; callers can then change points without altering the serialized data, while
			// mistakeExitPoint stays shared.
			var copy = (Action)this.MemberwiseClone();
			copy.actionParam = ActionParamClone(actionParam);
			return copy;
		}
		static ActionParam[] ActionParamClone(ActionParam[] param)
		{
			ActionParam[] copy = new ActionParam[param.Length];
			for( int i=0;i<copy.Length;i++)
			{
				copy[i] = (ActionParam)param[i].Clone();
			}
			return copy;
		}
	}
	//	噴水１パターンのパラメータ
	[Serializable]
	public class ActionParam :ICloneable
	{
		public Vector3 ActionPoint;
		public CharaAnime ActionAnime;
		public ACTION_TYPE ActionType;
		public object Clone( )
		{
			return this.MemberwiseClone();
		}
	};
	
	public enum ACTION_TYPE
	{
		MOVE = 0,
		GO_ACROSS = 1,
		JUMP = 2,
		EXIT = 3,
		MISTAKE = 4,
		JUMP_COMPLETE = 5,		
		SURPRISE = 6,
	};
	public class RoutineParam
	{
		public Action action;	// 1セットの動き
		public int index;	// index番号
		public int usemask;	// 使用中マスク
	};


	//================================================================
	// SerializeField変数
	[SerializeField]
	private Action[] action;
	/// <summary>
	/// With these defaults each scheduled fountain waits between 0.5 and 5 seconds before it
	/// starts.
	/// </summary>
	private float nextMinActiveTime = 0.5f;
	private float nextMaxActiveTime = 5.0f;				//水が噴き出すまでの時間

	[SerializeField]
	private WaterParkFountainAnimation[] fountainAnimations;
	[SerializeField]
	private Transform waterTrans;
	[SerializeField]
	private GameObject m_ripple;
	[SerializeField]
	private Vector3 m_rippleOffset;

	//================================================================
	// 公開プロパティ

	public Transform WaterTrans {
		get {
			return waterTrans;
		}
	}
	public GameObject ripple {
		get {
			return m_ripple;
		}
	}
	public Vector3 rippleOffset {
		get {
			return m_rippleOffset;
		}
	}

	//================================================================
	// 非公開プロパティ

	Animation CachedAnimation
	{
		get {
			if (null == m_animation) {
				m_animation = GetComponent<Animation>();
			}

			return m_animation;
		}
	}

	Vector3[] entryPoints
	{
		get {
			// Built from action on first use and then cached, so later edits to action do not
			// change the entry points.
			if( m_entryPoints == null )
				m_entryPoints = GetEntryPointArray();
			return m_entryPoints;
		}
	}

	public Transform CacheTrans
	{
		get {
			if (m_trans == null) {
				m_trans = transform;
			}
			return m_trans;
		}
	}
	//================================================================
	// 非公開メソッド

	private Vector3[]  GetEntryPointArray()
	{
		return action.Select(x=>x.entryPoint).ToArray();
		
	}
	//================================================================
	// 公開メソッド

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return (used!=0);
	}

	public override bool IsAllBusy()
	{
		// One bit per Action entry: with 4 entries the mask is 15.
		var mask = (1<<entryPoints.Length)-1;
		return ((used & mask)==mask);
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return ((used & (1 << entryPointIndex)) != 0);
	}

	public override bool IsPlayingAnimation(){
		return IsAllBusy();
	}
	#region	MonoBehavior
	//================================================================
	// unityイベント
	
	protected override void Awake()
	{
		base.Awake();
		used = 0;
		DisableAllFountains();

	}
	
	protected override void Update()
	{
		base.Update();

		// A fountain is picked and the timer reset on one frame, and counting starts on the next;
		// if no fountain is stopped this stays null and another pick is tried next frame.
		if( nextActiveFountain == null )
		{
			nextActiveFountain = GetNextActiveFountain();
			time = 0;
			nextActiveTime = UnityEngine.Random.Range( nextMinActiveTime, nextMaxActiveTime );
		}else
		{
			time += Time.deltaTime;
			if ( time>= nextActiveTime )
			{
				// Activated before _Play because DisableStopFountains keeps every stopped fountain
				// inactive, including this one while it waits.
				nextActiveFountain.gameObject.SetActive(true);
				nextActiveFountain._Play();
				nextActiveFountain = null;
			}
		}
		
		// Runs every frame after scheduling and hides each fountain whose clip sequence has ended.
		DisableStopFountains();
	}
	
	private WaterParkFountainAnimation GetNextActiveFountain()
	{
		var query = GetStopFountains();
		
		if (query == null)
		{
			return null;
		}
		
		// Materialises the lazy query once, so the count and the random pick see the same set.
		var hoge = query.ToArray();
		
		if (hoge.Length > 0)
		{
			return ChooseFountain(hoge);
		}
		
		return null;
	}
	
	private WaterParkFountainAnimation ChooseFountain(WaterParkFountainAnimation[] fountains)
	{
		// Integer Random.Range excludes its upper bound, so any index from 0 to Length-1 can be
		// chosen.
		int index = UnityEngine.Random.Range(0, fountains.Length);
		return fountains[index];
	}
	
	private void DisableStopFountains()
	{
		foreach (var x in GetStopFountains())
		{
			if (x.gameObject.activeInHierarchy)
			{
				x.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Lazy: the filter runs each time the result is enumerated, skipping null entries and keeping
	/// those not playing.
	/// </summary>
	private IEnumerable<WaterParkFountainAnimation> GetStopFountains() {
		return fountainAnimations.Where(x => 
		                                {
			if (null == x)
			{
				return false;
			}
			
			if (!x.IsPlaying)
			{
				return true;
			}
			
			return false;
		}
		                                );
	}
	
	private void DisableAllFountains()
	{
		Array.ForEach(fountainAnimations, x => 
		              {
			x.gameObject.SetActive(false);
		}
		              );
	}

	/// <summary>
	/// Linear scan by squared distance; on a tie the earlier fountain is kept, and an empty array
	/// yields null.
	/// </summary>
	public WaterParkFountainAnimation GetNearyFountain( Vector3 position )
	{
		float distance = float.PositiveInfinity;
		WaterParkFountainAnimation more = null;

		for( int i=0;i<fountainAnimations.Length;i++)
		{
			var line = fountainAnimations[i];
			var d = (line.CacheTrans.position - position).sqrMagnitude;
			if( more ==null || d<distance)
			{
				distance = d;
				more = line;
			}
		}
		return more;
	}
	#endregion

	public void Finish( int useMask )
	{
		// Clears only the given bits; other entries stay claimed.
		used &= ~useMask;
	}

	protected override Param IsUsable(Character chara)
	{
		Vector3 pos = chara.transform.localPosition- CacheTrans.localPosition;
		for (int i = 0; i < action.Length; ++i)
		{
			// 使用中と確認
			var mask = 1 << i;
			if ((used & mask) != 0)
			{
				continue;
			}
			var p = new RoutineParam();
			// Cloned before the distance check, so the serialized Action is never altered by the
			// turning below.
			p.action = action[i].Clone() as Action;
			
			var entry = p.action.entryPoint; 
			entry = RevisionTurn(entry);
			
			if ((entry - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			int k;
			for( k=0;k<p.action.actionParam.Length;k++)
			{
				p.action.actionParam[k].ActionPoint = RevisionTurn(p.action.actionParam[k].ActionPoint);
			}
			
			// A fresh array is needed because the clone still shares mistakeExitPoint with the
			// serialized Action; writing into the shared array would turn the stored points.
			p.action.mistakeExitPoint = new Vector3[action[i].mistakeExitPoint.Length];
			for( k=0;k<p.action.mistakeExitPoint.Length;k++)
			{
				p.action.mistakeExitPoint[k] = RevisionTurn(action[i].mistakeExitPoint[k]);
			}
			p.action.entryPoint = entry;
			p.action.mistakePoint = Vector3.zero;
			p.action.mistakePoint = RevisionTurn( action[i].mistakePoint );
			p.index = i;
			p.usemask = mask;
			// The bit is set only once the entry is in range, so a character that is too far away
			// leaves the entry free.
			used |= p.usemask;
			return CreateParam(CharacterState.Decoparts_WaterPark, p);
		}
		return null;
	}

}
