/*
 * Runs a single-seat decoration: one character at a time is sent along entry, middle, sit and exit
 * points taken from one randomly chosen index, each mirrored by RevisionTurn. IsUsable sets the
 * used flag and only Finish clears it, and every busy query answers from that one flag.
 */
using UnityEngine;

/// <summary>
/// 小学生椅子机
/// </summary>
public class SchoolChairBack : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;			// 初期配置点
		public Vector3 middlePoint;			// 移動経路
		public Vector3 actionPoint;			// 座る地点
		public Vector3 exitPoint;			// 退場点
		public float sitStartTiming;		// 座り始めるタイミング
		public float sitdownTime;			// 座る時間
		public float situpTime;				// 立つ時間
		public float actionTime;			// 座ってるモーションの長さ
	}

	[SerializeField] CharacterState changeState = CharacterState.Decoparts_SchoolChairBack;
	[SerializeField] private bool simultaneousUse;
	[SerializeField] private float minSitTime = 5.0f;
	[SerializeField] private float maxSitTime = 10.0f;
	[SerializeField] public Vector3[] entryPoints;
	[SerializeField] public Vector3[] middlePoints;
	[SerializeField] public Vector3[] sitPoints;
	[SerializeField] public Vector3[] exitPoints;
	[SerializeField] public float sitStartTiming;
	[SerializeField] public float sitdownTime;
	[SerializeField] public float situpTime;

	private bool used = false;

	/// <summary>
	/// 挨拶行動のポイントを取得。
	/// </summary>
	/// <returns></returns>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn (entryPoints);
	}

	public override bool IsBusy()
	{
		return this.used;
	}

	public override bool IsAllBusy()
	{
		return IsBusy();
	}

	/// <summary>
	/// 現在のデコパーツでアニメーションしているか?
	/// アニメーションが完了するまで次のルーチンに移行したい場合に使用する。
	/// </summary>
	/// <returns></returns>
	public override bool IsPlayingAnimation()
	{
		return IsBusy();
	}

	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		return IsBusy();
	}

	protected override void Awake()
	{
		base.Awake ();
		this.used = false;
	}

	public void Finish()
	{
		this.used = false;
	}

	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		if (this.used) {
			return null;
		}
		// キャラの距離計算をする
		Vector3 charaPosition = chara.transform.localPosition - this.transform.localPosition;

		// A random index is drawn first and only its entry point is tested. If the character is
		// more than 1 unit from it, null is returned even when another entry point is closer. All
		// four point arrays are read at this index, so each needs at least entryPoints.Length
		// items.
		int index = UnityEngine.Random.Range (0, this.entryPoints.Length);
		Vector3 entryPoint = RevisionTurn (entryPoints [index]);
		Vector3 exitPoint = RevisionTurn (exitPoints [index]);
		if ((entryPoint - charaPosition).sqrMagnitude > 1.0f) {
			return null;
		}

		this.used = true;

		RoutineParam param = new RoutineParam ();
		param.entryPoint = RevisionTurn( entryPoints [index] );
		param.middlePoint = RevisionTurn( middlePoints[index] );
		param.actionPoint = RevisionTurn( sitPoints[index] );
		param.exitPoint = exitPoint;
		param.sitStartTiming = sitStartTiming;
		param.sitdownTime = sitdownTime;
		param.situpTime = situpTime;
		// Sit duration is drawn between minSitTime and maxSitTime on each visit, 5 to 10 by
		// default.
		param.actionTime = UnityEngine.Random.Range (minSitTime,maxSitTime);

		return CreateParam (changeState, param);
	}
}
