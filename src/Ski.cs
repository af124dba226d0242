/*
 * Runs a ski slope decoration. It hands out routines to characters near an entry point, keeps an
 * ordered line of waiting spots for the lift, and moves a loop of SkiLift chairs around the
 * skiLiftInfo route each frame. Start measures the route in the x-y plane, gives each segment a
 * share of a 15-second loop in proportion to its length, and spreads the lifts evenly along it.
 * LiftMove then interpolates each lift between consecutive points and advances it once its segment
 * time is spent. Characters claim waiting spots with WaitPoint and move up when WaitCheck finds an
 * empty spot ahead, while Finish clears every spot at once.
 */
using UnityEngine;

public class Ski : DecopartsManager {

	[SerializeField] bool simultaneousUse = false;

	// 複数できるなら1つのデコパーツに対して複数できる用に３つずらして配列を用意しているが
	// けっきょく１人づつで同時進行しかできなくなったので初期位置は３つに分けなくてもちゃんとしていれば大丈夫
	[SerializeField] public Vector3[] entryPoints;

	// 待機場所
	// 到着したら配置している場所を取得し、待機して次の人を待つ
	[SerializeField] public Ski.WaitInfo[] waitInfo;

	// 滑りポイント
	// 滑り始めるポイント
	[SerializeField] public Vector3[] spurPoints;

	// 滑り出すポイント
	[SerializeField] public Vector3[] spurPoints1;

	// 滑り出すポイント
	[SerializeField] public Vector3[] spurPoints2;

	// 滑り出すポイント
	[SerializeField] public Vector3[] spurPoints3;

	// 滑り出すポイント
	[SerializeField] public Vector3[] spurPoints4;

	// 滑りルートその１０１
	// 滑り終わらせるポイント
	[SerializeField] public Ski.SpurRouteInfo[] spurRoute01_01;
	[SerializeField] public Ski.SpurRouteInfo[] spurRoute01_02;
	[SerializeField] public Ski.SpurRouteInfo[] spurRoute01_03;
	[SerializeField] public Ski.SpurRouteInfo[] spurRoute01_04;
	[SerializeField] public Ski.SpurRouteInfo[] spurRoute02_01;
	[SerializeField] public Ski.SpurRouteInfo[] spurRoute02_02;
	[SerializeField] public Ski.SpurRouteInfo[] spurRoute02_03;
	[SerializeField] public Ski.SpurRouteInfo[] spurRoute02_04;
	[SerializeField] public Ski.SpurRouteInfo[] spurRoute03_01;
	[SerializeField] public Ski.SpurRouteInfo[] spurRoute03_02;
	[SerializeField] public Ski.SpurRouteInfo[] spurRoute03_03;
	[SerializeField] public Ski.SpurRouteInfo[] spurRoute03_04;

	// リフトを待っている場所
	[SerializeField] public Vector3 ridewaitPoint;
	[SerializeField] public Vector3 subridewaitPoint;

	// お座りオフセット
	[SerializeField] public Vector3 sitOffSet;

	// 服のアナ(リフト用の服)
	[SerializeField] public Ski.ChangeClothInfo[] changeClothes;

	// リフト情報
	[SerializeField] public SkiLift[] skiLift;

	// スキーリフトの情報リスト
	[SerializeField] public Ski.SkiLiftRouteInfo[] skiLiftInfo;

	// 服の状態を変える時のパーティクル
	public GameObject changeClothEffect;

	// リフト待ちのキャラクター
	public Character waitCharacter;

	[System.Serializable]
	public class WaitInfo
	{
		// 初期位置で使っているキャラクター
		public Character chara;

		// 座標
		public Vector3 points;

		// キャラクターの状態
		public Ski.PointState state;
	}

	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_Ski;


	/// <summary>
	/// Bitmask of claimed entry points; IsUsable sets bits and Finish clears them.
	/// </summary>
	private int used = 0;

	// 待ってるアニメーション秒数
	public float waitActionInterval = 1.5f;

	public int minWaitTime = 3;
	public int maxWaitTime = 5;


