/*
 * Admits characters onto this decoration. IsUsable refuses a character when useCount has reached
 * maxUseCount, or when the character is farther than the shared limit from the single entry point.
 * Otherwise it deep-copies the serialized RoutineParam, passes every route point through
 * TransformPoint, claims a free slot in isUsingIndex, and wraps the copy in a Decoparts_FrogSlide
 * param. Finish gives back the count and SetNotUsingIndex gives back the slot. A separate
 * semaphore flag can be taken with TrySetSemaphore and is cleared two seconds after a release
 * request.
 */
using ConfigData;

using UnityEngine;

using System.Collections.Generic;

// カエルが登る葉
public class FrogSlide : DecopartsManager
{
	/// <summary>
	/// ルーチンが延長する行動の種類
	/// </summary>
	public enum MoveType
	{
		/// <summary>
		/// 走る
		/// </summary>
		Running = 0,
		/// <summary>
		/// 歩く
		/// </summary>
		Walk,
		/// <summary>
		/// ジャンプ
		/// </summary>
		Jump,
		/// <summary>
		/// 横移動一気に移動
		/// </summary>
		Slide,
		/// <summary>
		/// 落下
		/// </summary>
		Tumble,
		/// <summary>
		/// 待機
		/// </summary>
		WaitMove,
		/// <summary>
		/// ローエースジャンプ
		/// </summary>
		LawJump,
	}

	/// <summary>
	/// ルート用のクラス
	/// </summary>
	[System.Serializable]
	public class Route : System.ICloneable
	{
		/// <summary>
		/// 移動先の座標
		/// </summary>
		public Vector3 p;
		public bool front;
		/// <summary>
		/// 移動する動作を指定
		/// </summary>
		public MoveType moveType;
		/// <summary>
		/// localPositionを移動するスピード
		/// </summary>
		public float slideSpeed;
		public float runningSpeed = 1f;
		/// <summary>
		/// 必要な分だけjumpを通らないように定義
		/// </summary>
		public bool end;

		public bool reversePoint;
		/// <summary>
		/// チョキ成功の有無
		/// </summary>
		public bool reverseSuccess;
		public bool reverseLR;
		public float charaRotate;

		public object Clone()
		{
			// A shallow copy is enough here because every Route field is a value type (Vector3,
			// bool, enum or float), so editing the copy never changes the original.
			return this.MemberwiseClone();
		}
	}

	/// <summary>
	/// 登場ルーチン用の引数
	/// </summary>
	[System.Serializable]
	public class RoutineParam : System.ICloneable
	{
		/// <summary>
		/// ルーチンで通るルートたち
		/// 
		/// 1.カエル近づく
		/// 3.カエルが飛び降りる
		/// </summary>
		public Route[] routes;

		public Route[] slide;

		public Route[] jumpPath1;

		public Route[] jumpPath2;

		public Route[] reverse;

		public Route[] reverse2;

		/// <summary>
		/// 使用開始位置
		/// </summary>
		public int index;
		public float offsetZ;

		/// <summary>
		/// Copies element by element so that IsUsable can rewrite positions without touching the
		/// serialized arrays. A null array or a null element throws here.
		/// </summary>
		static Route[] RoutesClone(Route[] routes)
		{
			Route[] ret = new Route[routes.Length];
			for (int i = 0; i < ret.Length; i++)
			{
				ret[i] = (Route)routes[i].Clone();
			}
			return ret;
		}


		public object Clone()
		{
			// MemberwiseClone copies index and offsetZ, but the clone would still share each array
			// with the source. Each array is therefore replaced with its own deep copy.
			RoutineParam ret = (RoutineParam)this.MemberwiseClone();
			ret.routes = RoutesClone(this.routes);
			ret.slide = RoutesClone(this.slide);
			ret.jumpPath1 = RoutesClone(this.jumpPath1);
			ret.jumpPath2 = RoutesClone(this.jumpPath2);
			ret.reverse = RoutesClone(this.reverse);
			ret.reverse2 = RoutesClone(this.reverse2);

			return ret;
		}
	}


	/// <summary>
	/// ルーチンルートの配列
	/// </summary>
	[SerializeField]
	public RoutineParam param;

	/// <summary>
	/// 汎用セマフォ
	/// </summary>
	bool semaphore = false;

	/// <summary>
	/// ※カエルと障害物が同期にいないと無理
	/// 
	/// ジャンプのスピード
	/// </summary>
	public float jumpSpeed = 7.2f;
	/// <summary>
	/// 走るスピード
	/// </summary>
	public float slideSpeed = 4.2f;
	public float endParsent = 30f;
	public float waitTimeOnTop = 0.5f;
	public float reverseParsent = 100f;
	public float slideParsent = 85f;
	public float jumpPath1Parsent = 2.5f;
	public float jumpPath2Parsent = 2.5f;

