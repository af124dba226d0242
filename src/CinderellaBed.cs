using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// シンデレラのベッドのデコパーツ
/// </summary>
public class CinderellaBed : DecopartsManager
{
	/// <summary>
	/// 最大侵入数
	/// </summary>
	[SerializeField]
	private int m_MaxEnteringCount = 1;

	/// <summary>
	/// 侵入地点
	/// </summary>
	[SerializeField]
	private List<Vector3> m_EntryPoint;

	/// <summary>
	/// ジャンプ開始地点
	/// </summary>
	[SerializeField]
	private List<Vector3> m_JumpPoint;

	/// <summary>
	/// キャラクターがジャンプ開始地点に到達したと判定する閾値
	/// </summary>
	[SerializeField]
	private float m_ThresholdPointReachTime = 0.05f;

	/// <summary>
	/// ベッドの上で滞在する時間
	/// </summary>
	[SerializeField]
	private float m_SitTime = 0.05f;

	/// <summary>
	/// ジャンプ休憩中に滞在する箇所
	/// </summary>
	[SerializeField]
	private List<Vector3> m_JumpPositionHigh;

	/// <summary>
	/// ジャンプの最大回数
	/// </summary>
	[SerializeField]
	private int m_JumpCountMAX = 3;

	/// <summary>
	/// ジャンプの最小回数
	/// </summary>
	[SerializeField]
	private int m_JumpCountMIN = 3;

	/// <summary>
	/// 待機から休憩への移行判定最小値
	/// </summary>
	[SerializeField]
	private int m_TermCountMIN = 1;

	/// <summary>
	/// 待機から休憩への移行判定最大値
	/// </summary>
	[SerializeField]
	private int m_TermCountMAX = 4;

	/// <summary>
	/// 寝る地点
	/// </summary>
	[SerializeField]
	private List<Vector3> m_SleepPoint;

	/// <summary>
	/// ダイブの着地座標オフセット
	/// </summary>
	[SerializeField]
	private List<Vector3> diveLandingOffset;

	/// <summary>
	/// ダイブ開始地点
	/// </summary>
	[SerializeField]
	public List<Vector3> divePoint;

	/// <summary>
	/// 退出地点
	/// </summary>
	[SerializeField]
	private List<Vector3> m_ExitPoint;

	/// <summary>
	/// Diveが実行される確率
	/// </summary>
	[SerializeField]
	private float diveParsent;

	/// <summary>
	/// キャラクターがダイブに移行する時がダイブルーチンが始まった後の何パーセントで行われるか
	/// 0 == ダイブルーチン開始地点
	/// 1 == ダイブルーチン終了時地点
	/// </summary>
	[SerializeField]
	private float diveTime;

	/// <summary>
	/// ダイブ開始時の地点に行くまでの時間
	/// </summary>
	[SerializeField]
	private float diveStartTiming;

	/// <summary>
	/// ダイブのジャンプの高さ
	/// </summary>
	[SerializeField]
	private float diveJumpHeight;

	/// <summary>
	/// ダイブのルーチンがアニメーションを切り替える時間(愛結びと共有)
	/// </summary>
	[SerializeField]
	private float diveAnimeSwitchTiming;

	/// <summary>
	/// 起き上がるのにかかる時間
	/// </summary>
	[SerializeField]
	private float diveSitupTime;

	/// <summary>
	/// 扉や窓を閉じた状態のオブジェクト
	/// </summary>
	[SerializeField]
	private List<GameObject> m_CloseDoorObjects;

	/// <summary>
	/// 扉や窓を開いた状態のオブジェクト
	/// </summary>
	[SerializeField]
	private List<GameObject> m_OpenDoorObjects;

	/// <summary>
	/// キャラクターのステート
	/// </summary>
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_CinderellaBed;
	/// <summary>
	/// 滞在時間の最小値
	/// </summary>
	[SerializeField] private float minPlayTime = 5f;
	/// <summary>
	/// 滞在時間の最大値
	/// </summary>
	[SerializeField] private float maxPlayTime = 10f;
	/// <summary>
	/// 埃のパーティクル
	/// </summary>
	[SerializeField] private List<ParticleSystem> m_dustParticle;
	/// <summary>
	/// 侵入地点ごとの使用中フラグ
	/// </summary>
	private List<bool> m_isEntering = new List<bool> ();
	/// <summary>
	/// ずっと睡眠中か
	/// </summary>
	private bool m_isSleeping = false;


	/// <summary>
	/// 侵入数
	/// </summary>
	private int m_EnteringCount = 0;
	
	/// <summary>
	/// ルーチンパラメータ
	/// </summary>
	public class RoutineParam
	{
		/// <summary>
		/// 侵入地点
		/// </summary>
		public Vector3 entryPoint;

		/// <summary>
		/// ジャンプ開始地点
		/// </summary>
		public Vector3 jumpPoint;

		/// <summary>
		/// ジャンプ時の滞在地点
		/// </summary>
		public Vector3 stayPoint;

