/*
 * Drives a character through a rain-shelter scene at a house prop with a café inside.
 * DecopartsRoutine stores the prop, parameters and entry point, starts the rain and a second prop
 * animation, then runs _SitMode or _StayMode by action type. In sit mode the character sits
 * straight from the entry point for 10 to 20 seconds and stands up again. In stay mode it runs
 * inside, sits at the café spot for a random time and comes back out. OnFinished and
 * OnDecopartsMoving use the stored fields to release or reset the prop.
 */
using UnityEngine;
using System.Collections;

/// 雨宿りのマーク状態
public class CharacterState_Decoparts_RainShelterHouse : CharacterState_DecopartsBase
{
	/// <summary>
	/// Null until DecopartsRoutine assigns it, as are m_Param and m_EntryPos.
	/// </summary>
	private RainShelterHouse m_Decoparts = null;
	private RainShelterHouse.RoutineParam m_Param = null;
	private Vector3 m_EntryPos = Vector3.zero;

	public CharacterState_Decoparts_RainShelterHouse( Character chara, CharacterAnimeManager anime, object param, bool resume )
		: base( chara, anime, CharacterState.Decoparts_RainShelterHouse )
	{}

	public override void OnFinished()
	{
		base.OnFinished();

		RestoreShadow();

		// Only calls Finish once DecopartsRoutine has stored both the prop and its parameters; a
		// state ended earlier leaves the prop untouched.
		if( m_Decoparts != null && m_Param != null )
		{
			m_Decoparts.Finish( m_Param.useMask );
		}
	}
	/// <summary>
	/// Puts the character back at the entry point and returns the prop's transform, door and window
	/// to rest before the base handling for a moved prop runs.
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
		m_Decoparts = (RainShelterHouse)decoparts;
		m_Param = (RainShelterHouse.RoutineParam)param_;
		m_EntryPos = m_Param.entryPoint;

		// 雨の演出を開始
		m_Decoparts.PlayRainDropAnimation();
		// Each prop animation call is followed by one yielded frame before the next step.
		yield return null;
		m_Decoparts.PlayTeruAnimation();
		yield return null;

		// Action types other than SIT and ENTERING end the routine after the two prop animations.
		switch( m_Param.actionType )
		{
		  case RainShelterHouse.ActionType.SIT:
		  {
		    RunAsyncAndBlockedResume( _SitMode() );
  	      yield return null;
      }
      break;

      case RainShelterHouse.ActionType.ENTERING:
      {
  	    RunAsyncAndBlockedResume( _StayMode() );
  	    yield return null;
  	  }
  	  break;
	  }
	}

  /// キャラクターの立ち絵の向きを整える
	void UpdateCharacterDivision( bool IsEnteringRoom )
	{
		// Entering shows the back with the side set by objManager.HasTurned; leaving shows the
		// front with the opposite side.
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
		var toPosition = param.sitPoint;

		// 座る方向に向く
		character.Direction =
			( fromPosition.x < toPosition.x ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT );

		// 座る動作
		animeManager.Play( CharaAnime.Sitdown );
		float sit_time = 0;
		// Sitting down takes a fixed 0.5 s and standing up 0.25 s. At 60 frames per second that is
		// about 30 and 15 frames of lerp.
		var sit_move_time = 0.5f;
		while( sit_time < sit_move_time )
		{
			sit_time += Time.deltaTime;
			SetPosition( Vector3.Lerp( fromPosition, toPosition, sit_time / sit_move_time ) );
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
		sit_move_time = 0.25f;
		while( sit_time < sit_move_time )
		{
			sit_time += Time.deltaTime;
			SetPosition( Vector3.Lerp( toPosition, fromPosition, sit_time / sit_move_time ) );
			yield return null;
		}

		// Snaps exactly to the entry point, so the walk call that follows starts there.
		SetPosition( fromPosition );

		GotoWalkLinerNoNormalize( fromPosition );
		yield return null;
	}

	IEnumerator _StayMode()
	{
		// とりあえず走りで喫茶店入口まで移動する
		var param = m_Param.enteringParams;
	  var thresholdPosition = param.thresholdPoint;
		var stayPosition = param.stayPoint;
		var teaPosition = param.sitPoint;
		// 80% of the way from stayPosition to the seat: with x values 2 and 7 it is x 6. The
		// sit-down lerp moves the character over the last 20%.
		var middlePosition = Vector3.Lerp( stayPosition, teaPosition, 0.8f );
		
		UpdateCharacterDivision( true );

		// 少し返事する
		animeManager.Play( CharaAnime.Wait );
		yield return new WaitForSeconds( 0.5f );

		// Door movement is bracketed by the animation lock, taken once any running prop animation
		// ends and released after the door closes.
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
    // Waits for both conditions: no prop animation running and CanExitRoom true.
    while( m_Decoparts.IsAnimating() ||
           !m_Decoparts.CanExitRoom() )
      yield return null;    

    // ここから喫茶店から出る動きに入る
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

    // m_EntryPos equals m_Param.entryPoint, the same point _SitMode starts from.
    GotoRunningLinerNoNormalize( m_EntryPos );

    yield return null;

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
