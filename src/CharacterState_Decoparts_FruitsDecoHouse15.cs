/*
 * Takes a character through a two-door house. It runs to the entrance, waits for the house's own
 * animation to stop, then enters by one door and leaves by the other, which one depending on
 * routineParam.index. Inside, it sits for a random number of house animation rounds and waits
 * until the house allows leaving before walking out. All points are offsets added to the
 * decoration's local position. The starting position is saved so OnDecopartsMoving can put the
 * character back there, and OnFinished passes the param's useFlag to the house.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_FruitsDecoHouse15 : CharacterState_DecopartsBase
{
	private FruitsDecoHouse15.RoutineParam routineParam = null;
	/// <summary>
	/// Recorded at the start of DecopartsRoutine; stays Vector3.zero if the decoration moves before
	/// the routine runs.
	/// </summary>
	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_FruitsDecoHouse15(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_FruitsDecoHouse15)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if(decoparts != null){
			if(routineParam != null){
				((FruitsDecoHouse15)decoparts).Finish(routineParam.useFlag);
			}
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// The character is put back where the routine started, and the house's scale, rotation and
		// door are reset before the base handling runs.
		SetPosition(defaultPosition);
		if(decoparts != null){
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			((FruitsDecoHouse15)decoparts).ResetDoor();
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (FruitsDecoHouse15.RoutineParam)param_;
		FruitsDecoHouse15 decoHouse = (FruitsDecoHouse15)decoparts;
		defaultPosition = GetPosition();
		Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		Vector3 thresholdPosition = decoparts.transform.localPosition + routineParam.thresholdPoint;
		Vector3 stayPosition = decoparts.transform.localPosition + routineParam.stayPoint;
		Vector3 middleOne = decoparts.transform.localPosition + routineParam.middlePointOne;
		Vector3 middleTwo = decoparts.transform.localPosition + routineParam.middlePointTwo;
		Vector3 exitPoint = decoparts.transform.localPosition + routineParam.exitPoint;
		Vector3 thresholdReversePosition = decoparts.transform.localPosition + routineParam.thresholdReversePoint;

		GotoRunningLiner(entryPosition, followLookDirection: true);
		yield return null;

		//扉の前で待機
		{
			PlayLoop(CharaAnime.Wait);
			SetLookDirection(thresholdPosition);
			yield return new WaitForSeconds(0.5f);

			//扉アニメーションoff
			decoHouse.RequestLockAnimation(true);
			while(decoHouse.IsAnimating()){
				yield return null;
			}
			SetLookDirection(thresholdPosition);

			//扉が開く（二種類）
			int startIndex;
			// Index 0 or above 1 enters by door 0 and leaves by door 1; index 1, or a negative
			// one, uses the opposite pair.
			if(routineParam.index == 0 || routineParam.index > 1){
				startIndex = 0;
			}else{
				startIndex = 1;
			}

			decoHouse.OpenDoor(startIndex);

			//入口～入口少し入ったとこ
			animeManager.Play(CharaAnime.Run);
			{
				// now is advanced before lerping, so the first frame is already past the start;
				// Lerp clamps the final overshoot onto the target. A limit of 0 skips the move
				// entirely.
				float now = 0.0f;
				float limit = decoHouse.m_ThresholdPointReachTime;
				while(now < limit){
					now += Time.deltaTime;
					Vector3 position = Vector3.Lerp(entryPosition, thresholdPosition, now/limit);
					SetPosition(position);
					yield return null;
				}
			}
			yield return null;

			animeManager.Play(CharaAnime.Run);
			//しばらく歩き滑る動き
			{
				float now = 0.0f;
				float limit = decoHouse.m_StayPointReachTime;
				while(now < limit){
					now += Time.deltaTime;
					Vector3 position = Vector3.Lerp(thresholdPosition, stayPosition, now/limit);
					//zだけ上げる
					Vector3 localPos = decoparts.transform.localPosition;
					// Inside the house, depth is fixed 0.09 above the house's z, whatever the lerp
					// gives.
					position.z = localPos.z + 0.09f;
					SetPosition(position);
					yield return null;
				}
			}

			yield return null;

			//扉が閉まる
			decoHouse.CloseDoor(startIndex);
			decoHouse.RequestLockAnimation(false);
		}

		//滞在時間（ランダムで任意に変更する。max以下になるよう設定する）
		//特殊アニメーション（ランダムで再生する）
		{
			playing = true;
			animeManager.Play(CharaAnime.Sit);
			// Sitting shifts 0.1 forward in z and 0.7 down in y; standing later only moves back
			// 0.1 in z, and the next absolute position replaces the rest.
			Vector3 sitDownPosition = character.transform.localPosition;
			sitDownPosition += Vector3.forward * 0.1f;
			sitDownPosition.y -= 7.0f * 0.1f;
			SetPosition(sitDownPosition);

			RunAsyncAndBlockedResume(_FirstStayAnimation(decoHouse.m_StayAnimTime), null);
			yield return null;

			// The int Range excludes the max, so counts run from m_MinStayCount to m_MaxStayCount
			// − 1; an abort request stops the rounds early.
			int stayCount = Random.Range(decoHouse.m_MinStayCount, decoHouse.m_MaxStayCount);
			while(stayCount > 0 && !RequestingAbort()){
				RunAsyncAndBlockedResume(_StayAnimation(decoHouse.m_StayAnimTime), null);
				yield return null;
				--stayCount;
			}

			decoHouse.RequestLockAnimation(true);
			// Leaving waits for both the house animation to stop and CanExitRoom.
			while(decoHouse.IsAnimating() || !decoHouse.CanExitRoom()){
				yield return null;
			}
			Vector3 sitUpPosition = character.transform.localPosition;
			sitUpPosition += Vector3.back * 0.1f;
			SetPosition(sitUpPosition);
			playing = false;
		}

		//中心まで移動してから少し止まる
		animeManager.PlayLoop(CharaAnime.Run);
		// The two middle points are jumped to in one frame each, without interpolation.
		SetPosition(middleOne);
		yield return null;
		//更に少し移動
		SetPosition(middleTwo);
		yield return null;
		PlayLoop(CharaAnime.Wait);
		yield return new WaitForSeconds(0.5f);

		//扉が開く
		int index;
		if(routineParam.index == 0 || routineParam.index > 1){
			index = 1;
		}else{
			index = 0;
		}
		decoHouse.OpenDoor(index);
		//扉から（3）地点まで
		animeManager.PlayLoop(CharaAnime.Run);
		SetLookDirection(thresholdReversePosition);
		{
			float now = 0.0f;
			float limit = decoHouse.m_StayPointReachTime;
			while(now < limit){
				now += Time.deltaTime;
				Vector3 position = Vector3.Lerp(middleTwo, thresholdReversePosition, now/limit);
				//zだけ上げる
				position.z = decoparts.transform.localPosition.z + 0.09f;
				SetPosition(position);
				yield return null;
			}
		}

		yield return null;

		//扉から出口点
		SetNormalizePosition();
		animeManager.PlayLoop(CharaAnime.Run);
		SetLookDirection(exitPoint);
		{
			float now = 0.0f;
			float limit = decoHouse.m_ThresholdPointReachTime;
			while(now < limit){
				now += Time.deltaTime;
				Vector3 position = Vector3.Lerp(thresholdReversePosition, exitPoint, now/limit);
				SetPosition(position);
				yield return null;
			}
		}

		yield return null;

		//扉が閉まる
		decoHouse.CloseDoor(index);
		decoHouse.RequestLockAnimation(false);

		//ランダム（四種類）で任意の動き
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
		GotoRunningLiner(exitPoint, followLookDirection: true);
		yield return null;
	}

	/// <summary>
	/// Starts the house's tap animation and waits animTime seconds by summing frame times.
	/// </summary>
	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		FruitsDecoHouse15 decoHouse = (FruitsDecoHouse15)decoparts;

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

	/// <summary>
	/// Plays one house animation round, waits animTime, then pauses a random 0.1 to 0.5 seconds.
	/// </summary>
	protected IEnumerator _StayAnimation(float animTime)
	{
		FruitsDecoHouse15 decoHouse = (FruitsDecoHouse15)decoparts;

		float now = 0.0f;
		float limit = animTime;
		decoHouse.PlayAnimation();
		while(now < limit){
			now += Time.deltaTime;
			yield return null;
		}

		yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
	}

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
