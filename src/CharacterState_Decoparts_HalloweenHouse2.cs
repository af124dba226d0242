/*
 * Walks a cat into a Halloween house, seats it for a random number of animation rounds, and walks
 * it back out. DecopartsRoutine locks the house's own animation and waits for it to stop before
 * opening the door. The cat is moved in straight steps from entry to threshold to stay point, and
 * the door closes and the light comes on while it sits. Once the house allows leaving, the path is
 * reversed. OnDecopartsMoving puts the cat back at its start and resets the house's scale,
 * rotation and door before the base move runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_HalloweenHouse2 : CharacterState_DecopartsBase
{
	/// <summary>
	/// Captured when the routine starts; it stays Vector3.zero until then.
	/// </summary>
	Vector3 defaultPosition = Vector3.zero;
	
    public CharacterState_Decoparts_HalloweenHouse2( Character chara, CharacterAnimeManager anime, object param, bool resume )
        : base(chara, anime, CharacterState.Decoparts_DecoHouse)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();
		if( decoparts != null ){
			((HalloweenHouse2)decoparts).Finish();
		}
    }

	protected override IEnumerator OnDecopartsMoving()
	{
		//移動直後にデコ位置からズレないように初期化
		SetPosition( defaultPosition );
		if(decoparts != null){
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			((HalloweenHouse2)decoparts).ResetDoor();				
		}
		
		base.RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		yield return null;
	}

    protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
    {
		//API基本解析
		var param = (HalloweenHouse2.RoutineParam)param_;
		var decoHouse = (HalloweenHouse2)decoparts;

		defaultPosition = GetPosition();
		Vector3 entryPosition = decoparts.transform.localPosition + param.entryPoint;
		Vector3 thresholdPosition = decoparts.transform.localPosition + param.thresholdPoint;
		Vector3 stayPosition = decoparts.transform.localPosition + param.stayPoint;
		
		//待機ルーチン
		{
			//待機表示
			{
				UpdateCharacterDivision( true );
			}
			
			//待機直前の待機
			{
				animeManager.Play( CharaAnime.Wait );
				yield return new WaitForSeconds(0.5f);
			}
			
			// The house's own animation is locked, and any clip still running must end before the
			// door opens; it is unlocked again once the cat is seated.
			decoHouse.RequestLockAnimation(true);
			while(decoHouse.IsAnimating())
			{
				yield return null;
			}
			decoHouse.OpenDoor();
		}
		
		//フェーズ１：お部屋に入る
		{
			animeManager.Play( CharaAnime.Run );
			
			//キャラの座標移動
			{
				float limit = param.thresholdPointReachTime;
				float now = 0;
				while(now < limit)
				{
					now += Time.deltaTime;
					// Vector3.Lerp clamps its fraction to 0..1, so a last frame where now passes
					// limit (1.02 over 1.0) lands exactly on the threshold. A limit of 0 skips the
					// loop and leaves the cat where it is.
					Vector3 position = Vector3.Lerp(entryPosition, thresholdPosition, now/limit);
					SetPosition( position );
					yield return null;
				}
			}
		}
		
		yield return null;
		
		//フェーズ２：階段を上る
		{
			animeManager.Play( CharaAnime.Run );
			
			//キャラの座標移動
			{
				float limit = param.stayPointReachTime;
				float now = 0;
				while(now < limit)
				{
					now += Time.deltaTime;
					Vector3 position = Vector3.Lerp(thresholdPosition, stayPosition, now/limit);
					SetPosition( position );
					yield return null;
				}
			}
		}
		
		yield return null;
		
		//フェーズ３：椅子に座る
		{
			decoHouse.CloseDoor();
			decoHouse.RequestLockAnimation(false);
			
			playing = true;
			decoHouse.SetLight(true);
			animeManager.Play( CharaAnime.Sit );
			Vector3 sitDownPosition = character.transform.localPosition;
			// The 0.1 step forward for sitting is undone by the 0.1 step back taken before
			// leaving.
			sitDownPosition += Vector3.forward * 0.1f;
			SetPosition( sitDownPosition );
			UpdateCharacterDivision( false );
			base.RunAsyncAndBlockedResume(_FirstStayAnimation(param.stayAnimTime));

			yield return null;
		}

		//フェーズ４：ゆっくりしゃがんでいる
		{
			// Integer Random.Range excludes the max, so minStayCount 2 and maxStayCount 5 give 2,
			// 3 or 4 rounds; an abort request ends the rounds early.
			int stayCount = Random.Range(param.minStayCount,param.maxStayCount);
			while( stayCount > 0 && !RequestingAbort() )
			{
				base.RunAsyncAndBlockedResume(_StayAnimation(param.stayAnimTime));

				--stayCount;
				yield return null;
			}
		}

		//フェーズ５：椅子から立って帰宅
		{
			decoHouse.RequestLockAnimation(true);
			// Leaving waits until the house is idle and reports that the cat may exit.
			while(decoHouse.IsAnimating() || !decoHouse.CanExitRoom())
			{
				yield return null;
			}
			
			Vector3 sitUpPosition = character.transform.localPosition;
			sitUpPosition += Vector3.back * 0.1f;
			SetPosition( sitUpPosition );
			
			playing = false;
			decoHouse.SetLight(false);
			decoHouse.OpenDoor();
			
			animeManager.Play( CharaAnime.Run );
			
			//キャラの座標移動
			{
				float limit = param.stayPointReachTime;
				float now = 0;
				while(now < limit)
				{
					now += Time.deltaTime;
					Vector3 position = Vector3.Lerp(stayPosition, thresholdPosition, now/limit);
					SetPosition( position );
					yield return null;
				}
			}
			
			yield return null;
		}
		
		//フェーズ６：おうちを出る
		{
			SetNormalizePosition();
			animeManager.Play( CharaAnime.Run );
			
			//キャラの座標移動
			{
				float limit = param.thresholdPointReachTime;
				float now = 0;
				while(now < limit)
				{
					now += Time.deltaTime;
					Vector3 position = Vector3.Lerp(thresholdPosition, entryPosition, now/limit);
					SetPosition( position );
					yield return null;
				}
			}

			yield return null;
		}

		//終了ルーチン
		{
			decoHouse.CloseDoor();
			decoHouse.RequestLockAnimation(false);
			
			// Random.Range(0,4) gives 0 to 3; a 3 matches no case, so the cat leaves without a
			// reaction.
			switch(Random.Range(0,4))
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
			}
		}
    }

	/// <summary>
	/// First seated round: plays the house's tap animation, waits animTime, then one more second.
	/// </summary>
	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		var decoHouse = (HalloweenHouse2)decoparts;
		
		{
			float now = 0;
			float limit = animTime;
			decoHouse.PlayTapAnimation();
			while(now < limit)
			{
				now += Time.deltaTime;
				yield return null;
			}
			yield return new WaitForSeconds(1f);
		}
	}
	
	/// <summary>
	/// Later rounds play the house animation and wait animTime plus a random 0.1–0.5 s pause.
	/// </summary>
	protected IEnumerator _StayAnimation(float animTime)
	{
		var decoHouse = (HalloweenHouse2)decoparts;
		
		{
			float now = 0;
			float limit = animTime;
			decoHouse.PlayAnimation();
			while(now < limit)
			{
				now += Time.deltaTime;
				yield return null;
			}
			yield return new WaitForSeconds(Random.Range(0.1f,0.5f));
		}
	}
	
	/// <summary>
	/// Sides are the reverse of the coffin and dead-tree states: entering shows the back, on the
	/// left when HasTurned and on the right otherwise; leaving shows the front with the sides
	/// swapped.
	/// </summary>
	void UpdateCharacterDivision( bool IsEnteringRoom )
	{
		if( IsEnteringRoom ){
			character.SetBack();
			if(objManager.HasTurned){
				character.SetLeft();
			}else{
				character.SetRight();
			}
		}else{
			character.SetFront();
			if(objManager.HasTurned){
				character.SetRight();
			}else{
				character.SetLeft();
			}
		}
	}
}
