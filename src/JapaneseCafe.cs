/*
 * Runs a seat decoration where characters sit down and eat or drink, and animates the food on each
 * seat. Each seat is one bit in sits. IsUsable sets the bit for the first free seat near the
 * character and hands that bit on as useMask in a RoutineParam. Finish later clears it with the
 * same mask. Each food object's children are its ice stages: MeltingIceAnimation shows one of
 * them, and HideFood, PlayFoodAnime, EatEnd and VanishFoodAll build on it. Positions read from the
 * inspector go through RevisionTurn, so they follow the decoration's turned state.
 */
using System;
using UnityEngine;

/// <summary>
/// カフェ用デコパーツマネージャ
/// </summary>
public class JapaneseCafe : DecopartsManager
{
	/// <summary>アイスオブジェクトインデックス、デフォルト（アイス）</summary>
	private const int DEFAULT_OBJECT_INDEX = 0;

	/// <summary>アイスオブジェクトインデックス、影用アニメ終了時に使用</summary>
	private const int SHADOW_OBJECT_INDEX = 4;

	/// <summary>
	/// 土台アニメーションの開始遅れ
	/// </summary>
	private const float m_animTimeLag = 0.4f;

	/// <summary>椅子に座る位置</summary>
	[SerializeField]
	private Vector3[] entryPoints;

	/// <summary>座る動作をするポイント</summary>
	[SerializeField]
	private Vector3[] sitPoints;

	/// <summary>座った状態OR操作可能状態</summary>
	/// <remarks>true=使用不可</remarks>
	private int sits;


	/// <summary>アイスの置くポイント</summary>
	[SerializeField]
	private Vector3 foodPosition;

	/// <summary>アイスの置くポイント</summary>
	[SerializeField]
	private Vector3 actionPoint;

	/// <summary>食べたり飲んだりしています系オブジェクト</summary>
	[SerializeField]
	private FoodObject[] m_FoodObjects;

	/// <summary>食べモードになる確率（0-100）</summary>
	[SerializeField]
	private int m_EatModePercent = 50;

	/// <summary>キャッシュトランスフォーム</summary>
	private Transform m_trans;

	/// <summary>座る動作の時間</summary>
	[SerializeField]
	private float sitTime = 0.8f;

	/// <summary>座るタイミング</summary>
	[SerializeField]
	private float sitStartTimiing = 0.7f;

	/// <summary>座っている最小時間</summary>
	[SerializeField]
	private float minSittingTime = 10f;

	/// <summary>座っている最大時間</summary>
	[SerializeField]
	private float maxSittingTime = 20f;

	/// <summary>食べたり飲んだりするためのパラメータクラス（食べたり飲んだりしたいね投影機で使用）</summary>
	[System.Serializable]
	public class FoodObject
	{
		/// <summary>食べたり飲んだりする位置</summary>
		[SerializeField]
		private Vector3 point;

		/// <summary>食べたり飲んだりするアニメーションがついたオブジェクト</summary>
		[SerializeField]
		private GameObject m_Object;

		/// <summary>アニメーションが入っているクラス</summary>
		[SerializeField]
		private Animation m_anime;

		/// <summary>アニメーションが入っているクラスのオブジェクト名のキャッシュ</summary>
		private string m_ObjectName;

		/// <summary>キャッシュトランスフォーム</summary>
		private Transform m_CacheTrans;

		/// <summary>食べたり飲んだりする位置</summary>
		public Vector3 Point { get { return point; } }

		/// <summary>食べたり飲んだりするアニメーションがついたオブジェクト</summary>
		public GameObject Object { get { return m_Object; }  }

		/// <summary>アニメーションが入っているクラスのオブジェクト名のキャッシュ</summary>
		public string ObjectName
		{
			get
			{
				if (String.IsNullOrEmpty(m_ObjectName))
				{
					// The name is read once and then reused as the clip prefix in Play; an empty
					// cached name is simply read again.
					m_ObjectName = m_Object.name;
				}
				return m_ObjectName;
			}
		}

