/*
 * Runs a two-ended seesaw with an optional centre spot: indices 0 and 1 are the board ends, and
 * index 2 is the centre, which gets its own character state. IsUsable claims a spot as a bit in
 * used and Finish clears it. End riders then register through GetOn and GetOff, which fill charas
 * and assignCount. Update turns the riders into a push, integrates angular velocity and angle each
 * frame, pauses at either limit and passes the angle to SeesawBoard. Riders read this shared state
 * through OnTop, OnBottom, the partner methods and the offset getters.
 */
using UnityEngine;

/// <summary>
/// シーソー
/// </summary>
public class Seesaw : DecopartsManager
{
	[System.Serializable]
	public class RoutineParam
	{
		public Vector3 				entryPoint;				// 入場座標
		public Vector3 				sitStartPoint;			// シーソーにのる座標
		public int					index;
	}

	private enum CharaState
	{
		Wait,
		GoDown,				// シーソーを降りる。
	}

	[SerializeField] private float RowInterval = 0.5f;	// 漕ぐインターバル [s]
	[SerializeField] private float maxBoardAngle = 16.0f;		// 板の回転角度
	[SerializeField] private float speedDownAngular = 11.0f;	// 減速開始角度
	[SerializeField] private float speedDownDt = 0.5f;			// 下り時の抗力 0～1
	[SerializeField] private float forceOnOneSide = 5.0f;		// 片側に乗った場合の力
	[SerializeField] private float forceRowed = 4.0f;			// 両側に乗った場合の力
	[SerializeField] private float maxBoardAngularSpeed = 30.0f;// 最大速度
	[SerializeField] private float minStopTime = 0.3f;			// 折り返し時の停止時間
	[SerializeField] private float maxStopTime = 0.5f;			// 折り返し時の停止時間
	[SerializeField] public Vector3 getonOffset = new Vector2(0.0f, 0.15f);		// ジャンプ時の相手補正分
	[SerializeField] public float getOnJumpHeight = 1.0f;		// ジャンプする高さ [m]

	public Vector3[] entryPoints;
	public Vector3[] sitStartPoints;
	public float minWaitTime = 5.0f;
	public float maxWaitTime = 15.0f;
	public float minPlayTime = 10.0f;
	public float maxPlayTime = 15.0f;
	public float sitTime;
	public int centerCharaAsyncParsent = 30;		// 総合ゲーム中にセンターのキャラと同調して遊ぶ確率 ０～１００
	public float minSpeedByCenterChara = 0.9f;		// 総合ゲーム中にセンターのキャラとあわせる順番なsピード動作
	public float maxSpeedByCenterChara = 1.2f;		// 総合ゲーム中にセンターのキャラとあわせる順番なsピード動作

	private int							used;
	/// <summary>
	/// Set in Awake to one bit per entry point: three entry points give (1 &lt;&lt; 3) - 1 = 7.
	/// </summary>
	private int							allUsedMask;
	private SeesawBoard					board;
	private int							assignCount;
	/// <summary>
	/// Holds only the two end riders, by index; assignCount counts the entries filled through GetOn
	/// and GetOff.
	/// </summary>
	private CharacterState_Decoparts_Seesaw[]	charas			= new CharacterState_Decoparts_Seesaw[2];
	private float						boardAngularVelocity;
	private float						angle;
	/// <summary>
	/// Sets the direction of the next push when both ends are ridden: true pushes toward negative
	/// angles and false toward positive ones. It flips at each limit.
	/// </summary>
	private bool						rowedTurn;
	/// <summary>
	/// Time left in the pause at a turning point; the angle is frozen while this is above zero.
	/// </summary>
	private float						stopTime;
	private int							usedCount;

	public int			jumpModeParsent = 20;		// 相手がジャンプしたときに合わせてジャンプする確率 ０～１００

	// 見直し用変数
	public float		minJumpSpeed = 10.0f;	// 初期ジャンプ速度
	public float		maxJumpSpeed = 15.0f;	// 初期ジャンプ速度
	public float			firstJumpSpeed = 4.0f;		// 上方向の初速[m/s]
	public float			gravity = -5.0f;			// [m/s^2]
	public float			landingAccele = 5.0f;		// 着地時の勢いの加速度 [倍]
	public float			jumpEndHeight = 0.1f;		// height がこれ以上になったらジャンプをおわる [m]

