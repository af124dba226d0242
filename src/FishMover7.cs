/*
 * Steers a hooked fish shadow around a fishing circle each frame. Setup merges the fish's fight
 * parameters with the rod's. _ResetMoveParam then draws a weighted difficulty level and picks a
 * target on an ellipse whose size depends on that level. Each Update makes the speed rise and fall
 * through _UpdateMoveSpeed, turns toward the target in four substeps with a turn rate tied to the
 * distance moved, adds a pull toward the character, and picks a new target once the fish is close
 * enough. Position lives in positionOffset, an unscaled path space centered on the circle, and
 * reaches world space through pathScale.
 */
using UnityEngine;

public class FishMover7 : MonoBehaviour{
	//全個体で共有するキャッシュ
	private static float[] cosTable;
	private static float[] sinTable;
	
	private Fish fish;
	private LookToFront lookToFront;
	//魚の行動範囲が存在するサークルを保持
	private FishingCircleController circle;
	private float moveSpeedSpanUpdateTimer;
	//魚の目的地に向かう移動速度の更新間隔（実際に描かれるアニメーション速度と錯覚するように）
	[SerializeField]
	private float moveSpeedSpan;
	//制御用の移動時間
	private float moveTime;
	[SerializeField]
	private iTween.EaseType easeType = iTween.EaseType.linear;
	private Tween.EasingFunctionVector3 easeFunction = Tween.linear;
	//移動スピード制御用イージング関数
	[SerializeField]
	private iTween.EaseType moveEaseType = iTween.EaseType.linear;
	//最低移動速度
	public float minSpeed;
	//目的地までの距離に応じて移動速度低下
	[SerializeField]
	private float maxLimitSpeedFromAngleGap = 0.3f;
	//目的地までの距離に応じて移動速度低下をはじめる目安となる距離
	[SerializeField]
	private float maxGapAngle = 30f;
	//目的地ランダム生成の時の、半径をキャットパスに当てはめるときの倍率(サークルごとにサイズが異なるため)
	[SerializeField]
	private float offsetRadiusScale = 1f;
	//ペアになっているキャットパスに合わせて伸縮スケール
	[SerializeField]
	private UnityEngine.Vector2 pathScale = new Vector2(0.5f, 0.5f);
	//今向いている方向から見て横方向に近いヤツはNG扱い。1で横向き0で角度制限無し
	[SerializeField]
	private float curveCosineLimit = 0.2f;
	//中心を無視した次の行動を繰り返した時のループ限界(本来無限ループ？)
	[SerializeField]
	private int loopCount = 20;
	//体力目安レベルが前と同じならば避ける
	private int beforeLevel = -1;
	[SerializeField]
	private float moveSpeed = 4.0f; // 移動速度
	//目標地点に対してどこまで近づいたら次の目標に切り替えるか：subVector.sqrMagnitudeを使うので二乗にしてあり
	[SerializeField]
	private float limitNextMoveDistance = 0.5f; // 次の行動に移る範囲
	//ゆらゆらランダム幅の下限
	[SerializeField]
	private float minMoveSpeedSpan = 0.8f;
	//ゆらゆらランダム幅の上限
	[SerializeField]
	private float maxMoveSpeedSpan = 2f;
	//ゆらゆらランダム速度制限
	[SerializeField]
	private float minMoveSpeed = 2;
	//ゆらゆらランダム速度上限
	[SerializeField]
	private float maxMoveSpeed = 6;
	//直進は値を小さくする(次の目標地点がランダムに近いところだったら比較的直進する(しやすい))
	[SerializeField]
	private float minMoveLength = 2.0f;
	
	//吸引力による移動のときに、今の速度がこの値以上の時には、進行方向を修正しない
	[SerializeField]
	private float slowSpeedLimit = 0.1f;
	//吸引力によってスピードが変わらないときは、吸引力による移動ベクトルの変化を抑制する
	[SerializeField]
	private float slowSpeedMultiplier = 0.25f;
	[SerializeField]
	private float catPower; // キャラクターによる移動量

	private CharacterState_Fishing2 fishingCat; // パワー上書き用

	//釣り針を引っ張るタイミング用のタイマー
	[SerializeField]
	private float pullTimer = 2;

	//釣り針を引っ張るタイミングを設定
	[SerializeField]
	private float pullInterval = 2;