	[System.Serializable]
	public class SkiLiftRouteInfo
	{
		// キャラクターがリフトに乗るポイント
		public Vector3 skiLiftPoint;

		// キャラクターがリフトに乗るポイントの移動時間(デルタタイム)
		public float time;

		// キャラクターがリフトに乗るポイントの距離
		public float distance;
	}

	[System.Serializable]
	public class ChangeClothInfo
	{
		public int Index;					//服の番号
		public Vector3 Point;			// 座標
		public float time;				// 時間
	}

	[System.Serializable]
	public class SpurRouteInfo
	{
		public Vector3 Point;				// 座標
		public CharaAnime AnimeKind;	// アニメーションの種類
		public float TimeLength;			// ポイントまでかかる時間
		public bool Loop;						// ループするか
		public bool Anger;
	}

	public class RoutineParam
	{
		// 初期ポイント
		public Vector3 entryPoint;

		// 滑りポイント
		public Vector3 waitPoint;

		// リフトを待っているポイント
		public Vector3 ridewaitPoint;

		public Vector3 subridewaitPoint;

		public int useFlag;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		// Busy only when the last waiting spot is taken, that is, when the line is full.
		return waitInfo[waitInfo.Length-1].chara != null;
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

	protected override void Awake()
	{
		base.Awake();
		this.used = 0;
	}
	

	public void Start()
	{
		// Total route length, then the loop duration in seconds, shared by both passes below.
		float distance = 0f;
		float time = 15f;

		// リフトの距離を割り出す
		for(int i = 0 ; i < skiLiftInfo.Length; i++) {

			var startLiftP = skiLiftInfo[i].skiLiftPoint;
			// The index wraps so the last point joins back to the first, closing the loop.
			var arriveLiftP = skiLiftInfo[(i+1)%skiLiftInfo.Length].skiLiftPoint;
			// z is zeroed so depth offsets do not add to the measured length.
			startLiftP.z = 0;
			arriveLiftP.z = 0;
			distance += Vector3.Distance(startLiftP, arriveLiftP);

		}

		// 割り出したリフトの距離から、リフトポイントごとの移動時間を計算する
		for(int i = 0 ; i < skiLiftInfo.Length; i++) {

			var startLiftP = skiLiftInfo[i].skiLiftPoint;
			var arriveLiftP = skiLiftInfo[(i+1)%skiLiftInfo.Length].skiLiftPoint;
			startLiftP.z = 0;
			arriveLiftP.z = 0;
			skiLiftInfo[i].distance = Vector3.Distance(startLiftP, arriveLiftP);
			// Example: segment lengths 2, 3 and 5 give a total of 10 and segment times of 3, 4.5
			// and 7.5 seconds.
			skiLiftInfo[i].time = (skiLiftInfo[i].distance / distance) * time;

		}

		// リフトの数に合わせてリフトポイントの配置を行っていく
		int pointNum = 0;
		int spawnLiftNum = 0;

		// Equal spacing between lifts along the whole loop.
		float spawnDistance = distance / skiLift.Length;
		do {

			// クランクを超えられないか
			// クランクを超えられない場合は距離をすすめていくかチェックしてポイント配置を行っていく
			if(spawnDistance > skiLiftInfo[pointNum].distance) {
				for(int i = pointNum ; i < skiLiftInfo.Length; i++) {
					if(spawnDistance > skiLiftInfo[i].distance) {
						spawnDistance -= skiLiftInfo[i].distance;
						skiLiftInfo[pointNum].distance = 0;
						pointNum++;
					} else {
						break;
					}
				}
			}
			
			// 値を引いていく
			skiLiftInfo[pointNum].distance -= spawnDistance;

			// チェックでポイントが移動していなかったら今までどおりに配置をしていく
			skiLift[spawnLiftNum].liftPointNum = pointNum;
			// Starting progress comes from the leftover distance. Tracing lengths 2, 3 and 5 with
			// two lifts: spacing is 5, the first lift skips segment 0 and lands on point 1 with 0
			// left, and the second lands on point 2 with 0 left, so both start at deltaTime 0.
			skiLift[spawnLiftNum].deltaTime = (skiLiftInfo[pointNum].distance / distance) * time;
			spawnLiftNum++;

			// 距離を再格納
			spawnDistance = distance / skiLift.Length;

		} while(spawnLiftNum < skiLift.Length);

		// 今何番目のポイントにいるかで画像を変える
		for(int i = 0; i < skiLift.Length; i++) {
			// Sprites depend on liftPointNum, so they are set only after placement.
			skiLift[i].GetComponent<SkiLift>().ChengeTexture();
		}
	}