		/// <summary>キャッシュトランスフォーム</summary>
		public Transform CacheTrans
		{
			get
			{
				if (m_CacheTrans == null)
				{
					m_CacheTrans = Object.transform;
				}
				return m_CacheTrans;
			}
		}


		/// <summary>
		/// アニメーションを再生
		/// </summary>
		/// <param name="animation">アニメーションのサフィックス</param>
		/// <returns>再生に成功したらtrue</returns>
		public bool Play(string animation)
		{
			// The clip name is the object's name followed by the suffix, e.g. an object named
			// "Ice" with "Middle" plays the clip "IceMiddle".
			return _Play(ObjectName + animation);
		}

		// アニメ再生
		private bool _Play(string animation)
		{
			// Unity's Animation.Play returns false when it cannot play a clip by that name, and
			// Play passes that result back to its caller.
			return m_anime.Play(animation);
		}

		// アニメストップ
		private void _Stop()
		{
			m_anime.Stop();
		}

		/// <summary>アニメーションを停止</summary>
		public void Stop()
		{
			_Stop();
		}
	}

///--------------------------------------------------------------------------------///
///--------------------- メンバ変数、メソッドのあるクラスはここまで ---------------------///
///--------------------------------------------------------------------------------///

	/// <summary>アイスの置くポイントをプロパティ化</summary>
	public Vector3 FoodPosition
	{
		get { return foodPosition; }
	}

	/// <summary>
	/// 土台アニメーションの開始遅れをプロパティ化
	/// </summary>
	public float AnimTimeLag
	{
		get
		{
			return m_animTimeLag;
		}
	}

	/// <summary>
	/// 食べたり飲んだりしています系オブジェクトをプロパティ化
	/// </summary>
	public FoodObject[] FoodObjects
	{
		get
		{
			return m_FoodObjects;
		}
	}

	/// <summary>キャッシュトランスフォーム</summary>
	public Transform CacheTrans
	{
		get
		{
			if (m_trans == null)
			{
				// The transform is looked up on the first read and kept for later calls.
				m_trans = transform;
			}
			return m_trans;
		}
	}

	/// <summary>開始位置</summary>
	/// <returns></returns>
	public override Vector3[] GetEntryPoints() { return RevisionTurn(entryPoints); }

	/// <summary>使用中かチェック</summary>
	public override bool IsBusy() { return sits != 0; }

	/// <summary>全ての開始位置が埋まってるならtrue</summary>
	/// <returns></returns>
	public override bool IsAllBusy()
	{
		// Builds one bit per sit point: with three sit points (1 << 3) - 1 = 7 (binary 111), so
		// the decoration counts as full only when all three bits are set in sits.
		int allIndex = (1 << sitPoints.Length) - 1;
		return (sits & allIndex) == allIndex;
	}

	/// <summary>特定の開始位置が使用中かどうか</summary>
	/// <param name="entryPointIndex"></param>
	/// <returns></returns>
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// Tests a single seat bit, e.g. index 2 tests mask 4.
		return ((sits & (1 << entryPointIndex)) != 0);
	}

	/// <summary>
	/// アニメーションが動作しているかどうか
