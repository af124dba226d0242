// --------------------------------------------------
// include
// --------------------------------------------------
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// キャンプファイヤーで猫がダンスゲーム.
/// </summary>
public class CampFireDance : DecopartsManager {
	// --------------------------------------------------
	// variable
	// --------------------------------------------------
	/// <summary>
	/// 各作用点.
	/// </summary>
	[SerializeField]
	private Vector3[] m_EntryPoints;

	/// <summary>
	/// 使用ビット.
	/// </summary>
	private int			m_PlayingBit;

	/// <summary>
	/// キャンプファイヤーダンスの同期再生用パラメータ.
	/// </summary>
	[SerializeField]
	private CatSyncParams[]		m_DanceParams;

	/// <summary>
	/// キャンプファイヤーダンスの同期再生クラス.
	/// </summary>
	private CatSynchronizer		m_CatSynchronizer;

	// --------------------------------------------------
	/// <summary>
	/// 存在する作用点を返す.
	/// </summary>
	/// <returns>存在する作用点.</returns>
	public override Vector3[] GetEntryPoints()
	{
		// Entry points are stored as serialized and passed through RevisionTurn on each read, so
		// the turn adjustment never changes the array itself.
		return RevisionTurn(m_EntryPoints);
	}

	// --------------------------------------------------
	/// <summary>
	/// 作用点が使用中であるかを取得する.
	/// </summary>
	/// <returns>作用点が使用中ならtrue.</returns>
	public override bool IsBusy()
	{
		// m_PlayingBit holds one bit per entry point. IsUsable sets a bit and Finish clears it,
		// and any set bit counts as busy.
		return m_PlayingBit != 0;
	}
	public override bool IsAllBusy()
	{
		// This is a mask with one bit per entry point. With three points, (1 << 3) - 1 = 7 (binary
		// 111), and the part is all busy only when all three bits are set.
		int allEntryBits = (1 << m_EntryPoints.Length) - 1;
		return (m_PlayingBit & allEntryBits) == allEntryBits;
	}
	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		// Bit i is the same mask that IsUsable stores in RoutineParam.useMask for entry point i.
		return (m_PlayingBit & (1 << entryPointIndex)) != 0;
	}

	// --------------------------------------------------
	/// <summary>
	/// デコパーツでアニメーションをしているか.
	/// </summary>
	/// <returns>true - 再生中.</returns>
	public override bool IsPlayingAnimation()
	{
		// Reports animation only while every entry point is occupied, not while a single cat
		// dances.
		return IsAllBusy();
	}

	// --------------------------------------------------
	/// <summary>
	/// 新しい猫が登場可能であるか.
	/// </summary>
	/// <returns>true - 可能.</returns>
	public override bool IsAnimationEnable()
	{
		// A new cat may appear only while no entry point is in use, which is stricter than
		// IsAllBusy.
		return !IsBusy();
	}

	// --------------------------------------------------
	/// <summary>
	/// 初期化.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		// Starts with every entry point free.
		m_PlayingBit = 0;
		attractsWhenCall = PlacementManager.ATTRACTSTYPE.ATTRACTS_ALWAYS;
	}

	// --------------------------------------------------
	/// <summary>
	/// 終了.
	/// </summary>
	/// <param name="useMask">使用マスク.</param>
	public void Finish(int useMask)
	{
		// Clears only the bits in useMask. Passing the useMask a cat received from IsUsable frees
		// that cat's entry point and leaves the other dancers' bits in place.
		m_PlayingBit &= ~useMask;
	}

	// --------------------------------------------------
	/// <summary>
	/// つられてキャンプファイヤーダンスをオブジェクトと同期取って踊るのを開始する.
	/// </summary>
	public void StartSynchronize()
	{
		// Whichever of these public methods is called first builds the synchronizer, so callers
		// need no set-up order. It receives the entry points without the turn adjustment and
		// checks the turn itself.
		if (m_CatSynchronizer == null)
		{
			m_CatSynchronizer = new CatSynchronizer(this, m_EntryPoints, m_DanceParams);
		}

		// Does nothing while a dance is already running, so later cats join the shared timeline
		// instead of restarting it.
		m_CatSynchronizer.StartSynchronize();
	}
	// --------------------------------------------------
	/// <summary>
	/// つられてキャンプファイヤーダンスをオブジェクトと同期取って踊るのを終了する.
	/// </summary>
	public void StopSynchronize()
	{
		if (m_CatSynchronizer == null)
		{
			m_CatSynchronizer = new CatSynchronizer(this, m_EntryPoints, m_DanceParams);
		}

		// Resets the timeline and stops every coroutine running on this component, not only the
		// dance routine.
		m_CatSynchronizer.StopSynchronize();
	}
	// --------------------------------------------------
	/// <summary>
	/// 猫を同期して踊る猫として登録する.
	/// </summary>
	public void RegistSynchronize(int characterIndex, CatSynchronizer.OnUpdate onUpdate)
	{
		if (m_CatSynchronizer == null)
		{
			m_CatSynchronizer = new CatSynchronizer(this, m_EntryPoints, m_DanceParams);
		}

		// characterIndex is the entry-point index from RoutineParam.characterIndex. A second
		// registration for the same index keeps the first callback.
		m_CatSynchronizer.RegistCallback(characterIndex, onUpdate);
	}
	// --------------------------------------------------
	/// <summary>
	/// 同期して踊る猫の登録を解除する.
	/// </summary>
	public void UnregistSynchronize(int characterIndex)
	{
		if (m_CatSynchronizer == null)
		{
			m_CatSynchronizer = new CatSynchronizer(this, m_EntryPoints, m_DanceParams);
		}

		// Removing the last registered cat also stops the dance.
		m_CatSynchronizer.UnRegistCallback(characterIndex);
	}
	// --------------------------------------------------
	/// <summary>
	/// 猫をつられてキャンプファイヤーダンスをオブジェクトと同期取って踊る迄に経由するルートを返す.
	/// </summary>
	public Vector3[] GetRoute(int characterIndex)
	{
		if (m_CatSynchronizer == null)
		{
			m_CatSynchronizer = new CatSynchronizer(this, m_EntryPoints, m_DanceParams);
		}

		List<Vector3> points = new List<Vector3>();
		// The synchronizer returns points relative to the part, and adding transform.localPosition
		// puts them in the same space as the cats' local positions.
		foreach (Vector3 point in m_CatSynchronizer.GetRoute(characterIndex))
		{
			points.Add(transform.localPosition + point);
		}
		return points.ToArray();
	}
	// --------------------------------------------------
	/// <summary>
	/// つられてキャンプファイヤーダンスをオブジェクトと同期取って踊ってる猫の座標を返す.
	/// </summary>
	public Vector3 GetPositionFromRatio(int characterIndex)
	{
		if (m_CatSynchronizer == null)
		{
			m_CatSynchronizer = new CatSynchronizer(this, m_EntryPoints, m_DanceParams);
		}

		// Uses the same part-relative to local conversion as GetRoute.
		return transform.localPosition + m_CatSynchronizer.GetPositionFromRatio(characterIndex);
	}

	// --------------------------------------------------
	/// <summary>
	/// 現在使用可能か.
	/// </summary>
	/// <returns>使用可能ならtrue.</returns>
	protected override Param IsUsable(Character chara)
	{
		// The character's position relative to the part, so it can be compared with entry points
		// directly.
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;

		// Takes the first free entry point within range. Its index also becomes characterIndex,
		// which selects the cat's CatSyncParams entry and its route start.
		for (int i = 0; i < m_EntryPoints.Length; ++i)
		{
			// 指定された作用点が使用中なら処理をスキップ.
			if (IsBusyByEntryPoint(i))
			{
				continue;
			}

			Vector3 entryPoint = RevisionTurn(m_EntryPoints[i]);
			// もし、作用点と猫の位置が遠すぎる場合はスキップ.
			if ((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			// パラメータ生成.
			RoutineParam param = new RoutineParam();

			param.characterIndex = i;
			param.entryPoint = entryPoint;
			param.useMask = 1 << i;
			// The bit is claimed before the parameter is returned, so another cat checked in the
			// same frame skips this point. Finish must clear it later.
			m_PlayingBit |= param.useMask;

			return CreateParam(CharacterState.Decoparts_CampFireDance, param);
		}

		// Returns null when every point is busy or too far away.
		return null;
	}

	// --------------------------------------------------
	// class
	// --------------------------------------------------
	/// <summary>
	/// CampFireDance 用パラメータ.
	/// </summary>
	public class RoutineParam {
		/// <summary>
		/// The entry-point index. It is reused as the key for the synchronizer's callbacks and as
		/// the index into CatSyncParams.
		/// </summary>
		public int			characterIndex;
		public Vector3		entryPoint;
		public int			useMask;
	}

	/// <summary>
	/// キャンプファイヤーダンスの猫同期再生用パラメータ.
	/// </summary>
	[System.Serializable]
	public class CatSyncParams {
		/// <summary>
		/// Per-step arrays indexed by actionIndex: target points, animations and step durations.
		/// Only element 0's charaAnimeTimes drives the shared timeline.
		/// </summary>
		public Vector3[]	charaAnimeToPoints;
		public CharaAnime[]	charaAnimes;
		public float[]		charaAnimeTimes;
	}

	/// <summary>
	///キャンプファイヤーダンスの猫同期再生クラス.
	/// </summary>
	public class CatSynchronizer {
		/// <summary>
		/// Shared timeline state that _Routine writes and GetPositionFromRatio reads: seconds
		/// elapsed, total length, current step, and progress within that step from 0 to 1.
		/// </summary>
		public float nowTime;
		public float endTime;
		public int actionIndex;
		public float ratio;
		public bool isTransacting;

		public DecopartsManager decopartsManager;
		public ObjectManager objectManager;
		public Vector3[] entryPoints;
		public CatSyncParams[] catSyncParams;
		public Dictionary<int, OnUpdate> callbacks;

		/// <summary>
		/// Four anchor points around (0, 2) in the x-y plane. GetRoute steers a joining cat toward
		/// the nearest of them.
		/// </summary>
		private Vector3 TOP		= new Vector3 ( 0.0f, 4.0f, 2.0f);
		private Vector3 DOWN	= new Vector3 ( 0.0f, 0.0f, -2.0f);
		private Vector3 LEFT	= new Vector3 (-4.0f, 2.0f, 0.0f);
		private Vector3 RIGHT	= new Vector3 ( 4.0f, 2.0f, 0.0f);

		/// <summary>
		/// Called every frame with isPlaying true, the step's animation and the part-relative
		/// position. It is called once more with false, CharaAnime.None and zero when the timeline
		/// ends.
		/// </summary>
		public delegate void OnUpdate( bool isPlaying, CharaAnime anime, Vector3 position );

		public CatSynchronizer( DecopartsManager decopartsManager, Vector3[] entryPoints, CatSyncParams[] catSyncParams )
		{
			this.decopartsManager	= decopartsManager;
			// Requires an ObjectManager on the same GameObject. Its HasTurned flag mirrors the x
			// of routes and positions.
			objectManager			= decopartsManager.gameObject.GetComponent<ObjectManager>();
			this.entryPoints		= entryPoints;
			this.catSyncParams		= catSyncParams;

			// The total length is the sum of the first parameter set's step times, so {1, 2, 1}
			// gives endTime 4. catSyncParams must have at least one element.
			foreach (float time in catSyncParams[0].charaAnimeTimes)
			{
				float tempTime = (float)time;
				endTime += tempTime;
			}

			callbacks = new Dictionary<int, OnUpdate>();
		}

		/// <summary>
		/// 同期にて踊りを再生する.
		/// </summary>
		public void StartSynchronize()
		{
			if (isTransacting == false)
			{
				isTransacting = true;
				nowTime = 0.0f;
				actionIndex = 0;
				ratio = 0.0f;
				// Stops any coroutine the part is running before starting the single timeline
				// coroutine.
				decopartsManager.StopAllCoroutines();
				decopartsManager.StartCoroutine(_Routine());
			}
		}

		/// <summary>
		/// 同期での踊りを停止する.
		/// </summary>
		public void StopSynchronize()
		{
			isTransacting = false;
			nowTime = 0.0f;
			actionIndex = 0;
			ratio = 0.0f;

			decopartsManager.StopAllCoroutines();
		}

		/// <summary>
		/// 個別のコールバック通知を登録する.
		/// </summary>
		public void RegistCallback(int characterIndex, OnUpdate callback)
		{
			if (callbacks.ContainsKey (characterIndex) == false)
			{
				callbacks.Add(characterIndex, callback);
			}
		}
		/// <summary>
		/// 個別のコールバック通知を解除する.
		/// </summary>
		public void UnRegistCallback(int characterIndex)
		{
			if (callbacks.ContainsKey(characterIndex) == true)
			{
				callbacks.Remove(characterIndex);
			}

			if (callbacks.Count == 0)
			{
				StopSynchronize();
			}
		}

		/// <summary>
		/// 猫が同期に向かうまでに辿るルートを返す.
		/// </summary>
		public Vector3[] GetRoute(int characterIndex)
		{
			// The cat's starting entry point, mirrored in x when the part is turned.
			Vector3 point = entryPoints[characterIndex];
			
			if (objectManager.HasTurned)
			{
				point = new Vector3(point.x * -1.0f, point.y, point.z);
			}

			// Chooses the anchor nearest the cat's current dance position. The strict > keeps the
			// earlier of TOP, DOWN, LEFT and RIGHT on a tie. For a position of (3, 2, 0), RIGHT
			// wins at distance 1.
			Vector3 targetPoint = TOP;
			Vector3 toPoint = GetPositionFromRatio(characterIndex);
			float distance = Vector3.Distance(toPoint, TOP);

			if (distance > Vector3.Distance(toPoint, DOWN))
			{
				targetPoint = DOWN;
				distance = Vector3.Distance(toPoint, DOWN);
			}
			if (distance > Vector3.Distance(toPoint, LEFT))
			{
				targetPoint = LEFT;
				distance = Vector3.Distance(toPoint, LEFT);
			}
			if (distance > Vector3.Distance(toPoint, RIGHT))
			{
				targetPoint = RIGHT;
				distance = Vector3.Distance(toPoint, RIGHT);
			}

			List<Vector3> move = new List<Vector3>();

			// Compares the directions from the centre (0, 2) in x-y to the entry point and to the
			// chosen anchor. For TOP that direction is (0, 1), and for LEFT it is (-1, 0).
			float dot = Vector3.Dot(((Vector2)point + new Vector2(0.0f, -2.0f)).normalized, ((Vector2)targetPoint + new Vector2(0.0f, -2.0f)).normalized);

			// When the directions are exactly opposite, the single waypoint is the anchor a
			// quarter turn away, so the cat does not cross the centre.
			if (dot == -1.0f)
			{
				if (targetPoint == TOP)
				{
					move.Add(LEFT);
				}
				else if (targetPoint == DOWN)
				{
					move.Add(RIGHT);
				}
				else if (targetPoint == LEFT)
				{
					move.Add(DOWN);
				}
				else if (targetPoint == RIGHT)
				{
					move.Add(TOP);
				}
			}
			else if (dot == 0.0f || dot == 1.0f)
			{
				move.Add(targetPoint);
			}

			return move.ToArray();
		}

		/// <summary>
		/// 現時間から現在の座標を返す.
		/// </summary>
		public Vector3 GetPositionFromRatio(int characterIndex)
		{
			Vector3 position = Vector3.zero;

			// On the last step there is no next point, so Lerp between the same point returns that
			// point whatever the ratio.
			if (actionIndex == catSyncParams[characterIndex].charaAnimeToPoints.Length - 1)
			{
				position = Vector3.Lerp(catSyncParams[characterIndex].charaAnimeToPoints[actionIndex], catSyncParams[characterIndex].charaAnimeToPoints[actionIndex], ratio);
			}
			else
			{
				// For points A and B of this step and a ratio of 0.25, the result is A + 0.25 * (B
				// - A).
				position = Vector3.Lerp(catSyncParams[characterIndex].charaAnimeToPoints[actionIndex], catSyncParams[characterIndex].charaAnimeToPoints[actionIndex + 1], ratio);
			}

			if (objectManager.HasTurned)
			{
				position = new Vector3(position.x * -1.0f, position.y, position.z);
			}

			return position;
		}

		private IEnumerator _Routine()
		{
			// Each frame recomputes the step from nowTime by walking the cumulative step times.
			while (nowTime < endTime)
			{
				float counter = 0.0f;
				actionIndex = 0;

				foreach (float time in catSyncParams[0].charaAnimeTimes)
				{
					float tempTime = (float)time;
					counter += tempTime;

					if (nowTime < counter)
					{
						// With times {1, 2, 1} and nowTime 1.5, the first step ends at 1, so
						// actionIndex becomes 1. The second step ends at 3, and ratio = (1.5 - 1)
						// / 2 = 0.25. Here tempTime and charaAnimeTimes[actionIndex] are the same
						// value.
						ratio = (nowTime - (counter - tempTime)) / catSyncParams[0].charaAnimeTimes[actionIndex];
						break;
					}
					else
					{
						actionIndex++;
					}
				}

				// Callbacks run while the dictionary's keys are being enumerated, so a callback
				// must not register or unregister a cat during this loop.
				foreach (int characterIndex in callbacks.Keys)
				{
					CharaAnime anime = catSyncParams[characterIndex].charaAnimes[actionIndex];
					callbacks[characterIndex](true, anime, GetPositionFromRatio(characterIndex));
				}
				
				// Time advances after the callbacks run, so the first frame reports time 0.
				nowTime += Time.deltaTime;
				yield return null;
			}
			
			// Tells every registered cat that the dance ended. The callbacks stay registered for a
			// later StartSynchronize.
			foreach (int characterIndex in callbacks.Keys)
			{
				callbacks[characterIndex](false, CharaAnime.None, Vector3.zero);
			}
			
			// Clearing isTransacting lets StartSynchronize begin a new run. nowTime keeps its end
			// value until then.
			isTransacting = false;
			actionIndex = 0;
			ratio = 0.0f;
			yield return null;
		}
	}
}
