/*
 * Runs one cat through a two-cat circus act on a CircusStage. DecopartsRoutine loops, and on each
 * pass it runs the step coroutine chosen by m_NowState. Each step writes the next state, until
 * ABORT ends the loop and the cat runs to the exit point. The usual order is WAIT_PARTNER, then
 * the landing and three climbing routes, a short wait at the top, ACTION_1 or ACTION_2 by action
 * type, and FINISH. The performer and its partner each run this state and coordinate by polling
 * each other's act1_wait, act1_act and act2_wait flags through _GetPartner. OnFinished and
 * OnDecopartsMoving give the stage back through Release and restore what the act hid or changed.
 */
using System.Collections.Generic;

using UnityEngine;

public class CharacterState_Decoparts_CircusStage
	: CharacterState_DecopartsBase {

	/// <summary>
	/// Name of an active accessory whose object name contains HEAD, captured at the start of
	/// DecopartsRoutine; if several match, the last one in the list wins, and while it is empty
	/// CharacterSpriteEnable leaves the head alone.
	/// </summary>
	string m_CharacterWearHead = string.Empty;

	public CharacterState_Decoparts_CircusStage(
			Character chara, CharacterAnimeManager anime,
			object param, bool resume )
		: base( chara, anime, CharacterState.Decoparts_CircusStage )
	{
	}

	/// <summary>
	/// The guard matters because m_Decoparts and m_RoutineParam stay null until DecopartsRoutine
	/// has run; catIndex is the slot taken from getCatIndex there and is freed here.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();

		// シャドウを表示
		RestoreShadow();

		// 角度を戻す
		SetRotate( 0f );

		if( m_Decoparts != null && m_RoutineParam != null ) {
			m_Decoparts.Release( this, m_RoutineParam );
			m_Decoparts.Finish( m_RoutineParam );
			m_Decoparts.SetNotUsingIndex( catIndex );
			m_Decoparts.ResetParams();
			m_Decoparts.StopStageBGM();
		}
	}

	/// <summary>
	/// Undoes the act's visual changes (shadow, rotation, hidden sprite and accessories) and
	/// releases the stage before the base handling runs; unlike OnFinished it resets the stage's
	/// using-index instead of freeing catIndex, and it leaves the BGM playing.
	/// </summary>
	protected override System.Collections.IEnumerator OnDecopartsMoving()
	{
		// シャドウを表示
		RestoreShadow();

		playing = false;

		// 角度を戻す
		SetRotate( 0f );

		if( m_Decoparts != null && m_RoutineParam != null ) {
			m_Decoparts.Release( this, m_RoutineParam );
			m_Decoparts.SetResetIsUsingIndex();
		}

		CharacterSpriteEnable( true );

		animeManager.SetActiveShadow( true );

		return base.OnDecopartsMoving();
	}

	/// <summary>
	/// Current step of the DecopartsRoutine state machine; every step coroutine writes the next
	/// value here before it ends.
	/// </summary>
	CircusStage.MoveState m_NowState;

	/// <summary>
	/// Both are set at the start of DecopartsRoutine and are null before that.
	/// </summary>
	CircusStage.RoutineParam m_RoutineParam;
	CircusStage m_Decoparts;

	public bool m_Exit;
	public bool m_GoReversePath;
	public bool m_ReverseSuccess;
	/// <summary>
	/// Fixed from the routine parameter before the partner wait; the partner reads it through
	/// _GetPartnerActionType.
	/// </summary>
	public CircusStage.ActionType m_ActionType;
	/// <summary>
	/// Names of active accessories whose name contains BODY; they are hidden and shown together
	/// with the sprite.
	/// </summary>
	private List<string>	m_WearBodyList;
	private exSprite		m_CharacterSprite;
	private List<exSprite>	m_CharacterOptionSprites;

	/// <summary>
	/// Slot number handed out by the stage; it is also copied into m_RoutineParam.index, which
	/// spaces the cats apart in _Finish.
	/// </summary>
	int catIndex;

	/// <summary>
	/// Callers treat null as no partner and query again each frame instead of keeping the result,
	/// so a partner that goes away ends any wait loop.
	/// </summary>
	CharacterState_Decoparts_CircusStage _GetPartner()
	{
		return m_Decoparts.GetPartner( m_RoutineParam );
	}

	/// <summary>
	/// Falls back to INTO_BOX when there is no partner, so _Wait still has a type to copy.
	/// </summary>
	CircusStage.ActionType _GetPartnerActionType()
	{
		var partner = _GetPartner();

		if( partner == null ) {
			return CircusStage.ActionType.INTO_BOX;
		}

		return partner.m_ActionType;
	}

	protected override System.Collections.IEnumerator DecopartsRoutine(
		object param_,
		bool resumed )
	{
		// The casts throw if the stage or the parameter is of another type.
		m_Decoparts = ( CircusStage )decoparts;
		m_RoutineParam = ( CircusStage.RoutineParam )param_;
		m_NowState = CircusStage.MoveState.WAIT_PARTNER;

		// Takes a slot from the stage and records it in the parameter; OnFinished frees it again.
		catIndex = m_Decoparts.getCatIndex();
		m_RoutineParam.index = catIndex;

		// The sprite lookup is kept across runs, but the accessory lists below are rebuilt each
		// time from what is active now, so only accessories shown at the start get hidden and
		// restored later.
		if( m_CharacterSprite == null )
		{		// 動的に生成されているキャラのスプライトを見る
			m_CharacterSprite	= character.GetComponent<exSprite>();
		}
		m_CharacterOptionSprites = new List<exSprite>();
		// 右手や左手に装着しているアクセサリを非表示にしたいのでそのアクセサリを探す
		m_WearBodyList = new List<string>();
		// Accessories are collected only when the manager allows unsetting, and
		// CharacterSpriteEnable checks the same condition before touching them.
		if( character.m_AccessoryManager.CanUnset() ){
			foreach( Accessory info in character.m_AccessoryManager.GetAccessoryList() )
			{
				if( info.gameObject.activeSelf && info.gameObject.name.IndexOf( "HEAD" ) != -1 )
				{
					m_CharacterWearHead = info.gameObject.name.ToString();
				}
				if( info.gameObject.activeSelf && info.gameObject.name.IndexOf( "BODY" ) != -1 )
				{
					m_WearBodyList.Add( info.gameObject.name.ToString() );
				}
			}
		}

		// 踊りを決める
		m_ActionType = m_RoutineParam.type;

		// Each pass hands the current step to RunAsyncAndBlockedResume and then checks whether
		// that step set ABORT; only ABORT leaves the loop.
		while( true ) {
			switch( m_NowState ) {
			case CircusStage.MoveState.GO_LANDING_POINT:
				RunAsyncAndBlockedResume( _GoLandingPoint() );
				yield return null;
				break;

			case CircusStage.MoveState.WAIT_LANDING_POINT:
				RunAsyncAndBlockedResume( _WaitLandingPoint() );
				yield return null;
				break;

			case CircusStage.MoveState.GO_TOP_POINT_3:
				RunAsyncAndBlockedResume( _GoTopPoint3() );
				yield return null;
				break;

			case CircusStage.MoveState.WAIT_TOP_POINT_3:
				RunAsyncAndBlockedResume( _WaitTopPoint3() );
				yield return null;
				break;

			case CircusStage.MoveState.GO_TOP_POINT_2:
				RunAsyncAndBlockedResume( _GoTopPoint2() );
				yield return null;
				break;

			case CircusStage.MoveState.WAIT_TOP_POINT_2:
				RunAsyncAndBlockedResume( _WaitTopPoint2() );
				yield return null;
				break;

			case CircusStage.MoveState.GO_TOP_POINT_1:
				RunAsyncAndBlockedResume( _GoTopPoint1() );
				yield return null;
				break;

			case CircusStage.MoveState.WAIT_TOP_POINT_1:
				RunAsyncAndBlockedResume( _WaitTopPoint1() );
				yield return null;
				break;

			case CircusStage.MoveState.ACTION_1:
				RunAsyncAndBlockedResume( _Action1() );
				yield return null;
				break;

			case CircusStage.MoveState.ACTION_2:
				RunAsyncAndBlockedResume( _Action2() );
				yield return null;
				break;

			case CircusStage.MoveState.FINISH:
				RunAsyncAndBlockedResume( _Finish() );
				yield return null;
				break;

			case CircusStage.MoveState.WAIT_PARTNER:
				RunAsyncAndBlockedResume( _Wait() );
				yield return null;
				break;

			default:
				Debug.Log( "@@@ In default." );
				yield return null;
				break;
			}

			if( m_NowState == CircusStage.MoveState.ABORT ) {
				break;
			}
		}

		// 終わったら戻る
		GotoRunningLinerNoNormalize(
			m_RoutineParam.exitPoint,
			false,
			speed:1f );
		yield return null;
	}

	/// <summary>
	/// INTO_BOX act. The performer opens the box and poses, while the partner walks in, hides and
	/// with even odds stays inside (success), otherwise crouches out and jumps up along jumpPath.
	/// Handshake: the performer sets act1_wait after opening the box, the partner sets act1_wait
	/// once inside, the performer sets act1_act when posing and copies success, and the partner
	/// waits for that before reopening the box.
	/// </summary>
	System.Collections.IEnumerator _Action1()
	{
		if( m_RoutineParam.performer ) {
			m_Decoparts.SetLight( true );
			m_Decoparts.PlayStageBGM( 0 );

			character.Direction = m_Decoparts.IsTurned()
									? Character.DIRECTION.RIGHT
									: Character.DIRECTION.LEFT;

			// z位置をあげる
			SetPosition( GetPosition() + new Vector3( 0f, 0f, 0.2f ) );

			PlayAnimeAsync( CharaAnime.GladMute2 );
			yield return null;

			m_Decoparts.OpenBox();

			// The partner waits for this flag before walking to the box.
			act1_wait = true;
			animeManager.PlayLoop( CharaAnime.Wait );

			// 相方が来なかったら中断
			if( _GetPartner() == null ) {
				m_NowState = CircusStage.MoveState.ABORT;
				yield break;
			}

			// 相方が来るまで待つ
			while( _GetPartner() != null && _GetPartner().act1_wait == false ) {
				yield return null;
			}

			// 近寄る地点をまわる
			foreach( var route in m_RoutineParam.actionPoints1 ) {
				// Each leg starts from the current position. The facing is the travel direction
				// flipped by route.isRight, since ^ binds looser than >: going from x 2 to x 1
				// gives true when isRight is false and false when it is true. The move time is
				// distance over route.speed, e.g. 3 units at speed 1.5 gives 2.
				Vector3 startPoint = GetPosition();
				Vector3 endPoint = route.p;

				// LEFT・RIGHTで切り替え
				character.SetLeftOrRight(
					startPoint.x > endPoint.x ^ route.isRight );
				// FRONT・BACKで切り替え
				character.SetFrontOrBack( route.isFront );

				float distance = ( startPoint - endPoint ).magnitude;
				PlayAnimeAndMoveAsync(
					route.anime,
					endPoint,
					( distance / route.speed ) );
				yield return null;
			}

			animeManager.PlayLoop( CharaAnime.Turn );
			yield return null;

			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.DRUMROLL );

			// ドラムロールを待つ
			WaitForSecondWithRequestingAbort( 5f );
			yield return null;

			// ポーズを待つ
			PlayAnimeAndWaitTime( CharaAnime.SigPoseReserve );
			yield return null;
			animeManager.PlayLoop( CharaAnime.SigPose );

			// Tells the partner the pose has begun; the partner waits on this before reopening the
			// box.
			act1_act = true;
			// Copies the partner's random box result so both characters react the same in _Finish.
			// If the partner has left, the current value is kept.
			if( _GetPartner() != null ) { success = _GetPartner().success; }

			// 終わるのを待つ
			WaitForSecondWithRequestingAbort( 2f );
			yield return null;
			PlayAnimeAndWaitTime( CharaAnime.SigPoseReserve );
			yield return null;
			animeManager.PlayLoop( CharaAnime.Wait );

			// The partner sets its act1_act only at the end of its own branch, so this holds the
			// performer until the partner's reaction is done.
			while( _GetPartner() != null && _GetPartner().act1_act == false ) {
				yield return null;
			}
		}
		else {
			character.Direction = m_Decoparts.IsTurned()
									? Character.DIRECTION.RIGHT
									: Character.DIRECTION.LEFT;

			animeManager.PlayLoop( CharaAnime.Wait );

			// 相方が来なかったら中断
			if( _GetPartner() == null ) {
				m_NowState = CircusStage.MoveState.ABORT;
				yield break;
			}

			// 相方が来るまで待つ
			while( _GetPartner() != null && _GetPartner().act1_wait == false ) {
				yield return null;
			}

			// 箱まで行く
			foreach( var route in m_RoutineParam.actionPoints1 ) {
				Vector3 startPoint = GetPosition();
				Vector3 endPoint = route.p;

				// LEFT・RIGHTで切り替え
				character.SetLeftOrRight(
					startPoint.x > endPoint.x ^ route.isRight );
				// FRONT・BACKで切り替え
				character.SetFrontOrBack( route.isFront );

				// A Wait point is where the cat enters the box and is hidden; act1_wait is set in
				// the same frame as success is drawn, so the performer never reads an undecided
				// value.
				if( route.anime == CharaAnime.Wait ) {
					CharacterSpriteEnable( false );
					yield return null;
					animeManager.PlayLoop( CharaAnime.Wait );
					yield return null;

					act1_wait = true;

					// 自分が来たらフタを閉じる
					m_Decoparts.CloseBox();

					// 箱にはいれるかランダム
					success = ( Random.value > 0.5f );

					// はいれないなら途中でしゃがんで終了、次に行く
					if( success == false ) {
						break;
					}
				}
				else if( route.anime == CharaAnime.Jump2 ) {
					// Jump legs use the default jump speed and height instead of route.speed.
					PlayJumpMotionAsync(
						endPoint,
						DEFAULT_JUMP_SPEED,
						DEFAULT_JUMP_HEIGHT );
					yield return null;
				}
				else {
					float distance = ( startPoint - endPoint ).magnitude;
					PlayLoopAnimeAndMoveAsync(
						route.anime,
						endPoint,
						( distance / route.speed ) );
					yield return null;
				}
			}

			// Set again so the handshake also completes when the route has no Wait point.
			act1_wait = true;

			// 入れるかどうか
			if( success ) {
				CharacterSpriteEnable( true );
				yield return null;

				animeManager.PlayLoop( CharaAnime.Wait );

				// 相手が行動始めるのを待つ
				while( _GetPartner() != null && _GetPartner().act1_act == false ) {
					yield return null;
				}

				// 蓋を開けつ
				m_Decoparts.OpenBox();

				// キャラがかえるのを待つ
				yield return new WaitForSeconds( 2f );

				// ドアが開く
				m_Decoparts.OpenDoor();

				// 時余をのぼる
				GotoRunningLinerNoNormalize(
					m_RoutineParam.goTop1Points.ToArray(),
					false,
					speed:1f );

				yield return null;
			}
			else {
				animeManager.PlayLoop( CharaAnime.Wait );

				// 相手が行動始めるのを待つ
				while( _GetPartner() != null && _GetPartner().act1_act == false ) {
					yield return null;
				}

				// フタを開ける
				m_Decoparts.OpenBox();

				CharacterSpriteEnable( true );
				yield return null;

				// 周囲を見て戸惑う
				LookAround( 3f );
				yield return null;

				// ジャンプでキャラクターがカブの上に乗る演出
				// JumpPath を解析する
				for( int jumpPointIndex = 0; jumpPointIndex < m_RoutineParam.jumpPath.Count; jumpPointIndex += 1 ) {
					// Each jump leg runs at the stage's speed rather than a per-route speed, e.g.
					// a 2-unit leg at speed 4 takes 0.5.
					float distance = ( GetPosition() - m_RoutineParam.jumpPath[jumpPointIndex] ).magnitude;

					PlayLoopAnimeAndMoveAsync(
						CharaAnime.FastTurn,
						m_RoutineParam.jumpPath[jumpPointIndex],
						( distance / m_Decoparts.speed ) );
					yield return null;
				}

				// カブの上に乗った後はカブの向きとキャラクターの向きを合わせる
				character.Direction = m_Decoparts.IsTurned()
									? Character.DIRECTION.RIGHT
									: Character.DIRECTION.LEFT;

				// 見て驚くモーション
				PlayAnimeAndWaitTime( CharaAnime.SigPoseReserve );
				yield return null;
				animeManager.PlayLoop( CharaAnime.SigPose );

				// ポーズを少し待つ
				WaitForSecondWithRequestingAbort( 2f );
				yield return null;
				PlayAnimeAndWaitTime( CharaAnime.SigPoseReserve );
				yield return null;

				// 見つつ移動
				farmCare = true;
			}

			// Set after the whole reaction; farmCare, set just above on the failed path, lets
			// _Finish play a happy reaction as if the cat had got in.
			act1_act = true;
		}

		// Both roles reach this, so the lid ends closed whichever way the box act went.
		m_Decoparts.CloseBox();

		m_NowState = CircusStage.MoveState.FINISH;

		yield return null;
	}

	bool act1_wait = false;
	bool act1_act = false;
	bool success = false;
	bool farmCare = false;

	/// <summary>
	/// EMIT_PARTICLE act in two rounds. The partner does its first particle round alone and sets
	/// act2_wait. The performer waits for that, does its own round and sets act2_wait. The partner
	/// is waiting on that flag, so its second round then runs alongside the performer's second
	/// round. Neither branch can fail, so success is set for both at the end.
	/// </summary>
	System.Collections.IEnumerator _Action2()
	{
		if( m_RoutineParam.performer ) {
			m_Decoparts.SetLight( true );
			m_Decoparts.PlayStageBGM( 1 );

			character.Direction = m_Decoparts.IsTurned()
									? Character.DIRECTION.RIGHT
									: Character.DIRECTION.LEFT;

			animeManager.PlayLoop( CharaAnime.Wait );

			// 相方が行動するまで待つ
			while( _GetPartner() != null && _GetPartner().act2_wait == false ) {
				yield return null;
			}

			PlayAnimeAsync( CharaAnime.Dance, 2 );
			yield return null;

			// 一段目のパーティクル入る前のモーション
			animeManager.PlayLoop( CharaAnime.Turn );
			yield return null;

			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.DRUMROLL );

			// ドラムロールを待つ
			WaitForSecondWithRequestingAbort( 5f );
			yield return null;

			// ポーズを待つ
			PlayAnimeAndWaitTime( CharaAnime.SigPoseReserve );
			yield return null;
			animeManager.PlayLoop( CharaAnime.SigPose );

			// パーティクル放出
			m_Decoparts.CreateParticle( true );

			// 終わるのを待つ
			WaitForSecondWithRequestingAbort( 2f );
			yield return null;
			PlayAnimeAndWaitTime( CharaAnime.SigPoseReserve );
			yield return null;

			act2_wait = true;

			// 踊りながら相方が踊り終わるの待つ
			animeManager.PlayLoop( CharaAnime.Dance );

			// ドラムロールを待つ
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.DRUMROLL );
			WaitForSecondWithRequestingAbort( 5f );
			yield return null;

			// ターンしつつ相方の演出をみる
			PlayAnimeAsync( CharaAnime.FastTurn );
			yield return null;

			// ポーズを待つ
			PlayAnimeAndWaitTime( CharaAnime.SigPoseReserve );
			yield return null;
			animeManager.PlayLoop( CharaAnime.SigPose );

			// パーティクル放出
			m_Decoparts.CreateParticle( true );

			// 終わるのを待つ
			WaitForSecondWithRequestingAbort( 2f );
			yield return null;
			PlayAnimeAndWaitTime( CharaAnime.SigPoseReserve );
			yield return null;
		}
		else {
			// 相方が来なかったら中断
			if( _GetPartner() == null ) {
				m_NowState = CircusStage.MoveState.ABORT;
				yield break;
			}

			character.Direction =
				m_Decoparts.IsTurned()
					? Character.DIRECTION.RIGHT
					: Character.DIRECTION.LEFT;

			animeManager.PlayLoop( CharaAnime.Wait );

			WaitForSecondWithRequestingAbort( 1.5f );
			yield return null;
			PlayAnimeAsync( CharaAnime.Dance, 2 );
			yield return null;

			// 一段目のパーティクル入る前のモーション
			animeManager.PlayLoop( CharaAnime.Turn );
			yield return null;

			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.DRUMROLL );

			// ドラムロールを待つ
			WaitForSecondWithRequestingAbort( 5f );
			yield return null;

			// ポーズを待つ
			PlayAnimeAndWaitTime( CharaAnime.SigPoseReserve );
			yield return null;
			animeManager.PlayLoop( CharaAnime.SigPose );

			// パーティクル放出
			m_Decoparts.CreateParticle( true );

			// 終わるのを待つ
			WaitForSecondWithRequestingAbort( 2f );
			yield return null;
			PlayAnimeAndWaitTime( CharaAnime.SigPoseReserve );
			yield return null;

			act2_wait = true;

			// 相方が行動するまで待つ
			animeManager.PlayLoop( CharaAnime.Wait );
			while( _GetPartner() != null && _GetPartner().act2_wait == false ) {
				yield return null;
			}

			// おどり始める
			animeManager.PlayLoop( CharaAnime.Dance );

			// ドラムロールを待つ
			WaitForSecondWithRequestingAbort( 5f );
			yield return null;

			// ターンしつつ相方の演出をみる
			PlayAnimeAsync( CharaAnime.FastTurn );
			yield return null;

			// ポーズを待つ
			PlayAnimeAndWaitTime( CharaAnime.SigPoseReserve );
			yield return null;
			animeManager.PlayLoop( CharaAnime.SigPose );

			// パーティクル放出
			m_Decoparts.CreateParticle( true );

			// 終わるのを待つ
			WaitForSecondWithRequestingAbort( 2f );
			yield return null;
			PlayAnimeAndWaitTime( CharaAnime.SigPoseReserve );
			yield return null;
		}

		// どっちももう成功
		success = true;

		// success, set just above, makes _Finish pick a happy reaction for this act.
		m_NowState = CircusStage.MoveState.FINISH;

		yield return null;
	}

	bool act2_wait = false;
	bool act2_act = false;

	bool first = false;

	/// <summary>
	/// Registers with the stage through Assign, then idles until a partner appears, an abort is
	/// requested or maxWaitTime runs out. actionTimer starts at 0, so the first frame already turns
	/// the cat and, when GetGotoDecopartsChara returns 0, calls another free cat over; after that
	/// this repeats every waitActionInterval.
	/// </summary>
	System.Collections.IEnumerator _Wait()
	{
		animeManager.PlayLoop( CharaAnime.Wait );

		float actionTimer = 0f;
		float limit = m_Decoparts.maxWaitTime;
		m_Decoparts.Assign( this, m_RoutineParam );

		// 相方がくるまで待つ
		while(
			( _GetPartner() == null )
			&&
			( ! RequestingAbort() && ( limit > 0f ) ) ) {
			// limit counts down by frame time; in the branch where a cat is already heading over,
			// actionTimer has only just dropped below zero, so adding half of it takes a little
			// extra off, e.g. a timer of -0.02 removes another 0.01.
			float dt = Time.deltaTime;
			actionTimer -= dt;
			limit -= dt;

			// たまに向きを変える
			if( actionTimer < 0f ) {
				// 他の猫が気がついたら
				if( decoparts.GetGotoDecopartsChara() == 0 ) {
					CatController.GotoFreeCatToDecoparts( objManager, false, 1 );
				}
				else {
					// 17/05/31 LC-461 対応処理 GotoDecoparts が終わった直後に GotoDecopart なキャラが居ない場合に、決まった時間には呼ばれないので、場所から動けなくなる問題の修正
					// こっちは見てないよ用
					limit += actionTimer * 0.5f;
				}

				Character.DIRECTION beforeDirection = character.Direction;

				// ランダムに向きを変える
				character.SetLeftOrRight(
					( UnityEngine.Random.Range( 0, 2 ) == 0 ) );
				character.SetFrontOrBack(
					( UnityEngine.Random.Range( 0, 2 ) == 0 ) );

				//次に行動してしばらくは向きをランダムに変えない
				actionTimer = m_Decoparts.waitActionInterval;

				// Redraws only when the random pick actually changed the facing.
				if( character.Direction != beforeDirection ) {
					animeManager.UpdateImage();
				}
			}
			yield return null;
		}

		// The non-performer adopts the partner's action type (INTO_BOX if the wait ended without
		// one) and calls the audience; the performer keeps its own type.
		if( m_RoutineParam.performer == false ) {
			m_RoutineParam.type = _GetPartnerActionType();
			first = true;

			// 客を呼び出す
			m_Decoparts.SummonAudience( character );
		}

		// 一呼吸置いてからポーズ開始
		WaitForSecondWithRequestingAbort( 3f );
		yield return null;

		// 相方がキャンセルで来なかったら切ない顔
		if( _GetPartner() == null ) {
			PlayAnimeAsync( CharaAnime.Heartbroken, 3 );
			yield return null;

			m_NowState = CircusStage.MoveState.ABORT;
			yield return null;
		}
		// 来たら行動する
		else {
			m_NowState = CircusStage.MoveState.GO_LANDING_POINT;
			yield return null;
		}
	}

	/// <summary>
	/// _GoLandingPoint, _GoTopPoint3, _GoTopPoint2 and _GoTopPoint1 each run one route from the
	/// parameter and pass on to the next, ending at WAIT_TOP_POINT_1.
	/// </summary>
	System.Collections.IEnumerator _GoLandingPoint()
	{
		GotoRunningLinerNoNormalize(
			m_RoutineParam.goLandingPoints.ToArray(),
			false,
			speed:1f );
		yield return null;

		m_NowState = CircusStage.MoveState.GO_TOP_POINT_3;

		yield return null;
	}

	/// <summary>
	/// Like _WaitTopPoint3 and _WaitTopPoint2, it only moves the state on, without moving the cat.
	/// </summary>
	System.Collections.IEnumerator _WaitLandingPoint()
	{
		m_NowState = CircusStage.MoveState.GO_TOP_POINT_3;
		yield return null;
	}

	System.Collections.IEnumerator _GoTopPoint3()
	{
		GotoRunningLinerNoNormalize(
			m_RoutineParam.goTop3Points.ToArray(),
			false,
			speed:1f );
		yield return null;

		m_NowState = CircusStage.MoveState.GO_TOP_POINT_2;

		yield return null;
	}

	System.Collections.IEnumerator _WaitTopPoint3()
	{
		m_NowState = CircusStage.MoveState.GO_TOP_POINT_2;
		yield return null;
	}

	System.Collections.IEnumerator _GoTopPoint2()
	{
		GotoRunningLinerNoNormalize(
			m_RoutineParam.goTop2Points.ToArray(),
			false,
			speed:1f );
		yield return null;

		m_NowState = CircusStage.MoveState.GO_TOP_POINT_1;

		yield return null;
	}

	System.Collections.IEnumerator _WaitTopPoint2()
	{
		m_NowState = CircusStage.MoveState.GO_TOP_POINT_1;
		yield return null;
	}

	System.Collections.IEnumerator _GoTopPoint1()
	{
		GotoRunningLinerNoNormalize(
			m_RoutineParam.goTop1Points.ToArray(),
			false,
			speed:1f );

		yield return null;

		m_NowState = CircusStage.MoveState.WAIT_TOP_POINT_1;

		yield return null;
	}

	/// <summary>
	/// Idles until at least 0.1 s of frame time has passed, then picks the action state from
	/// m_RoutineParam.type, which _Wait may have replaced with the partner's type.
	/// </summary>
	System.Collections.IEnumerator _WaitTopPoint1()
	{
		animeManager.PlayLoop( CharaAnime.Wait );

		float waitTime = 0f;
		float direction = 0f;

		while( waitTime < 0.1f ) {
			waitTime += Time.deltaTime;
			direction += Time.deltaTime;
			if( 1f < direction ) {
				Character.DIRECTION beforeDirection = character.Direction;
				direction = 0f;
				// ランダムに向きを変える
				character.SetLeftOrRight(
					( UnityEngine.Random.Range( 0, 2 ) == 0 ) );
				character.SetFrontOrBack(
					( UnityEngine.Random.Range( 0, 2 ) == 0 ) );
				if( character.Direction != beforeDirection ) {
					animeManager.UpdateImage();
				}
			}

			yield return null;
		}

		switch( m_RoutineParam.type ) {
		case CircusStage.ActionType.INTO_BOX:
			m_NowState = CircusStage.MoveState.ACTION_1;
			break;

		case CircusStage.ActionType.EMIT_PARTICLE:
			m_NowState = CircusStage.MoveState.ACTION_2;
			break;

		case CircusStage.ActionType.MAGIC_DANCE:
			m_NowState = CircusStage.MoveState.ACTION_3;
			break;
		}

		yield return null;
	}

	/// <summary>
	/// Shifts each cat by its slot index, e.g. index 2 moves by (0.4, -0.4, -0.03) and index 0 not
	/// at all. A missing partner or a failed box ends in an angry or heartbroken reaction and sends
	/// the audience away; success or farmCare picks Glad or FarmCare with even odds. The
	/// missing-partner path stops there, skipping the door and the return routes.
	/// </summary>
	System.Collections.IEnumerator _Finish()
	{
		Vector3	t_current_pos	= GetPosition();

		Vector3	t_chara_offset	= new Vector3( 0.2f, -0.2f, -0.015f ) * m_RoutineParam.index;

		SetPosition( t_current_pos + t_chara_offset );

		yield return null;

		// 相方がキャンセルで来なかったら切ない顔で帰る
		if( _GetPartner() == null ) {
			PlayAngryOrHeartBrokenAnimeAsync();
			yield return null;

			m_Decoparts.LeaveAudience();
			yield return null;

			m_NowState = CircusStage.MoveState.ABORT;
			yield break;
		}

		// 入れた・もう支度済みだったら余貴
		if( success || farmCare ) {
			switch( UnityEngine.Random.Range( 0, 2 ) ) {
			case 0:
				PlayAnimeAsync( CharaAnime.Glad, 3 );
				yield return null;
				break;

			case 1:
				PlayAnimeAsync( CharaAnime.FarmCare );
				yield return null;
				break;
			}
		}
		// 入れなかったらすごく不機嫌な顔
		else {
			PlayAngryOrHeartBrokenAnimeAsync();
			yield return null;

			m_Decoparts.LeaveAudience();
			yield return null;
		}

		// ドアを閉める
		m_Decoparts.CloseDoor();

		RunAsyncAndBlockedResume( _GoExitPoints() );

		yield return null;

		m_NowState = CircusStage.MoveState.ABORT;

		yield return null;
	}

	/// <summary>
	/// Walks the climb routes backwards: Reverse reorders each list of the parameter in place, so
	/// the lists stay reversed afterwards. Only EMIT_PARTICLE descends goTop1Points and
	/// goTop2Points first; other types start from goTop3Points.
	/// </summary>
	System.Collections.IEnumerator _GoExitPoints()
	{
		if( m_RoutineParam.type == CircusStage.ActionType.EMIT_PARTICLE ) {
			// キャラクターがカブの上から降りる
			m_RoutineParam.goTop1Points.Reverse();
			GotoRunningLinerNoNormalize(
				m_RoutineParam.goTop1Points.ToArray(),
				false,
				speed:1f );
			yield return null;

			m_RoutineParam.goTop2Points.Reverse();
			GotoRunningLinerNoNormalize(
				m_RoutineParam.goTop2Points.ToArray(),
				false,
				speed:1f );
			yield return null;
		}

		m_RoutineParam.goTop3Points.Reverse();
		GotoRunningLinerNoNormalize(
			m_RoutineParam.goTop3Points.ToArray(),
			false,
			speed:1f );
		yield return null;

		m_RoutineParam.goLandingPoints.Reverse();
		GotoRunningLinerNoNormalize(
			m_RoutineParam.goLandingPoints.ToArray(),
			false,
			speed:1f );
		yield return null;
	}

	// 特定のパーツ以外を非表示にする
	private void CharacterSpriteEnable( bool enable )
	{
		// 顔に装着しているアクセサリを非表示にする
		if( character.m_AccessoryManager.CanUnset() && string.IsNullOrEmpty( m_CharacterWearHead ) == false )
		{
			// Each accessory is found by name under the character's transform on every call and
			// skipped when absent.
			if( character.transform.FindChild( m_CharacterWearHead ) != null )
			{
				character.transform.FindChild( m_CharacterWearHead ).gameObject.SetActive( enable );
			}
		}

		// 右手・左手・頭頂部に装着しているアクセサリを非表示にする
		if( character.m_AccessoryManager.CanUnset() && m_WearBodyList.Count != 0 )
		{
			string t_path_name;
			foreach( var t_wear_info in m_WearBodyList )
			{
				t_path_name = t_wear_info;
				if( character.transform.FindChild( t_path_name ) != null )
				{
					character.transform.FindChild( t_path_name ).gameObject.SetActive( enable );
				}
			}
		}
		// 表情を消すため
		m_CharacterSprite.enabled	= enable;

		// カブなどのブロックの上に動的に生成する制御
		// 現在は表情を描画しないので使っていません
		foreach( var t_sprite in m_CharacterOptionSprites )
		{
			t_sprite.enabled = enable;
		}

	}
}
