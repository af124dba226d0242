/*
 * Takes a character through a tree house with a single door and out the same way. It locks the
 * house animation, opens the door, lerps from the entrance to the threshold and on to the stay
 * point, closes the door, sits for a random number of animation rounds and waits until exiting is
 * allowed. It then retraces the two legs in reverse. Times and stay counts come from the routine
 * param rather than the house, and UpdateCharacterDivision sets the facing for entering and for
 * sitting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_FruitsTreeHouse : CharacterState_DecopartsBase
{
	private object m_Param = null;
	private exSprite m_Shadow = null;
	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_FruitsTreeHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_FruitsTreeHouse)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if(decoparts != null){
			((FruitsTreeHouse)decoparts).Finish();
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// This restores the position saved at routine start and resets the tree house's scale and
		// rotation before notifying it and running the base handling.
		SetPosition(defaultPosition);
		if(decoparts != null){
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			((FruitsTreeHouse)decoparts).DecopartsMoved();
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Param = param_;
		m_Shadow = character.transform.Find("Shadow").GetComponent<exSprite>();
		FruitsTreeHouse.RoutineParam routineParam = (FruitsTreeHouse.RoutineParam)param_;
		FruitsTreeHouse decoHouse = (FruitsTreeHouse)decoparts;

		// The first lerp starts at entryPosition, so the character is placed there on the first
		// frame, wherever it stood before.
		defaultPosition = GetPosition();
		Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		Vector3 thresholdPosition = decoparts.transform.localPosition + routineParam.thresholdPoint;
		Vector3 stayPosition = decoparts.transform.localPosition + routineParam.stayPoint;

		// Entering faces the back, turned left when the object manager has turned and right
		// otherwise.
		UpdateCharacterDivision(true);

		//扉の前で待機
		{
			PlayLoop(CharaAnime.Wait);
			yield return new WaitForSeconds(0.5f);

			//扉アニメーションoff
			decoHouse.RequestLockAnimation(true);
			while(decoHouse.IsAnimating()){
				yield return null;
			}

			//扉が開く
			decoHouse.OpenDoor();

			//入口～入口少し入ったとこ
			animeManager.PlayLoop(CharaAnime.Run);
			{
					// now is advanced before lerping, and Lerp clamps the last frame onto the
					// target; a reach time of 0 skips the move.
					float now = 0.0f;
					float limit = routineParam.thresholdPointReachTime;
					while(now < limit){
						now += Time.deltaTime;
						Vector3 position = Vector3.Lerp(entryPosition, thresholdPosition, now/limit);
						SetPosition(position);
						yield return null;
					}
			}

			yield return null;

			animeManager.PlayLoop(CharaAnime.Run);
			//しばらく歩き滑る動き
			{
				float now = 0.0f;
				float limit = routineParam.stayPointReachTime;
				while(now < limit){
					now += Time.deltaTime;
					Vector3 position = Vector3.Lerp(thresholdPosition, stayPosition, now/limit);
					//zだけ上げる
					Vector3 localPos = decoparts.transform.localPosition;
					position.z = localPos.z + 0.09f;
					SetPosition(position);
					yield return null;
				}
			}

			yield return null;

			//扉が閉まる
			decoHouse.CloseDoor();
			decoHouse.RequestLockAnimation(false);
		}

		//滞在
		{
			playing = true;
			animeManager.Play(CharaAnime.Sit);
			Vector3 sitDownPosition = character.transform.localPosition;
			sitDownPosition += Vector3.forward * 0.1f;
			SetPosition(sitDownPosition);
			// While seated the character faces the front, with the sides swapped compared to
			// entering.
			UpdateCharacterDivision(false);

			RunAsyncAndBlockedResume(_FirstStayAnimation(routineParam.stayAnimTime), null);
			yield return null;

			// The max is exclusive: minStayCount 2 and maxStayCount 5 give 2 to 4 rounds, and an
			// abort request ends them early.
			int stayCount = Random.Range(routineParam.minStayCount, routineParam.maxStayCount);
			while(stayCount > 0 && !RequestingAbort()){
				RunAsyncAndBlockedResume(_StayAnimation(routineParam.stayAnimTime), null);
				yield return null;
				--stayCount;
			}

			decoHouse.RequestLockAnimation(true);
			// Both conditions must hold before standing up.
			while(decoHouse.IsAnimating() || !decoHouse.CanExitRoom()){
				yield return null;
			}
			Vector3 sitUpPosition = character.transform.localPosition;
			sitUpPosition += Vector3.back * 0.1f;
			SetPosition(sitUpPosition);
			playing = false;
		}

		//退場
		{
			decoHouse.OpenDoor();
			//入口まで移動
			animeManager.PlayLoop(CharaAnime.Run);
			{
				float now = 0.0f;
				float limit = routineParam.stayPointReachTime;
				while(now < limit){
					now += Time.deltaTime;
					Vector3 position = Vector3.Lerp(stayPosition, thresholdPosition, now/limit);
					// The way out keeps the same raised indoor depth as the way in.
					position.z = decoparts.transform.localPosition.z + 0.09f;
					SetPosition(position);
					yield return null;
				}
			}

			yield return null;

			//普通に通り過ぎる
			SetNormalizePosition();
			animeManager.PlayLoop(CharaAnime.Run);
			{
				float now = 0.0f;
				float limit = routineParam.thresholdPointReachTime;
				while(now < limit){
					now += Time.deltaTime;
					Vector3 position = Vector3.Lerp(thresholdPosition, entryPosition, now/limit);
					// On the last leg depth is fixed 0.15 in front of the threshold's z rather
					// than following the lerp.
					position.z = thresholdPosition.z + -0.15f;
					SetPosition(position);
					yield return null;
				}
			}

			yield return null;
			decoHouse.CloseDoor();
			decoHouse.RequestLockAnimation(false);

			// Case 3 has no branch, so one exit in four plays no reaction.
			switch(Random.Range(0, 4)){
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
	}


	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		FruitsTreeHouse decoHouse = (FruitsTreeHouse)decoparts;

		float now = 0.0f;
		float limit = animTime;
		decoHouse.PlayTapAnimation();
		while(now < limit){
			now += Time.deltaTime;
			yield return null;
		}

		WaitForSecondWithRequestingAbort(1.0f);
		yield return null;
	}

	protected IEnumerator _StayAnimation(float animTime)
	{
		FruitsTreeHouse decoHouse = (FruitsTreeHouse)decoparts;

		float now = 0.0f;
		float limit = animTime;
		decoHouse.PlayAnimation();
		while(now < limit){
			now += Time.deltaTime;
			yield return null;
		}

		yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
	}

	/// <summary>
	/// Entering sets the back facing and leaving the front, and each picks the side opposite to the
	/// other for the same HasTurned value.
	/// </summary>
	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		if(IsEnteringRoom)
		{
			character.SetBack();
			if (this.objManager.HasTurned)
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
			if (this.objManager.HasTurned)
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