	//Updateメソッド
	protected override void Update() {
		base.Update();

		// リフトの移動
		LiftMove();

		// 服の状態遷移をする時間を減らす
		for(int i = 0; i < changeClothes.Length;i++) {
			// Cloth-change timers count down each frame and stop at zero.
			changeClothes[i].time -= Time.deltaTime;

			if(changeClothes[i].time <= 0) {
				changeClothes[i].time = 0;
			}
		}
	}

	public void Finish(int useFlag)
	{
		used &= ~useFlag;
		// Every waiting spot is released, not only the finishing character's.
		AllWaitCharacterReset();
	}

	protected override Param IsUsable(Character chara)
	{
		// Compared in this object's local frame, like the turned entry points.
		Vector3 pos = chara.transform.localPosition - transform.localPosition;
		for(int i = 0; i < entryPoints.Length; ++i)
		{
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);
			int mask = 1 << i;

			// While the waiting line is full, no entry point is offered.
			if(IsBusy())
				continue;

			if((entryPoint - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
				continue;

			used |= mask;

			// waitPoint is left unset here.
			var param = new RoutineParam();

			// entryPoint has already been turned at the top of the loop, so it is used as it is.
			param.entryPoint = entryPoint;
			param.ridewaitPoint = this.RevisionTurn(ridewaitPoint);
			param.subridewaitPoint = this.RevisionTurn(subridewaitPoint);
			param.useFlag = mask;

			return this.CreateParam(this.changeState, param);
		}

		return null;
	}


	// 上にスキーリフトを乗せるの移動処理
	public void LiftMove() {

		// 移動時間が余っていたのなら次のポイントまでに必要な時間にする
		float deltaTime = Time.deltaTime;
		// The frame step is capped at the shortest segment time, so one frame never adds more than
		// any segment's full time.
		for(int i = 0; i < skiLiftInfo.Length; i++) {
			if(deltaTime >= skiLiftInfo[i].time) {
				deltaTime = skiLiftInfo[i].time;
			}
		}

		for(int i = 0; i < skiLift.Length; i++) {

			// ポイントを参照が零落とし
			// 現在地のポイントラップを行う
			var nowPoint = skiLift[i].liftPointNum % skiLiftInfo.Length;

			var nowP = RevisionTurn(skiLiftInfo[nowPoint].skiLiftPoint);

			// ラップが発生しないようにしているが、
			// この行が無くてもそこまで影響はないが、
			// モジュラ演算が来るまで残して置く
			var goPoint = skiLift[i].liftPointNum + 1;
			if(goPoint >= skiLiftInfo.Length) {
				goPoint = goPoint % skiLiftInfo.Length;
			}

			var goP = RevisionTurn(skiLiftInfo[goPoint].skiLiftPoint);

			var nowtime = skiLiftInfo[nowPoint].time;

			// 線形補完で座標を求める
			var p = Vector3.Lerp(nowP, goP, skiLift[i].deltaTime / nowtime);

			// z軸のバグ修正
			p.z = nowP.z;

			// 求めた座標情報をリフトに渡す
			skiLift[i].transform.localPosition = p;

			// 移動処理
			skiLift[i].deltaTime += deltaTime;

			// 進行方向ベクトルを出しておく
			skiLift[i].direction = RevisionTurn(goP);

			// 移行時間
			if(skiLift[i].deltaTime >= nowtime) {

				// 座標情報を一つ後ろのポイントに渡し、移行処理を行う
				skiLift[i].liftPointNum++;

				// 移行し終わったのならを参照する座標情報をまた初期は戻しておく
				if(skiLift[i].liftPointNum >= skiLiftInfo.Length) {
					// Wrapping back to point 0 also clears busy.
					skiLift[i].liftPointNum = 0;
					skiLift[i].busy = false;
				}

				// 山頂につき次第、服の状態遷移させる
				if(skiLift[i].liftPointNum == 7) {
					skiLift[i].arrive = true;
				}

				if(skiLift[i].liftPointNum == 9) {
					skiLift[i].arrive = false;
				}

				// 移動処理を初期化
				skiLift[i].deltaTime = 0;

				// リフトの画像を変える
				skiLift[i].ChengeTexture();
			}

		}
	}
	

	// スキーリフト待っているキャラクターの場所
	//　立っている箇所はその１だけにするため、待っているキャラクターはワンコだけしか戻らない

	// リフト待ちができるかの検証
	public bool WaitCheck(Character chara)
	{
		// Uses the last spot holding chara; it stays -1 when chara holds none, and then no spot
		// can count as ahead.
		int waitNum = -1;
		for(int i = 0; i < waitInfo.Length; i++){
			if(waitInfo[i].chara == chara) {
				waitNum = i;
			}
		}

		for(int i = 0 ; i < waitInfo.Length; i++) {
			// True when any empty spot comes before the character's own, so it can step forward.
			if(waitInfo[i].chara == null && i < waitNum) {
				return true;
			}
		}
		return false;
	}

	// リフト待ち座標を取得
	public Vector3 WaitPoint(Character chara, ref bool success)
	{
		// Claims the first empty spot; when every spot is taken, success is false and the zero
		// vector is returned.
		for(int i = 0; i < waitInfo.Length; i++) {
			if(waitInfo[i].chara == null) {
				waitInfo[i].chara = chara;
				success = true;
				return RevisionTurn(waitInfo[i].points);
			}
		}
		success = false;
		return Vector3.zero;
	}

	// 自分が何番目に待っているか確認
	public int WaitPointNumber(Character chara)
	{
		for(int i = 0; i < waitInfo.Length; i++) {
			if(waitInfo[i].chara != null) {
				if(waitInfo[i].chara == chara) {
					return i;
				}
			}
		}
		return -1;
	}

	// 誰もいないかを調べる
	public bool IsWaitPointCharacterNon(int index)
	{
		return waitInfo[index].chara == null;
	}


	// リフトを待っているキャラクター
	// 誰かがリフトに移動するまでこのキャラクターのみが立っていることができる

	// リフトを待っているキャラクターが開いているか
	// 開いている場合はこのキャラクターが変更する
	public bool FreeLiftWaitCharacter()
	{
		return waitCharacter == null;
	}

	// リフトを待っているキャラクターが開いているか
	// 開いている場合はこのキャラクターが変更する
	public bool FreeLiftWaitCharacter(Character character) {
		// Clears only the first spot that holds character.
		for(int i = 0; i < waitInfo.Length;i++) {
			if(waitInfo[i].chara == character) {
				waitInfo[i].chara = null;
				return true;
			}
		}

		return false;
	}

	// 再配置を行い
	// 初期配置で使われているキャラクターたちを移動させるときに初期配置情報を空きにし、
	// 初期配置を解放しているコードなのだが、
	// この方法だと紐づけが行われておらず、キャラクターによって順番が逆になることがあるので
	// 初期配置情報を全て解放してしまい、立ち位置問題を改善するようにしている
	public void AllWaitCharacterReset()
	{
		waitCharacter = null;
		foreach(var cha in waitInfo) {
			cha.chara = null;
		}
	}

	// 初期配置のキャラクターの状態を変更する
	public void ChangePointState(Ski.PointState state, int pointnum)
	{
		waitInfo[pointnum].state = state;
	}

	// パーティクルをだす
	public void InstantiateChangeClothParticle(Vector3 p)
	{
		// The effect is parented under this object and placed at p in its local space.
		var particle = Instantiate(this.changeClothEffect);
		particle.SetParent(transform);
		particle.transform.localPosition = p;
	}

	public enum PointState {
		MOVING,
		WAIT
	}
}