	/// <summary>
	/// One entry per slot, where true means taken. The list only grows when every slot is taken,
	/// and SetResetIsUsingIndex empties it.
	/// </summary>
	List<bool> isUsingIndex = new List<bool>();
	public Vector3 baseOffset = new Vector3(-0.2f, -0.1f, 0.012f);
	public Vector3 baseOffset2 = new Vector3(0.2f, 0.1f, 0f);

	public Vector3 entryPoint;
	public Vector3 sitdownOffset;
	public float sitdownTime;
	public Vector3 tumbleOffset;
	public float tumbleTime;
	private bool busy;
	private int useCount;
	public int maxUseCount;

	public override Vector3[] GetEntryPoints()
	{
		return new Vector3[] { RevisionTurn(this.entryPoint) };
	}

	public override bool IsBusy()
	{
		// Busy means no more room: with maxUseCount 2, a third IsUsable call before any Finish
		// returns null, and with maxUseCount 0 the part is always busy.
		return maxUseCount <= useCount;
	}

	/// <summary>
	/// Every busy and animation query below goes through IsBusy, so the single use counter governs
	/// all of them.
	/// </summary>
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

	protected override void Awake()
	{
		base.Awake();
		semaphore = false;
	}

	/// <summary>
	/// イベントで進行中の行動を終了する
	/// </summary>
	public void Finish()
	{
		// Undoes the useCount++ of a successful IsUsable. The slot index is released separately
		// through SetNotUsingIndex.
		useCount--;
		busy = false;
	}

	public void SetResetIsUsingIndex()
	{
		isUsingIndex.Clear();
	}

	public void SetNotUsingIndex(int index)
	{
		// Indices at or beyond Count are ignored, for example after SetResetIsUsingIndex has
		// emptied the list.
		if (index < isUsingIndex.Count)
		{
			isUsingIndex[index] = false;
		}
	}

	/// <summary>
	/// ルートを補正する
	/// </summary>
	void _NormalizeRoutes(Route[] routes)
	{
		for (int i = 0; i < routes.Length; i++)
		{
			// Rewrites the points in place, which is why only cloned arrays are passed in.
			routes[i].p = TransformPoint(routes[i].p);
		}
	}

	/// <summary>
	/// ルーチンをとって行動開始できるか判定する
	/// </summary>
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if (IsBusy())
		{
			return null;
		}

		// The character is measured relative to this object, and the squared distance is compared
		// with the squared limit so no square root is needed.
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		Vector3 entryPoint = RevisionTurn(this.entryPoint);

		if ((entryPoint - charaPos).sqrMagnitude > DecopartsManager.ENTRY_DISTANCE_LIMIT_SQR)
		{
			return null;
		}

		// Cloning first keeps the normalisation from piling up on the serialized param across
		// calls.
		RoutineParam param = (RoutineParam)this.param.Clone();

		_NormalizeRoutes(param.routes);
		_NormalizeRoutes(param.slide);
		_NormalizeRoutes(param.jumpPath1);
		_NormalizeRoutes(param.jumpPath2);
		_NormalizeRoutes(param.reverse);
		_NormalizeRoutes(param.reverse2);
		// 使用数を増やす
		useCount++;

		// First-fit slot search. With [true, false, true] slot 1 is reused; with [true, true] a
		// third entry is appended and index 2 is used.
		int notUsingIndex = -1;
		int pCount = isUsingIndex.Count;
		for (int i = 0; i < pCount; i++)
		{
			if (!isUsingIndex[i])
			{
				isUsingIndex[i] = true;
				notUsingIndex = i;
				break;
			}
		}
		if (notUsingIndex < 0)
		{
			isUsingIndex.Add(true);
			notUsingIndex = isUsingIndex.Count - 1;
		}
		// The slot travels in param.index so it can later be handed back to SetNotUsingIndex.
		param.index = notUsingIndex;
		return CreateParam(CharacterState.Decoparts_FrogSlide, param);
	}

	/// <summary>
	/// 一応今のところなくても大丈夫
	/// </summary>
	public bool TrySetSemaphore(bool flag = true)
	{
		// Passing false schedules the flag to clear after two seconds and always returns true.
		// Passing true takes the flag only if it is free.
		if (!flag)
		{
			// The coroutine is started by name, so the string must match the DelayReset method.
			StartCoroutine("DelayReset");
			return true;
		}

		if (!semaphore)
		{
			semaphore = true;
			return true;
		}

		return false;
	}

	System.Collections.IEnumerator DelayReset()
	{
		// The flag stays set during the wait, so a TrySetSemaphore(true) within those two seconds
		// returns false.
		yield return new WaitForSeconds(2f);

		semaphore = false;
	}
}
