/*
 * Runs a character's visit to a circus-house decoration as a coroutine state. DecopartsRoutine
 * reads a RoutineParam and turns its offsets into waypoints around the decoration. It walks the
 * character in, runs one of four action types (SIT, SLEEP, WINDOWJUMP, TOWERJUMP), and then walks
 * or jumps it back out. The routine keeps routineParam and defaultPosition in fields:
 * OnDecopartsMoving uses them to put the character back and reset the house, and OnFinished uses
 * them to pass useFlag to the house's Finish. Door, window, particle and animation-lock requests
 * go to the CircusHouseWindow at fixed points along the way.
 */
using UnityEngine;
using System.Collections;
using System;
using Debug = UnityEngine.Debug;
using ExOrigin;
using Random = UnityEngine.Random;

/// <summary>
/// The constructor passes only the character, the anime manager and this state's id to the base
/// class; its param and resume arguments are not kept.
/// </summary>
public class CharacterState_Decoparts_CircusHouseWindow : CharacterState_DecopartsBase {
	/// <summary>
	/// Assigned when DecopartsRoutine starts and null until then, so OnFinished skips the house's
	/// Finish call if the routine never ran.
	/// </summary>
	private CircusHouseWindow.RoutineParam routineParam;
	/// <summary>
	/// Character position captured when the routine starts; OnDecopartsMoving moves the character
	/// back here, or to Vector3.zero if the routine never ran.
	/// </summary>
	private Vector3 defaultPosition = Vector3.zero;

	// ========================================
	// コンストラクタ
	// ========================================

	public CharacterState_Decoparts_CircusHouseWindow( Character chara, CharacterAnimeManager anime, object param, bool resume )
		: base( chara, anime, CharacterState.Decoparts_CircusHouseWindow )
	{ }

	// ========================================
	// 廃棄
	// ========================================

	public override void OnFinished()
	{
		RestoreShadow();

		// The Finish call below runs after base.OnFinished, and only when both the decoration and
		// the routine parameters exist.
		base.OnFinished();

		// オブジェクトの終了処理
		if ( decoparts != null && routineParam != null )
		{
			( ( CircusHouseWindow )decoparts ).Finish( routineParam.useFlag );
		}
	}

	// ========================================
	// CharacterStateオーバーライド
	// ========================================

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		// 初期位置に移動
		SetPosition( defaultPosition );

		// 角位置に戻し
		if ( decoparts != null )
		{
			// Scale, rotation and door are reset before the base moving routine runs, so the house
			// starts its move from a neutral pose.
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler( Vector3.zero );
			( ( CircusHouseWindow )decoparts ).ResetDoor();
		}

