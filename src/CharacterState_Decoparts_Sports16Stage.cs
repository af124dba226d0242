/*
 * Moves a character along a Sports16Stage route and plays one of several roles chosen by
 * actionType: torch bearer (FIRE), stairs, stage, or left or right guest. Each role first runs
 * StartRoutine along routeParam.path, reports arrival with SetReady, then waits until the
 * decoration reports all ready or times out. The FIRE role drives the show with a drum roll and
 * light roll, a torch animation whose per-frame torch placement requests all lights and a small
 * fire, a climb back down the path and a big fire. The other roles wait for the ALL light state,
 * and every role ends in BackRoutine, walking the path backward to its start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_Sports16Stage : CharacterState_DecopartsBase
{
	Transform			torchTrans;
	Sports16Stage		m_Decoparts;
	Sports16Stage.RoutineParam	routineParam;
	Sports16Stage.RouteParam	routeParam;
	/// <summary>
	/// Shared by StartRoutine and the role routines: left on the last path index by StartRoutine,
	/// walked down by FireRoutine, then handed to BackRoutine.
	/// </summary>
	int					pathIndex;
	/// <summary>
	/// Seconds BackRoutine holds before walking back, for the stairs, stage and guest roles; FIRE
	/// passes 10 instead.
	/// </summary>
	float				waitTime = 17.0f;

	public CharacterState_Decoparts_Sports16Stage( Character chara, CharacterAnimeManager anime, object param, bool resume ) : base(chara, anime, CharacterState.Decoparts_Sports16Stage)
	{
	}

	// 終了.
	public override void OnFinished()
	{
		// 影を戻す.
		RestoreShadow();
		
		// Finish gets the flag, the character and the slot index; skipped when DecopartsRoutine
		// never set routineParam.
		if( decoparts != null && routineParam != null ) {
			((Sports16Stage)decoparts).Finish( routineParam.useFlag, character, routineParam.index );
		}
		
		base.OnFinished();
	}
	
	// デコパーツ移動中.
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		// BgtHurdle側でスケール、角度が変更されるので強制的に元に戻す.
		if( decoparts != null ) {
			// Reset before the base move so the decoration moves with unit scale and no rotation.
			decoparts.transform.localScale		= Vector3.one;
			decoparts.transform.localRotation	= Quaternion.Euler( Vector3.zero );
		}

		RunAsyncAndBlockedResume( base.OnDecopartsMoving(), null );
		yield return null;
	}


	// 開始.
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		routineParam	= (Sports16Stage.RoutineParam)param_;
		m_Decoparts	= decoparts.GetComponent<Sports16Stage>();
		routeParam		= routineParam.routeParam;

		switch( routineParam.actionType ) {
		case Sports16Stage.ActionType.FIRE:
			RunAsyncAndBlockedResume( FireRoutine( routineParam, resumed ), null );
			yield return null;
			break;
		// All three stairs types run StairsLeftRoutine and differ only in the route and index
		// carried by their parameter.
		case Sports16Stage.ActionType.STAIRS_1:
			RunAsyncAndBlockedResume( StairsLeftRoutine( routineParam, resumed ), null );
			yield return null;
			break;
		case Sports16Stage.ActionType.STAIRS_2:
			RunAsyncAndBlockedResume( StairsLeftRoutine( routineParam, resumed ), null );
			yield return null;
			break;
		case Sports16Stage.ActionType.STAIRS_3:
			RunAsyncAndBlockedResume( StairsLeftRoutine( routineParam, resumed ), null );
			yield return null;
			break;
		case Sports16Stage.ActionType.STAGE_1:
		case Sports16Stage.ActionType.STAGE_2:
		case Sports16Stage.ActionType.STAGE_3:
		case Sports16Stage.ActionType.STAGE_4:
			RunAsyncAndBlockedResume( StageRoutine( routineParam, resumed ), null );
			yield return null;
			break;
		case Sports16Stage.ActionType.GUEST_LEFT_1:
		case Sports16Stage.ActionType.GUEST_LEFT_2:
		case Sports16Stage.ActionType.GUEST_LEFT_3:
		case Sports16Stage.ActionType.GUEST_LEFT_4:
			RunAsyncAndBlockedResume( GuestLeftRoutine( routineParam, resumed ), null );
			yield return null;
			break;
		case Sports16Stage.ActionType.GUEST_RIGHT_1:
		case Sports16Stage.ActionType.GUEST_RIGHT_2:
		case Sports16Stage.ActionType.GUEST_RIGHT_3:
		case Sports16Stage.ActionType.GUEST_RIGHT_4:
			RunAsyncAndBlockedResume( GuestRightRoutine( routineParam, resumed ), null );
			yield return null;
			break;
		}
	}

	/// <summary>
	/// Waits just over max seconds, because the loop runs while time &lt;= max, then runs from
	/// path[index] back to path[0], one point per step; an index below 0 only waits. stand switches
	/// to looping GladMute2 first, as the guest roles request.
	/// </summary>
	IEnumerator BackRoutine( float max, int index, bool stand = false )
	{
		float time = 0.0f;

		if ( stand )
		{
			PlayLoop( CharaAnime.GladMute2 );
		}
		
		while( time <= max ) {
			time += Time.deltaTime;
			yield return null;
		}

		while( index >= 0 ) {
			GotoRunningLiner( TransformPoint( routeParam.path[index] ) );
			yield return null;
			index--;
			
			if( index < 0 ) {
				break;
			}
		}
	}

	IEnumerator StartRoutine()
	{
		while( true ) {
			// UpdateDirection fixes the facing for indices 16-19 and 27-29, and those points are
			// reached with the NoDirection run variant.
			bool isFixX = UpdateDirection( pathIndex );
			Vector3 goalPos = TransformPoint( routeParam.path[pathIndex] );

			// 方向変更中に位置変更されるのを防ぐ.
			Vector3 currentPos = character.transform.localPosition;
			// Only the goal's z is applied at once; x and y keep the current position, so the
			// immediate change is in depth only.
			goalPos.x = currentPos.x;
			goalPos.y = character.transform.localPosition.y;
			character.transform.localPosition = goalPos;

			if( isFixX ) {
				GotoRunningLinerNoDirection( TransformPoint( routeParam.path[pathIndex] ) );
				yield return null;
			} else {
				GotoRunningLiner( TransformPoint( routeParam.path[pathIndex] ) );
				yield return null;
			}
		
			// On overrun pathIndex steps back, so it ends on the last valid index, e.g. 29 for a
			// 30-point path.
			pathIndex++;
			if( routeParam.path.Length <= pathIndex ) {
				pathIndex--;
				break;
			}
		}		

		// 到着連絡.
		m_Decoparts.SetReady( true, routineParam.index );
	}

	IEnumerator FireRoutine( Sports16Stage.RoutineParam param, bool resumed )
	{
		float time = 0.0f;

		RunAsyncAndBlockedResume( StartRoutine(), null );
		yield return null;

		// 音楽開始.
		m_Decoparts.aPlayBGM();
		yield return null;

		// 音楽停止.
		m_Decoparts.aStopBGM();
		yield return null;

		PlayLoop( CharaAnime.Wait );
		yield return null;

		while( true ) {
			// ネコが揃いきらなかった場合も最大8秒まで.
			if( m_Decoparts.IsTimeOut() ) {
				break;
			}

			if (m_Decoparts.IsAllReady())
			{
				break;
			}
			yield return null;
		}

		// Drum roll and ROLL lights start together; the 4.5 s wait below sets when the torch
		// animation begins.
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.DRUMROLL);

		// ドラム.
		m_Decoparts.ReqLight( Sports16Stage.LIGHT_STATE.ROLL );
		PlayLoop( CharaAnime.Wait );

		// すべてのライト点灯 まで.
		time = 0.0f;
		while( time < 4.5f ) {
			time += Time.deltaTime;
			yield return null;
		}
		PlayLoop( CharaAnime.Torch );

		// たいまつランに差し替え.
		time = 0.0f;

		// 音楽開始 そのあと2秒は肩に担いでる
		m_Decoparts.aPlayBGM();
		yield return null;
		// For 2 s SetTorchPosition runs every frame to follow the torch sprite frames; this is its
		// only caller.
		while( time < 2.0f ) {
			SetTorchPosition();
			time += Time.deltaTime;
			yield return null;
		}

		// 小さい炎.
		m_Decoparts.ReqFireState( Sports16Stage.FIRE_STATE.SMALL_START );

		// 徐々に上昇
		while( true ) {
			// Runs from the current pathIndex downward and stops once the decrement reaches 23:
			// from 29 it visits 29 through 24 and leaves pathIndex at 23, where BackRoutine
			// starts.
			GotoRunningLiner( TransformPoint( routeParam.path[pathIndex] ) );
			yield return null;

			pathIndex--;
			if( pathIndex <= 23 ) {
				break;
			}
		}

		// 大きい炎.
		m_Decoparts.ReqFireState( Sports16Stage.FIRE_STATE.BIG_START );

		// !!! 火が大きくなるまで待機ループ演出
		{
			// Six Glad animations in a row fill the time while the big fire builds.
			int loop = 6;
			while( loop > 0 ) {
				loop--;
				PlayAnimeAsync( CharaAnime.Glad, false );
				yield return null;
			}
		}
		
		RunAsyncAndBlockedResume( BackRoutine( 10.0f, pathIndex ), null );
		yield return null;
	}

	IEnumerator StairsLeftRoutine( Sports16Stage.RoutineParam param, bool resumed )
	{
		float time = 0.0f;

		RunAsyncAndBlockedResume( StartRoutine(), null );
		yield return null;

		// The facing mirrors with the decoration's turned state: Right when turned, Left
		// otherwise.
		if( decoparts.IsTurned() ) {
			character.Direction = Character.DIRECTION.Right;
		} else {
			character.Direction = Character.DIRECTION.Left;
		}

		PlayLoop( CharaAnime.Wait );
		time = UnityEngine.Random.Range( 0.2f, 1.0f );

		// Every 0.2 to 1.0 s the facing is re-rolled; Range(0, 100) gives 0-99 and 0-50 picks
		// Left, 51 of 100 values.
		while( true ) {
			time -= Time.deltaTime;

			// ネコが揃いきらなかった場合も最大8秒まで.
			if( m_Decoparts.IsTimeOut() ) {
				break;
			}

			if (m_Decoparts.IsAllReady())
			{
				break;
			}

			if( time <= 0.0f ) {
				time = UnityEngine.Random.Range( 0.2f, 1.0f );

				if( UnityEngine.Random.Range( 0, 100 ) <= 50 ) {
					character.Direction = Character.DIRECTION.Left;
				} else {
					character.Direction = Character.DIRECTION.Right;
				}
			}

			yield return null;
		}

		if( decoparts.IsTurned() ) {
			character.Direction = Character.DIRECTION.Right;
		} else {
			character.Direction = Character.DIRECTION.Left;
		}

		// The ALL light state is requested by the torch bearer's SetTorchPosition, so this waits
		// on that role before looping the stairs animation.
		while( m_Decoparts.IsLightState( Sports16Stage.LIGHT_STATE.ALL ) == false ) {
			yield return null;
		}

		PlayLoop( m_Decoparts.GetStairsAnime() );

		RunAsyncAndBlockedResume( BackRoutine( waitTime, pathIndex ), null );
		yield return null;
	}

	/// <summary>
	/// Same as the stairs role except that no facing is set before the wait.
	/// </summary>
	IEnumerator StageRoutine( Sports16Stage.RoutineParam param, bool resumed )
	{
		RunAsyncAndBlockedResume( StartRoutine(), null );
		yield return null;

		PlayLoop( CharaAnime.Wait );
		float time = UnityEngine.Random.Range( 0.2f, 1.0f );

		while( true ) {
			time -= Time.deltaTime;

			// ネコが揃いきらなかった場合も最大8秒まで.
			if( m_Decoparts.IsTimeOut() ) {
				break;
			}

			if (m_Decoparts.IsAllReady())
			{
				break;
			}

			if( time <= 0.0f ) {
				time = UnityEngine.Random.Range( 0.2f, 1.0f );

				if( UnityEngine.Random.Range( 0, 100 ) <= 50 ) {
					character.Direction = Character.DIRECTION.Left;
				} else {
					character.Direction = Character.DIRECTION.Right;
				}
			}
			
			yield return null;
		}

		if( decoparts.IsTurned() ) {
			character.Direction = Character.DIRECTION.Right;
		} else {
			character.Direction = Character.DIRECTION.Left;
		}

		while( m_Decoparts.IsLightState( Sports16Stage.LIGHT_STATE.ALL ) == false ) {
			yield return null;
		}
		PlayLoop( m_Decoparts.GetStairsAnime() );

		RunAsyncAndBlockedResume( BackRoutine( waitTime, pathIndex ), null );
		yield return null;
	}

	IEnumerator GuestLeftRoutine( Sports16Stage.RoutineParam param, bool resumed )
	{
		RunAsyncAndBlockedResume( StartRoutine(), null );
		yield return null;

		// Guests face Back or BackRight, with the choice swapped when the decoration is turned.
		if( decoparts.IsTurned() ) {
			character.Direction = Character.DIRECTION.Back;
		} else {
			character.Direction = Character.DIRECTION.BackRight;
		}
		PlayLoop( CharaAnime.Wait );
		
		while( true ) {
			// ネコが揃いきらなかった場合も最大8秒まで.
			if( m_Decoparts.IsTimeOut() ) {
				break;
			}

			if (m_Decoparts.IsAllReady())
			{
				break;
			}
			yield return null;
		}

		// ライトの完了まで待機.
		while( m_Decoparts.IsLightState( Sports16Stage.LIGHT_STATE.ALL ) == false ) {
			yield return null;
		}

		// stand true makes BackRoutine loop GladMute2 during its wait.
		RunAsyncAndBlockedResume( BackRoutine( waitTime, pathIndex, true ), null );
		yield return null;
	}

	IEnumerator GuestRightRoutine( Sports16Stage.RoutineParam param, bool resumed )
	{
		RunAsyncAndBlockedResume( StartRoutine(), null );
		yield return null;

		if( decoparts.IsTurned() ) {
			character.Direction = Character.DIRECTION.BackRight;
		} else {
			character.Direction = Character.DIRECTION.Back;
		}
		PlayLoop( CharaAnime.Wait );
		
		while( true ) {
			// ネコが揃いきらなかった場合も最大8秒まで.
			if( m_Decoparts.IsTimeOut() ) {
				break;
			}

			if (m_Decoparts.IsAllReady())
			{
				break;
			}
			yield return null;
		}

		// ライトの完了まで待機.
		while( m_Decoparts.IsLightState( Sports16Stage.LIGHT_STATE.ALL ) == false ) {
			yield return null;
		}

		RunAsyncAndBlockedResume( BackRoutine( waitTime, pathIndex, true ), null );
		yield return null;
	}

	/// <summary>
	/// Returns true only for the index ranges where it has forced the facing; otherwise the facing
	/// is left to the run.
	/// </summary>
	bool UpdateDirection( int index )
	{
		if( index >= 16 && index <= 19 ) {
			if( decoparts.IsTurned() ) {
				character.Direction = Character.DIRECTION.Left;
			} else {
				character.Direction = Character.DIRECTION.Right;
			}
			return true;
		}

		if( index >= 27 && index <= 29 ) {
			if( decoparts.IsTurned() ) {
				character.Direction = Character.DIRECTION.Left;
			} else {
				character.Direction = Character.DIRECTION.Right;
			}
			return true;
		}

		return false;
	}

	void SetTorchPosition()
	{
		int						nFrame	= 0;
		// nFrame stays 0 without a sprite animation component, so frame 0's placement is used.
		exSpriteAnimation		anime	= character.GetComponent<exSpriteAnimation>();
		if( anime != null ) {
			nFrame = anime.GetCurFrameIndex();
		}

		// The child lookup is cached; without a Torch child nothing is placed.
		if( torchTrans == null ) {
			torchTrans = character.transform.FindChild( "Torch" );
		}

		if( torchTrans == null ) {
			return;
		}

		// ここから補正処理を追記していく.
		// 絵が調整次第.
		if( nFrame == 0 ) {
			torchTrans.transform.localPosition	= new Vector3( 0.51f, 0.41f, -1f );
			torchTrans.localRotation			= Quaternion.Euler( 0, 0, 0 );
		}
		
		if( nFrame == 1 ) {
			torchTrans.transform.localPosition	= new Vector3( 0.57f, 1.075f, -1f );
			torchTrans.localRotation			= Quaternion.Euler( 0, 0, -20 );
		}

		if( nFrame == 2 ) {
			torchTrans.transform.localPosition	= new Vector3( 0.625f, 1.090f, -1f );
			torchTrans.localRotation			= Quaternion.Euler( 0, 0, -25f );
		}
		
		if( nFrame == 3 ) {
			torchTrans.transform.localPosition	= new Vector3( 0.71f, 0.880f, -1f );
			torchTrans.localRotation			= Quaternion.Euler( 0, 0, -30 );
		}
		
		if( nFrame == 4 ) {
			m_Decoparts.ReqLight( Sports16Stage.LIGHT_STATE.ALL );
			m_Decoparts.ReqFireState( Sports16Stage.FIRE_STATE.SMALL_START );
			torchTrans.transform.localPosition	= new Vector3( 0.6150f, 0.685f, -1f );
			torchTrans.localRotation			= Quaternion.Euler( 0, 0, -110 );
		}
		
		if( nFrame == 5 ) {
			m_Decoparts.ReqLight( Sports16Stage.LIGHT_STATE.ALL );
			m_Decoparts.ReqFireState( Sports16Stage.FIRE_STATE.SMALL_START );
			torchTrans.transform.localPosition	= new Vector3( 0.7550f, 0.685f, -1f );
			torchTrans.localRotation			= Quaternion.Euler( 0, 0, -50 );
		}
		
		if( nFrame == 6 ) {
			m_Decoparts.ReqLight( Sports16Stage.LIGHT_STATE.ALL );
			m_Decoparts.ReqFireState( Sports16Stage.FIRE_STATE.SMALL_START );
			torchTrans.transform.localPosition	= new Vector3( 0.6400f, 1.0950f, -1f );
			torchTrans.localRotation			= Quaternion.Euler( 0, 0, 0 );
		}

		// うごめ反転時にTransformは触ってないっぽいので、反転用の補正をかける(回転は×-1かけると180度回るのでこっちのほうが楽).
		Quaternion	rotate	= torchTrans.localRotation;
		Vector3		pos		= torchTrans.localPosition;
		// When turned, x is negated and the z rotation mirrored; eulerAngles returns 0-360, so
		// frame 1's -20 reads as 340, becomes -340 and equals 20.
		if ( decoparts.IsTurned() )
		{
			pos.x				= -pos.x;
			torchTrans.localPosition	= pos;

			Vector3 eul = rotate.eulerAngles;
			rotate.eulerAngles	= new Vector3( eul.x, rotate.eulerAngles.y, -rotate.eulerAngles.z );
		}

		torchTrans.localRotation = rotate;
	}
}
