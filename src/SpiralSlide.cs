/*
 * Runs a spiral slide decoration that up to three characters can use at once. IsUsable gives each
 * accepted character its own copy of the serialized route. Each copy is shifted along z by a
 * per-character offset from offsetOfEachChara, then by baseOffset scaled by how many users are
 * already on the slide, and then passed through TransformPoint. Finish frees a use slot. A
 * separate list of flags lends out the lowest free numbered slot through getCatIndex and takes it
 * back through SetNotUsingIndex.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SpiralSlide : DecopartsManager {
	public Vector3 m_EntryPoint;
	public Vector3 m_ExitPoint;

	public enum MoveState
	{
		GO_LANDING_POINT = 0,
		WAIT_LANDING_POINT,
		GO_TOP_POINT_3,
		WAIT_TOP_POINT_3,
		GO_TOP_POINT_2,
		WAIT_TOP_POINT_2,
		GO_TOP_POINT_1,
		WAIT_TOP_POINT_1,
		SLIDING,
		FINISH,
		ABORT,
	};

	[System.Serializable]
	public class Route : System.ICloneable
    {
		public Vector3 p;
		public bool isFront;
		public bool isRight;
		public float slideSpeed;
		public bool end;
		public bool reversePoint;
		public bool reverseSuccess;
		public bool reverseLR;
		public float charaRotate;
		public float runningSpeed = 1;

		public object Clone()
		{
			return MemberwiseClone();
		}
	};

	[System.Serializable]
	public class RoutineParam : System.ICloneable
    {
		public List<Vector3> goLandingPoints;
		public Vector3 landingPoint;
		public List<Vector3> goTop3Points;
		public Vector3 top3Point;

		public List<Vector3> goTop2Points;
		public Vector3 top2Point;

		public List<Vector3> goTop1Points;
		public Vector3 top1Point;

		public List<Route> slidingPoints;
		public Vector3 exitPoint;

		public int index;

		private static Route[] RoutesClone(Route[] routes)
		{
			Route[] clone = new Route[routes.Length];
			for (int i = 0; i < clone.Length; i++) {
				clone[i] = (Route)routes[i].Clone();
			}
			return clone;
		}
		private static Vector3 PosClone(Vector3 pos)
		{
			return new Vector3(pos.x, pos.y, pos.z);
		}

		/// <summary>
		/// Copies each list and each Route so that IsUsable can rewrite positions in place without
		/// changing the serialized param that every later use clones again.
		/// </summary>
		public object Clone()
		{
			var n = (RoutineParam)MemberwiseClone();
			n.goLandingPoints= new List<Vector3>(goLandingPoints);
			n.landingPoint   = PosClone(landingPoint);
			n.goTop3Points	 = new List<Vector3>(goTop3Points);
			n.top3Point		 = PosClone(top3Point);
			n.goTop2Points	 = new List<Vector3>(goTop2Points);
			n.top2Point		 = PosClone(top2Point);
			n.goTop1Points	 = new List<Vector3>(goTop1Points);
			n.top1Point		 = PosClone(top1Point);
			n.slidingPoints  = new List<Route>(RoutesClone(slidingPoints.ToArray()));

			return n;
		}

	};

	/// <summary>
	/// IsBusy turns true once m_UseCount reaches this value, so at most three IsUsable calls
	/// succeed before a Finish.
	/// </summary>
	private const int MAX_USE_COUNT = 3;
	private const float DEFAULT_JUMP_SPEED = 7.2f;
	private const float DEFAULT_SLIDE_SPEED = 4.2f;
	private const float DEFAULT_END_PARSENT = 30.0f;
	private const float DEFAULT_WAIT_TIME_ON_TOP = 0.5f;

	public Vector3 sitdownOffset;
	public float sitdownTime;

	public Vector3 tumbleOffset;
	public float tumbleTime;

	public float jumpSpeed  = DEFAULT_JUMP_SPEED;
	public float slideSpeed = DEFAULT_SLIDE_SPEED;
	public float endParsent = DEFAULT_END_PARSENT;
	public float waitTimeOnTop = DEFAULT_WAIT_TIME_ON_TOP;
	public float m_Speed	= 0.12f;
	public float reverseParsent	= 100;
	public float slideParsent	= 85;
	public float jumpPath1Parsent = 2.5f;
	public float jumpPath2Parsent = 2.5f;

	private bool m_IsBusy;
	/// <summary>
	/// Count of current users. IsUsable raises it only after the offsets have used its old value,
	/// and Finish lowers it.
	/// </summary>
	private int m_UseCount;
	/// <summary>
	/// One flag per slot handed out by getCatIndex. The list grows on demand and only
	/// SetResetIsUsingIndex empties it.
	/// </summary>
	private List<bool> isUsingIndex = new List<bool>();
	/// <summary>
	/// Position in offsetOfEachChara for the next user. It wraps to 0 at the array length, so with
	/// three entries it runs 0, 1, 2, 0.
	/// </summary>
	private int index;

	public Vector3 baseOffset = new Vector3(0,0,0.012f);
	[SerializeField]
	private float[] offsetOfEachChara = new float[3];

	[SerializeField]
	public RoutineParam param;

	[SerializeField]
	public GameObject ripple;
	[SerializeField]
	public GameObject bigRipple;
	[SerializeField]
	public new Renderer renderer;
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_SpiralSlide;

	public override Vector3[] GetEntryPoints()
	{
		return new Vector3[] {
			RevisionTurn( m_EntryPoint ),
		};
	}

	/// <summary>
	/// All four busy queries below return this same use-count check.
	/// </summary>
	public override bool IsBusy()
	{
		return MAX_USE_COUNT <= m_UseCount;
	}
	public override bool IsAllBusy()
	{
		return IsBusy();
	}
	public override bool IsPlayingAnimation()
	{
		return IsBusy();
	}
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return IsBusy();
	}

	/// <summary>
	/// Must be called once for each successful IsUsable, or m_UseCount stays raised and the slide
	/// keeps reporting busy.
	/// </summary>
	public void Finish()
	{
		--m_UseCount;
		m_IsBusy = false;
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if (IsBusy()) {
			return null;
		}

		// The character's offset from the slide is compared with the turn-corrected entry point.
		Vector3 lp = chara.transform.localPosition - transform.localPosition;

		Vector3 ep = RevisionTurn(m_EntryPoint);

		if( (ep - lp).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
		{
			return null;
		}

		// The per-character z offset is added before TransformPoint. For example, with index 1,
		// offsetOfEachChara[1] = 0.05, m_UseCount = 1 and baseOffset z 0.012, a point at z 0
		// becomes 0.05 and then 0.062 before conversion.
		var p = (RoutineParam)param.Clone();
		p.goLandingPoints = AdjustPosList(p.goLandingPoints, index);
		p.landingPoint    = AdjustPos(p.landingPoint,        index);
		p.goTop3Points    = AdjustPosList(p.goTop3Points,    index);
		p.top3Point       = AdjustPos(p.top3Point,           index);
		p.top2Point       = AdjustPos(p.top2Point,           index);
		p.goTop1Points    = AdjustPosList(p.goTop1Points,    index);
		p.top1Point       = AdjustPos(p.top1Point,           index);

		_NormalizePositions(p.goLandingPoints);
		// Single points are transformed by value, so the result is stored back into the field.
		p.landingPoint = _NormalizedPosition(p.landingPoint);
		_NormalizePositions(p.goTop3Points   );
		p.top3Point    = _NormalizedPosition(p.top3Point);
		_NormalizePositions(p.goTop2Points   );
		p.top2Point    = _NormalizedPosition(p.top2Point);
		_NormalizePositions(p.goTop1Points   );
		p.top1Point    = _NormalizedPosition(p.top1Point);
		// ToArray copies references to the cloned Route objects, so setting p through the array
		// changes the routes held in p.slidingPoints.
		_NormalizeRoutes(p.slidingPoints.ToArray());

		p.exitPoint = TransformPoint(m_ExitPoint);

		// Incremented after normalization, so the first user gets no baseOffset shift and the
		// third gets twice baseOffset.
		++m_UseCount;
		p.index = 0;
		index++;
		if(index >= offsetOfEachChara.Length)
		{
			index = 0;
		}
		return CreateParam(changeState, p);
	}

	private void _NormalizeRoutes(Route[] routes)
	{
		for (int i = 0; i < routes.Length; i++) {
			routes[i].p = TransformPoint(routes[i].p + baseOffset * m_UseCount);
		}
	}
	private void _NormalizePositions(Vector3 pos)
	{
		pos = TransformPoint(pos + baseOffset * m_UseCount);
	}
	private Vector3 _NormalizedPosition(Vector3 pos)
	{
		return TransformPoint(pos + baseOffset * m_UseCount);
	}
	private void _NormalizePositions(List<Vector3> poses)
	{
		for (int i=0; i<poses.Count;i++) {
			poses[i] = TransformPoint(poses[i] + baseOffset * m_UseCount);
		}
	}
	/// <summary>
	/// An index at or past the array length leaves z unchanged.
	/// </summary>
	private Vector3 AdjustPos(Vector3 pos, int index)
	{
		float offsetZ = 0;
		if(index < offsetOfEachChara.Length)
		{
			offsetZ = offsetOfEachChara.ElementAtOrDefault(index);
		}
		pos.z += offsetZ;
		return pos;
	}
	private List<Vector3> AdjustPosList(List<Vector3> posList, int index)
	{
		var adjustList = new List<Vector3>();
		foreach(var pos in posList)
		{
			adjustList.Add(AdjustPos(pos, index));
		}
		return adjustList;
	}

	/// <summary>
	/// Marks and returns the lowest free slot, or appends a new one. For example, [true, false,
	/// true] returns 1, and an empty list grows to [true] and returns 0.
	/// </summary>
	public int getCatIndex()
	{
		int indexResult = -1;
		int count = isUsingIndex.Count;
		for(int i = 0; i < count; i++)
		{
			if(isUsingIndex[i] == false)
			{
				//使用していなかったので
				isUsingIndex[i] = true;
				indexResult = i;
				break;
			}
		}

		if(indexResult < 0)
		{
			isUsingIndex.Add (true);
			indexResult = isUsingIndex.Count - 1;
		}
		return indexResult;
	}

	public void SetResetIsUsingIndex()
	{
		isUsingIndex.Clear();
	}

	/// <summary>
	/// Indexes at or past the list count are ignored.
	/// </summary>
	public void SetNotUsingIndex(int index)
	{
		if(index < isUsingIndex.Count)
		{
			isUsingIndex[index] = false;
		}
	}

	/************パーティクルを生成************/
	public void CreateParticle(GameObject particle, Vector3 pos)
	{	//画面が見えていなかったらパーティクルは生成しない
		if(!renderer.isVisible) return;
		// The instance is parented to the slide, placed at world position pos, activated, and the
		// Ripple sound is played.
		var obj = Instantiate(particle);
		obj.SetParent(transform);
		obj.transform.position = pos;	
		var baseLocalPos = obj.transform.localPosition;
		obj.transform.localPosition = new Vector3( baseLocalPos.x, baseLocalPos.y, baseLocalPos.z );
		
		obj.SetActive(true);
		SoundManager.GetInstance().Play(SoundManager.SE.Ripple, -1);
	}
}
