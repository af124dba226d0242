/*
 * Takes a character into a pumpkin wagon and back out. After a 0.5 second wait it locks the
 * wagon's animation, waits for it to stop, opens the door and jumps in to landingPoint. It then
 * closes the door, unlocks, lights the wagon and sits near stayPoint through a tap animation and a
 * random number of stay animations. To leave, it locks again and waits until the wagon is idle and
 * CanExitRoom allows it. It then jumps out to entryPoint and may play a reaction. All three points
 * are offsets from the part's localPosition.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_PumpkinWagon : CharacterState_DecopartsBase {
	
	//----------------------------------------------------------------------
	// Public:
	public CharacterState_Decoparts_PumpkinWagon(Character chara ,CharacterAnimeManager anime ,object param ,bool resume) : base(chara ,anime ,CharacterState.Decoparts_PumpkinWagon)
	{
	}
	
	/// <summary>
	/// The shadow is turned back on here because both door jumps switch it off.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();
		if(decoparts != null) {
			((PumpkinWagon)decoparts).Finish();
			animeManager.SetActiveShadow(true);
		}
	}

	//----------------------------------------------------------------------
	// override methods:

	protected override IEnumerator OnDecopartsMoving()
	{
		// defaultPosition is where the character stood when the routine began, so moving the part
		// returns it there and resets the door.
		SetPosition(defaultPosition);
		if(decoparts != null) {
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			((PumpkinWagon)decoparts).ResetDoor();
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		animeManager.SetActiveShadow(true);
		yield return null;
	}
	
	protected override IEnumerator DecopartsRoutine(object param_ ,bool resumed)
	{
		var routineParam = (PumpkinWagon.RoutineParam)param_;
		
		var decoHouse = (PumpkinWagon)decoparts;
		defaultPosition = GetPosition();
		
		var entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		var landingPosition = decoparts.transform.localPosition + routineParam.landingPoint;
		var stayPosition = decoparts.transform.localPosition + routineParam.stayPoint;
		
		UpdateCharacterDivision(true);
		animeManager.Play(CharaAnime.Wait);
		yield return new WaitForSeconds(0.5f);
		decoHouse.RequestLockAnimation(true);
		
		while( decoHouse.IsAnimating() )
		{
			yield return null;
		}
		
		decoHouse.OpenDoor();
		SetLookDirection(stayPosition);
		animeManager.SetActiveShadow(false);
		// The third argument is 0.1 plus jumpOffset on the way in, and plain 0.1 on the way out.
		PlayJumpMotionAsync(landingPosition, DEFAULT_JUMP_SPEED, 0.1f + routineParam.jumpOffset, null);
		yield return null;
		
		animeManager.SetActiveShadow(true);
		decoHouse.CloseDoor();
		decoHouse.RequestLockAnimation(false);
		
		
		playing = true;
		
		decoHouse.SetLight(true);
		
		SetPosition(stayPosition);

		// 座る
		animeManager.Play(CharaAnime.Sit);
		// The seat is stayPoint moved 0.1 units forward.
		var sitDownPosition = character.transform.localPosition;
		sitDownPosition += Vector3.forward * 0.1f;
		SetPosition(sitDownPosition);

		UpdateCharacterDivision(false);

		RunAsyncAndBlockedResume(_FirstStayAnimation(routineParam.stayAnimTime));

		yield return null;
		
		for( var stayCount = Random.Range(routineParam.minStayCount, routineParam.maxStayCount); stayCount > 0 && !RequestingAbort(); --stayCount )
		{
			RunAsyncAndBlockedResume(_StayAnimation(routineParam.stayAnimTime));
			yield return null;
		}
		
		// ワゴンから出る準備.
		decoHouse.RequestLockAnimation(true);
		while( decoHouse.IsAnimating() || !decoHouse.CanExitRoom() ) {
			yield return null;
		}
		
		// The character is put back on landingPosition before the exit jump, so it leaves from
		// where it came in.
		SetPosition(landingPosition);
		playing = false;
		decoHouse.SetLight(false);
		decoHouse.OpenDoor();
		
		SetLookDirection(entryPosition);
		animeManager.SetActiveShadow(false);
		PlayJumpMotionAsync(entryPosition, DEFAULT_JUMP_SPEED, 0.1f, null);
		yield return null;
		
		animeManager.SetActiveShadow(true);
		decoHouse.CloseDoor();
		decoHouse.RequestLockAnimation(false);
		
		
		// Random.Range(0, 4) yields 0 to 3, and a roll of 3 plays no reaction.
		switch(Random.Range(0, 4))
		{
		case 0:
			PlayAnimeAsync(CharaAnime.Glad);
			yield return null;
			break;
		case 1:
			PlayAnimeAsync(CharaAnime.FarmCare);
			yield return null;
			break;
		case 2:
			PlayAnimeAsync(CharaAnime.Tumble);
			yield return null;
			PlayAnimeAsync(CharaAnime.Surprise);
			yield return null;
			break;
		}
	}

	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		var decoHouse = (PumpkinWagon)decoparts;
		
		float now = 0, limit = animTime;
		decoHouse.PlayTapAnimation();
		
		while( now < limit ) {
			now += Time.deltaTime;
			yield return null;
		}
		
		// The first stay lasts animTime plus a fixed 1 second; later stays add a random 0.1 to 0.5
		// seconds instead.
		yield return new WaitForSeconds(1.0f);
	}

	protected IEnumerator _StayAnimation(float animTime)
	{
		var decoHouse = (PumpkinWagon)decoparts;
		
		float now = 0, limit = animTime;
		decoHouse.PlayAnimation();
		
		while( now < limit ) {
			now += Time.deltaTime;
			yield return null;
		}
		
		
		yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
		
	}

	/// <summary>
	/// Entering sets the back view and leaving sets the front view, with the side mirrored when
	/// objManager.HasTurned. For example, when unturned, the character faces right going in and
	/// left coming out.
	/// </summary>
	private void UpdateCharacterDivision(bool IsEnteringRoom_) {
		if(IsEnteringRoom_) {
			character.SetBack();
			if(objManager.HasTurned) {
				character.SetLeft();
			} else {
				character.SetRight();
			}
		} else {
			character.SetFront();
			if(objManager.HasTurned) {
				character.SetRight();
			} else {
				character.SetLeft();
			}
		}
	}

	// データ
	Vector3 defaultPosition = Vector3.zero;
}
