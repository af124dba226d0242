/*
 * Walks a character into a door house decoration, sits it there for a while and walks it back out.
 * DecopartsRoutine is the main coroutine: it waits, opens the door, moves from an entry point to a
 * threshold point and on to a stay point, then runs a random number of stay cycles. After that it
 * reverses the path and plays a random reaction. The routine parameter, the shadow sprite and the
 * start position are kept in fields so that OnDecopartsMoving and OnFinished can reposition the
 * character or reset the door and shadow later. The door is locked with RequestLockAnimation(true)
 * around each pass through it and released after it closes.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_DecoHouseWithDoorLight : CharacterState_DecopartsBase
{
	private object m_Param;
	private exSprite m_Shadow;

	/// <summary>
	/// Character position captured when the routine starts; OnDecopartsMoving moves the character
	/// back here before it places it at the entry point.
	/// </summary>
	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_DecoHouseWithDoorLight (Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base (chara, anime, CharacterState.Decoparts_DecoHouseWithDoorLight)
	{
	}

	public override void OnFinished ()
	{
		base.OnFinished ();
		if (decoparts != null) {
			((DecoHouseWithDoorLight)decoparts).Finish ();
		}

		// m_Shadow is only assigned once DecopartsRoutine has run, so this reset to opaque white
		// is skipped if the routine never started.
		if (m_Shadow != null) {
			m_Shadow.color = new Color (1f, 1f, 1f, 1f);
		}
	}

	protected override IEnumerator OnDecopartsMoving ()
	{
		SetPosition (defaultPosition);

		// The decoration's scale and rotation are reset before the door is reset, so the entry
		// point below is computed from an unscaled decoration.
		if (decoparts != null) {
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler (Vector3.zero);
		}

		if (decoparts != null) {
			if (decoparts is DecoHouseWithDoorLight) {
				((DecoHouseWithDoorLight)decoparts).ResetDoor ();
				// The entry point is an offset from the decoration's current local position, so
				// after a move the character stands in front of the door at its new location.
				if (m_Param != null && m_Param is DecoHouseWithDoorLight.RoutineParam) {
					Vector3 basePosition = decoparts.transform.localPosition;
					SetPosition (basePosition + ((DecoHouseWithDoorLight.RoutineParam)m_Param).entryPoint);
				}
			} else if (decoparts is Halloween15ClockTower) {
				((Halloween15ClockTower)decoparts).DecoPartsMove ();
			} else {
				DecoHouseWithDoorLight house = decoparts as DecoHouseWithDoorLight;
				if (house != null) {
					house.ResetDoor ();
				}
			}
		}

		// The base moving coroutine runs blocked, and only then does this coroutine yield once and
		// end.
		RunAsyncAndBlockedResume (base.OnDecopartsMoving (), null, null);

		yield return null;
	}

	protected override IEnumerator DecopartsRoutine (object param_, bool resumed)
	{
		m_Param = param_;
		// Expects a child named "Shadow" carrying an exSprite on the character.
		m_Shadow = this.character.transform.Find ("Shadow").GetComponent<exSprite> ();
		DecoHouseWithDoorLight.RoutineParam param = (DecoHouseWithDoorLight.RoutineParam)param_;
		DecoHouseWithDoorLight decoHouse = (DecoHouseWithDoorLight)decoparts;

		//Initialize
		defaultPosition = GetPosition ();
		// Each point is an offset added to the decoration's local position; for example, a
		// decoration at (2,0,0) with entryPoint (-1,0,0) gives an entry position of (1,0,0).
		Vector3 entryPosition = decoparts.transform.localPosition + param.entryPoint;
		Vector3 thresholdPosition = decoparts.transform.localPosition + param.thresholdPoint;
		Vector3 stayPosition = decoparts.transform.localPosition + param.stayPoint;
		bool isAutoDirection = param.isAutoDirection;

		// Sets back-facing with a side chosen from HasTurned; the auto-direction check below may
		// then override left or right.
		UpdateCharacterDivision (true);

		if (isAutoDirection) {
			// Example: an entry x of 2 and a threshold x of 1.5 give -0.5, so the character faces
			// left while walking in.
			float dirVectorX = thresholdPosition.x - entryPosition.x;
			if (dirVectorX < 0f) {
				this.character.SetLeft ();
			} else {
				this.character.SetRight ();
			}
		}

		PlayLoop (CharaAnime.Wait);
		yield return new WaitForSeconds (0.5f);

		//Open door
		decoHouse.RequestLockAnimation (true);
		// Waits until no decoration animation is running before the door is opened.
		while (decoHouse.IsAnimating ()) {
			yield return null;
		}
		decoHouse.OpenDoor ();

		this.animeManager.Play (CharaAnime.Run, null, false);
		// On the last frame, now can pass limit, but Vector3.Lerp clamps t to 1, so the character
		// ends exactly on the threshold. If the reach time is zero or less, the loop is skipped
		// and the character does not move.
		for (float now = 0f, limit = param.thresholdPointReachTime; now < limit;) {
			now += Time.deltaTime;
			Vector3 position = Vector3.Lerp (entryPosition, thresholdPosition, now / limit);
			SetPosition (position);
			yield return null;
		}
		yield return null;

		//入る時と座る位置は離れているので入る位置に移動しているように見えるはず
		this.animeManager.Play (CharaAnime.Run, null, false);
		// Uses the same clamped interpolation, from the threshold to the stay point over
		// stayPointReachTime.
		for (float now = 0f, limit = param.stayPointReachTime; now < limit;) {
			now += Time.deltaTime;
			Vector3 position = Vector3.Lerp (thresholdPosition, stayPosition, now / limit);
			SetPosition (position);
			yield return null;
		}
		yield return null;
		decoHouse.CloseDoor ();
		decoHouse.RequestLockAnimation (false);

		//停止状態に
		playing = true;
		// The character is nudged 0.1 along +z while seated; the matching back step before it
		// stands up undoes this.
		this.animeManager.Play (CharaAnime.Sit, null, false);
		Vector3 sitDownPosition = this.character.transform.localPosition;
		sitDownPosition += Vector3.forward * 0.1f;
		SetPosition (sitDownPosition);

		UpdateCharacterDivision (false);

		// The first stay cycle plays the house's tap animation, and later cycles use its plain
		// animation.
		RunAsyncAndBlockedResume (this._FirstStayAnimation (param.stayAnimTime), null, null);

		yield return null;

		//座る
		for (int stayCount = Random.Range (param.minStayCount, param.maxStayCount); stayCount > 0 && !RequestingAbort (); --stayCount) {
			RunAsyncAndBlockedResume (this._StayAnimation (param.stayAnimTime), null, null);
			yield return null;
		}

		//立ち上がる
		//位置を変更する
		decoHouse.RequestLockAnimation (true);
		// The door only opens again once no animation is running and the house reports that the
		// room can be exited.
		while (decoHouse.IsAnimating () || !decoHouse.CanExitRoom ()) {
			yield return null;
		}
		Vector3 sitUpPosition = this.character.transform.localPosition;
		sitUpPosition += Vector3.back * 0.1f;
		SetPosition (sitUpPosition);

		//ドアから出るように向き変更
		if (isAutoDirection) {
			// The side is recomputed for the way out. For example, with a threshold x of 1 and a
			// stay x of 3, the difference is -2, so the character faces left.
			float dirVectorX = thresholdPosition.x - stayPosition.x;
			if (dirVectorX < 0f) {
				this.character.SetLeft ();
			} else {
				this.character.SetRight ();
			}
		}

		playing = false;

		//歩いてドアから出る
		//停止状態から戻る
		//ドアを開ける
		decoHouse.OpenDoor ();

		this.animeManager.Play (CharaAnime.Run, null, false);
		for (float now = 0f, limit = param.stayPointReachTime; now < limit;) {
			now += Time.deltaTime;
			Vector3 position = Vector3.Lerp (stayPosition, thresholdPosition, now / limit);
			//普通に表示させると、店の前に出ているように見えるので
			//暫らく店の中に隠れている風に見せる
			position.z = decoparts.transform.localPosition.z + 0.09f;
			SetPosition (position);
			yield return null;
		}
		yield return null;
		SetNormalizePosition ();

		//歩いてドアから出る
		this.animeManager.Play (CharaAnime.Run, null, false);
		// Walks back from the threshold to the entry point over the same time that was used on the
		// way in.
		for (float now = 0; now < param.thresholdPointReachTime;) {
			now += Time.deltaTime;
			Vector3 position = Vector3.Lerp (thresholdPosition, entryPosition, now / param.thresholdPointReachTime);
			SetPosition (position);
			yield return null;
		}
		yield return null;
		//Close door
		decoHouse.CloseDoor ();
		decoHouse.RequestLockAnimation (false);

		//ドアを閉める
		//何かリアクションして終了
		switch (UnityEngine.Random.Range (0, 4)) {
		case 0:
			PlayAnimeAsync (CharaAnime.Glad);
			yield return null;
			break;
		case 1:
			this.PlayAnimeAsync (CharaAnime.FarmCare);
			yield return null;
			break;
		case 2:
			PlayAnimeAsync (CharaAnime.Tumble);
			yield return null;
			PlayAnimeAsync (CharaAnime.Surprise);
			yield return null;
			break;
		}
	}

	/// <summary>
	/// Starts the tap animation, counts frame deltas until animTime has passed, then calls the
	/// abort-aware one-second wait.
	/// </summary>
	protected IEnumerator _FirstStayAnimation (float animTime)
	{
		DecoHouseWithDoorLight decoHouse = (DecoHouseWithDoorLight)decoparts;

		float now = 0f;
		float limit = animTime;

		decoHouse.PlayTapAnimation ();

		while (now < limit) {
			now += Time.deltaTime;
			yield return null;
		}

		WaitForSecondWithRequestingAbort (1.0f);

		yield return null;
	}

	/// <summary>
	/// Starts the house animation, waits animTime, then pauses for a random 0.1 to 0.5 seconds
	/// before the next cycle.
	/// </summary>
	protected IEnumerator _StayAnimation (float animTime)
	{
		DecoHouseWithDoorLight decoHouse = (DecoHouseWithDoorLight)decoparts;

		float now = 0f;
		float limit = animTime;

		decoHouse.PlayAnimation ();

		while (now < limit) {
			now += Time.deltaTime;
			yield return null;
		}

		yield return new WaitForSeconds (UnityEngine.Random.Range (0.1f, 0.5f));
	}

	/// <summary>
	/// Entering faces back, with the side taken from HasTurned; otherwise the character faces front
	/// with the opposite side. For example, when HasTurned is false, it faces right going in and
	/// left once seated.
	/// </summary>
	private void UpdateCharacterDivision (bool IsEnteringRoom)
	{
		if (IsEnteringRoom) {
			this.character.SetBack ();
			if (objManager.HasTurned) {
				this.character.SetLeft ();
			} else {
				this.character.SetRight ();
			}
		} else {
			this.character.SetFront ();
			if (objManager.HasTurned) {
				this.character.SetRight ();
			} else {
				this.character.SetLeft ();
			}
		}
	}
}