		/// <summary>
		/// ダイブ終了時地点(キャラクターがいるワールド地点の最終地
		/// </summary>
		public Vector3 exitPoint;

		public Vector3 sleepPoint;

		/// <summary>
		/// キャラクターがジャンプ開始地点に到達したと判定する閾値
		/// </summary>
		public float thresholdPointReachTime;

		/// <summary>
		/// 休憩の時間
		/// </summary>
		public float sitTime;

		/// <summary>
		/// ジャンプ開始地点から滞在地点に移行するまでの時間
		/// </summary>
		public float stayPointReachTime;

		/// <summary>
		/// 滞在時間
		/// </summary>
		public float stayAnimTime;

		/// <summary>
		/// ジャンプ休憩中に滞在する箇所
		/// </summary>
		public Vector3 jumpPointHigh;

		/// <summary>
		/// ジャンプの最大回数
		/// </summary>
		public int jumpCountMax;

		/// <summary>
		/// ジャンプの最小回数
		/// </summary>
		public int jumpCountMin;

		/// <summary>
		/// 待機から休憩への移行判定最小値
		/// </summary>
		public int termCountMin;

		/// <summary>
		/// 待機から休憩への移行判定最大値
		/// </summary>
		public int termCountMax;

		/// <summary>
		/// ダイブのルーチンが開始して、キャラクターが実際にダイブを開始するまでの時間
		/// </summary>
		public float actionStartTiming;

		/// <summary>
		/// ダイブのルーチンがアニメーションを切り替える時間(愛結びと共有)
		/// </summary>
		public float action2StartTiming;

		/// <summary>
		/// ダイブのジャンプの高さ
		/// </summary>
		public float diveJumpHeight;

		/// <summary>
		/// キャラクターがダイブで着水する座標オフセット
		/// </summary>
		public Vector3 diveLandingOffset;

		public ActionType actionType;

		/// <summary>
		/// キャラクターがダイブを始めるタイミング
		/// </summary>
		public float actionTime;

		/// <summary>
		/// ダイブルーチンが実行されるワールド地点
		/// </summary>
		public Vector3 actionPoint;

		/// <summary>
		/// 起き上がるのにかかる時間
		/// </summary>
		public float situpTime;


		public float minPlayTime;
		public float maxPlayTime;
		public int index;
	}

	/// <summary>
	/// Entry points are returned in turned coordinates, so callers compare them against positions
	/// relative to this prop without further flipping.
	/// </summary>
	public override Vector3[] GetEntryPoints ()
	{
		return RevisionTurn (m_EntryPoint.ToArray ());
	}

	public override bool IsBusy ()
	{
		return this.m_EnteringCount > 0;
	}

