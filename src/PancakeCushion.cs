/*
 * Runs a pancake cushion decoration where each entry point leads either to a sit or to a dive.
 * IsUsable claims the first free entry within reach and decides between sitting and diving. When
 * both a sit point and a dive point are set for that index, the choice is random, weighted by
 * diveParsent. It then copies that index's timing and position data into a RoutineParam. Occupancy
 * is a bitmask freed by Finish. IsUsable has no exclusive-mode early return, so simultaneousUse
 * only changes IsBusyByEntryPoint.
 */
using UnityEngine;
using XUI;



/// <summary>
/// Decopartsのパンケーキクッション.
/// </summary>
public class PancakeCushion : DecopartsManager
{
	public enum ActionType
		: int
	{
		Sit,//!< 座る.
		Dive,//!< 飛び込む.
	}	
	
	/// <summary>
	/// The dive fields are filled only when the dive branch is chosen, and the sit branch leaves
	/// them at their defaults.
	/// </summary>
	public class RoutineParam
	{
		// 入口ポイント.
		public Vector3 entryPoint;
		// ジャンプポイント.
		public Vector3 jumpPoint;
		// 行為ポイント.
		public Vector3 actionPoint;
		// 行為タイプ.
		public ActionType actionType;
		// 行為時間.
		public float actionTime;
		// 起き上がる時間.
		public float situpTime;
		// アクション開始タイミング.
		public float actionStartTiming;
		// 飛びこみモーション切り替えタイミング.
		public float action2StartTiming;
		// 飛び込む確率.
		public float diveParsent;
		// とびこむジャンプ高度.
		public float diveJumpHeight;
		// 飛び込む着地点オフセット.
		public Vector3 diveLandingOffset;
		// 飛びこみの向かう先.
		public Vector3 diveLookPoint;
		// 使用フラグ.
		public int useFlag;
		
		// 座ってる時間最低値.
		public float minSitTime;
		// 座ってる時間最高値.
		public float maxSitTime;
	}
	
	[SerializeField]
	public Vector3[] entryPoints; // ３２個まで.
	[SerializeField]
	public Vector3[] sitPoints;   // ３２個まで.
	/// <summary>
	/// A zero vector, or an index past the end of this array, means the entry has no dive.
	/// </summary>
	[SerializeField]
	public Vector3[] divePoints;  // ３２個まで.

	[SerializeField]
	private float[] sitTimes;		// 座る時間.
	[SerializeField]
	private float[] sitStartTimings;	// 座る開始時期.

	/// <summary>
	/// A dive happens when Random.value &lt; diveParsent. For example, 0.3 gives a dive about 30%
	/// of the time when both points exist.
	/// </summary>
	[SerializeField]
	private float diveParsent;		// 飛び込む確率.
	/// <summary>
	/// The dive arrays are read at the claimed entry index only when a dive is chosen, so they need
	/// an element for every entry that can dive.
	/// </summary>
	[SerializeField]
	private float[] diveTimes;		// 飛び込み時間.
	[SerializeField]
	private float[] diveStartTimings;	// 飛び込み開始タイミング.
	[SerializeField]
	private float[] diveJumpHeight;		// 飛び込みジャンプ高度.
	[SerializeField]
	private float[] diveAnimeSwitchTimings;		// 飛び込みアニメ切り替えタイミング.
	[SerializeField]
	private float[] diveSitupTimes;					// 飛び込み来に起き上がるまでのタイミング.
	[SerializeField]
	private Vector3[] diveLandingOffset;			// 飛び込みの着地地点オフセット.
	[SerializeField]
	private Vector3[] diveLookPoints;				// 飛びこみ中の回転する際の対象へのポイント.

	[SerializeField]
	private ParticleSystem dustParticle;
	
	private int used;
	
	[SerializeField]
	private bool simultaneousUse = true;	// 同時利用するかどうか.

