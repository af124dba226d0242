/*
 * Drives a character through one visit to a ToyBlockHouse, with every point given as an offset
 * from the house's local position. It runs to the door, then moves by timed linear steps through
 * the threshold to the stay point. There it takes a pose picked by the action type and plays the
 * house's tap animation once and its stay animation a random number of times. It leaves by way of
 * a middle point and back through the threshold. The position before the visit is kept for
 * OnDecopartsMoving.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// キャラが積み木小屋に入る
/// </summary>
public class CharacterState_Decoparts_ToyBlockHouse : CharacterState_DecopartsBase
{
	private ToyBlockHouse.RoutineParam routineParam;

	/// <summary>
	/// Captured at the start of DecopartsRoutine before any movement; it remains Vector3.zero if
	/// the routine never ran.
	/// </summary>
	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_ToyBlockHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_ToyBlockHouse)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();

		if (decoparts != null && routineParam != null)
		{
			((ToyBlockHouse)decoparts).Finish(routineParam.useFlag);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		SetPosition(defaultPosition);

		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);

			((ToyBlockHouse)decoparts).ResetDoor();
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (ToyBlockHouse.RoutineParam)param_;
		ToyBlockHouse decoHouse = (ToyBlockHouse)decoparts;

		// キャラクター移動前の位置を保存
		defaultPosition = GetPosition();

		// With the house at (3,0,5) and an entryPoint of (0,0,-1), the character runs to (3,0,4).
		Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		Vector3 thresholdPosition = decoparts.transform.localPosition + routineParam.thresholdPoint;
		Vector3 stayPosition = decoparts.transform.localPosition + routineParam.stayPoint;
		Vector3 middle = decoparts.transform.localPosition + routineParam.middlePoint;

		// ドアの前までかえり
		GotoRunningLiner(entryPosition);
		yield return null;

		// 背中を向けて待機
		animeManager.PlayLoop(CharaAnime.Wait);
		SetLookDirection(thresholdPosition);
		animeManager.UpdateImage();
		yield return new WaitForSeconds(0.5f);

		// ドアを操作できなくする
		decoHouse.RequestLockAnimation(true);
		while (decoHouse.IsAnimating())
		{
			yield return null;
		}

		ToyBlockHouse.ActionType m_NowType = routineParam.actionType;

		// ドアを開く
		decoHouse.OpenDoor();

		// キャラがドアを走ってくぐる
		animeManager.PlayLoop(CharaAnime.Run);
		{
			float now = 0.0f;
			float limit = routineParam.thresholdPointReachTime;
			// now is advanced before the Lerp, so the first frame is already partway and the last
			// reaches t of at least 1, which Vector3.Lerp clamps to the target exactly. A reach
			// time of 0 skips the move.
			while (now < limit)
			{
				now += Time.deltaTime;
				Vector3 position = Vector3.Lerp(entryPosition, thresholdPosition, (now / limit));
				SetPosition(position);
				yield return null;
			}
		}
		yield return null;

		// キャラがドアに入って行く
		animeManager.PlayLoop(m_NowType == ToyBlockHouse.ActionType.CRAWL ? CharaAnime.Crawl_Normal_Move : CharaAnime.Walk);
		{
			float now = 0.0f;
			float limit = routineParam.stayPointReachTime;
			while (now < limit)
			{
				now += Time.deltaTime;
				Vector3 position = Vector3.Lerp(thresholdPosition, stayPosition, (now / limit));
				// Walking pins z to the house z plus 0.09, while a crawl follows the interpolated
				// z.
				if (m_NowType != ToyBlockHouse.ActionType.CRAWL)
				{
					var dPos = decoparts.transform.localPosition;
					position.z = dPos.z + 0.09f;
				}
				SetPosition(position);
				yield return null;
			}
		}
		yield return null;

		// ドアを閉める
		decoHouse.CloseDoor();
		// ドアを操作できるようにする
		decoHouse.RequestLockAnimation(false);

		// てれれててんててん
		playing = true;
		// Sitting moves 0.1 forward and 0.7 down: local (1, 2.0, 5) becomes (1, 1.3, 5.1).
		if (routineParam.actionType == ToyBlockHouse.ActionType.SIT || routineParam.actionType == ToyBlockHouse.ActionType.CRAWL)
		{
			animeManager.PlayLoop(CharaAnime.Sit);

			Vector3 sitDownPosition = character.transform.localPosition;
			sitDownPosition += Vector3.forward * 0.1f;
			sitDownPosition.y += -0.7f;

			SetPosition(sitDownPosition);
		}
		else if (routineParam.actionType == ToyBlockHouse.ActionType.SITHALF)
		{
			// SITHALF faces Left on a turned house and Right otherwise; CIRCUS_SIT_HALF uses the
			// opposite pair.
			character.Direction = decoHouse.IsTurned() ? Character.DIRECTION.Left : Character.DIRECTION.Right;

			PlayAnimeAsync(CharaAnime.Glad, 2);
			yield return null;

			animeManager.PlayLoop(CharaAnime.HalfSitting);
			SetPosition(stayPosition);
		}
		else if (routineParam.actionType == ToyBlockHouse.ActionType.SLEEP)
		{
			animeManager.PlayLoop(CharaAnime.Sleeping);
			SetPosition(stayPosition);
		}
		else if (routineParam.actionType == ToyBlockHouse.ActionType.CIRCUS_SIT_HALF)
		{
			LookAround(Random.Range(0, 4));
			yield return null;
			character.Direction = decoHouse.IsTurned() ? Character.DIRECTION.Right : Character.DIRECTION.Left;

			animeManager.PlayLoop(CharaAnime.HalfSitting);
			SetPosition(stayPosition);
		}

		RunAsyncAndBlockedResume(_FirstStayAnimation(decoHouse.m_StayAnimTime));
		yield return null;

		// ちょっと座って平気っぽーい
		for (int stayCount = Random.Range(decoHouse.m_MinStayCount, decoHouse.m_MaxStayCount); stayCount > 0 && !RequestingAbort(); --stayCount)
		{
			RunAsyncAndBlockedResume(_StayAnimation(decoHouse.m_StayAnimTime));
			yield return null;
		}

		// ドアを操作できなくする
		decoHouse.RequestLockAnimation(true);
		while (decoHouse.IsAnimating() || !decoHouse.CanExitRoom())
		{
			yield return null;
		}

		// キャラが少し位置を下げて終り
		Vector3 sitUpPosition = character.transform.localPosition;
		// Moves 0.1 along Vector3.back, for example z 5.1 to 5.0, before the run to the middle
		// point.
		sitUpPosition += Vector3.back * 0.1f;

		SetPosition(sitUpPosition);

		// 座ってたやつをやめる
		playing = false;

		// キャラがドアを走ってくぐる
		animeManager.PlayLoop(CharaAnime.Run);
		SetLookDirection(middle);
		{
			float now = 0.0f;
			float limit = routineParam.stayPointReachTime;
			while (now < limit)
			{
				now += Time.deltaTime;
				Vector3 position = Vector3.Lerp(stayPosition, middle, (now / limit));
				SetPosition(position);
				yield return null;
			}
		}
		yield return null;

		SetNormalizePosition();

		// ドアを開く
		decoHouse.OpenDoor();

		// キャラがドアを走ってくぐる
		animeManager.PlayLoop(m_NowType == ToyBlockHouse.ActionType.CRAWL ? CharaAnime.Crawl_Normal_Wait : CharaAnime.Walk);
		SetLookDirection(thresholdPosition);
		{
			float now = 0.0f;
			// A crawl returns to the threshold over stayPointReachTime and the others over
			// thresholdPointReachTime. z is held at the house z plus reverseOffset throughout.
			float limit = m_NowType == ToyBlockHouse.ActionType.CRAWL ? routineParam.stayPointReachTime : routineParam.thresholdPointReachTime;
			while (now < limit)
			{
				now += Time.deltaTime;
				Vector3 position = Vector3.Lerp(middle, thresholdPosition, (now / limit));
				position.z = decoparts.transform.localPosition.z + decoHouse.reverseOffset;
				SetPosition(position);
				yield return null;
			}
		}
		yield return null;

		// キャラがドアを抜けて外に出る
		animeManager.PlayLoop(CharaAnime.Run);
		SetLookDirection(entryPosition);
		{
			float now = 0.0f;
			float limit = routineParam.thresholdPointReachTime;
			while (now < limit)
			{
				now += Time.deltaTime;
				Vector3 position = Vector3.Lerp(thresholdPosition, entryPosition, (now / limit));
				SetPosition(position);
				yield return null;
			}
		}
		yield return null;

		// ドアを閉める
		decoHouse.CloseDoor();
		// ドアを操作できるようにする
		decoHouse.RequestLockAnimation(false);

		// Values 0 to 2 play Surprise, FarmCare or Tumble, and 3 plays nothing before the final
		// run to the entry point.
		switch (Random.Range(0, 4))
		{
		case 0:
			PlayAnimeAsync(CharaAnime.Surprise);
			yield return null;
			break;
		case 1:
			PlayAnimeAsync(CharaAnime.FarmCare);
			yield return null;
			break;
		case 2:
			PlayAnimeAsync(CharaAnime.Tumble);
			yield return null;
			break;
		}

		GotoRunningLiner(entryPosition);
		yield return null;
	}

	/// <summary>
	/// 滞留最初のアニメーション
	/// </summary>
	/// <param name="animTime"></param>
	/// <returns></returns>
	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		ToyBlockHouse decoHouse = (ToyBlockHouse)decoparts;

		float now = 0.0f;
		float limit = animTime;
		// The tap animation is started once and given animTime seconds of frame time, then one
		// more second through WaitForSecondWithRequestingAbort.
		decoHouse.PlayTapAnimation();
		while (now < limit)
		{
			now += Time.deltaTime;
			yield return null;
		}
		WaitForSecondWithRequestingAbort(1.0f);
		yield return null;
	}

	/// 滞留アニメーション
	protected IEnumerator _StayAnimation(float animTime)
	{
		ToyBlockHouse decoHouse = (ToyBlockHouse)decoparts;

		float now = 0.0f;
		float limit = animTime;
		// Each pass plays the regular animation, counts animTime seconds of frame time, then
		// pauses a random 0.1 to 0.5 seconds.
		decoHouse.PlayAnimation();
		while (now < limit)
		{
			now += Time.deltaTime;
			yield return null;
		}
		yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));	// なんとなくの間
	}

	/// <summary>
	/// SetBack on entering, SetFront on leaving; unturned picks Right on entry and Left on exit,
	/// and objManager.HasTurned swaps them.
	/// </summary>
	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		if (IsEnteringRoom)
		{
			character.SetBack();

			if (objManager.HasTurned)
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

			if (objManager.HasTurned)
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
