/*
 * Drives a character through one visit to a HouseWithWindow decoration: it walks in, sits inside,
 * and then either looks out of the window, just stays, or rides on the house by jumping between
 * landing points. DecopartsRoutine stores the house, its routine parameters and the entry point in
 * fields, then runs one of the three mode coroutines through RunAsyncAndBlockedResume. Those
 * fields are read again by OnDecopartsMoving, which puts the character and the house back into a
 * neutral state, and by OnFinished, which restores the shadow and tells the house to finish.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_HouseWithWindow : CharacterState_DecopartsBase
{
	/// <summary>
	/// Assigned only in DecopartsRoutine, so this and m_Param stay null until the routine starts;
	/// OnFinished and OnDecopartsMoving check for that.
	/// </summary>
	private HouseWithWindow m_Decoparts;
	private HouseWithWindow.RoutineParam	m_Param;
	/// <summary>
	/// The point the character starts from and returns to at the end of each mode;
	/// OnDecopartsMoving snaps the character back here.
	/// </summary>
	private Vector3	m_EntryPos = Vector3.zero;

	public CharacterState_Decoparts_HouseWithWindow(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_HouseWithWindow)
	{
	}

	public override void OnFinished()
	{
		// The shadow is restored on every finish because ride mode hides it and may not reach its
		// end.
		base.OnFinished();

		RestoreShadow();

		// Finish is skipped if the routine never started, because both fields would still be null.
		if( m_Decoparts != null && m_Param != null )
		{
			m_Decoparts.Finish(m_Param.useMask);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// Undoes any mid-visit state before the house moves: shadow back, character at the entry
		// point, house at unit scale with no rotation, door reset and window closed.
		RestoreShadow();

		SetPosition(m_EntryPos);

		if( m_Decoparts != null )
		{
			m_Decoparts.transform.localScale = Vector3.one;
			m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			m_Decoparts.ResetDoor();
			m_Decoparts.CloseWindow();
		}


		//移動完了を待つ
		RunAsyncAndBlockedResume( base.OnDecopartsMoving(), null, null );
		yield return null;
	}


	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		// Both casts throw InvalidCastException if the decoration or parameter has a different
		// type; the entry point is stored before dispatch so that OnDecopartsMoving can use it.
		m_Decoparts = (HouseWithWindow)decoparts;
		m_Param = (HouseWithWindow.RoutineParam)param_;
		m_EntryPos = m_Param.entryPoint;

		// An action type with no case here runs no mode, and the routine ends at once.
		switch (m_Param.actionType)
		{
			case HouseWithWindow.ActionType.WINDOW:
				RunAsyncAndBlockedResume( _WindowMode(), null, null );
				yield return null;
				break;
			case HouseWithWindow.ActionType.ENTERING:
				RunAsyncAndBlockedResume( _StayMode(), null, null );
				yield return null;
				break;
			case HouseWithWindow.ActionType.RIDE:
				RunAsyncAndBlockedResume( _RideMode(), null, null );
				yield return null;
				break;
		}
	}

	/// <summary>
	/// Entering sets the back-facing sprite and leaving sets the front-facing one. The side is
	/// flipped by objManager.HasTurned: entering faces right unless turned, and leaving faces left
	/// unless turned, so leaving always mirrors entering.
	/// </summary>
	private void	UpdateCharacterDivision(bool IsEnteringRoom)
	{
		if (IsEnteringRoom)
		{
			character.SetBack();
			if (objManager.HasTurned == true)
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
			if (objManager.HasTurned == true)
			{
				character.SetRight();
			}
			else
			{
				character.SetLeft();
			}
		}
	}

	//窓モード
	private IEnumerator _WindowMode()
	{
		// Window mode: enter through the threshold to the stay point, sit, lie prone, crawl to the
		// window, rest for a random time, crawl back, and leave the same way.
		HouseWithWindow.EnteringAndWindow	param = m_Param.enteringAndWindowParams;

		Vector3	thresholdPosition = param.thresholdPoint;
		Vector3	stayPosition = param.stayPoint;

		UpdateCharacterDivision(true);

		//待機
		animeManager.Play(CharaAnime.Wait, null, false);
		yield return new WaitForSeconds(0.5f);


		//ドアを開きStay位置に移動
		m_Decoparts.RequestLockAnimation(true);
		// The house's animation is locked first and the door is opened only after any animation in
		// progress ends, so the door animation does not overlap it.
		while (m_Decoparts.IsAnimating())
			yield return null;

		m_Decoparts.OpenDoor();
		GotoRunningLinerNoNormalize(thresholdPosition, false, 1.0f);
		yield return null;

		GotoRunningLinerNoNormalize(stayPosition, false, 1.0f);
		yield return null;

		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
		// While playing is true the house shows its light and smoke; both are switched off again
		// before the door reopens on the way out.
		playing = true;
		m_Decoparts.SetLight(true);
		m_Decoparts.SetSmog(true);

		//座ってウィンドウから外を見る
		animeManager.Play(CharaAnime.Sit, null, false);
		Vector3 sitDownPosition = character.transform.localPosition;
		// Sitting moves the character 0.1 forward, and the step back by 0.1 before leaving undoes
		// it. For example, z 2.0 becomes 2.1 and then 2.0 again.
		sitDownPosition += Vector3.forward * 0.1f;
		SetPosition(sitDownPosition);		//腰掛は１０センチ前へ

		UpdateCharacterDivision(false);

		//横臥に変更
		PlayLoop(CharaAnime.LieProne);
		yield return null;
		yield return new WaitForSeconds(2.0f);

		//窓前に移動
		SetPosition(param.windowFromPoint);
		yield return null;

		//窓を開ける
		m_Decoparts.OpenWindow();
		yield return null;

		//窓のフチに移動して顎を乗せ外を見る
		PlayAnimeAndMoveAsync(CharaAnime.LieProne, param.windowThresholdPoint, 0.2f);
		yield return null;
		PlayAnimeAndMoveAsync(CharaAnime.LieProne, param.windowToPoint, 0.2f);
		yield return null;
		PlayLoop(CharaAnime.Lay);		//ねそべり
		yield return null;
		// The float overload of Random.Range returns a value between minViewSec and maxViewSec,
		// both ends included.
		WaitForSecondWithRequestingAbort(Random.Range(param.minViewSec, param.maxViewSec));
		yield return null;

		//横臥に変更
		PlayLoop(CharaAnime.LieProne);
		yield return null;

		//窓から退く
		PlayAnimeAndMoveAsync(CharaAnime.LieProne, param.windowThresholdPoint, 0.2f);
		yield return null;
		PlayAnimeAndMoveAsync(CharaAnime.LieProne, param.windowFromPoint, 0.2f);
		yield return null;

		//窓を閉める
		m_Decoparts.CloseWindow();
		yield return null;


		//Stayのポイントに移動する
		SetPosition(param.stayPoint);
		yield return null;

		yield return new WaitForSeconds(2.0f);

		yield return null;

		m_Decoparts.RequestLockAnimation(true);
		// Leaving waits both for the animation to stop and for the house to allow an exit, so the
		// stay can last beyond the random time.
		while (m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom())
			yield return null;

		//立つまでの処理を別途記述
		Vector3 sitUpPosition = character.transform.localPosition;
		sitUpPosition += Vector3.back * 0.1f;
		SetPosition(sitUpPosition);

		playing = false;
		m_Decoparts.SetLight(false);
		m_Decoparts.SetSmog(false);

		m_Decoparts.OpenDoor();
		GotoRunningLinerNoNormalize(thresholdPosition, false, 1.0f);
		yield return null;
		GotoRunningLinerNoNormalize(m_EntryPos, false, 1.0f);
		yield return null;
		// The moves above are the NoNormalize variants, so the position is normalized once the
		// character is back at the entry point.
		SetNormalizePosition();


		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);

		// The integer Random.Range excludes 4, so it gives 0 to 3. Values 0 to 2 play a closing
		// reaction, and 3 plays none.
		switch (Random.Range(0, 4))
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

		yield return null;
	}

	//ステイモードのみ
	private IEnumerator _StayMode()
	{
		// Stay mode follows the same entry and exit as window mode, but between them the character
		// only sits for a random time from minStaySec to maxStaySec.
		HouseWithWindow.Entering	param = m_Param.enteringParams;

		Vector3	thresholdPosition = param.thresholdPoint;
		Vector3	stayPosition = param.stayPoint;

		UpdateCharacterDivision(true);

		//待機
		animeManager.Play(CharaAnime.Wait, null, false);
		yield return new WaitForSeconds(0.5f);


		//ドアを開きStay位置に移動
		m_Decoparts.RequestLockAnimation(true);
		while (m_Decoparts.IsAnimating())
			yield return null;

		m_Decoparts.OpenDoor();
		GotoRunningLinerNoNormalize(thresholdPosition, false, 1.0f);
		yield return null;

		GotoRunningLinerNoNormalize(stayPosition, false, 1.0f);
		yield return null;

		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
		playing = true;
		m_Decoparts.SetLight(true);
		m_Decoparts.SetSmog(true);

		//座る
		animeManager.Play(CharaAnime.Sit, null, false);
		Vector3 sitDownPosition = character.transform.localPosition;
		sitDownPosition += Vector3.forward * 0.1f;
		SetPosition(sitDownPosition);		//腰掛は１０センチ前へ

		UpdateCharacterDivision(false);
		WaitForSecondWithRequestingAbort(Random.Range(param.minStaySec, param.maxStaySec));
		yield return null;

		m_Decoparts.RequestLockAnimation(true);
		while (m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom())
			yield return null;

		//立つまでの処理を別途記述
		Vector3 sitUpPosition = character.transform.localPosition;
		sitUpPosition += Vector3.back * 0.1f;
		SetPosition(sitUpPosition);

		playing = false;
		m_Decoparts.SetLight(false);
		m_Decoparts.SetSmog(false);
		m_Decoparts.OpenDoor();
		GotoRunningLinerNoNormalize(thresholdPosition, false, 1.0f);
		yield return null;
		GotoRunningLinerNoNormalize(m_EntryPos, false, 1.0f);
		yield return null;
		SetNormalizePosition();

		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);

		switch (Random.Range(0, 4))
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

	private IEnumerator _RideMode()
	{
		HouseWithWindow.Riding param = m_Param.ridingParams;

		Vector3	entryPosition = m_Param.entryPoint;
		Vector3[] landingPositions = param.landingPoints;
		Vector3 sleepPosition = param.sleepPoint;
		// The shadow is hidden for the jumps; OnDecopartsMoving and OnFinished restore it.
		HideShadow();

		// Each jump starts from the current position, so the landing points form a chain that
		// begins at wherever the character stands.
		for(int i=0; i<landingPositions.Length; i++)
		{
			Vector3 landingPosition = landingPositions[i];
			Vector3 basePosition = GetPosition();

			// The quadratic curve's control point is the midpoint raised by twice JumpVector,
			// which gives the arc its height.
			Bezier2 b = new Bezier2(basePosition, (basePosition+landingPosition)*0.5f + Character.JumpVector * 2.0f, landingPosition);

			// Direction combines a horizontal flag from x and a depth flag from y: a landing point
			// with larger x and y gives RIGHT | BACK. It is set again after Jump1 plays.
			character.Direction = ((basePosition.x < landingPosition.x) ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT) |
									((basePosition.y < landingPosition.y) ? Character.DIRECTION.BACK : Character.DIRECTION.FRONT);

			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;

			character.Direction = ((basePosition.x < landingPosition.x) ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT) |
									((basePosition.y < landingPosition.y) ? Character.DIRECTION.BACK : Character.DIRECTION.FRONT);

			animeManager.Play(CharaAnime.Jump2, null, false);
			float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);

			// t/limit stays below 1, so the snap after the loop lands exactly on the curve's end.
			// With limit 0.5 and frames of 0.1 the parameters are 0, 0.2, 0.4, 0.6 and 0.8,
			// followed by the snap to 1.0.
			for(float t=0; t<limit; t+=Time.deltaTime)
			{
				SetPosition(b.GetPointAtTime(t/limit));
				yield return null;
			}

			SetPosition(b.GetPointAtTime(1.0f));
			animeManager.PlayLoop(CharaAnime.HalfSitting, false);

			yield return null;
			yield return new WaitForSeconds(0.2f);
		}

		SetLookDirection(sleepPosition);
		GotoWalkLinerNoNormalize(sleepPosition);
		yield return null;

		animeManager.PlayLoop(CharaAnime.Crouch, false);
		WaitForSecondWithRequestingAbort(Random.Range(param.minSleepSec, param.maxSleepSec));
		yield return null;

		// landingPoints must hold at least one point, because its last element is indexed here;
		// the character walks back to it before the jump home.
		SetLookDirection(landingPositions[landingPositions.Length-1]);
		GotoWalkLinerNoNormalize(landingPositions[landingPositions.Length-1]);
		yield return null;

		{
			Vector3 basePosition = landingPositions[landingPositions.Length-1];

			Bezier2 b = new Bezier2(basePosition, (basePosition+entryPosition)*0.5f + Character.JumpVector * 2.0f, entryPosition);

			// This jump uses <= where the outward jumps use <, so an equal x gives RIGHT here but
			// LEFT there.
			character.Direction = ((basePosition.x <= entryPosition.x) ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT) |
									((basePosition.y <= entryPosition.y) ? Character.DIRECTION.BACK : Character.DIRECTION.FRONT);

			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;

			character.Direction = ((basePosition.x <= entryPosition.x) ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT) |
									((basePosition.y <= entryPosition.y) ? Character.DIRECTION.BACK : Character.DIRECTION.FRONT);

			animeManager.Play(CharaAnime.Jump2, null, false);
			float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);

			for(float t=0; t<limit; t+=Time.deltaTime)
			{
				SetPosition(b.GetPointAtTime(t/limit));
				yield return null;
			}
		}

		// The loop never reaches parameter 1, so the character is placed on the entry point
		// directly before the landing animation.
		SetPosition(entryPosition);

		PlayAnimeAsync(CharaAnime.Jump3);
		yield return null;

		yield return null;
	}
}