///		物置終わるのは動作が終了してからのため動作間では使用中になっちゃいけないので、
///		ここを一致する
/// </summary>
/// <returns>true=動作中</returns>
	public override bool IsPlayingAnimation()
	{
		// Playback is reported only while every seat is taken.
		return IsAllBusy();
	}

	protected override void Awake()
	{
		base.Awake();

		// Every seat starts free when the component wakes.
		sits = 0;
		SoundDelayLoad(SEClips.SE259);
	}

	/// <summary>
	/// 物を置く動作が終了したので、ブロックの取得を解除する
	/// </summary>
	/// <param name="useMask">1=解除</param>
	public void Finish(int useMask)
	{
		// Clears only the bits given, e.g. sits 0b101 with Finish(0b001) leaves 0b100; passing the
		// RoutineParam's useMask releases the seat IsUsable claimed.
		sits &= ~useMask;
	}

	/// <summary>
	/// 使用できる椅子があるかのチェック
	/// </summary>
	/// <param name="chara"></param>
	/// <returns></returns>
	protected override Param IsUsable(Character chara)
	{
		// キャラクターと椅子の距離を確認します。
		Vector3 diff = chara.transform.localPosition - transform.localPosition;

		// Seats are tried in order and the first free one close enough wins, so one call claims at
		// most one seat.
		for (int i = 0; i < entryPoints.Length; i++)
		{
			Vector3 enterPoint = RevisionTurn(entryPoints[i]);
			int index = 1 << i;
			if ((sits & index) != 0) continue;	// 既に使用してる

			// Compares squared distances, which avoids a square root; diff is the character's
			// offset from the decoration in local space.
			if ((enterPoint - diff).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;
			var param = new RoutineParam();
			param.entryPoint = enterPoint;
			param.sitStartTiming = sitStartTimiing;
			param.sitTime = sitTime;
			param.sitPoint = RevisionTurn(sitPoints[i]);
			param.useMask = index;
			param.minSittingTime = minSittingTime;
			param.maxSittingTime = maxSittingTime;
			// コールバック用のインデックス
			param.index = i;
			// Random.Range(0, 100f) returns a float, so values above 50 give roughly an even
			// chance of eat mode.
			param.isEatMode = (UnityEngine.Random.Range(0, 100f) > 50);	// ランダムで食べるか決める
			param.foodPosition = RevisionTurn(foodPosition);
			param.actionPoint = RevisionTurn(actionPoint);

			// The seat bit is set before returning, so later IsUsable calls skip this seat until
			// Finish clears it.
			sits |= param.useMask;	// 物を置く動作の間は、ブロックの取得を禁止する
			return CreateParam(CharacterState.Decoparts_JapaneseCafe, param);
		}
		// Null means no seat is both free and within reach.
		return null;
	}

	/// <summary>食べたり飲んだりしています系オブジェクトをインデックスで取得</summary>
	/// <returns></returns>
	public FoodObject GetFoodObject(int index)
	{
		// An index past the end falls back to the first food object rather than failing.
		if(index < m_FoodObjects.Length)
		{
			return m_FoodObjects[index];
		}
		return	m_FoodObjects[DEFAULT_OBJECT_INDEX];
	}

	/// <summary>ゲームオブジェクトのアイスを消す</summary>
	/// <returns></returns>
	public void HideFood(int index)
	{
		// Unlike GetFoodObject, this indexes the array directly, with no fallback.
		var foodObj = m_FoodObjects[index];

		// 土台だったらそのままに
		for ( int i = 0; i < foodObj.CacheTrans.childCount; i++ )
		{
			// Children 0 and 4 stay visible and every other child is hidden.
			if(i == DEFAULT_OBJECT_INDEX || i == SHADOW_OBJECT_INDEX)
			{
				foodObj.CacheTrans.GetChild ( i ).gameObject.SetActive ( true );
			}
			else
			{
				foodObj.CacheTrans.GetChild ( i ).gameObject.SetActive ( false );
			}
		}
		// 念のためストップ
		foodObj.Stop();
		// デフォルトの場所に戻す
		SetIceDefaultPosition();
	}

	/// <summary>食べたり飲んだりしています系オブジェクトと食べ物のアニメをスタートさせる</summary>
	public void PlayFoodAnime(int index, int startIndex, CharaAnime anime)
	{
		// Shows stage startIndex first, then plays the object's "Middle" clip, or "Middle___turn"
		// when the decoration is turned.
		var foodObj = m_FoodObjects[index];

		// アイスの溶けーるアニメ開始
		MeltingIceAnimation(index, startIndex);

		// 再生
		foodObj.Play(IsTurned() ? "Middle___turn" : "Middle");
	}

	/// <summary>アイスの終了アニメ再生</summary>
	/// <returns></returns>
	public void EatEnd( int index )
	{
		// Stops playback, resets positions and shows stage 3. Child 4 is switched on last, because
		// MeltingIceAnimation hides every child other than the one it is given.
		var foodObj = m_FoodObjects[index];

		// 食べ終わって溶けてる状態でストップ
		foodObj.Stop();
		// デフォルトの場所に戻す
		SetIceDefaultPosition();

		// アイスの溶けーるアニメ開始
		MeltingIceAnimation(index, 3);

		// 押される土台オブジェクトも表示
		m_FoodObjects[index].CacheTrans.GetChild(SHADOW_OBJECT_INDEX).gameObject.SetActive(true);
	}

	/// <summary>アイスの消えるアニメ再生</summary>
	/// <returns></returns>
	public void VanishFoodAll( int index )
	{
		// Same sequence as EatEnd, but it leaves stage 0 showing; child 4 is again switched on
		// after MeltingIceAnimation has hidden it.
		var foodObj = m_FoodObjects[index];

		// 食べ終わって溶けてる状態でストップ
		foodObj.Stop();
		// デフォルトの場所に戻す
		SetIceDefaultPosition();

		// アイスなくなる
		MeltingIceAnimation(index, DEFAULT_OBJECT_INDEX);
		
		// 押される土台オブジェクトも表示
		m_FoodObjects[index].CacheTrans.GetChild(SHADOW_OBJECT_INDEX).gameObject.SetActive(true);
	}

	/// <summary>アイスの溶けるアニメーションを開始位置を指定して開始出来るようにする</summary>
	/// <param name="startIndex"></param>
	/// <returns></returns>
	public void MeltingIceAnimation( int index, int startIndex)
	{
		var foodObj = m_FoodObjects[index];
		// The parent is activated first so that the child toggles below take visible effect.
		foodObj.Object.SetActive(true);

		// まず全部隠す
		for (int i = 0; i < foodObj.CacheTrans.childCount; i++)
		{
			var child = foodObj.CacheTrans.GetChild(i).gameObject;
			// Exactly one child ends up active; a startIndex outside the child range leaves all
			// children hidden.
			if (i == startIndex)
			{
				child.SetActive(true);
			}
			else
			{
				child.SetActive(false);
			}
		}
	}

	/// <summary>食べたり飲んだりするやつを置く位置を初期位置に戻す</summary>
	/// <returns></returns>
	public void SetIceDefaultPosition()
	{
		// Resets every food object, not just one index, so calling it for one seat also moves the
		// food on the other seats back to its point.
		foreach(var data in FoodObjects)
		{
			// 位置をデフォルトに戻す
			data.CacheTrans.localPosition = RevisionTurn ( data.Point );
		}
	}

///--------------------------------------------------------------------------------///
///--------------------- メンバ変数、メソッドのあるクラスはここまで ---------------------///
///--------------------------------------------------------------------------------///

	public class RoutineParam
	{
		/// <summary>使用フラグ</summary>
		public int useMask;

		/// <summary>開始位置インデックス</summary>
		public int index;
		/// <summary>開始位置</summary>
		public Vector3 entryPoint;
		/// <summary>椅子に座る位置</summary>
		public Vector3 sitPoint;
		/// <summary>座ってる時間</summary>
		public float sitTime;
		/// <summary>座るタイミング</summary>
		public float sitStartTiming;
		/// <summary>食べモードで食べ始めるかどうか</summary>
		public bool isEatMode;
		/// <summary>食べてるor飲んでる最小カウント</summary>
		public float minSittingTime;
		/// <summary>食べてるor飲んでる最大カウント</summary>
		public float maxSittingTime;

		/// <summary>食べ物をおく位置</summary>
		public Vector3 foodPosition;

		/// <summary>アニメーションスタートする位置</summary>
		public Vector3 actionPoint;
	}
}
