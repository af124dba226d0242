/*
 * Runs a character's visit to a DrarivanBus: Assign grants a parameter set, then the character
 * walks to the door, jumps in, stands or sits at the action point, loops stay animations, jumps
 * out and walks back to the entry point, where ExitDeco releases it. Each door pass is bracketed
 * by RequestLockAnimation and waits on the bus's IsAnimating and CanExitRoom. OnFinished and
 * OnDecopartsMoving tidy up after a visit that is cut short.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using System.Collections;

public class CharacterState_Decoparts_DrarivanBus : CharacterState_DecopartsBase
{
	private DrarivanBus.RoutineParam routineParam;
	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_DrarivanBus(Character chara, 
												   CharacterAnimeManager anime, 
												   object param, 
												   bool resume)
		: base(chara, anime, CharacterState.Decoparts_DrarivanBus)
	{}

	/// <summary>
	/// The base teardown runs first. Finish gets the useFlag only when Assign granted a visit;
	/// routineParam stays null after a refusal, so Finish is skipped. The shadow is turned back on
	/// because the jump steps switch it off.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished ();

		if (decoparts != null) {
			if (routineParam != null) {
				((DrarivanBus)decoparts).Finish(routineParam.useFlag);
			}
            animeManager.SetActiveShadow(true);
		}
	}

	/// <summary>
	/// This is an iterator, so none of these resets run until the returned enumerator is first
	/// advanced. Scale and rotation go back to identity before the door and parameters are reset.
	/// </summary>
	override protected IEnumerator OnDecopartsMoving()
	{
		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			((DrarivanBus)decoparts).ResetDoor();
			((DrarivanBus)decoparts).ResetParam();
		}

		// 遷移時点で動作中だった場合は、動作を中断する
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        animeManager.SetActiveShadow(true);

		yield return null;
	}

	override protected IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		var drarivanBus = (DrarivanBus)decoparts;
		// A null result means the bus gave this character no slot, so the routine ends at once.
		routineParam = drarivanBus.Assign(character);
		if (routineParam == null) {
			yield break;
		}

		// Every waypoint is an offset from the bus's local position as read at this moment.
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 entryPosition = basePosition + routineParam.entryPoint;
		Vector3 middlePosition = basePosition + routineParam.middlePoint;
		Vector3 jumpPosition = basePosition + routineParam.jumpPoint;
		Vector3 actionPosition = basePosition + routineParam.actionPoint;


		// ハウス内の画像に合わせて 描画順と向きを調整
		UpdateCharacterDivision(true);

		// 一時停止
		animeManager.Play(CharaAnime.Wait, null, false);
		yield return new WaitForSeconds(0.5f);

		// Locking first and waiting until IsAnimating is false keeps the door from opening over a
		// running bus animation.
		drarivanBus.RequestLockAnimation(true);
		while (drarivanBus.IsAnimating()) {
			yield return null;
		}

		// ハウス訪問開始
		drarivanBus.OpenDoor();

		// ドア前まで移動
		SetLookDirection(middlePosition);
		GotoWalkLinerNoNormalize(middlePosition, null, 1.0f);
		yield return null;

        drarivanBus.PlayRandomSE();

		// 跳ぶ
		SetLookDirection(jumpPosition);
        animeManager.SetActiveShadow(false);
		PlayJumpMotionAsync(jumpPosition, DEFAULT_JUMP_SPEED, 0.01f);  // 座る場所に移動開始
		yield return null;
        animeManager.SetActiveShadow(true);

		drarivanBus.CloseDoor();
		drarivanBus.RequestLockAnimation(false);

		// 退出を止めておくフラグ
		playing = true;

		if(routineParam.standing){
			GotoWalkLinerNoNormalize(actionPosition, null, 1.0f);
			yield return null;
			Character.DIRECTION standDirection = jumpPosition.x < actionPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left;
			character.Direction = standDirection;

			animeManager.Play(CharaAnime.Wait, null, false);
		}
		else{
			// With actionStartTiming 0.5 this target lies halfway between the jump and action
			// points. A seated character faces the other way from a standing one: Left when
			// jumpPosition.x is smaller.
			Vector3 sitMiddlePosition = Vector3.Lerp(jumpPosition, actionPosition, routineParam.actionStartTiming);
			KeepGotoNoNormalize(sitMiddlePosition);
			Character.DIRECTION sitDirection = jumpPosition.x < actionPosition.x ? Character.DIRECTION.Left : Character.DIRECTION.Right;
			character.Direction = sitDirection;
			
			// 座る
			animeManager.Play(CharaAnime.Sitdown, null, false);
			float t = 0f;
			float time = routineParam.actionTime;
			// Slides from the jump point to the action point over actionTime seconds. Vector3.Lerp
			// clamps t/time at 1, so an overshooting last frame lands exactly on actionPosition. A
			// zero or negative actionTime skips the slide.
			while(t < time){
				t += Time.deltaTime;
				SetPosition(Vector3.Lerp(jumpPosition, actionPosition, t/time));
				yield return null;
			}
			character.Direction = sitDirection;

			// Random.Range(0, 2) returns 0 or 1, so each loop pose is picked half the time.
			if(UnityEngine.Random.Range(0, 2) != 1){
                animeManager.PlayLoop(CharaAnime.SitSide_ShakeHand, false);
			}else{
				animeManager.PlayLoop(CharaAnime.Sit, false);
			}
		}

		RunAsyncAndBlockedResume(_FirstStayAnimation(routineParam.stayAnimTime));
		yield return null;

		// The integer Random.Range excludes its maximum: minStayCount 2 and maxStayCount 5 give 2
		// to 4 stay animations. An abort request stops the loop early.
		for (int stayCount = UnityEngine.Random.Range(routineParam.minStayCount, routineParam.maxStayCount); stayCount > 0 && !RequestingAbort(); --stayCount)
		{
			RunAsyncAndBlockedResume(_StayAnimation(routineParam.stayAnimTime));
			yield return null;
		}

		drarivanBus.RequestLockAnimation(true);
		while (drarivanBus.IsAnimating() || !drarivanBus.CanExitRoom())
		{
			yield return null;
		}
		// ハウス訪問終了
		
		// 駄々こね終了
		if(routineParam.standing){
			GotoWalkLinerNoNormalize(jumpPosition, null, 1.0f);
			yield return null;
		}else{
			Vector3 sitUpPosition = character.transform.localPosition;
			// The seated character is nudged 0.01 along Vector3.back before walking out.
			sitUpPosition += Vector3.back * 0.01f;
			SetPosition(sitUpPosition);
			GotoWalkLinerNoNormalize(jumpPosition, null, 1.0f);
			yield return null;
		}
		// 退出を止めておくフラグ
		playing = false;
		
		drarivanBus.OpenDoor();
		
		// 外に出る
        animeManager.SetActiveShadow(false);
        SetLookDirection(middlePosition);
		PlayJumpMotionAsync(middlePosition, DEFAULT_JUMP_SPEED, 0.1f);  // 座る場所から離れ始める
		yield return null;
        animeManager.SetActiveShadow(true);
		
		drarivanBus.CloseDoor();
		drarivanBus.RequestLockAnimation(false);
		
		// Values 0 to 3 are possible, and 3 has no case, so one visit in four ends with no
		// reaction.
		switch(UnityEngine.Random.Range(0,4))
		{
		case 0:
			PlayAnimeAsync(CharaAnime.GladMute, 3, false);
			yield return null;
			break;
			
		case 1:
			PlayAnimeAsync(CharaAnime.FarmCare, false);
			yield return null;
			break;
			
		case 2:
			PlayAnimeAsync(CharaAnime.Tumble, false);
			yield return null;
			PlayAnimeAsync(CharaAnime.Surprise, false);
			yield return null;
			break;
		}
		
		GotoWalkLinerNoNormalize(entryPosition, null, 1.0f);
		yield return null;

		// Releases the slot named by entryNo as the last step of a full visit.
		drarivanBus.ExitDeco(routineParam.entryNo);
	}

	/// <summary>
	/// Starts the bus's tap animation, waits animTime seconds by summing frame times, then waits
	/// one more second.
	/// </summary>
	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		var decoHouse = (DrarivanBus)decoparts;
		
		float now = 0.0f;
		float limit = animTime;
		
		decoHouse.PlayTapAnimation();
		while (now < limit)
		{
			now += Time.deltaTime;
			
			yield return null;
		}
		
		yield return new WaitForSeconds(1.0f);
	}
	
	/// <summary>
	/// Works like _FirstStayAnimation, but uses PlayAnimation and ends with a pause drawn from 0.1
	/// to 0.5 seconds.
	/// </summary>
	protected IEnumerator _StayAnimation(float animTime)
	{
		var decoHouse = (DrarivanBus)decoparts;
		
		float now = 0.0f;
		float limit = animTime;
		
		decoHouse.PlayAnimation();
		while (now < limit)
		{
			now += Time.deltaTime;
			
			yield return null;
		}
		
		yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.5f));
	}

	/// <summary>
	/// Entering gives a back view, on the left when objManager.HasTurned and on the right
	/// otherwise. Leaving gives a front view on the opposite side. Only the entering form is used
	/// here.
	/// </summary>
	void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		if(IsEnteringRoom)
		{
			// ハウス内の画像に合わせて 描画順と向きを調整
			character.SetBack();
			if(objManager.HasTurned)
			{
				character.SetLeft();
			}
			else
			{
				character.SetRight();
			}
		}
		else
		{
			character.SetFront();
			if(objManager.HasTurned)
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
