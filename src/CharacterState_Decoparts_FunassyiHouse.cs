/*
 * A character state that takes a character to a house-shaped decoration, may play a reaction in
 * front of it, enters through the door and sits for a few stay animations, then walks back out and
 * plays a random closing animation. DecopartsRoutine drives the whole sequence as one coroutine.
 * It uses FunassyiHouse's lock and door calls to coordinate with the house: it requests the lock
 * and waits while the house is animating before opening the door, and releases the lock after
 * closing it. All path points are offsets from the decoration's local position, taken from the
 * routine parameter. defaultPosition and m_Shadow are filled in by the routine and used later by
 * OnDecopartsMoving and OnFinished.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_FunassyiHouse : CharacterState_DecopartsBase
{
	//-----------------
	/// メンバ変数

	object m_Param;

	/// <summary>
	/// Found under the character's "Shadow" child when DecopartsRoutine starts; it stays null if
	/// the routine never ran, which is why OnFinished checks it before resetting the color to
	/// opaque white.
	/// </summary>
	exSprite m_Shadow;

	/// <summary>
	/// Character position captured at the start of DecopartsRoutine, before any movement;
	/// OnDecopartsMoving moves the character back here.
	/// </summary>
	Vector3 defaultPosition = Vector3.zero;

	//-----------------
	/// メンバ関数

	public CharacterState_Decoparts_FunassyiHouse(
		Character chara,
		CharacterAnimeManager anime,
		System.Object param,
		bool resume)
		: base(chara, anime, CharacterState.Decoparts_FunassyiHouse)
	{
	}

	/// <summary>
	/// Calls the base first, then finishes the house and restores the shadow colour; each step is
	/// null-guarded so it also works when the routine never started.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();

		if (decoparts != null)
		{
			var funassyiHouse = ((FunassyiHouse)(this.decoparts));
			funassyiHouse.Finish();
		}

		if (m_Shadow != null)
		{
			m_Shadow.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);			
		}
	}

	/// <summary>
	/// When the decoration is moved, the character is put back at its start point and the
	/// decoration's scale, rotation and door are reset before the base moving routine runs.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		// 影を元の位置に戻す
		SetPosition(defaultPosition);

		if(decoparts != null)
		{
			this.decoparts.transform.localScale = Vector3.one;

			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);

			((FunassyiHouse)(this.decoparts)).ResetDoor();
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(System.Object param_, bool resumed)
	{
		m_Param = param_;

		// 影情報の取得
		m_Shadow = (this.character.transform.Find("Shadow")).GetComponent<exSprite>();

		FunassyiHouse.RoutineParam routineParam = (FunassyiHouse.RoutineParam)param_;
		FunassyiHouse funassyiHouse = (FunassyiHouse)this.decoparts;

		this.defaultPosition = this.GetPosition();

		// The four points are computed once from the decoration's local position at this moment,
		// so they do not follow the decoration if it moves later.
		Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		Vector3 actionPosition = decoparts.transform.localPosition + routineParam.actionPoint;
		Vector3 thresholdPosition = decoparts.transform.localPosition + routineParam.thresholdPoint;
		Vector3 stayPosition = decoparts.transform.localPosition + routineParam.stayPoint;

		KeepGotoNoNormalize(actionPosition); yield return null;

		// Random.value lies in 0..1, so an actionRate of 0.3 gives the reaction branch about 30%
		// of the time and 0 never takes it.
		bool isAction = Random.value < routineParam.actionRate;
		if (isAction)
		{
			// Faces left when the action point is at or left of the entry point, otherwise right.
			character.Direction = (actionPosition.x <= entryPosition.x) ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT;

			animeManager.Play(CharaAnime.Wait, null);
			yield return new WaitForSeconds(1.5f);
			UpdateCharacterDivision(false);

			// The int overload of Random.Range returns 0..9, because the upper bound is excluded.
			// Values 0 to 2 give Surprise (30%), 7, 8 and 9 give one jump, pose or head-bang each
			// (10% apiece), and 3 to 6 fall to Glad (40%).
			float r = Random.Range(0, 10);
			switch ((int)r)
			{
			case 0:
			case 1:
			case 2:
				PlayAnimeAsync(CharaAnime.Surprise); yield return null;
				break;
			case 7:
				PlayAnimeAsync(CharaAnime.FunassyiJumpDrarivan); yield return null;
				break;
			case 8:
				PlayAnimeAsync(CharaAnime.FunassyiPoseDrarivan); yield return null;
				break;
			case 9:
				PlayAnimeAsync(CharaAnime.FunassyiHeadBangingDrarivan); yield return null;
				break;
			default:
				PlayAnimeAsync(CharaAnime.Glad); yield return null;
				break;
			}

			UpdateCharacterDivision(true);

			animeManager.Play(CharaAnime.Wait, null);
			yield return new WaitForSeconds(0.5f);

			// Both branches lock the house and wait until it stops animating before the door is
			// opened below.
			funassyiHouse.RequestLockAnimation(true);
			while (funassyiHouse.IsAnimating())
			{
				yield return null;
			}
		}
		else
		{
			UpdateCharacterDivision(true);

			animeManager.Play(CharaAnime.Wait, null);
			yield return new WaitForSeconds(0.5f);

			funassyiHouse.RequestLockAnimation(true);
			while (funassyiHouse.IsAnimating())
			{
				yield return null;
			}
		}

		// さっさと進んでもらうため、ドアはさっさと開ける
		funassyiHouse.OpenDoor();

		// 家に入る
		animeManager.Play(CharaAnime.Run, null);
		// Time advances by frame delta. Vector3.Lerp clamps t at 1, so the overshooting last frame
		// still lands exactly on the threshold point. A reach time of 0 or less skips the loop,
		// and the character stays at the action point.
		for (float now = 0.0f, limit = routineParam.thresholdPointReachTime; now < limit;)
		{
			now += Time.deltaTime;

			Vector3 position = Vector3.Lerp(actionPosition, thresholdPosition, now / limit);
			SetPosition(position);

			yield return null;
		}

		yield return null;

		funassyiHouse.PlaySE();

		// 家の中に入って座る場所に移動
		animeManager.Play(CharaAnime.Run, null);
		for (float now = 0.0f, limit = routineParam.stayPointReachTime; now < limit;)
		{
			now += Time.deltaTime;

			Vector3 position = Vector3.Lerp(thresholdPosition, stayPosition, now / limit);
			// Inside the house, z is pinned 0.09 above the decoration's z instead of being
			// interpolated.
			position.z = decoparts.transform.localPosition.z + 0.09f;
			SetPosition(position);

			yield return null;
		}

		yield return null;

		// ドアを閉める演出。
		funassyiHouse.CloseDoor();
		funassyiHouse.RequestLockAnimation(false);

		// playing is true only while the character is seated, from the door closing until it
		// stands up.
		playing = true;

		// 腰掛け開始
		animeManager.Play(CharaAnime.Sit, null);
		Vector3 sitDownPosition = this.character.transform.localPosition;
		// Vector3.forward adds 0.1 to z, and the stand-up step below subtracts the same 0.1 with
		// Vector3.back.
		sitDownPosition += Vector3.forward * 0.1f; // 座り位置に少しズラす
		SetPosition(sitDownPosition);
		UpdateCharacterDivision(false);
		RunAsyncAndBlockedResume(_FirstStayAnimation(routineParam.stayAnimTime));
		yield return null;


		// お菓子食べながら本読んだり
		for (int stayCount = Random.Range(routineParam.minStayCount, routineParam.maxStayCount); stayCount > 0 && !RequestingAbort(); --stayCount)
		{
			// The stay count comes from Random.Range(min, max) with max excluded; for example, 2
			// and 5 give 2 to 4 extra stays. The loop also ends early once an abort is requested,
			// and a count of 0 or less skips it.
			RunAsyncAndBlockedResume(_StayAnimation(routineParam.stayAnimTime));
			yield return null;
		}


		// ドアとかちゃんとしといて
		funassyiHouse.RequestLockAnimation(true);
		// Standing up waits both for the house to finish animating and for CanExitRoom to allow
		// it.
		while (funassyiHouse.IsAnimating() || funassyiHouse.CanExitRoom() == false)
		{
			yield return null;
		}


		// 立つ
		Vector3 sitUpPosition = this.character.transform.localPosition;
		sitUpPosition += Vector3.back * 0.1f; // 座り位置に少しズラす
		SetPosition(sitUpPosition);

		playing = false;

		// ドアを開ける演出。
		funassyiHouse.OpenDoor();


		// 座る場所からドアに移動
		animeManager.Play(CharaAnime.Run, null);
		for (float now = 0.0f, limit = routineParam.stayPointReachTime; now < limit;)
		{
			now += Time.deltaTime;

			Vector3 position = Vector3.Lerp(stayPosition, thresholdPosition, now / limit);
			position.z = decoparts.transform.localPosition.z + 0.09f;
			SetPosition(position);

			yield return null;
		}

		yield return null;

		// Called only here, once the character is back at the threshold and before it walks out to
		// the entry point.
		SetNormalizePosition();

		// ドアを基準に移動
		animeManager.Play(CharaAnime.Run, null);
		for (float now = 0.0f, limit = routineParam.thresholdPointReachTime; now < limit;)
		{
			now += Time.deltaTime;

			Vector3 position = Vector3.Lerp(thresholdPosition, entryPosition, now / limit);
			SetPosition(position);

			yield return null;
		}

		yield return null;

		// そして家の外に出てくる
		funassyiHouse.CloseDoor();
		funassyiHouse.RequestLockAnimation(false);

		// 終了後のアニメ
		float r2 = Random.Range(0, 4);
		// Random.Range(0, 4) gives 0..3: 0 plays Glad, 1 plays FarmCare, 2 plays Tumble then
		// Surprise, and 3 plays nothing.
		switch ((int)r2)
		{
		case 0:
			PlayAnimeAsync(CharaAnime.Glad); yield return null;
			break;
		case 1:
			PlayAnimeAsync(CharaAnime.FarmCare); yield return null;
			break;
		case 2:
			PlayAnimeAsync(CharaAnime.Tumble); yield return null;
			PlayAnimeAsync(CharaAnime.Surprise); yield return null;
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// First stay: triggers the house's tap animation, waits animTime by summing frame deltas, then
	/// waits one more second.
	/// </summary>
	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		FunassyiHouse FunassyiHouse = (FunassyiHouse)this.decoparts;
		FunassyiHouse.PlayTapAnimation();
		for (float now = 0f, limit = animTime; now < limit;)
		{
			now += Time.deltaTime;
			yield return null;
		}

		yield return new WaitForSeconds(1f);
	}

	/// <summary>
	/// Later stays trigger the house's regular animation, wait animTime, then add a random pause of
	/// 0.1 to 0.5 seconds.
	/// </summary>
	protected IEnumerator _StayAnimation(float animTime)
	{
		FunassyiHouse FunassyiHouse = (FunassyiHouse)this.decoparts;
		FunassyiHouse.PlayAnimation();
		for (float now = 0f, limit = animTime; now < limit;)
		{
			now += Time.deltaTime;
			yield return null;
		}

		yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
	}

	// 部屋の入出時にキャラクター分け
	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		// Entering sets the back view, with the left side when objManager.HasTurned and the right
		// otherwise; leaving sets the front view with the sides swapped.
		if (IsEnteringRoom)
		{
			// 後ろ(左右)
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
			// 前(左右)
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