	//魚が釣り針を引っ張っている時は、吸引力強度が上がる
	//魚が釣り針を引っ張っている時は、魚の移動スピードが上がる
	[SerializeField]
	private float catPullPowerMultipier = 2;
	[SerializeField]
	private float rotateLimit = 180;
	
	//突進時の急な方向転換の間隔
	private float quickTurnTimer;
	private bool forceQuickTurn;
	/// <summary>
	/// Fish position relative to the circle center, divided by pathScale. toPosition and all
	/// steering math use this space.
	/// </summary>
	private UnityEngine.Vector2 positionOffset;
	private Character cat;
	public FishFightParam.Param fightParam;
	private FishingPoint point;
	private float minRippleEmission;
	private float maxRippleEmission;
	[SerializeField]
	private ParticleEmitter rippleParticle;
	private Vector2 catToCircle;
	/// <summary>
	/// Current target, in the same space as positionOffset.
	/// </summary>
	public Vector2 toPosition;
	void Awake(){
		fish = GetComponent<Fish>();
		lookToFront = GetComponent<LookToFront>();
		minRippleEmission = rippleParticle.minEmission;
		maxRippleEmission = rippleParticle.maxEmission;
	}
	#region INITIALIZE
	//サークルを保持する
	public void Setup(FishingPoint point, FishingCircleController fishingCircle, string[] fightTypes, Character cat, FishingRod rod){
		this.point = point;
		this.cat = cat;
		fishingCat = cat.GetStateClass<CharacterState_Fishing2>();
		lookToFront.enabled = false;
		circle = fishingCircle;
		fightParam = FishingController.GetFishFightParam(fightTypes[0]);
		// z is set before the offset is taken. Dividing by pathScale here means Update's
		// multiplication by pathScale maps back to the same world point.
		_NormalizePosition();
		positionOffset = Vector2.Scale(transform.position - circle.transform.position, new Vector2(1f / pathScale.x, 1f / pathScale.y));
		var shadow = GetComponent<Fish>();
		// Base speeds come from the fish info before _SetFightParam adds the rod bonuses.
		// _SetFightParam must run before _ResetMoveParam, because the level draw reads the merged
		// Ratio and SumRatio.
		minMoveSpeed = shadow.m_FishInfo.MinSpeed;
		maxMoveSpeed = shadow.m_FishInfo.MaxSpeed;
		
		_SetFightParam(rod);
		_ResetMoveParam();
		
		// Unit direction from the character to the circle center. Update lets the fish start a
		// pull only while it faces roughly this way.
		catToCircle = ((Vector2)(circle.transform.position - cat.transform.position)).normalized;
	}		
	#endregion
	#region CALCURATE
	private void _NormalizePosition(){
		Vector3 localPosition = transform.localPosition;
		// z follows local y plus the point's zOffset, so z shifts whenever y does. Update calls
		// this again after each position write.
		localPosition.z = localPosition.y + point.zOffset; 
		transform.localPosition = localPosition;
	}
	private void _ResetMoveParam(bool collideBlock = false){
		//目的地生成
		Vector2 moveVector = Vector2.zero;
		//自機の方向を表し、動く方向ベクトル生成の判定に使用(そっち側を避ける)
		Vector2 forwardVector = transform.localRotation * Vector2.up;
		bool level0 = false;
		//難易度抽選フェイズ
		var mul = 0;
		while(true){
			// Weighted pick: each level's ratio is subtracted until the remainder falls inside
			// one. With Ratio {3,2,5} and a draw of 4, 4 ≥ 3 leaves 1 at level 1, and 1 < 2 stops
			// there, so mul is 1. The draw repeats while both the previous and the new level are
			// 0.
			for(var rnd = Random.Range(0, fightParam.SumRatio); rnd >= fightParam.Ratio[mul]; rnd -= fightParam.Ratio[mul], mul++){
			}
			//z体力レベルが0からコンボがおかしくなるのでループ
			if(beforeLevel == 0 && mul == 0){
				continue;
			} else {
				break;
			}
		}
		// When either the previous or the new level is 0, the center-avoid check below is skipped.
		level0 = beforeLevel == 0 || mul == 0;
		beforeLevel = mul;
		//目的地生成
		var radius = 0f;
		// Level 0 keeps radius 0, so every candidate collapses to the circle center. Level n uses
		// ring n-1's radius plus offsetRadiusScale.
		if(mul > 0){
			radius = circle.GetRadius(mul - 1) + offsetRadiusScale;
		}
		//おおもとの細長いキャットパスを掛けていくf
		radius *= fightParam.MoveRadiusScale;
		//魚の位置から将来の魚の位置差分
		var posOffset = positionOffset;
		var normal = posOffset.normalized;
		// Tries up to loopCount random points. If none passes, the last candidate becomes the
		// target anyway.
		for(var count = 0; count < loopCount; count++){
			// Halving the sine puts the candidates on an ellipse twice as wide as it is tall.
			var rnd = Random.Range(0, cosTable.Length);
			//魚が次移動する予定の予定地をランダム定義(もとの形はキャットパス上)
			moveVector = new Vector2(
					cosTable[rnd],
					sinTable[rnd] * 0.5f
				) * radius;
			//差分
			var subVector = moveVector - posOffset;
			var subMag = subVector.magnitude;
			if(collideBlock){
				// After a wall hit, only points whose direction is more than about 107 degrees
				// from the outward direction are accepted (cosine below -0.3), that is, points
				// back toward the inside.
				if(Vector2.Dot(normal, subVector) > -0.3f * subMag){
					continue;
				}
			}
			// Requires a minimum travel length. Except after a collision, the direction must also
			// be within the forward cone: with curveCosineLimit 0.2, the angle to the current
			// heading must be under about 78 degrees.
			if(subMag >= minMoveLength && (collideBlock || Vector2.Dot(forwardVector, subVector) > curveCosineLimit * subMag)){
				// When a random value falls at or below DodgeCenter, candidates whose path passes
				// near the center are retried.
				if(!level0 && Random.value <= fightParam.DodgeCenter && _IsThroughCenter(moveVector, posOffset)){
					continue;
				}
				break;
			}
		}
		toPosition = moveVector;
	}
	/// <summary>
	/// Doubles y to undo the ellipse's halving. It then reports whether the center lies ahead along
	/// the move direction and within ring 0's radius of that line, using the 2D cross product as
	/// the perpendicular distance.
	/// </summary>
	private bool _IsThroughCenter(Vector2 startPos, Vector2 nowPos){
		//方向ベクトル（移動して行く前と後）を横長に変換
		startPos = Vector2.Scale(startPos, new Vector2(1.0f, 2.0f));
		nowPos = Vector2.Scale(nowPos, new Vector2(1.0f, 2.0f));
		//移動ベクトル
		var subVector = (startPos - nowPos).normalized;
		//魚の現在地への差分
		var moveVector = -nowPos;
		//全く重なっていない　魚に向かっている
		return Vector2.Dot(subVector, moveVector) > 0f && Mathf.Abs(subVector.x * moveVector.y - subVector.y * moveVector.x) < circle.GetRadius(0);
	}
	private void _SetFightParam(FishingRod rod){
		//体力レベル抽選重みをサークルカウント確率UPのため調整(ｺﾝﾎﾞﾃｲｸﾒｲｸエフェクト)
		var _SumRatio = 0;
		var rodParam = rod.param;
		// Each level weight is the rod's plus the fish's, floored at 1, so every level stays
		// drawable and SumRatio is positive. The loop length comes from the rod's array.
		for(var idx = 0; idx < rod.param.Ratio.Length; idx++){
			var value = rodParam.Ratio[idx] + fightParam.Ratio[idx];
			value = Mathf.Max(value, 1);
			fightParam.Ratio[idx] = value;
			_SumRatio += value;
		}
		fightParam.SumRatio = _SumRatio;
		// Rod values add to the dodge chance and the speed offset, and multiply the radius scale.
		fightParam.DodgeCenter += rodParam.DodgeCenter;
		fightParam.MinSpeedOffset += rodParam.MinSpeedOffset;
		//おおもとの細長いキャットパスを掛けていくf
		fightParam.MoveRadiusScale *= rodParam.MoveRadiusScale;
		// Both speed bounds get the rod bonus and are then raised to at least the controller's
		// limits.
		minMoveSpeed = Mathf.Max(minMoveSpeed + rodParam.MinSpeed, FishingController.sInstance.LimitMinSpeed);
		maxMoveSpeed = Mathf.Max(maxMoveSpeed + rodParam.MaxSpeed, FishingController.sInstance.LimitMaxSpeed);
	}
	#endregion
	/// <summary>
	/// 切り替える推進力とイージング設定を切り替えてゆらゆら波にみせる
	/// </summary>
	private void _UpdateMoveSpeed(){
		// The speed floor falls from maxMoveSpeed at the center to minMoveSpeed at the circle's
		// max radius. It is shifted by MinSpeedOffset and clamped to 0..1. The eased speed then
		// swings between that floor and maxMoveSpeed.
		moveSpeedSpanUpdateTimer -= Time.deltaTime;
		//ゆらゆらランダムの時間になったら初期化
		if(moveSpeedSpanUpdateTimer < 0){
			// A new random span starts each time the countdown runs out.
			moveSpeedSpan = Random.Range(minMoveSpeedSpan, maxMoveSpeedSpan);
			moveSpeedSpanUpdateTimer = moveSpeedSpan;
		}
		//イージング用ゆらゆらタイマー
		var timer = 0.0f;
		//ランダムの時間に応じてこの処理をして次のタイミングに辿り着くと初期化
		if(moveSpeedSpan != 0){
			moveTime = (moveTime + Time.deltaTime) % moveSpeedSpan;
			timer = moveTime / moveSpeedSpan;
		} else {
			moveTime = 0;
			timer = 0;
		}
		// Builds a triangle wave: the fraction of the span is doubled, then folded back above 1.
		// With span 2 and moveTime 1.5, 0.75 doubles to 1.5 and folds to 0.5, so timer goes 0→1→0
		// over each span.
		timer += timer;
		//最後をeaseでつなげる
		if(timer > 1){
			timer = 2 - timer;
		}
		//最低速度・・・修正値＋イージングで決定された最低～最高速度
		minSpeed = Mathf.Lerp(maxMoveSpeed, minMoveSpeed, Mathf.Clamp01(positionOffset.magnitude / circle.GetMaxRadius() + fightParam.MinSpeedOffset));
		//t = time / duration に当たる
		moveSpeed = Tween.GetEasingFunction(moveEaseType).Invoke(minSpeed, maxMoveSpeed, timer);
		// Ripple emission rises and falls with the same wave, between the values read in Awake.
		rippleParticle.maxEmission = Mathf.Lerp(minRippleEmission, maxRippleEmission, timer);
	}
	private void Update(){
		_UpdateMoveSpeed();
		var deltaTime = Time.deltaTime;
		pullTimer -= deltaTime;
		quickTurnTimer -= deltaTime;
		//吸引力によって魚のスピードが0に近い時
		if(moveSpeed < slowSpeedLimit){
			//吸引力によって動かす距離を0に近くして、向きも修正を働かせない
			deltaTime *= slowSpeedMultiplier;
		}
		// This is the pull strength toward the character, not the swim speed. Because && binds
		// tighter than ||, the pull fires while the character is pulling. It also fires when the
		// pull timer has run out and the fish faces within about 26 degrees of catToCircle (cosine
		// 0.9). Firing multiplies the pull by catPullPowerMultipier and restarts the timer.
		var tempMoveSpeed = catPower;
		// 釣り針に引っ張られている時
		// もしくは
		// 魚が引っ張る方向を向いたタイミング
		if(fishingCat.IsPulling() || 
		   pullTimer < 0 &&
				!fishingCat.IsPulling() &&
				Vector2.Dot(transform.rotation * Vector2.up, catToCircle) > 0.9f //引っ張れる向きかどうか
				){
			// 釣り針に引っ張られる判定フラグ
			fishingCat.PullFishingRod();
			// 間隔を開ける
			pullTimer = pullInterval;
			// 引っ張る力に倍率を掛ける
			tempMoveSpeed *= catPullPowerMultipier;
		}
		var tempRotateLimit = rotateLimit;
		// A quick turn multiplies the turn limit by 10 for this frame. It fires after a collision,
		// or when its timer has run out and speed is above the midpoint of the min and max speeds;
		// it then rearms the timer with QuickTurnFreq.
		if(forceQuickTurn || (quickTurnTimer < 0 && moveSpeed > (minMoveSpeed + maxMoveSpeed) * 0.5f)){
			quickTurnTimer = fightParam.QuickTurnFreq;
			tempRotateLimit *= 10f;
			forceQuickTurn = false;
		}
		//次の目的地
		if((positionOffset - toPosition).sqrMagnitude < limitNextMoveDistance * limitNextMoveDistance){
			// The squared distance is compared with limitNextMoveDistance squared, so the field
			// holds a plain distance.
			_ResetMoveParam();
		}
		
		// The frame's motion is split into four substeps so turning and moving alternate.
		// deltaTime stays quartered for the pull applied after the loop.
		const int resolution = 4;
		deltaTime /= resolution;
		var moveVector = Vector2.zero;
		var localRotation = transform.localRotation;
		// Angles are degrees about z, with 0 facing +y. Atan2(-x, y) uses the same convention, so
		// a target to the left, (-1, 0), gives 90.
		var angleZ = localRotation.eulerAngles.z;
		var sumMoveSpeed = 0f;
		for(var count = 0; count < resolution; count++){
			//向きを変える
			var subVector = toPosition - positionOffset;
			//自機の今の回転から目標地点への方向
			var toAngleZ = (Mathf.Atan2(-subVector.x, subVector.y) * Mathf.Rad2Deg + 360) % 360;
			//差-180度以上
			if(Mathf.Abs(toAngleZ - angleZ) > 180){
				// Shifts the target by 360 so the turn takes the short way. With current 350 and
				// target 10, the difference is -340, so the target becomes 370: a 20 degree turn.
				toAngleZ += Mathf.Sign(toAngleZ - angleZ) * -360;
			}
			//移動スピードはランダムの時間に応じて決定されて代入されている
			var moveDistance = moveSpeed * deltaTime;
			// Turning per substep is capped at distance moved times the limit, so a slower fish
			// also turns more slowly.
			var rotateDist = moveDistance * tempRotateLimit;
			var newAngleZ = Mathf.Clamp(toAngleZ, angleZ - rotateDist, angleZ + rotateDist);
			//回転量
			var moveAngle = Mathf.Abs(newAngleZ - toAngleZ);
			// moveAngle is the gap left after this substep's turn. The factor below cuts speed by
			// up to maxLimitSpeedFromAngleGap: with the defaults, a 15 degree gap gives 1 -
			// 15/30*0.3 = 0.85.
			localRotation = Quaternion.Euler(0, 0, newAngleZ);
			//limitMaxGapAngleから急激に旋回角大きくなるので、調整量減らす
			var angleMultiplier = 1f - Mathf.Min(moveAngle, maxGapAngle) / maxGapAngle * maxLimitSpeedFromAngleGap;
			sumMoveSpeed += moveDistance * angleMultiplier; 
			Vector2 velocity = (localRotation * Vector2.up) * (moveDistance * angleMultiplier);
			
			//魚が次の目的地に移動する
			positionOffset += velocity;
			moveVector += velocity;
			angleZ = newAngleZ;
		}
		//吸引力による移動ベクトルを求める。
		var catVec = (Vector2)(cat.transform.position - circle.transform.position) - positionOffset;
		//吸引力により魚の移動
		positionOffset += catVec.normalized * (tempMoveSpeed * deltaTime);
		//魚の座標は中心から擬似的に楕円を作るようxを広げる
		transform.position = circle.transform.position + (Vector3)Vector2.Scale(positionOffset, pathScale);
		// Only the steering sets the heading; the pull applied above shifts position without
		// rotating the fish.
		transform.localRotation = localRotation;
		// The world position just written carries the circle's z, so z is recomputed from y
		// afterwards.
		_NormalizePosition();
	}
	//壁にぶつかったときにToPositionを切り替える。
	public void CollideBlock(){
		// Forces a quick turn on the next Update and picks a target back toward the inside,
		// ignoring the forward cone.
		forceQuickTurn = true;
		_ResetMoveParam(true);
	}
	private FishMover7(){
		// Each instance construction rebuilds the tables with the same values.
		const int RESOLUTION = 1024;
		cosTable = new float[RESOLUTION];
		sinTable = new float[RESOLUTION];
		for(var count = 0; count < RESOLUTION; count++){
			//円を分割して割る
			var value = ((float)(2 * Mathf.PI) * count) / RESOLUTION;
			cosTable[count] = Mathf.Cos(value);
			sinTable[count] = Mathf.Sin(value);
		}
	} 
}
