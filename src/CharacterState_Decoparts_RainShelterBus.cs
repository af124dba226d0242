/*
 * Drives a character through a rain-shelter scene at a bus prop. DecopartsRoutine casts and stores
 * the prop and its parameters, starts the rain effect, then hands control to _SitMode or _StayMode
 * according to the action type. The stored fields let OnFinished and OnDecopartsMoving release or
 * reset the prop later. In sit mode the character stops outside and either stands or sits before
 * walking back. In stay mode it runs in through the door, sits for a random time with lights,
 * smoke and window on, then leaves and may play a random exit animation.
 */
using UnityEngine;
using System.Collections;

/// 雨宿りのマーク状態
public class CharacterState_Decoparts_RainShelterBus : CharacterState_DecopartsBase
{
	/// <summary>
	/// Set in DecopartsRoutine and null until it runs, which is why OnFinished checks both this and
	/// m_Param before calling Finish.
	/// </summary>
	RainShelterBus m_Decoparts = null;
	RainShelterBus.RoutineParam m_Param = null;
	/// <summary>
	/// Copy of m_Param.entryPoint, so OnDecopartsMoving can put the character back there and
	/// _StayMode can run back to it.
	/// </summary>
	Vector3 m_EntryPos = Vector3.zero;

	public CharacterState_Decoparts_RainShelterBus( Character chara, CharacterAnimeManager anime, object param, bool resume )
		: base( chara, anime, CharacterState.Decoparts_RainShelterBus )
	{}

