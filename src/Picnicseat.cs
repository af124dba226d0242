/*
 * Manages a picnic seat with several sleep spots, each with its own busy flag in sleeps. The entry
 * points come in three groups, and the entries in group i lead to sleep spot i. Awake also
 * flattens the groups for GetEntryPoints. IsUsable takes the first free spot that has an entry
 * near the character and marks it busy. It puts the spot's index in the RoutineParam, and that
 * index is later passed to Finish to free the spot.
 */
using UnityEngine;

public class Picnicseat : DecopartsManager {
	#region SerializeField
	/// <summary>デコパーツ使用時の目的地</summary>
	[SerializeField]
	private UnityEngine.Vector3[]	sleepPoints;
	/// <summary>デコパーツ使用時の入口(前方右)</summary>
	[SerializeField]
	private UnityEngine.Vector3[]	entryPoints1;
	/// <summary>デコパーツ使用時の入口(後方右)</summary>
	[SerializeField]
	private UnityEngine.Vector3[]	entryPoints2;
	/// <summary>デコパーツ使用時の入口(左)</summary>
	[SerializeField]
	private UnityEngine.Vector3[]	entryPoints3;
	/// <summary>即寝時間最短</summary>
	[SerializeField] private float	minSleepTime = 10f;
	/// <summary>即寝時間最長</summary>
	[SerializeField] private float	maxSleepTime = 20f;
	#endregion
	#region フィールド変数
	/// <summary>全て入口群</summary>
	private UnityEngine.Vector3[] allEntries;
	/// <summary>使用中かどうか</summary>
	private bool[]					sleeps;
	#endregion
	/// <summary>
	/// State handed to CreateParam for an accepted character; serialized, so a scene can override
	/// the default.
	/// </summary>
	[SerializeField] private CharacterState	changeState = CharacterState.Decoparts_Picnicseat;
	#region パブリック関数
	/// <summary>
	/// 入口座標リストを取得
	/// </summary>
	public override UnityEngine.Vector3[] GetEntryPoints() { return RevisionTurn(allEntries); }

	/// <summary>
	/// 使用中かどうか
	/// </summary>
	public override bool IsBusy() {
		// Busy as soon as any spot is taken; with no sleep points it is never busy.
		for (var i = 0; i < sleepPoints.Length; i++) { if (sleeps[i]) { return true; } }
		return false;
	}

	/// <summary>
	/// アニメーション中かどうか
	/// </summary>
	public override bool IsPlayingAnimation() { return IsAllBusy(); }

	/// <summary>
	/// 全て使用中かどうか
	/// </summary>
	public override bool IsAllBusy() {
		// True only when every spot is taken, which includes the case of zero sleep points.
		for (var i = 0; i < sleepPoints.Length; i++) { if (!sleeps[i]) { return false; } }
		return true;
	}

	/// <summary>
	/// 入口別の使用中かどうか
	/// </summary>
	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		// Maps an index into the flattened entry list back to its group by subtracting group sizes
		// in turn. With sizes {2, 1, 3}, index 2 is not below 2, becomes 0, falls in group 1 and
		// returns sleeps[1]. An index of 6 or more passes every group and returns false.
		var counts = new int[]{entryPoints1.Length, entryPoints2.Length, entryPoints3.Length};
		for (var i = 0; i < counts.Length; i++) {
			if (entryPointIndex < counts[i]) {
				return sleeps[i];
			}
			entryPointIndex -= counts[i];
		}
		return false;
	}
	#endregion

	#region プロテクト関数
	protected override void Awake() {
		base.Awake();
		// One flag per sleep point, all false at start.
		sleeps	= new bool[sleepPoints.Length];
		var len	= 0;
		// allEntries is a flattened copy of the three groups in group order; GetEntryPoints mirrors
		// it.
		allEntries = new UnityEngine.Vector3[entryPoints1.Length + entryPoints2.Length + entryPoints3.Length];
		foreach (var e in entryPoints1) { allEntries[len++] = e; }
		foreach (var e in entryPoints2) { allEntries[len++] = e; }
		foreach (var e in entryPoints3) { allEntries[len++] = e; }
	}
	
	//--------------------------------------------
	/// <summary>
	/// タッチ終了
	/// </summary>
	public void Finish(int n) {
		// Out-of-range spot indexes, and calls made before Awake has built the flags, are ignored.
		if (null != sleeps && 0 <= n && n < sleeps.Length) {
			sleeps[n] = false;
		}
	}

	private UnityEngine.Vector3[] _GetOffsets(int index) {
		// Pairs a spot index with its entry group: spot 0 uses entryPoints1, spot 1 entryPoints2
		// and spot 2 entryPoints3.
		return (new UnityEngine.Vector3[][]{entryPoints1,entryPoints2,entryPoints3})[index];
	}

	//--------------------------------------------------------------
	/// <summary>
	/// 止まれ位置によって使用できるかどうかを判定
	/// </summary>
	//--------------------------------------------------------------
	protected override DecopartsManager.Param IsUsable(Character chara) {
		//.キャラクター座標
        var playerPos = chara.transform.localPosition - transform.localPosition;
		// Spots are tried in index order and, within a spot, entries in array order. The first
		// entry within the distance limit wins, so a character near two free spots gets the
		// lower-numbered one.
		for (var i = 0; i < sleepPoints.Length; i++) {
			if (!sleeps[i]) {
				foreach (var entry in _GetOffsets(i)) {
					var entryPoint = RevisionTurn(entry);
                    if ((entryPoint - playerPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) { continue; }
					// Marked busy before returning, so the next caller already sees this spot as
					// taken.
					sleeps[i] = true;
					var param			= new RoutineParam();
					param.sleepPoint	= RevisionTurn(sleepPoints[i]);
					param.entryPoint    = entryPoint;
					param.index			= i;
					param.minSleepTime	= minSleepTime;
					param.maxSleepTime	= maxSleepTime;
					return CreateParam( changeState, param );
				}
			}
		}
		return null;
	}
	#endregion
	
	#region スタータメソッドのクラス
	/// <summary>
	/// デコパーツ使用時の入力
	/// </summary>
	public class RoutineParam {
		/// <summary>デコパーツ使用時の入口</summary>
		public UnityEngine.Vector3	entryPoint;
		/// <summary>デコパーツ使用時の目的地</summary>
		public UnityEngine.Vector3	sleepPoint;
		/// <summary>目的地のインデックス</summary>
		public int					index;
		/// <summary>即寝時間最短</summary>
		public float				minSleepTime;
		/// <summary>即寝時間最長</summary>
		public float				maxSleepTime;
	}
	#endregion
}
