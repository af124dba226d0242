/*
 * Runs a slide that up to paramList.Count characters can use at once, each through its own entry
 * point. IsUsable claims a free entry bit in used and deep-copies that entry's RoutineParam
 * template. It then pushes the copy's points back along z by a per-entry amount, adds baseOffset
 * times the current user count, converts them with TransformPoint and hands the copy to the
 * character state. Finish returns the bits and the count. getCatIndex and SetNotUsingIndex hand
 * out and take back small index numbers from a separate flag list. CreateParticle spawns ripple
 * effects only while the slide is visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MultipleSlide : DecopartsManager
{
	//---=== 経路管理 ===---
	[System.Serializable]
	public class Route : ICloneable
	{
		public Vector3 p;			// 座標
		public bool isFront;		// キャラの最前面か
		public bool isRight;		// キャラが行きと帰りのどちらであるか(行きはtrue)
		public float slideSpeed;	// スライド速度
		public float runningSpeed = 1.0f;	// ランニング速度
		public bool end;			// 終点で終わるか否か(また来る時でtrue)
		public bool reversePoint;	// ターンする地点かどうか
		public bool reverseSuccess; // TypeがUpDownで、ターンが成功か失敗か
		public bool reverseLR; // UpDownのターンの時に左右ならtrueにして恥ずかしい動きになる
		public float charaRotate;	// 回転するならその角度

		public object Clone()
		{
			// All fields are value types, so a memberwise copy is fully independent of the
			// original.
			return MemberwiseClone();
		}
	}

	[System.Serializable]
	public class RoutineParam : ICloneable
	{
		public List<Vector3> goLandingPoints;	// 上を走る地点の入り口
		public Vector3 landingPoint;	// ハードルの着地地点
		public List<Vector3> goTop3Points;
		public Vector3 top3Point;
		public List<Vector3> goTop2Points;
		public Vector3 top2Point;
		public List<Vector3> goTop1Points;
		public Vector3 top1Point;
		public List<Route> slidingPoints;
		public Vector3 exitPoint;
		public int index;
		public int useMask;

		static Route[] RoutesClone(Route[] routes)
		{
			Route[] newRoutes = new Route[routes.Length];
			for (int i = 0; i < newRoutes.Length; ++i)
			{
				newRoutes[i] = (Route)routes[i].Clone();
			}
			return newRoutes;
		}
		static Vector3 PosClone(Vector3 pos)
		{
			return new Vector3(pos.x, pos.y, pos.z);
		}

		public object Clone()
		{
			// Vector3 fields are structs, so MemberwiseClone already copies them. The lists are
			// shared, though, so each one is rebuilt below; this keeps edits made in IsUsable from
			// reaching the serialized templates in paramList.
			RoutineParam param = (RoutineParam)MemberwiseClone();
			param.goLandingPoints	= new List<Vector3>(goLandingPoints);
			param.landingPoint		= PosClone(landingPoint);
			param.goTop3Points		= new List<Vector3>(goTop3Points);
			param.top3Point			= PosClone(top3Point);
			param.goTop2Points		= new List<Vector3>(goTop2Points);
			param.top2Point			= PosClone(top2Point);
			param.goTop1Points		= new List<Vector3>(goTop1Points);
			param.top1Point			= PosClone(top1Point);
			// Each Route is cloned as well, because _NormalizeRoutes rewrites Route.p in place;
			// copying only the list would still share Route objects with the template.
			param.slidingPoints		= new List<Route>(RoutesClone(slidingPoints.ToArray()));
			return param;
		}
	}
	private bool m_IsBusy;
	private const int MAX_USE_COUNT = 3;
	/// <summary>
	/// Count of current users. It scales baseOffset in the normalize helpers and is lowered by
	/// Finish.
	/// </summary>
	private int m_UseCount;

	// 移動の実データが入っています。
	public List<Vector3> m_EntryPoints;
	public List<Vector3> m_ExitPoints;
	public Vector3 sitdownOffset;
	public float sitdownTime;
	public Vector3 tumbleOffset;
	public float tumbleTime;
	private int index;
	[SerializeField]
	public List<RoutineParam> paramList;

	[SerializeField]
	public GameObject ripple;
	[SerializeField]
	public GameObject bigRipple;

	[SerializeField]
	public Renderer renderer;

	#region がんばり表
	public float jumpSpeed = 7.2f;	// 基礎ジャンプ速度
	public float slideSpeed = 4.2f;	// 基礎スライド速度
	public float endParsent = 30.0f;// 登る最後に移動(ターン方向に向く直前)するまでの時間(%)
	public float waitTimeOnTop = 0.5f;	// 上で待機してる時間

	public float m_Speed = 0.12f;	// スライド速度
	public float reverseParsent = 100;		// ターンでUp↔Reverseになるであろう確率
	public float slideParsent = 85;
	public float jumpPath1Parsent = 2.5f;
	public float jumpPath2Parsent = 2.5f;
	#endregion


	/// <summary>
	/// getCatIndex flags: entry k is true while index k is handed out.
	/// </summary>
	List<bool> isUsingIndex = new List<bool>();

	public Vector3 baseOffset = new Vector3(0,0,0.012f);

	// たくさんの肉球が重なって出現する問題を解消するために足す座標
	[SerializeField]
	float[] offsetOfEachChara = new float[3];

	[SerializeField]
	CharacterState changeState = CharacterState.Decoparts_MultipleSlide;

	/// <summary>
	/// Each GO_ stage pairs with a WAIT_ stage for a RoutineParam target (landing, top 3, top 2,
	/// top 1), followed by SLIDING, FINISH and ABORT.
	/// </summary>
	public enum MoveState
	{
		GO_LANDING_POINT,
		WAIT_LANDING_POINT,
		GO_TOP_POINT_3,
		WAIT_TOP_POINT_3,
		GO_TOP_POINT_2,
		WAIT_TOP_POINT_2,
		GO_TOP_POINT_1,
		WAIT_TOP_POINT_1,
		SLIDING,
		FINISH,
		ABORT
	}

	/// <summary>入口座標を取得する</summary>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints.ToArray());
	}

	/// <summary>デコパーツケースを使われているか</summary>
	/// <returns>使用時true</returns>
	public override bool IsBusy()
	{
		return used != 0;
	}

	/// <summary>デコパーツが全て使われているか</summary>
	/// <returns>全て使われている</returns>
	public override bool IsAllBusy()
	{
		// For example, 3 templates gives mask 7; bits above paramList.Count are ignored.
		int mask = (1 << paramList.Count) - 1;
		return (used & mask) == mask;
	}

	/// <summary>入口座標が使われているか</summary>
	/// <returns>使用時true</returns>
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (used & (1 << entryPointIndex)) != 0;
	}

	/// <summary>デコパーツでAnimation中か</summary>
	/// <returns>Animation中</returns>
	public override bool IsPlayingAnimation()
	{
		return IsBusy();
	}

	protected override void Awake()
	{
		base.Awake();
		used = 0;
	}

	public void Finish(int useMask)
	{
		// Clears the bits carried by the param; IsUsable sets useMask to exactly one entry's bit.
		used &= ~useMask;
		m_UseCount--;
		m_IsBusy = false;
	}

	private int used;

	/// <summary>使用できる場合はUseParamを返します。使用できない場合nullを返します</summary>
	/// <param name="chara">キャラクター</param>
	/// <returns>UseParam</returns>
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		// Compared below in all three axes with each entry point after RevisionTurn.
		Vector3 pos = chara.transform.localPosition - transform.localPosition;
		
		for (int i = 0; i < m_EntryPoints.Count; ++i)
		{
			int bit = 1 << i;
			if ((used & bit) != 0)
			{
				continue;
			}

			var p = RevisionTurn(m_EntryPoints[i]);
			if ((p - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			// Works on a copy so the per-user offsets never touch the template.
			var param = (RoutineParam)paramList[i].Clone();
			
			// キャラをずらす
			param.goLandingPoints	= AdjustPosList(param.goLandingPoints,	i);
			param.landingPoint		= AdjustPos(param.landingPoint,			i);
			param.goTop3Points		= AdjustPosList(param.goTop3Points,		i);
			param.top3Point			= AdjustPos(param.top3Point,			i);
			param.top2Point			= AdjustPos(param.top2Point,			i);
			param.goTop1Points		= AdjustPosList(param.goTop1Points,		i);
			param.top1Point			= AdjustPos(param.top1Point,			i);
			
			// This runs before m_UseCount++, so the first user gets no baseOffset, a second
			// concurrent user gets (0,0,0.012) and a third (0,0,0.024), before TransformPoint.
			_NormalizePositions(param.goLandingPoints);
			_NormalizePositions(ref param.landingPoint);
			_NormalizePositions(param.goTop3Points);
			_NormalizePositions(ref param.top3Point);
			_NormalizePositions(param.goTop2Points);
			_NormalizePositions(ref param.top2Point);
			_NormalizePositions(param.goTop1Points);
			_NormalizePositions(ref param.top1Point);
			_NormalizeRoutes(param.slidingPoints.ToArray());

			// The exit point gets neither the z push-back nor baseOffset.
			param.exitPoint = TransformPoint(m_ExitPoints[i]);
			m_UseCount++;
			param.index = 0;
			// Finish clears exactly this bit.
			param.useMask = bit;
			i++;
			if (i >= offsetOfEachChara.Length)
			{
				i = 0;
			}

			// The entry is marked only after the param is complete.
			used |= bit;
			return CreateParam(changeState, param);
		}
		return null;
	}
	
	private void _NormalizeRoutes(Route[] routes)
	{
		for( int i = 0; i < routes.Length; ++i )
		{
			routes[i].p = TransformPoint(routes[i].p + baseOffset * m_UseCount);
		}
	}
	
	private void _NormalizePositions(ref Vector3 pos)
	{
		pos = TransformPoint(pos + baseOffset * m_UseCount);
	}
	
	private void _NormalizePositions(List<Vector3> poses)
	{
		for( int i = 0; i < poses.Count; ++i )
		{
			poses[i] = TransformPoint(poses[i] + baseOffset * m_UseCount);
		}
	}

	Vector3 AdjustPos(Vector3 pos, int index)
	{
		float pushBackValue = 0f;
		if (index < offsetOfEachChara.Length)
		{
			// An index past the array leaves the push-back at 0.
			pushBackValue = offsetOfEachChara.ElementAtOrDefault(index);
		}
		pos.z +=pushBackValue;		
		
		return pos;
	}

	List<Vector3> AdjustPosList(List<Vector3> posList, int index)
	{
		List<Vector3> adjustedPosList = new List<Vector3>();

		foreach (var pos in posList)
		{
			// Builds a new list; posList itself is not changed.
			adjustedPosList.Add(AdjustPos(pos, index));
		}

		return adjustedPosList;
	}

	// 使用中のindex保持用
	// intのposition = listのindexで使ってます。
	public int getCatIndex()
	{
		// Returns the lowest free index and marks it taken, or appends a new one. For example,
		// [true,false,true] returns 1, and [true,true] grows to three entries and returns 2.
		int returnValue = -1;

		for (int i = 0, count = isUsingIndex.Count; i < count; ++i)
		{
			if (!isUsingIndex[i])
			{
				isUsingIndex[i] = true;
				returnValue = i;
				break;
			}
		}

		if (returnValue < 0)
		{
			isUsingIndex.Add(true);
			returnValue = isUsingIndex.Count - 1;
		}

		return returnValue;
	}
	public void SetResetIsUsingIndex()
	{
		// Frees every index at once; the next getCatIndex starts again from 0.
		isUsingIndex.Clear();
	}
	public void SetNotUsingIndex(int index)
	{
		// Indices never handed out are ignored.
		if (index < isUsingIndex.Count)
		{
			isUsingIndex[index] = false;
		}
	}

	public void CreateParticle(GameObject particle, Vector3 pos)
	{
		// While the renderer is off-screen, neither a particle nor the sound is produced.
		if (renderer.isVisible)
		{
			GameObject pencil = GameObject.Instantiate(particle);

			pencil.SetParent(this.transform);
			// The world position is set after parenting, so the effect appears at pos whatever the
			// parent's transform.
			pencil.transform.position = pos;
			Vector3 particlePos = pencil.transform.localPosition;
			pencil.transform.localPosition = new Vector3 (particlePos.x, particlePos.y, particlePos.z);
			pencil.SetActive(true);
			// One Ripple sound is played for each spawned effect.
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple, -1);
		}
	}
}
