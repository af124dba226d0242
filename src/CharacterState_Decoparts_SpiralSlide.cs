/*
 * Drives one character through a spiral slide decoration as a small state machine.
 * DecopartsRoutine claims a slot index from the slide and stores it in both catIndex and the
 * routine parameter. It then loops, running the handler for m_NowState on each pass, and every
 * handler sets the next state itself. The normal path is the landing point, top points 3, 2 and 1,
 * a short wait, the slide and a reaction, then ABORT, which ends the loop and sends the character
 * to the exit point. The slot index offsets the slide route and the final position, and OnFinished
 * hands the slot back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_SpiralSlide : CharacterState_DecopartsBase {
	//! 螺旋滑り台駆動用 パラメーター
	private	SpiralSlide.RoutineParam	m_RoutineParam;
	//! 螺旋滑り台 参照
	private SpiralSlide		m_Decoparts;
	//! 移動ステート
	private SpiralSlide.MoveState m_NowState;
	//! 終了フラグ
	public bool m_Exit;
	//! 逆ルート進行フラグ
	public bool m_GoReversePath;
	//! 逆ルート成功フラグ
	public bool m_ReverseSuccess;
	//! 使用インデックス ローカル保存用
	private int	catIndex;

    public CharacterState_Decoparts_SpiralSlide(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_SpiralSlide)
	{
    }

	public override void OnFinished() {
        base.OnFinished();
		RestoreShadow();
		SetRotate( 0.0f );	//角度戻し
		if( m_Decoparts != null ){
			m_Decoparts.Finish();
			// Releases only this character's slot, whereas OnDecopartsMoving calls
			// SetResetIsUsingIndex instead.
			m_Decoparts.SetNotUsingIndex( catIndex );
		}
	}

	protected override IEnumerator OnDecopartsMoving() {
		RestoreShadow();
		SetRotate( 0.0f );	//角度戻し
		if( m_Decoparts != null ){
			m_Decoparts.SetResetIsUsingIndex();
		}
		animeManager.SetActiveShadow(true);
		// Cleanup runs first, then the base routine is returned for the caller to iterate.
		return base.OnDecopartsMoving();
	}

	//ステートに合わせて動作
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed) {
		m_Decoparts = (SpiralSlide)decoparts;
		m_RoutineParam = (SpiralSlide.RoutineParam)param_;
		m_NowState = SpiralSlide.MoveState.GO_LANDING_POINT;
		catIndex = m_Decoparts.getCatIndex();
		// Copied into the parameter because _Sliding and _Finish read the slot from
		// m_RoutineParam.index.
		m_RoutineParam.index = catIndex;
		
		while( true ){
			switch( m_NowState ){
				case SpiralSlide.MoveState.GO_LANDING_POINT:
					RunAsyncAndBlockedResume( _GoLandingPoint(), null );
					yield return null;
					break;
				case SpiralSlide.MoveState.WAIT_LANDING_POINT:
					RunAsyncAndBlockedResume( _WaitLandingPoint(), null );
					yield return null;
					break;
				case SpiralSlide.MoveState.GO_TOP_POINT_3:
					RunAsyncAndBlockedResume( _GoTopPoint3(), null );
					yield return null;
					break;
				case SpiralSlide.MoveState.WAIT_TOP_POINT_3:
					RunAsyncAndBlockedResume( _WaitTopPoint3(), null );
					yield return null;
					break;
				case SpiralSlide.MoveState.GO_TOP_POINT_2:
					RunAsyncAndBlockedResume( _GoTopPoint2(), null );
					yield return null;
					break;
				case SpiralSlide.MoveState.WAIT_TOP_POINT_2:
					RunAsyncAndBlockedResume( _WaitTopPoint2(), null );
					yield return null;
					break;
				case SpiralSlide.MoveState.GO_TOP_POINT_1:
					RunAsyncAndBlockedResume( _GoTopPoint1(), null );
					yield return null;
					break;
				case SpiralSlide.MoveState.WAIT_TOP_POINT_1:
					RunAsyncAndBlockedResume( _WaitTopPoint1(), null );
					yield return null;
					break;
				case SpiralSlide.MoveState.FINISH:
					RunAsyncAndBlockedResume( _Finish(), null );
					yield return null;
					break;
				case SpiralSlide.MoveState.SLIDING:
					RunAsyncAndBlockedResume( _Sliding(), null );
					yield return null;
					break;
				default:
					// A state with no case leaves m_NowState unchanged, so the loop enters it
					// again on the next pass.
					Debug.Log("@@@ In default.");
					yield return null;
					break;
			}
			// ABORT is the loop's only exit, and _Finish sets it after the reaction.
			if( m_NowState == SpiralSlide.MoveState.ABORT ){
				break;
			}
		}
		
		//滑り終わったので、出口へ帰る
		GotoRunningLinerNoNormalize( m_RoutineParam.exitPoint );
		yield return null;
	}

	//！ランディングポイントに行く
	IEnumerator _GoLandingPoint(){
		GotoRunningLinerNoNormalize( m_RoutineParam.goLandingPoints.ToArray() );
		yield return null;
		m_NowState = SpiralSlide.MoveState.GO_TOP_POINT_3;
		
		yield return null;
	}

	//! ランディングポイントで待つ
	IEnumerator _WaitLandingPoint(){
		// The wait states for the landing point and for top points 3 and 2 do no waiting; each
		// only moves on to the next move state.
		m_NowState = SpiralSlide.MoveState.GO_TOP_POINT_3;
		yield return null;
	}
	
	//！TOPポイント3に移動
	IEnumerator _GoTopPoint3(){
		GotoRunningLinerNoNormalize( m_RoutineParam.goTop3Points.ToArray() );
		yield return null;
		
		m_NowState = SpiralSlide.MoveState.GO_TOP_POINT_2;
		yield return null;
	}

	//! TOPポイント3で待つ
	IEnumerator _WaitTopPoint3(){
		m_NowState = SpiralSlide.MoveState.GO_TOP_POINT_2;
		yield return null;
	}
	
	//！TOPポイント2に移動
	IEnumerator _GoTopPoint2(){
		GotoRunningLinerNoNormalize( m_RoutineParam.goTop2Points.ToArray() );
		yield return null;
		
		m_NowState = SpiralSlide.MoveState.GO_TOP_POINT_1;
		yield return null;
	}

	//! TOPポイント2で待つ
	IEnumerator _WaitTopPoint2(){
		m_NowState = SpiralSlide.MoveState.GO_TOP_POINT_1;
		yield return null;
	}
	
	//！TOPポイント1に移動
	IEnumerator _GoTopPoint1(){
		GotoRunningLinerNoNormalize( m_RoutineParam.goTop1Points.ToArray() );
		yield return null;
		
		m_NowState = SpiralSlide.MoveState.WAIT_TOP_POINT_1;
		yield return null;
	}

	//! TOPポイント1で待つ
	IEnumerator _WaitTopPoint1(){
		animeManager.PlayLoop(CharaAnime.Wait, false);
		float waitTime = 0f;
		float direction = 0f;
		// Idles for 0.1 s before sliding. direction adds up the same elapsed time, and once it
		// passes 1 s the facing is chosen again at random. UpdateImage is called only if Direction
		// actually changed.
		while( waitTime < 0.1f ){
			waitTime += UnityEngine.Time.deltaTime;
			direction += UnityEngine.Time.deltaTime;

			//定期的に前後左右を入れ替える
			if( direction > 1f ){
				Character.DIRECTION beforeDirection = character.Direction;
				
				direction = 0f;
				character.SetLeftOrRight( UnityEngine.Random.Range(0,2) == 0 );
				character.SetFrontOrBack( UnityEngine.Random.Range(0,2) == 0 );
				if( character.Direction != beforeDirection ){
					animeManager.UpdateImage();
				}
			}
			yield return null;
		}
		m_NowState = SpiralSlide.MoveState.SLIDING;
		yield return null;
	}
	
	//！滑り台
	IEnumerator _Sliding(){
		HideShadow();
		int count = 0;
		foreach( SpiralSlide.Route route in m_RoutineParam.slidingPoints ){
			Vector3 fromPosition	= GetPosition();
			// Each slot slides on its own copy of the route: slot 2 shifts every route point by
			// two baseOffsets.
			Vector3 toPosition 		= route.p + m_Decoparts.baseOffset * m_RoutineParam.index;
			// The rotation is mirrored when the slide is turned.
			float charaRotate = !m_Decoparts.IsTurned() ? route.charaRotate : -route.charaRotate;
			
			// The left/right flag is true when heading toward a smaller x, and reverseLR inverts
			// it for this segment.
			character.SetLeftOrRight( (fromPosition.x > toPosition.x) ^ route.reverseLR );
			character.SetFrontOrBack( route.isFront );
			
			// The logged value is distance divided by duration, which equals route.slideSpeed for
			// any nonzero distance.
			Debug.Log( "@@@ " + count + " " + (((Vector2)(toPosition - fromPosition)).magnitude / (((Vector2)(toPosition - fromPosition)).magnitude / route.slideSpeed)) );
			count++;
			// The duration is the 2D distance divided by slideSpeed, so 3 units at speed 1.5 takes
			// 2 seconds. The z axis is ignored.
			PlayAnimeAndTransformAsync( CharaAnime.Sit2, toPosition + m_Decoparts.RevisionTurn(m_Decoparts.sitdownOffset), charaRotate , ((Vector2)(toPosition - fromPosition)).magnitude / route.slideSpeed );
			yield return null;
		}
		
		m_NowState = SpiralSlide.MoveState.FINISH;
		yield return null;
	}

	//! 滑り台終了
	IEnumerator _Finish(){
		Vector3 currentPos		= GetPosition();
		// Spreads finished characters apart by slot: slot 2 shifts by (0.4, -0.4, -0.03).
		Vector3 charaOffset = new Vector3(0.2f, -0.2f, -0.015f) * m_RoutineParam.index;
		SetPosition( currentPos + charaOffset );
		yield return null;

		// Integer Random.Range excludes 2, so Glad and FarmCare each occur with equal chance.
		switch(Random.Range(0, 2)){
			case 0:
				PlayAnimeAsync( CharaAnime.Glad, 3 );
				yield return null;
				break;
			case 1:
				PlayAnimeAsync( CharaAnime.FarmCare, false );
				yield return null;
				break;
			default:
				break;
		}
		
		
		m_NowState = SpiralSlide.MoveState.ABORT;
		yield return null;
	}
}