		// The base moving coroutine is handed to RunAsyncAndBlockedResume instead of being yielded
		// directly; this coroutine itself then yields one frame.
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );

		yield return null;
	}

	// ========================================
	// 専用ルーチン
	// ========================================

	/// <summary>
	/// サーカスハウス窓からの登場
	/// </summary>
	/// <returns></returns>
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		// param_ must be a CircusHouseWindow.RoutineParam and decoparts must be a
		// CircusHouseWindow; otherwise either cast throws InvalidCastException.
		routineParam = ( CircusHouseWindow.RoutineParam )param_;
		CircusHouseWindow decoHouse = ( CircusHouseWindow )decoparts;

		defaultPosition = GetPosition();

		// Every waypoint is the house's local position plus an offset from the param, so the path
		// follows the house wherever it stands. Example: a house at (2,0,0) with entryPoint
		// (-1,0,0) gives an entry position of (1,0,0).
		Vector3 entryPosition =
			decoparts.transform.localPosition + routineParam.entryPoint;

		Vector3 thresholdPosition =
			decoparts.transform.localPosition + routineParam.thresholdPoint;

		Vector3 stayPosition =
			decoparts.transform.localPosition + routineParam.stayPoint;

		Vector3 middlePosition =
			decoparts.transform.localPosition + routineParam.middlePoint;

		Vector3 sleepPosition =
			decoparts.transform.localPosition + routineParam.sleepPoint;

		// 入室直線
		GotoRunningLiner( entryPosition, false );
		yield return null;

		// 入り口に近づいたら待機
		PlayLoop( CharaAnime.Wait );
		SetLookDirection( thresholdPosition );
		yield return new WaitForSeconds( 0.5f );
		// After a half-second wait, the house animation is locked and polled each frame until
		// IsAnimating is false, so the door opens only once the house is still.
		decoHouse.RequestLockAnimation( true );
		while ( decoHouse.IsAnimating() ) { yield return null;}
		
		// ここから移動系１
		if( routineParam.actionType == CircusHouseWindow.ActionType.SIT ||
			routineParam.actionType == CircusHouseWindow.ActionType.WINDOWJUMP )
		{
			// 入り口に体を向ける
			SetLookDirection( thresholdPosition );
			// 扉を開く
			decoHouse.OpenDoor();
			
			// 入り口に移動する
			animeManager.PlayLoop( CharaAnime.Run, false ); // 移動開始
			{
				// The position is a time-based lerp with rate = now/limit. With a limit of 0.5 and
				// 0.1 s frames, the character is 20%, 40% and so on along the way. Vector3.Lerp
				// clamps rate above 1, so the last frame lands exactly on the target. A limit of
				// zero or less skips the move entirely.
				float now		= 0.0f;
				float limit		= routineParam.thresholdPointReachTime;
				float rate;
				while( now < limit )
				{
					now += Time.deltaTime;
					// 補間移動する
					rate		= now / limit;
					Vector3 position	= Vector3.Lerp( entryPosition, thresholdPosition, rate );
					SetPosition( position );

					yield return null;
				}
			}
			yield return null;

			// 途中地点に移動する
			animeManager.PlayLoop( CharaAnime.Run, false ); // 移動開始
			{
				float now		= 0.0f;
				// This leg and the next both use stayPointReachTime, so entering takes
				// thresholdPointReachTime plus twice stayPointReachTime.
				float limit		= routineParam.stayPointReachTime;
				float rate;
				while( now < limit )
				{
					now += Time.deltaTime;
					// 補間移動する
					rate = now / limit;
					Vector3 position = Vector3.Lerp( thresholdPosition, middlePosition, rate );
					SetPosition( position );

					yield return null;
				}
			}
			yield return null;

			// 扉を閉じる
			decoHouse.CloseDoor();
			decoHouse.RequestLockAnimation( false );

			// 待機地点に移動する
			animeManager.PlayLoop( CharaAnime.Run, false ); // 移動開始
			{
				float now		= 0.0f;
				float limit		= routineParam.stayPointReachTime;
				float rate;
				while( now < limit )
				{
					now += Time.deltaTime;
					// 補間移動する
					rate		= now / limit;
					Vector3 position	= Vector3.Lerp( middlePosition, stayPosition, rate );
					Vector3 now_pos = decoparts.transform.localPosition;
					// 係数：0.09
					position.z = now_pos.z + 0.09f;
					SetPosition( position );

					yield return null;
				}
			}
			yield return null;
		}
		else if( routineParam.actionType == CircusHouseWindow.ActionType.SLEEP ||
				 routineParam.actionType == CircusHouseWindow.ActionType.TOWERJUMP )
		{
			// 入り口に体を向ける
			SetLookDirection( thresholdPosition );
			
			// スリープと大砲の場合はテレポートで移動する
			GotoRunningLiner( thresholdPosition );
			yield return null;

			// 途中地点に体を向ける
			SetLookDirection(   middlePosition );
			GotoRunningLiner(   middlePosition );
			yield return null;

			// 待機地点に移動するとともに、移動直線で待機地点へ対象を向けます。
			SetLookDirection(   stayPosition );
			// The jump is started and only a single frame is yielded after it here.
			PlayJumpMotionAsync(
					 stayPosition,
					 DEFAULT_JUMP_SPEED,
					 DEFAULT_JUMP_HEIGHT,
					 onEndRequest : null
				);
			yield return null;
		}

		// playing stays true through the action and stay phases and is cleared before the exit
		// begins.
		playing = true;
		// ここから移動系２
		if( routineParam.actionType == CircusHouseWindow.ActionType.SIT )
		{
			// 座る
			animeManager.PlayLoop( CharaAnime.Sit, false );

			// The sit pose is offset from wherever the character stopped: 0.1 forward in z and 0.7
			// down. For example, (1, 0.5, 2) becomes (1, -0.2, 2.1).
			Vector3 sitDownPosition = character.transform.localPosition;
			sitDownPosition += Vector3.forward * 0.1f;
			sitDownPosition.y += -0.7f;
			SetPosition( sitDownPosition );
		}
		else if( routineParam.actionType == CircusHouseWindow.ActionType.SLEEP )
		{
			// 待機地点からスリープ地点までカメラ位置に向きを向く
			Character.DIRECTION sitDirection = 
				stayPosition.x < sleepPosition.x ?
				Character.DIRECTION.LEFT :
				Character.DIRECTION.RIGHT;

			// The character faces LEFT when the sleep point lies at a larger x than the stay
			// point, otherwise RIGHT; equal x values give RIGHT.
			character.Direction	= sitDirection;

			// 寝る
			animeManager.Play( CharaAnime.SleepBegin );

			// スリープへ移動開始
			{
				float now		= 0.0f;
				// The slide to the sleep point uses thresholdPointReachTime, and so does the
				// wake-up slide back during the exit.
				float limit		= routineParam.thresholdPointReachTime;
				float rate;
				while( now < limit )
				{
					now += Time.deltaTime;
					// 補間移動する
					rate = now / limit;
					Vector3 position = Vector3.Lerp(
									stayPosition,
									sleepPosition,
									rate );
					SetPosition( position );

					yield return null;
				}
			}
			animeManager.PlayLoop( CharaAnime.Sleeping, false );
			yield return null;
		}
		else if( routineParam.actionType == CircusHouseWindow.ActionType.WINDOWJUMP )
		{
			// 窓を開く
			decoHouse.OpenWindow();

			animeManager.PlayLoop( CharaAnime.Wait, false );
			yield return null;


			// 次の動作開始まで５〜１０秒程度
			float waitTime	= Random.Range( 5.0f, 10.0f );
			float nowTime	= 0.0f;
			float defTime	= 0.0f;
			// 1回目のビタ追尾防止
			float defMotionTime = animeManager.GetAnimeLength( CharaAnime.Glad );

			// 訪れた訪問者に気付いてはしゃぐアニメーションへ移行
			character.Direction = 
					objManager.HasTurned == false ?
					Character.DIRECTION.LEFT :
					Character.DIRECTION.RIGHT;

			animeManager.PlayLoop( CharaAnime.Glad, false );
			// ５～１０秒間、パーティクルが少し吹き出る
			while( nowTime < waitTime &&
					!RequestingAbort() )
			{
				// 開始時にパーティクル再生
				if( defTime == 0.0f )
				{
					decoHouse.PlayParticles();
				}
				defTime		+= Time.deltaTime;
				nowTime		+= Time.deltaTime;

				if( defMotionTime < defTime )
				{
					defTime = 0.0f;
				}
				yield return null;			
			}
			yield return null;
		}
		else if( routineParam.actionType == CircusHouseWindow.ActionType.TOWERJUMP )
		{
			animeManager.PlayLoop( CharaAnime.Wait, false );
			yield return null;


			// 次の動作開始まで５〜１０秒程度
			float waitTime	= Random.Range( 5.0f, 10.0f );
			float nowTime	= 0.0f;
			float defTime	= 0.0f;
			// 1回目のビタ追尾防止
			float defMotionTime = animeManager.GetAnimeLength( CharaAnime.Glad );

			// 訪れた訪問者に気付いてはしゃぐアニメーションへ移行
			character.Direction =
					objManager.HasTurned == false ?
					Character.DIRECTION.LEFT :
					Character.DIRECTION.RIGHT;

			animeManager.PlayLoop( CharaAnime.Glad, false );
			// ５～１０秒間、パーティクルが少し吹き出る
			while( nowTime < waitTime &&
					!RequestingAbort() )
			{
				// 開始時にパーティクル再生
				if( defTime == 0.0f )
				{
					// TOWERJUMP repeats the WINDOWJUMP loop, but places particles at the raw
					// stayPoint offset rather than at the computed stayPosition.
					decoHouse.SetPointParticles( routineParam.stayPoint );
				}
				defTime		+= Time.deltaTime;
				nowTime		+= Time.deltaTime;

				if( defMotionTime < defTime )
				{
					defTime = 0.0f;
				}
				yield return null;			
			}
			yield return null;
		}

		// Only SIT and SLEEP get the stay rounds; the two jump types go straight to the exit after
		// their celebration.
		if( routineParam.actionType != CircusHouseWindow.ActionType.WINDOWJUMP &&
			routineParam.actionType != CircusHouseWindow.ActionType.TOWERJUMP  )
		{
			// 一定時間立っている
			int stayCount = Random.Range(
					 decoHouse.MinStayCount,
					 decoHouse.MaxStayCount
				);

			for( ; 0 < stayCount && ! RequestingAbort(); stayCount-- )
			{
				// Each round hands _StayAnimation to RunAsyncAndBlockedResume and yields one
				// frame; an abort request ends the rounds early.
				RunAsyncAndBlockedResume( _StayAnimation( decoHouse.StayAnimTime ) );
			
				yield return null;
			}
		}
		decoHouse.RequestLockAnimation( true );

		// -　退場
		playing = false;

		// 外に戻る
		if( routineParam.actionType == CircusHouseWindow.ActionType.WINDOWJUMP ||
			routineParam.actionType == CircusHouseWindow.ActionType.TOWERJUMP )
		{
			// 窓から終了位置にジャンプする
			// 体を向ける
			SetLookDirection( entryPosition );

			// Both jump types leave with a single jump straight to entryPosition, using the
			// house's WindowJumpHeight instead of DEFAULT_JUMP_HEIGHT.
			PlayJumpMotionAsync(
					 entryPosition,
					 DEFAULT_JUMP_SPEED,
					 decoHouse.WindowJumpHeight,
					 onEndRequest : null
				);
			yield return null;
		}
		else if( routineParam.actionType == CircusHouseWindow.ActionType.SIT )
		{
			//　一度途中まで行って、その後走り出す。
			animeManager.PlayLoop( CharaAnime.Run, false ); // 移動開始
			{
				float now		= 0.0f;
				// The SIT exit retraces the entry in reverse. It goes from stay to middle with the
				// same house-relative z, waits half a second and opens the door, then goes middle
				// to threshold and threshold to entry, and finally closes the door and runs on to
				// entryPosition.
				float limit		= routineParam.stayPointReachTime;
				float rate;

				while( now < limit )
				{
					now += Time.deltaTime;
					// 補間移動する
					rate = now / limit;
					Vector3 position = Vector3.Lerp( stayPosition, middlePosition, rate );
					Vector3 now_pos = decoparts.transform.localPosition;
					// 係数:0.09
					position.z = now_pos.z + 0.09f;
					SetPosition( position );

					yield return null;
				}
			}
			yield return null;
			// 扉の前まで移動する
			PlayLoop( CharaAnime.Wait );
			yield return new WaitForSeconds( 0.5f );
			decoHouse.OpenDoor();

			// 扉を出るのに走る動作開始
			animeManager.PlayLoop( CharaAnime.Run, false );
			// 閾値位置を向く
			SetLookDirection( thresholdPosition );
			{
				float now		= 0.0f;
				float limit		= routineParam.thresholdPointReachTime;
				float rate;
				while( now < limit )
				{
					now += Time.deltaTime;
					// 補間移動する
					rate = now / limit;
					Vector3 position = Vector3.Lerp( middlePosition, thresholdPosition, rate );
					SetPosition( position );

					yield return null;
				}
			}
			yield return null;

			// 閾値座標に達したら、正規化されて、とことこ歩いていく。
			SetNormalizePosition();
			animeManager.PlayLoop( CharaAnime.Run, false ); // 移動開始
			// 走りの方向を向く
			SetLookDirection( entryPosition );

			{
				float now		= 0.0f;
				float limit		= routineParam.thresholdPointReachTime;
				float rate;
				while( now < limit )
				{
					now += Time.deltaTime;
					// 補間移動する
					rate = now / limit;
					Vector3 position = Vector3.Lerp( thresholdPosition, entryPosition, rate );
					SetPosition( position );

					yield return null;
				}
			}
			yield return null;

			// 扉を閉める
			decoHouse.CloseDoor();
			decoHouse.RequestLockAnimation( false );

			// 終了位置まで移動する
			GotoRunningLiner(
					entryPosition,
					false
				);
		}
		else if( routineParam.actionType == CircusHouseWindow.ActionType.SLEEP )
		{
			// 体を起こす
			animeManager.Play( CharaAnime.SleepEnd );
			// 起き上がり位置へ移動開始
			{
				float now = 0.0f;
				float limit =routineParam.thresholdPointReachTime;
				float rate;
				while( now < limit )
				{
					now += Time.deltaTime;
					// 補間移動する
					rate		= now / limit;
					Vector3 position = Vector3.Lerp( sleepPosition, stayPosition, rate );
					SetPosition( position );

					yield return null;
				}
			}

			SetPosition( stayPosition );
			yield return null;

			// 軽く見回す
			LookAround( Random.Range( 1.0f, 3.0f ), true, 1.0f );

			yield return null;

			// 体を閾値位置に向ける
			// 要注意：ヘッドポジションとして逆を利用(見回し用)
			SetLookDirection( entryPosition );

			// ジャンプで閾値位置からの終了位置へジャンプする
			PlayJumpMotionAsync(
					 thresholdPosition,
					 DEFAULT_JUMP_SPEED,
					 DEFAULT_JUMP_HEIGHT,
					 onEndRequest : null
				);
			yield return null;

			// 体を終了位置に向ける
			SetLookDirection( entryPosition );

			// 終了位置まで移動する
			GotoRunningLiner(
					entryPosition,
					false
				);
			yield return null;
		}

		// Every exit path ends here with _EndAnime. Afterwards, only WINDOWJUMP closes the window,
		// as it is the only type that opened it.
		RunAsyncAndBlockedResume( _EndAnime() );

		// 窓を閉じる
		if( routineParam.actionType == CircusHouseWindow.ActionType.WINDOWJUMP )
		{
			decoHouse.CloseWindow();
		}

		yield return null;
	}

	/// <summary>
	/// アニメーションの最後に再生する部分
	/// </summary>
	/// <returns></returns>
	private IEnumerator _EndAnime()
	{
		// Random.Range(0, 4) on ints returns 0 to 3 with equal chance; case 3 plays nothing extra.
		int EndMotionNo = Random.Range( 0, 4 );
		switch( EndMotionNo ) {
		case 0:	// びっくり
				PlayAnimeAsync( CharaAnime.Surprise, false );
				yield return null;
				break;
		case 1:	// 農作業
				PlayAnimeAsync( CharaAnime.FarmCare, false );
				yield return null;
				break;
		case 2:	// ゴロゴロ
				PlayAnimeAsync( CharaAnime.Tumble, false );
				yield return null;
				break;
		case 3:	// 寝返り
				break;
		}
		yield return null;
	}

	// 入り口周りでランダム待機
	/// <summary>
	/// 一定時間　待機する
	/// </summary>
	/// <param name="animTime">Animation time.</param>
	protected IEnumerator _StayAnimation( float animTime )
	{
		CircusHouseWindow decoHouse = ( CircusHouseWindow )decoparts;

		float now = 0.0f;
		float limit = animTime;

		// The house animation starts, animTime seconds are counted frame by frame, and then a
		// further random 0.1 to 0.5 seconds passes. An animTime of zero or less skips only the
		// counting.
		decoHouse.PlayAnimation();

		// 一定時間、物理的な制御を切り
		// コルーチンを使った簡易再生を行う
		while( now < limit )
		{
			now += Time.deltaTime;


			yield return null;
		}

		// 待機
		yield return new WaitForSeconds( Random.Range( 0.1f, 0.5f ) );
	}

	/// <summary>
	/// 訪問者を手前に描画するか奥に描画するかを順序を変更するメソッド
	/// </summary>
	private void UpdateCharacterDivision( bool IsEnteringRoom )
	{
		// On entering, the character gets its back image and is set left when HasTurned is true,
		// right otherwise. On leaving, it gets its front image and the opposite side.
		if( IsEnteringRoom )
		{	// 入室
			// 裏の絵に変更
			character.SetBack();

			// 左右判定
			if( objManager.HasTurned )
			{	
				character.SetLeft();
			}
			else
			{
				character.SetRight();
			}
		}
		else
		{	// 退室
			character.SetFront();

			if( objManager.HasTurned )
			{	
				character.SetRight();
			}
			else
			{
				character.SetLeft();
			}
		}
	}
}