	public override void OnFinished()
	{
		base.OnFinished();

		RestoreShadow();

		// Finish receives the useMask from the parameters; it is skipped when the state ends
		// before DecopartsRoutine has assigned the prop and parameters.
		if( m_Decoparts != null && m_Param != null )
		{
			m_Decoparts.Finish( m_Param.useMask );
		}
	}
	/// <summary>
	/// Runs when the prop is moved mid-scene: the character snaps to the entry point and the prop's
	/// scale, rotation, door and window return to their resting state before the base handling
	/// runs.
	/// </summary>
	protected override System.Collections.IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		SetPosition( m_EntryPos );
		if ( m_Decoparts != null )
		{
			m_Decoparts.transform.localScale = Vector3.one;
			m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			m_Decoparts.ResetDoor();
			m_Decoparts.CloseWindow();      
		}
    
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		yield return null;
	}
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		// Both casts assume the decoparts component and param_ are the RainShelterBus types; any
		// other type throws InvalidCastException here.
		m_Decoparts = (RainShelterBus)decoparts;
		m_Param = (RainShelterBus.RoutineParam)param_;
		m_EntryPos = m_Param.entryPoint;

		// 雨の演出を開始
		m_Decoparts.PlayRainDropAnimation();

		yield return null;

		// Action types other than SIT and ENTERING match no case, so the routine ends right after
		// the rain effect starts.
		switch( m_Param.actionType )
		{
		  case RainShelterBus.ActionType.SIT:
		  {
		    RunAsyncAndBlockedResume( _SitMode() );
  	      yield return null;
      }
      break;

      case RainShelterBus.ActionType.ENTERING:
      {
  	    RunAsyncAndBlockedResume( _StayMode() );
  	    yield return null;
  	  }
  	  break;
	  }
	}

  /// キャラクターの立ち絵の向きを整える
	private void UpdateCharacterDivision( bool IsEnteringRoom )
	{
		// Entering faces the back and picks right when objManager.HasTurned is set, left
		// otherwise; leaving faces the front with the sides swapped, so the two cases mirror each
		// other.
		if( IsEnteringRoom )
		{
  		character.SetBack();

  		if( objManager.HasTurned )
        character.SetRight();
      else
        character.SetLeft();
    }
    else
    {
      character.SetFront();

  		if( objManager.HasTurned )
        character.SetLeft();
      else
        character.SetRight();
    }
  }

	/// 雨宿りするモードの挙動
	IEnumerator _SitMode()
	{
	  var param = m_Param.sittingParams;

	  var fromPosition = m_Param.entryPoint;
		var middlePosition = param.thresholdPoint;
		var toPosition = param.sitPoint;
		var standPosition = param.standPoint;

		// 立つか座るか抽選して決定するよー
		float rand = Random.value;
		// Random.value lies in [0, 1], so standRate works as a probability: with 0.3 about three
		// visits in ten stand and the rest sit. A rate of 0 always sits.
		if( rand < param.standRate )
		{
		  // 立つなら、立ち位置まで進む
		  KeepGotoNoNormalize( standPosition );
	    yield return null;

		  character.Direction = (fromPosition.x < standPosition.x) ?
	        Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT;

  	  // それっぽい起き上がりアニメの再生
  	  PlayAnimeAsync( CharaAnime.SurpriseMute );
    	yield return null;

      // そしてforwardに戻り少し待機
      animeManager.PlayLoop( CharaAnime.Wait );
    	yield return null;

			// Float Random.Range, so any wait from 10 to 20 seconds is possible.
			WaitForSecondWithRequestingAbort( Random.Range( 10f, 20f ) );
			yield return null;
		}
		else
		{
		  // 座るバージョン
      KeepGotoNoNormalize( middlePosition );
      yield return null;

			// 座る方向に向く
			character.Direction =
				( fromPosition.x < toPosition.x ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT );

			// 座る動作
			animeManager.Play( CharaAnime.Sitdown );
			// sitStartTiming is used as a duration in seconds and drives both the sit-down and the
			// sit-up lerp: with 0.5 and 0.1 s frames the factor runs 0.2, 0.4 up to 1.0 over five
			// frames. A value of 0 or less skips the loop, and the SetPosition after it snaps
			// straight to the seat.
			float sit_time = 0;
			var sit_move_time = param.sitStartTiming;
			while( sit_time < sit_move_time )
			{
				sit_time += Time.deltaTime;
				SetPosition( Vector3.Lerp( middlePosition, toPosition, sit_time / sit_move_time ) );
				yield return null;
			}

			animeManager.PlayLoop( CharaAnime.Sit );
			SetPosition( toPosition );

			// それから少し雨を見る
			WaitForSecondWithRequestingAbort( Random.Range( 10f, 20f ) );
			yield return null;
			SetLookDirectionLR( fromPosition );

			// 立ち上がる動作
			animeManager.Play( CharaAnime.Situp );
			sit_time = 0;
			while( sit_time < sit_move_time )
			{
				sit_time += Time.deltaTime;
				SetPosition( Vector3.Lerp( toPosition, middlePosition, sit_time / sit_move_time ) );
				yield return null;
			}

			SetPosition( middlePosition );
		}

		// 移動の続きを再開
		GotoWalkLinerNoNormalize( fromPosition );
		yield return null;
	}

	IEnumerator _StayMode()
	{
		// とりあえず走りで内側バスまで移動する
	  var param = m_Param.enteringParams;
	  var thresholdPosition = param.thresholdPoint;
		var stayPosition = param.stayPoint;
		var teaPosition = param.sitPoint;
		// A point 80% of the way from stayPosition to the seat: with x values 0 and 10 it is x 8.
		// The walk ends here and the sit-down lerp covers the rest.
		var middlePosition = Vector3.Lerp( stayPosition, teaPosition, 0.8f );
		
		UpdateCharacterDivision( true );

		// 少し返事する
		animeManager.Play( CharaAnime.Wait );
		yield return new WaitForSeconds( 0.5f );

		// The door opens and closes only inside this lock(true)/lock(false) bracket, after any
		// running prop animation has finished. The exit uses the same bracket.
		m_Decoparts.RequestLockAnimation( true );

		// 扉の開閉アニメーションの終了を待つ
		while( m_Decoparts.IsAnimating() )
      yield return null;		

    // とりあえず開く
    m_Decoparts.OpenDoor();

    yield return null;

    GotoRunningLinerNoNormalize( thresholdPosition );

    yield return null;

    GotoRunningLinerNoNormalize( stayPosition );

    yield return null;


    // とりあえず閉める
    m_Decoparts.CloseDoor();

    yield return null;

    m_Decoparts.RequestLockAnimation( false );

		// ここから再生状態
		playing = true;

    // ライトを付け、煙を出し、窓を開ける
    m_Decoparts.SetLight( true );
    m_Decoparts.SetSmog( true );
    m_Decoparts.OpenWindow();

    // キャラを所定位置に向けて移動開始
    character.Direction = ( stayPosition.x < teaPosition.x ?
            Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT );

    // 雨宿りポイントへ少し移動する
    GotoWalkLinerNoNormalize( middlePosition );

		yield return null;

		// 雨宿りポイントを向く
		SetDirection( false );
		animeManager.Play( CharaAnime.Sitdown );

		float sit_time = 0;
		var sit_move_time = param.sitTime;
		while( sit_time < sit_move_time )
		{
			sit_time += Time.deltaTime;
			SetPosition( Vector3.Lerp( middlePosition, teaPosition, sit_time / sit_move_time ) );
			yield return null;
		}

		animeManager.PlayLoop( CharaAnime.Sit );

    // ここからお茶飲むのを待機
		WaitForSecondWithRequestingAbort( Random.Range( param.minStaySec, param.maxStaySec ) );

    yield return null;

    // 立ち上がる
    animeManager.Play( CharaAnime.Situp );

    sit_time = 0;
    while( sit_time < sit_move_time )
    {
	    sit_time += Time.deltaTime;
      SetPosition( Vector3.Lerp( teaPosition, middlePosition, sit_time/sit_move_time ) );
      yield return null;
    }

    // お茶から出た分位置補正が必要
    SetPosition( middlePosition );

    // 退場できるまで待つ
    m_Decoparts.RequestLockAnimation( true );
    // Leaving needs both the prop animation to stop and CanExitRoom to allow it; until then the
    // character stays at middlePosition.
    while( m_Decoparts.IsAnimating() ||
           !m_Decoparts.CanExitRoom() )
      yield return null;    

    // ここから外へ出る動きに入る
    character.Direction = ( stayPosition.x < teaPosition.x ?
            Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT );

    GotoWalkLinerNoNormalize( stayPosition );

    yield return null;

		// 窓を閉める
		m_Decoparts.CloseWindow();

		// 再生状態を解除
		playing = false;

    // ライトを消し煙をやめる
    m_Decoparts.SetLight( false );
    m_Decoparts.SetSmog( false );

    // とりあえず開く
    m_Decoparts.OpenDoor();

    yield return null;

    GotoRunningLinerNoNormalize( thresholdPosition );

    yield return null;

    GotoRunningLinerNoNormalize( m_EntryPos );

    yield return null;

    // The walks and runs above all use the NoNormalize variants; SetNormalizePosition is called
    // only once the character is back at the entry point.
    SetNormalizePosition();

    // とりあえず閉める
    m_Decoparts.CloseDoor();
    
    yield return null;

    m_Decoparts.RequestLockAnimation( false );

    // 帰宅ローテを適当にしておく
    int rand = Random.Range( 0, 4 );
    switch( rand )
    {
    case 0:
      PlayAnimeAsync( CharaAnime.Glad );
      yield return null;
      break;
    case 1:
      PlayAnimeAsync( CharaAnime.FarmCare );
      yield return null;
      break;
    case 2:
      PlayAnimeAsync( CharaAnime.Tumble );
      yield return null;
      PlayAnimeAsync( CharaAnime.Surprise );
      yield return null;
      break;
    default:
    // no animation
      break;
    }
  }
}
