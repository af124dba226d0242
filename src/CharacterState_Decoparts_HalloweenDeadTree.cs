/*
 * Makes a cat wait in front of a Halloween dead tree and then jump onto it. DecopartsRoutine
 * shakes the ivy, waits 1–2 s and starts a jump to the tree's jump point at the RoutineParam's
 * height. Two frames later it finishes the decoration and walks the cat to the exit point. The
 * starting position is kept in defaultPosition, and OnFinished walks the cat back there.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_HalloweenDeadTree : CharacterState_DecopartsBase
{
	Vector3 defaultPosition = Vector3.zero;
	
	
	public CharacterState_Decoparts_HalloweenDeadTree( Character chara, CharacterAnimeManager anime, object param, bool resume )
		: base(chara, anime, CharacterState.Decoparts_HalloweenDeadTree)
    {

    }

	public override void OnFinished()
	{
		base.GotoWalkLiner(defaultPosition); // 初期位置に移動同じ
		
		RestoreShadow();
		
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		base.RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		
		playing = false;
		
		if( decoparts != null ){
			((HalloweenDeadTree)decoparts).Finish();
		}
		
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		//API基本解析
		var param = (HalloweenDeadTree.RoutineParam)param_;
		var decoDeadTree = (HalloweenDeadTree)decoparts;
		
		defaultPosition = this.GetPosition();
		
		// Both points are offsets from the tree's local position, so they move with the
		// decoration.
		Vector3 jumpPosition = decoparts.transform.localPosition + param.jumpPoint;
		Vector3 exitPosition = decoparts.transform.localPosition + param.exitPoint;
		
		float jumpHeight = param.jumpHeight;		//坂ならここでジャンプの高さを指定

		playing = true;
		
		//待機ルーチン
		{
			//待機表示
			{
				UpdateCharacterDivision( true );
			}
			
			//待機モーション
			{
				decoDeadTree.IvyShakeAnimation();
			}
		}
		
		yield return null;
		
		//フェーズ１：お部屋に入る
		{
			SetDirection(true);
			character.SetBack();
			animeManager.PlayLoop( CharaAnime.Wait );
			
			//入室直前の待機
			{
				float limit = Random.Range(1.0f,2.0f);
				float now = 0;
				while(now < limit)
				{
					now += Time.deltaTime;
					yield return null;
				}
			}
			
			SetDirection(true);
			character.SetBack();
			PlayJumpMotionAsync( jumpPosition, DEFAULT_JUMP_SPEED, jumpHeight );
		}
		
		// Only two frames pass after the jump is started before the finishing steps run.
		yield return null;
		yield return null;
		
		//フェーズ４：終了ルーチン
		{
			playing = false;
			
			if( decoparts != null ){
				((HalloweenDeadTree)decoparts).Finish();
			}
			
			GotoWalkLinerNoNormalize( exitPosition );
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Same side rule as the coffin: entering shows the back, on the right when HasTurned and on
	/// the left otherwise; leaving shows the front with the sides swapped.
	/// </summary>
	void UpdateCharacterDivision( bool IsEnteringRoom )
	{
		if( IsEnteringRoom ){
			character.SetBack();
			if(objManager.HasTurned){
				character.SetRight();
			}else{
				character.SetLeft();
			}
		}else{
			character.SetFront();
			if(objManager.HasTurned){
				character.SetLeft();
			}else{
				character.SetRight();
			}
		}
	}
}