	[SerializeField]
	private float minSitTime = 5f;		// 座ってる時間最低値.
	[SerializeField]
	private float maxSitTime = 10f;		// 座ってる時間最高値.


	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_PancakeCushion; // 切り替えるステート.

	public void EmmitDustParticle()
	{
		if( dustParticle != null ){
			dustParticle.Play();
		}
	}
	
	/// <summary>
	/// 入口ポイントの取得.
	/// </summary>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}
	
	/// <summary>
	/// 使用中かどうか.
	/// </summary>
	public override bool IsBusy()
	{
		return used != 0;
	}
	
	/// <summary>
	/// 全部使われているかどうか.
	/// </summary>
	public override bool IsAllBusy()
	{
		// The mask is built from sitPoints.Length, not entryPoints.Length. Example: 2 sit points
		// give a mask of 3, and bits of any further entries are ignored.
		int mask = (1 << sitPoints.Length) - 1;
		return ((used & mask) == mask);
	}
	
	/// <summary>
	/// アニメーション中かどうか.
	/// </summary>
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	/// <summary>
	/// インデックスを使った使用状況の確認.
	/// </summary>
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if (simultaneousUse) {
			return (used & (1 << entryPointIndex)) != 0;
		}
		return used != 0;
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	protected override void	Awake( )
	{
		base.Awake();
		used = 0;
	}
	
	/// <summary>
	/// デコパーツを終了する.
	/// </summary>
	/// <param name="useFlag">使用フラグ.</param>
	public void	Finish(int useFlag)
	{
		used &= (~useFlag);
	}
	
	/// <summary>
	/// このオブジェスクトを使用できるかどうか.
	/// </summary>
	protected override DecopartsManager.Param IsUsable(Character chara)
	{

		// Entries are tested in index order, and the first free one within
		// ENTRY_DISTANCE_LIMIT_SQR wins.
		var charaPos = chara.transform.localPosition - this.transform.localPosition;
		for (int i = 0; i < entryPoints.Length; ++i) {
			var entry = RevisionTurn(entryPoints[i]);
			int maskPOS = 1 << i;

			if ((maskPOS & used) != 0) {
				continue;
			}
			if ((entry - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}

			used |= maskPOS;
			RoutineParam param = new RoutineParam();

			var sitCheck = true;
			{
				var sit = i < sitPoints.Length && sitPoints[i] != Vector3.zero;
				var dive = i < divePoints.Length && divePoints[i] != Vector3.zero;
				// With both points set, the choice is random. With only one set, that one is used.
				// With neither set, sitCheck is false and the dive branch runs.
				if (sit && dive) {
					sitCheck = Random.value >= diveParsent;
				} else {
					sitCheck = sit;
				}
			}

			if (sitCheck) {
				param.actionStartTiming = sitStartTimings[i];
				param.actionTime = sitTimes[i];
				// The sit branch reuses the sit time as the sit-up time, while the dive branch has
				// its own diveSitupTimes.
				param.situpTime = sitTimes[i];
				param.actionPoint = RevisionTurn(sitPoints[i]);
				param.entryPoint = entry;
				param.actionType = ActionType.Sit;
			} else {
				param.actionStartTiming = diveStartTimings[i];
				param.actionTime = diveTimes[i];
				// Only the dive point goes through RevisionTurn. The landing offset and look point
				// are copied as stored.
				param.actionPoint = RevisionTurn(divePoints[i]);
				param.situpTime = diveSitupTimes[i];
				param.action2StartTiming = diveAnimeSwitchTimings[i];
				param.diveParsent = diveParsent;
				param.diveJumpHeight = diveJumpHeight[i];
				param.diveLandingOffset = diveLandingOffset[i];
				param.entryPoint = entry;
				param.diveLookPoint = diveLookPoints[i];
				param.actionType = ActionType.Dive;
			}
			param.useFlag = maskPOS;
			param.minSitTime = minSitTime;
			param.maxSitTime = maxSitTime;
			return CreateParam(changeState, param );
		}
		
		return null;
	}
}