	/// <summary>
	/// Clamps the count back to the maximum as a side effect whenever it has reached or passed it,
	/// so later Finish calls start decrementing from the cap.
	/// </summary>
	public override bool IsAllBusy ()
	{
		if (this.m_EnteringCount >= this.m_MaxEnteringCount) {
			this.m_EnteringCount = this.m_MaxEnteringCount;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Per-point busy state is not tracked here; any index reports the same result as the whole
	/// bed.
	/// </summary>
	public override bool IsBusyByEntryPoint (int i)
	{
		return this.IsAllBusy ();
	}

	public override bool IsPlayingAnimation ()
	{
		return this.IsAllBusy ();
	}

	/// <summary>
	/// Releases every entry point at once; m_isEntering must already hold one entry per
	/// m_EntryPoint, which Awake guarantees.
	/// </summary>
	public void Finish ()
	{
		this.m_EnteringCount = 0;
		for (int i = 0; i < this.m_EntryPoint.Count; i++) {
			this.m_isEntering [i] = false;
		}
		this.m_isSleeping = false;
	}

	/// <summary>
	/// Releases one slot; index must be the RoutineParam.index handed out by IsUsable, or the count
	/// and the flags drift apart.
	/// </summary>
	public void Finish (int index)
	{
		this.m_EnteringCount--;
		this.m_isEntering [index] = false;
		this.m_isSleeping = false;
	}

	/// <summary>
	/// ルーチンの種類
	/// </summary>
	public enum ActionType
	{
		Sleep,
		Dive,
	}

	/// <summary>
	/// The per-point flags are built once from m_EntryPoint, so that list's length fixes how many
	/// slots can ever be indexed.
	/// </summary>
	protected override void Awake ()
	{
		base.Awake ();
		this.m_EnteringCount = 0;
		for (int i = 0; i < this.m_EntryPoint.Count; i++) {
			this.m_isEntering.Add (false);
		}
		this.m_isSleeping = false;
	}

	/// <summary>
	/// index must be within m_dustParticle; a null list or null element just skips the effect.
	/// </summary>
	public void EmmitDustParticle(int index){
		if (m_dustParticle != null && m_dustParticle [index] != null) {
			m_dustParticle [index].Play ();
		}
	}

	/// <summary>
	/// Returns null when the bed is full, when someone holds it alone, or when the first free point
	/// is out of range.
	/// </summary>
	protected override Param IsUsable (Character chara)
	{
		if (IsAllBusy ()) {
			return null;
		}
		// ずっと睡眠中なら新たにキャラクターを入れない。
		if (this.m_isSleeping) {
			return null;
		}

		// 距離が遠くならはじく
		Vector3 localPosition = chara.transform.localPosition - this.transform.localPosition;
		// Loops to m_MaxEnteringCount, so the entry, jump, exit, dive and sleep lists all need at
		// least that many elements.
		for (int j = 0; j < this.m_MaxEnteringCount; j++) {
				if (this.m_isEntering [j]) {
					continue;
				}

			Vector3 entryPos = this.RevisionTurn (this.m_EntryPoint [j]);
			Vector3 entryOffset = entryPos - localPosition;
			// The first free point that is too far ends the search with null instead of trying the
			// next free point.
			if (entryOffset.sqrMagnitude > DecopartsManager.ENTRY_DISTANCE_LIMIT_SQR) {
				return null;
			}
			//Sleepで行くか、Diveで行くかランダムを指定する
			bool selectSleep = true;
			// Only the first character gets a random choice; anyone joining an occupied bed always
			// takes the dive branch.
			if (this.m_EnteringCount == 0)
			{
				// The flag is true when the roll in [0,100) falls under diveParsent, e.g. 30 gives
				// about a 30% chance, and true selects the dive branch below.
				selectSleep = UnityEngine.Random.Range (0.0f, 100.0f) < this.diveParsent;
			}
			else
			{
				selectSleep = true;
			}
			this.m_EnteringCount++;
			this.m_isEntering [j] = true;
			// When the sleep branch is chosen the bed is marked as permanently asleep, which
			// blocks every further entry until Finish.
			this.m_isSleeping = !selectSleep;


			RoutineParam routineParam = new RoutineParam ();
			routineParam.entryPoint = entryPos;

			// ここから共通部分定義
			routineParam.jumpPoint = this.RevisionTurn (this.m_JumpPoint [j]);
			routineParam.exitPoint = this.RevisionTurn (this.m_ExitPoint [j]);
			routineParam.minPlayTime = this.minPlayTime;
			routineParam.maxPlayTime = this.maxPlayTime;

			if (selectSleep) {
				routineParam.actionStartTiming = this.diveStartTiming;
				routineParam.actionTime = this.diveTime;
				routineParam.actionPoint = this.RevisionTurn(this.divePoint[j]);
				routineParam.situpTime = this.diveSitupTime;
				routineParam.action2StartTiming = this.diveAnimeSwitchTiming;
				routineParam.diveJumpHeight = this.diveJumpHeight;
				routineParam.diveLandingOffset = this.diveLandingOffset [j];
				//ダイブを指定する
				routineParam.actionType = ActionType.Dive;
			}else{
				// Sleep and high jump points are copied without RevisionTurn, unlike the entry,
				// jump and exit points.
				routineParam.sleepPoint = this.m_SleepPoint [j];
				routineParam.thresholdPointReachTime = this.m_ThresholdPointReachTime;
				routineParam.sitTime = this.m_SitTime;
				routineParam.jumpPointHigh = this.m_JumpPositionHigh [j];
				routineParam.jumpCountMax = this.m_JumpCountMAX;
				routineParam.jumpCountMin = this.m_JumpCountMIN;
				routineParam.termCountMax = this.m_TermCountMAX;
				routineParam.termCountMin = this.m_TermCountMIN;
				//スリープにする
				routineParam.actionType = ActionType.Sleep;
			}
			routineParam.index = j;
			return CreateParam (changeState, routineParam);
		}

		return null;
	}

	/// <summary>
	/// 扉を開く演出
	/// </summary>
	public void OpenDoor()
	{
		m_CloseDoorObjects.ForEach(o => { o.SetActive(false); });
		m_OpenDoorObjects.ForEach(o => { o.SetActive(true); });
	}


	/// <summary>
	/// 扉を閉じた状態にする
	/// </summary>
	public void CloseDoor()
	{
		// Leaves the door open while any character is still inside, so the last one out closes it.
		if (!IsBusy())
		{
			m_CloseDoorObjects.ForEach(o => { o.SetActive(true); });
			m_OpenDoorObjects.ForEach(o => { o.SetActive(false); });
		}
	}
	/// <summary>
	/// 演出再生中か？
	/// </summary>
	public bool IsAnimating()
	{
		return GetComponent<Animation>().isPlaying;
	}
	//スポットに侵入したときにシンデレラのベッドでSEを鳴らす処理
	public void PlaySE ()
	{
		// The sound plays only while this renderer is on some camera, so off-screen beds stay
		// silent.
		bool IsVisible = this.gameObject.GetComponent<Renderer> ().isVisible;
		if (IsVisible) {
			EL_Singleton<SoundManager>.GetInstance ().Play (SoundManager.SE.BallPool, -1);
		}
	}
}
