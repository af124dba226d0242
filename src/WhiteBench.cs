/*
 * Lets characters sit on, or sometimes lie down on, a bench decoration with several seats. Seat
 * use is tracked in the bitmask sits, one bit per entry index. IsUsable claims a bit, or every bit
 * for a sleeper, and returns a RoutineParam through CreateParam. Finish later clears the same
 * mask. All the busy queries read that shared mask.
 */
using UnityEngine;

public class WhiteBench : DecopartsManager {
	public class RoutineParam {
		public Vector3 entryPoint;
		public Vector3 sitPoint;
		public Vector3 sleepPoint;
		public float sitTime;
		public float sitStartTiming;
		public bool sleep;
		public int useMask;
		public float minActionTime;
		public float maxActionTime;
	}
	
	// ベンチに座る/立ち上がる動作の開始点
	[SerializeField]
	private Vector3[] entryPoints;
	
	// 座る位置
	[SerializeField]
	private Vector3[] sitPoints;
	
	// 寝る位置
	[SerializeField]
	private Vector3 sleepPoint;
	
	// 使用中の位置のビットマスク
	// Awakeでクリアする
	private int sits = 0;
	
	// お客さんが使う場合
	[SerializeField]
	private bool customerUse = false;
	
	// インスペクタで指定する時用の値
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_Bench;
	[SerializeField]
	private float sitTime = 0.8f;
	[SerializeField]
	private float sitStartTimiing = 0.7f;
	[SerializeField]
	private float sideSitTime = 0.8f;
	[SerializeField]
	private float sideSitStartTiming = 0.7f;
	[SerializeField]
	private float minSitTime = 5f;
	[SerializeField]
	private float maxSitTime = 10f;
	[SerializeField]
	private float minSleepTime = 10f;
	[SerializeField]
	private float maxSleepTime = 15f;
	[SerializeField]
	private bool isSleep = true;
	
	
	public override Vector3[] GetEntryPoints() {
		return RevisionTurn(entryPoints);
	}
	
	public override bool IsBusy() {
		return sits != 0 ;
	}
	
	public override bool IsAllBusy() {
		// Sets one bit per sit point. With three sit points, (1 << 3) - 1 = 7 (binary 111), so the
		// bench is all busy only when bits 0 to 2 are all set.
		int for_all = (1 << sitPoints.Length) - 1;
		return ((sits & for_all) == for_all);
	}
	
	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		return ( (sits & (1 << entryPointIndex)) != 0 );
	}
	
	public override bool IsPlayingAnimation() {
		return IsAllBusy();
	}
	
	protected override void Awake() {
		base.Awake();
		sits = 0;
	}
	
	/// <summary>
	/// Frees the bits a character took in IsUsable. A sleeper's mask of -1 gives ~(-1) = 0, which
	/// frees every seat at once.
	/// </summary>
	public void Finish(int useMask) {
		sits &= ~useMask;
	}
	
	protected override Param IsUsable(Character chara) {
		
		// In customer mode the state becomes the customer wait state, and any character without a
		// Customer component is refused.
		if(customerUse==true && chara!=null){
			changeState = CharacterState.Decoparts_Customer_WaitWhiteBench;
			if(chara.GetComponent<Customer>()==null){
				return null;
			}
		}
		
		Vector3 diff = chara.transform.localPosition - this.transform.localPosition;
		for(int index=0; index<entryPoints.Length; ++index) {
			Vector3 entryPoint = RevisionTurn(entryPoints[index]);
			int entryMask = 1 << index;
			
			// 使用中の所は除外（ベンチに入っている）
			if( (sits & entryMask) != 0 ) {
				continue;
			}
			
			// customerは距離を判定しない
			if(customerUse==false){
				// 近いところだけ（entryPointのランダムが大きくなるとやられる）
				if( (entryPoint - diff).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
					continue;
				}
			}
			
			// Sleeping is rolled only when the bench is empty, and never in customer mode.
			// Random.Range(0, 100) returns 0 to 99, so CenterSleepOnWhiteBench acts as a percent
			// chance.
			RoutineParam routineParam = new RoutineParam();
			routineParam.entryPoint = entryPoint;
			// ベンチを使用する
			if( sits == 0 && ( Random.Range(0, 100) < chara.Param.CenterSleepOnWhiteBench && isSleep==true && customerUse==false)) {
				// sitPointsの中央を使う
				bool isCenter = (sitPoints.Length/2) == index;
				// A sleeper always takes the middle sit point (index 1 of three), but the sit
				// timings depend on whether the chosen entry is that middle one.
				routineParam.sitStartTiming = isCenter ? sitStartTimiing : sideSitStartTiming;
				routineParam.sitTime = isCenter ? sitTime : sideSitTime;
				routineParam.sitPoint = RevisionTurn(sitPoints[sitPoints.Length/2]);
				// A mask of -1 claims every seat, so no one can sit beside a sleeper until Finish
				// clears it.
				routineParam.useMask = -1;
				routineParam.sleep = true;
				routineParam.sleepPoint = RevisionTurn(sleepPoint);
				routineParam.minActionTime = minSleepTime;
				routineParam.maxActionTime = maxSleepTime;
			}
			else {
				// sitPointsのindex使う
				routineParam.sitStartTiming = sitStartTimiing;
				routineParam.sitTime = sitTime;
				routineParam.sitPoint = RevisionTurn(sitPoints[index]);
				routineParam.useMask = entryMask;
				routineParam.sleep = false;
				routineParam.minActionTime = minSitTime;
				routineParam.maxActionTime = maxSitTime;
			}
			// 使用
			sits |= routineParam.useMask;
			return CreateParam(changeState, routineParam);
		}
		return null;
	}
}
