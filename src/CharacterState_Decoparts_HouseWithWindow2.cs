/*
 * Runs a character's visit to a HouseWithWindow2 decoration: it walks a path to the door, goes in,
 * sits, and then looks out of the window, stays, or rides the house by jumping between landing
 * points. DecopartsRoutine stores the house, its parameters and the entry point in fields, then
 * runs the mode chosen by actionType through RunAsyncAndBlockedResume. Those fields are shared
 * with OnDecopartsMoving, which resets the character and the house, and with OnFinished, which
 * restores the shadow and calls Finish. Door paths are lists walked forward on entry and in
 * reverse on exit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class CharacterState_Decoparts_HouseWithWindow2 : CharacterState_DecopartsBase
{
	/// <summary>
	/// Null until DecopartsRoutine runs; the null checks in OnFinished and OnDecopartsMoving depend
	/// on that.
	/// </summary>
	private HouseWithWindow2 m_Decoparts;
	private HouseWithWindow2.RoutineParam	m_Param;
	/// <summary>
	/// The start and end point of every mode, and the place OnDecopartsMoving puts the character
	/// back.
	/// </summary>
	private Vector3	m_EntryPos = Vector3.zero;
	
	public CharacterState_Decoparts_HouseWithWindow2(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_HouseWithWindow2)
	{
	}
	
	public override void OnFinished()
	{
		base.OnFinished();

		// Ride mode hides the shadow, so it is restored on every finish, including a cut-short
		// visit.
		RestoreShadow();

		// Finish runs only once the routine has set both fields.
		if( m_Decoparts != null && m_Param != null )
		{
			m_Decoparts.Finish(m_Param.useMask);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// Before the house moves, this clears what a visit changed: the character goes to the
		// entry point, and the house gets unit scale, zero rotation, a reset door and a closed
		// window.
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
		// An invalid cast throws here; the entry point must be stored before the mode coroutines
		// read it.
		m_Decoparts = (HouseWithWindow2)decoparts;
		m_Param = (HouseWithWindow2.RoutineParam)param_;
		m_EntryPos = m_Param.entryPoint;
		
		// Action types not listed run nothing.
		switch (m_Param.actionType)
		{
		case HouseWithWindow2.ActionType.WINDOW:
			RunAsyncAndBlockedResume( _WindowMode(), null, null );
			yield return null;
			break;
		case HouseWithWindow2.ActionType.ENTERING:
			RunAsyncAndBlockedResume( _StayMode(), null, null );
			yield return null;
			break;
		case HouseWithWindow2.ActionType.RIDE:
			RunAsyncAndBlockedResume( _RideMode(), null, null );
			yield return null;
			break;
		}
	}
	
	/// <summary>
	/// Entering shows the back, leaving shows the front, and the left or right side depends on
	/// objManager.HasTurned; for any given HasTurned value, the leaving side is the mirror of the
	/// entering side.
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
		// Window mode: follow the door path, enter through the thresholds to the stay point, sit,
		// view from the window in one of two ways chosen by isLieProne, then leave along the
		// reversed path.
		HouseWithWindow2.EnteringAndWindow	param = m_Param.enteringAndWindowParams;

		List<Vector3>	toDoorPositions = param.toDoorPoints;

		List<Vector3> thresholdPosition = param.thresholdPoints;
		Vector3	stayPosition = param.stayPoint;


		//ドアに移動
		GotoRunningLinerNoNormalize(toDoorPositions.ToArray(), false, 1.0f);
		yield return null;
		
		UpdateCharacterDivision(true);
		
		//待機
		animeManager.Play(CharaAnime.Wait, null, false);
		yield return new WaitForSeconds(0.5f);
		
		
		//ドアを開きStay位置に移動
		m_Decoparts.RequestLockAnimation(true);
		// The lock is requested first, and the door opens only after the house's current animation
		// ends.
		while (m_Decoparts.IsAnimating())
			yield return null;
		
		m_Decoparts.OpenDoor();
		GotoRunningLinerNoNormalize(thresholdPosition.ToArray(), false, 1.0f);
		yield return null;

		GotoRunningLinerNoNormalize(stayPosition, false, 1.0f);
		yield return null;
		
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
		// playing, the light and the smoke are switched on together while the character is inside
		// and off together before the exit.
		playing = true;
		m_Decoparts.SetLight(true);
		m_Decoparts.SetSmog(true);
		
		//座ってウィンドウから外を見る
		animeManager.Play(CharaAnime.Sit, null, false);
		Vector3 sitDownPosition = character.transform.localPosition;
		sitDownPosition += Vector3.forward * 0.1f;
		// Sitting moves the character 0.1 forward from where it arrived; a z of 3.0 becomes 3.1.
		SetPosition(sitDownPosition);		//腰掛は１０センチ前へ
		
		UpdateCharacterDivision(false);
		
		// With isLieProne set, the character lies prone and crawls through windowFromPoint and
		// windowThresholdPoint to windowToPoint and back. Otherwise it stands facing the window
		// and is placed straight at windowToPoint.
		if (param.isLieProne == true)
		{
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
			// Random.Range on floats includes both minViewSec and maxViewSec.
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
		}
		else
		{
			// The character faces windowToPoint before it is placed there, so it stands facing the
			// window.
			SetLookDirection(param.windowToPoint);
			PlayLoop(CharaAnime.Wait);
			yield return null;
			yield return new WaitForSeconds(2.0f);
			SetPosition(param.windowToPoint);
			yield return null;
			
			
			
			//窓を開ける
			m_Decoparts.OpenWindow();
			yield return null;
			
			WaitForSecondWithRequestingAbort(Random.Range(param.minViewSec, param.maxViewSec));
			yield return null;
			
			//窓を閉める
			m_Decoparts.CloseWindow();
			yield return null;

			//退場する
			SetPosition(param.stayPoint);
			yield return null;

			yield return new WaitForSeconds(2.0f);

			yield return null;
		}
		
		m_Decoparts.RequestLockAnimation(true);
		// The exit waits until the animation stops and CanExitRoom allows leaving, however long
		// that takes.
		while (m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom())
			yield return null;

		playing = false;
		m_Decoparts.SetLight(false);
		m_Decoparts.SetSmog(false);
		
		m_Decoparts.OpenDoor();
		// The thresholds are walked in their stored order again on the way out, not reversed.
		GotoRunningLinerNoNormalize(thresholdPosition.ToArray(), false, 1.0f);
		yield return null;
		// List<T>.Reverse works in place, so this flips the order of the list held by the
		// parameter object itself before the walk back from the door.
		toDoorPositions.Reverse();
		GotoRunningLinerNoNormalize(toDoorPositions.ToArray(), false, 1.0f);
		yield return null;
		GotoRunningLinerNoNormalize(m_EntryPos, false, 1.0f);
		yield return null;
		// The NoNormalize moves leave the position unnormalized until this call at the entry
		// point.
		SetNormalizePosition();
		
		
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
		
		// Random.Range(0, 4) yields 0 to 3. Cases 0 to 2 choose a reaction, and 3 ends with none.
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
		// Stay mode enters and leaves exactly as window mode does, but in between the character
		// only sits for a random time from minStaySec to maxStaySec.
		HouseWithWindow2.Entering	param = m_Param.enteringParams;
		
		List<Vector3>	toDoorPositions = param.toDoorPoints;
		
		List<Vector3> thresholdPositions = param.thresholdPoints;
		Vector3	stayPosition = param.stayPoint;
		
		
		//ドアに移動
		GotoRunningLinerNoNormalize(toDoorPositions.ToArray(), false, 1.0f);
		yield return null;
		
		UpdateCharacterDivision(true);
		
		//待機
		animeManager.Play(CharaAnime.Wait, null, false);
		yield return new WaitForSeconds(0.5f);
		
		
		//ドアを開きStay位置に移動
		m_Decoparts.RequestLockAnimation(true);
		while (m_Decoparts.IsAnimating())
			yield return null;
		
		m_Decoparts.OpenDoor();
		GotoRunningLinerNoNormalize(thresholdPositions.ToArray(), false, 1.0f);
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
		// The random stay is followed by the wait for CanExitRoom, so the real stay may be longer.
		WaitForSecondWithRequestingAbort(Random.Range(param.minStaySec, param.maxStaySec));
		yield return null;

		m_Decoparts.RequestLockAnimation(true);
		while (m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom())
			yield return null;
		
		playing = false;
		m_Decoparts.SetLight(false);
		m_Decoparts.SetSmog(false);
		m_Decoparts.OpenDoor();
		GotoRunningLinerNoNormalize(thresholdPositions.ToArray(), false, 1.0f);
		yield return null;
		
		// The path list is reversed in place here as well, and it is then walked from the door
		// back toward the entry point.
		toDoorPositions.Reverse();
		GotoRunningLinerNoNormalize(toDoorPositions.ToArray(), false, 1.0f);
		yield return null;
		
		GotoRunningLinerNoNormalize(m_EntryPos, false, 1.0f);
		yield return null;
		SetNormalizePosition();
		
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
		
		// The integer range gives 0 to 3, and only 0 to 2 play a reaction.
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
		HouseWithWindow2.Riding param = m_Param.ridingParams;
		
		Vector3	entryPosition = m_Param.entryPoint;
		Vector3[] landingPositions = param.landingPoints;
		Vector3 sleepPosition = param.sleepPoint;
		// The shadow stays hidden through all the jumps; OnFinished and OnDecopartsMoving bring it
		// back.
		HideShadow();
		
		for(int i=0; i<landingPositions.Length; i++)
		{
			Vector3 landingPosition = landingPositions[i];
			// Every jump starts from the current position, so the first one leaves from wherever
			// the character stands.
			Vector3 basePosition = GetPosition();
			
			// The control point is the midpoint of the jump lifted by twice JumpVector, which
			// forms the arc.
			Bezier2 b = new Bezier2(basePosition, (basePosition+landingPosition)*0.5f + Character.JumpVector * 2.0f, landingPosition);
			
			// x decides RIGHT or LEFT and y decides BACK or FRONT, so moving to larger x and
			// smaller y gives RIGHT | FRONT. The value is set again after Jump1.
			character.Direction = ((basePosition.x < landingPosition.x) ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT) |
				((basePosition.y < landingPosition.y) ? Character.DIRECTION.BACK : Character.DIRECTION.FRONT);
			
			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;
			
			character.Direction = ((basePosition.x < landingPosition.x) ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT) |
				((basePosition.y < landingPosition.y) ? Character.DIRECTION.BACK : Character.DIRECTION.FRONT);
			
			animeManager.Play(CharaAnime.Jump2, null, false);
			float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
			
			// The curve parameter t/limit stays below 1 in the loop. For a Jump2 length of 0.4 and
			// frames of 0.1, it steps through 0, 0.25, 0.5 and 0.75 before the snap to 1.0.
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
		
		// Indexing Length-1 requires landingPoints to hold at least one point; the character walks
		// back to the last one before jumping home.
		SetLookDirection(landingPositions[landingPositions.Length-1]);
		GotoWalkLinerNoNormalize(landingPositions[landingPositions.Length-1]);
		yield return null;
		
		{
			Vector3 basePosition = landingPositions[landingPositions.Length-1];
			
			Bezier2 b = new Bezier2(basePosition, (basePosition+entryPosition)*0.5f + Character.JumpVector * 2.0f, entryPosition);
			
			// The comparisons use <=, so a tie in x or y gives RIGHT or BACK on the jump home.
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
		
		// The character is placed on the entry point because the loop stops short of the curve's
		// end; Jump3 then plays as the landing.
		SetPosition(entryPosition);
		
		PlayAnimeAsync(CharaAnime.Jump3);
		yield return null;
		
		yield return null;
	}
}