	/// <summary>
	/// 挨拶行動のポイントを取得。
	/// </summary>
	/// <returns></returns>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( entryPoints );
	}

	/// <summary>
	/// あそんでる人がいるかどうか。
	/// </summary>
	/// <returns></returns>
	public override bool IsBusy()
	{
		return( used != 0 );
	}

	public override bool IsAllBusy()
	{
		return( used == allUsedMask );
	}
		
	/// <summary>
	/// 現在のデコパーツでアニメーションしているか?
	/// アニメーションが完了するまで次のルーチンに移行したい場合に使用する。
	/// </summary>
	/// <returns></returns>
	public override bool IsPlayingAnimation()
	{
		return( IsAllBusy() );
	}

	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		// Ends answer from their own bit; any other index is treated as the centre.
		if (entryPointIndex < 2) {
			return(!((used & (1 << entryPointIndex))==0));
		} else {
			return( _IsBusyCenter() );
		}
    }

	public override bool IsAnimationEnable()
	{
		// 使用中はアニメーションしない。(止まっている状態で入場したときにアニメーションしない)
		return( !IsBusy() );
	}

	// -- @Override --
	protected override void Awake()
	{
		base.Awake ();
		used = 0;
		allUsedMask = ( 1 << entryPoints.Length ) - 1;
		this.board = this.GetComponentInChildren<SeesawBoard>();
	}

	private void Start()
	{
		// 起動時はボードを一番上にしておく
		this.board.SetAngle(this.angle = this.maxBoardAngle);
	}

	public void Finish( Seesaw.RoutineParam param )
	{
		// The & 31 keeps the shift within the 32 bits of an int, matching how IsUsable sets the
		// bit.
		used &= ~( 1 << (param.index & 31) );
	}
		
	/// <summary>
	/// シーソー台
	/// 原点からのベクトルをTransformする。
	/// </summary>
	/// <returns>The offset.</returns>
	public Vector3 GetBoardCenter()
	{
		return this.TransformPoint(this.board.transform.localPosition);
	}

	/// <summary>
	/// ジャンプ中のキャラクタの位置を取得する
	/// </summary>
	/// <returns>The jump chara position.</returns>
	public System.Nullable<Vector3> GetJumpCharaPosition()
	{
		foreach (CharacterState_Decoparts_Seesaw chara in this.charas)
		{
			if (chara != null && chara.Jumping)
			{
				return new System.Nullable<Vector3>(chara.GetCharaPosition());
			}
		}

		return default(System.Nullable<Vector3>);
	}

	// ジャンプモード中かどうかを取得する
	public bool IsJumpeMode()
	{
		foreach (CharacterState_Decoparts_Seesaw chara in this.charas)
		{
			if (chara != null)
			{
				if( chara.Jumped || chara.Jumping || chara.GetMode() == CharacterState_Decoparts_Seesaw.PlayMode.WaitJump ){
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// シーソーの角度が限界かどうか返す。
	/// </summary>
	/// <returns><c>true</c>, if angular was ised, <c>false</c> otherwise.</returns>
	public bool IsEdgeAngular()
	{
		float a = maxBoardAngle * 0.95f;
		return angle < -a || angle > a;
	}

	/// <summary>
	/// 自分がシーソーの上にいる状態か
	/// </summary>
	/// <returns><c>true</c>, if top was oned, <c>false</c> otherwise.</returns>
	/// <param name="param">Parameter.</param>
	public bool OnTop( Seesaw.RoutineParam param )
	{
		// The threshold is 95% of maxBoardAngle, 15.2 for the default 16. End 0 is up at positive
		// angles and end 1 at negative ones.
		float a = maxBoardAngle * 0.95f;
		if( param.index == 0 && angle > a ) {
			return(true);
		}
		if( param.index == 1 && angle < -a ) {
			return(true);
		}
		return(false);
	}
	// シーソーの下にいる状態
	public bool OnBottom( Seesaw.RoutineParam param )
	{
		float a = maxBoardAngle * 0.95f;
		if( param.index == 1 && angle > a ) {
			return(true);
		}
		if( param.index == 0 && angle < -a ) {
			return(true);
		} 
		return(false);
	}

	// 中央のキャラクタの位置を取得する。
	public Vector3 GetCenterCharaPosition( float time )
	{
		return board.GetCenterCharaPosition( time );
	}

	/// <summary>
	/// シーソーに乗った。
	/// </summary>
	/// <param name="chara">Chara.</param>
	/// <param name="param">Parameter.</param>
	public void GetOn( CharacterState_Decoparts_Seesaw chara, Seesaw.RoutineParam param )
	{
		charas[ param.index ] = chara;
		assignCount++;
	}
	// おりる
	public void GetOff( Seesaw.RoutineParam param )
	{
		// Only an occupied end lowers assignCount, so a repeated GetOff for the same index changes
		// nothing.
		if (charas [param.index] != null) {
			charas[ param.index ] = null;
			assignCount--;
		}
	}
		
	/// <summary>
	/// もう一人の存在確認用
	/// </summary>
	/// <returns></returns>
	public bool ExistPartner ( Seesaw.RoutineParam param )
	{
		// 1 - index maps end 0 to 1 and back, so the partner lookups only make sense for indices 0
		// and 1.
		return( charas[ 1 - param.index ] != null );
	}

	/// <summary>
	/// 相手のジャンプ回数を取得
	/// 新規に配置された場合は0を返す
	/// </summary>
	/// <returns></returns>
	public int GetPartnerJumpCount( Seesaw.RoutineParam param )
	{
		CharacterState_Decoparts_Seesaw partner = charas[ 1 - param.index ];
		if( partner == null ) {
			return( 0 );
		} else {
			return( partner.GetJumpCount() );
		}
	}
		
	// 相手がどのモードにいるか
	public CharacterState_Decoparts_Seesaw.PlayMode GetPartnerMode( Seesaw.RoutineParam param )
	{
		CharacterState_Decoparts_Seesaw partner = charas[ 1 - param.index ];
		if( partner == null ) {
			return( CharacterState_Decoparts_Seesaw.PlayMode.None );
		} else {
			return( partner.GetMode() );
		}
	}

	/// <summary>
	/// 乗っている人数による
	/// </summary>
	/// <returns></returns>
	public bool IsRowed()
	{
		return( charas[ 0 ] != null && charas[ 1 ] != null );
	}
		
	/// <summary>
	/// 猫の座標を取得
	/// 親オブジェ基準からの開始位置
	/// </summary>
	/// <returns></returns>
	public SeesawBoard.CharaTransform GetCatTransform( Seesaw.RoutineParam param )
	{
		return board.GetCharaTransform( param.index );
	}

	/// <summary>
	/// 停止しているかどうか
	/// 汎用
	/// </summary>
	/// <returns></returns>
	public bool IsStoped()
	{
		return( true );
	}

	/// <summary>
	/// シーソー遊んでいるか
	/// </summary>
	/// <param name="param"></param>
	/// <returns></returns>
	public bool IsPlaying( Seesaw.RoutineParam param )
	{
		return( true );
	}

	protected override void Update()
	{
		base.Update();

		// While the object is not fixed, the board is re-posed every frame, even with nobody
		// riding.
		if( !objManager.IsFixed() ) {
			board.SetAngle( angle );
		}

		// 誰も乗っていない
		if( assignCount <= 0 ) {
			return;
		}

		// 一人乗り
		float		power	=0.0f;
		bool		isJump	=false;
		// A lone rider on end 0 pushes the angle negative and one on end 1 pushes it positive;
		// rowedTurn is set to match that direction.
		if( assignCount == 1 ) {
			if( charas[ 0 ] != null ) {
				power		=-forceOnOneSide;
				rowedTurn	=true;
			} else {
				power		=forceOnOneSide;
				rowedTurn	=false;
			}
		} else {
			// With two riders, a jump overrides rowing: power is positive while end 0 is jumping
			// and negative otherwise. A finished jump (Jumped) cancels any pause, aims the next
			// push by which end jumped, and multiplies this frame's step by landingAccele.
			if( charas[ 0 ].Jumping || charas[ 1 ].Jumping ) {
				power		=charas[ 0 ].Jumping ? forceOnOneSide : -forceOnOneSide;
			} else {
				power		=rowedTurn ? -forceRowed : forceRowed;
			}
			if( charas[ 0 ].Jumped || charas[ 1 ].Jumped ) {
				isJump		=true;
				rowedTurn	=charas[ 0 ].Jumped;
				stopTime	=0.0f;
			}
		}

		// 折り返し点
		float deltaTime = Time.deltaTime;
		// Pushing outward near a limit slows time. With max 16, speedDownAngular 11 and
		// speedDownDt 0.5, the factor is 1 at 11 degrees and 0.5 at 16. At 13.5, InverseLerp gives
		// 0.5, so the factor is 0.5 * 0.5 + 0.5 = 0.75.
		if( stopTime <= 0.0f ) {

			// 下がり中、勢いがある
			if( angle > speedDownAngular && power > 0.0f ) {
				// 減速(0.5)
				deltaTime *= Mathf.InverseLerp(maxBoardAngle, speedDownAngular, angle) * speedDownDt + (1.0f - speedDownDt);
			} else if( angle < -speedDownAngular && power < 0.0f ) {
				// 減速(0.5)
				deltaTime *= Mathf.InverseLerp(-maxBoardAngle, -speedDownAngular, angle) * speedDownDt + (1.0f - speedDownDt);
			}
			if( isJump ) {
				// 着地時の衝撃による加速
				deltaTime *= landingAccele;
			}

			// 力を加える
			boardAngularVelocity	+=power * deltaTime;
			// Velocity is clamped to plus or minus maxBoardAngularSpeed. The same scaled step then
			// advances the angle, so a slowdown or a landing boost changes both updates.
			boardAngularVelocity	=Mathf.Clamp( boardAngularVelocity, -maxBoardAngularSpeed, maxBoardAngularSpeed );

			// 角度を追加する
			angle	+=boardAngularVelocity * deltaTime;
			// Reaching a limit pins the angle and stops the board. It also sets rowedTurn so the
			// next push heads back, and starts a random pause between minStopTime and maxStopTime.
			if( angle > maxBoardAngle ) {
				// 折り返し
				angle						=maxBoardAngle;
				boardAngularVelocity		=0.0f;
				rowedTurn					=true;
				stopTime					=UnityEngine.Random.Range( minStopTime, maxStopTime );
			} else if( angle < -maxBoardAngle ) {
				// 折り返し
				angle						=-maxBoardAngle;
				boardAngularVelocity		=0.0f;
				rowedTurn					=false;
				stopTime					=UnityEngine.Random.Range( minStopTime, maxStopTime );
			}
		} else {
			// 折り返し待ち
			stopTime -= deltaTime;
		}

		// ボードの角度
		board.SetAngle( angle );
	}
		
	protected override void OnChangePosition()
	{
		board.SetAngle( angle );
	}
		
	protected override void OnChangeTurn()
	{
		board.SetAngle( angle );
	}
		
	/// <summary>
	/// 板から降りる時の初期配置地点
	/// </summary>
	/// <returns></returns>
	public Vector3 GetStandOffset( Seesaw.RoutineParam param )
	{
		return RevisionTurn( board.standOffset[ param.index ] );
	}

	/// <summary>
	/// 板から乗るときの位置
	/// </summary>
	/// <param name="param"></param>
	/// <returns></returns>
	public Vector3 GetSitOffset( Seesaw.RoutineParam param )
	{
		return RevisionTurn( board.sitOffset[ param.index ] );
	}

	/// <summary>
	/// The centre counts as busy until both ends are claimed (bits 0 and 1, mask 3), and after that
	/// only while its own bit, value 4, is set. For example, used = 3 leaves it free, while used =
	/// 1 or 7 keeps it busy.
	/// </summary>
	private bool _IsBusyCenter()
	{
		if( ( used & 3 ) != 3 ) {
			return( true );
		}
		return( ( used & 4 ) != 0 );
	}

	/// <summary>
	/// Claims the first free spot, in index order, whose entry point, passed through
	/// TransformPoint, lies within ENTRY_DISTANCE_LIMIT_SQR of the character's local position. The
	/// centre, index 2, is skipped while _IsBusyCenter holds.
	/// </summary>
	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		// キャラの距離計算をする
		Vector3 charaPosition = chara.transform.localPosition;

		for (int i = 0; i < entryPoints.Length; i++) {
			if( ( used & (1 << i) ) != 0 ) {
				continue;		// このポイントは使用中
			}
			if( i == 2 && _IsBusyCenter() ) {
				continue;		// ControllChara 以外は保留
			}
			Vector3 entryPoint = TransformPoint( entryPoints [i] );
			if ((entryPoint - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}

			RoutineParam param = new RoutineParam ();
			param.entryPoint = entryPoint;
			param.sitStartPoint = TransformPoint( sitStartPoints[ i ] );
			param.index = i;

			used |= (1 << (i & 31) );

			// Index 2 gets the centre character state; every other index gets the end state.
			return CreateParam( (i == 2) ? CharacterState.Decoparts_SeesawCenter : CharacterState.Decoparts_Seesaw, param);
		}

		return( null );
	}
		// 使用中カウントを進める。
	public void BeginUsed()
	{
		usedCount++;
	}
	/// <summary>
	/// 使い終わったら
	/// </summary>
	public void EndUsed()
	{
		usedCount--;
	}

	// 使用中人数をカウントしている。
	public int GetUsedCount()
	{
		return usedCount;
	}
	// シーソーーボードをかえす
	public SeesawBoard GetSeesawBoard()
	{
		return this.board;
	}

}
