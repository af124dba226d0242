/*
 * Drives a character through the Halloween castle prop in one of three modes chosen by the routine
 * parameter. The first mode enters a room by its door and sits. The second enters the same way and
 * then visits a window. The third jumps up onto high points, sleeps, and jumps back down.
 * DecopartsRoutine stores the prop, the parameter and the entry point in fields, and
 * OnDecopartsMoving and OnFinished reuse them to put the character back and release the prop. The
 * room modes lock the prop's animation around each door passage, keep light and smog on while the
 * character is inside, and leave by the same door points walked in reverse.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class CharacterState_Decoparts_Halloween15Castle1 : CharacterState_DecopartsBase
{
	private Halloween15Castle1 m_Decoparts						= null;
	private Halloween15Castle1.RoutineParam m_Param				= null;
	/// <summary>
	/// Where the character started; the room modes walk back here, and OnDecopartsMoving snaps the
	/// character to it.
	/// </summary>
	private Vector3 m_EntryPos									= Vector3.zero;
	
	public CharacterState_Decoparts_Halloween15Castle1(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_Halloween15Castle1) {}		
	
	/// <summary>
	/// Restores the shadow that ride mode hides, then returns the mask flag to the prop; that call
	/// is skipped until DecopartsRoutine has filled both fields.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();
		
		RestoreShadow();
		if (m_Decoparts != null && m_Param != null) 
			m_Decoparts.Finish(m_Param.useMask);
	}

	/// <summary>
	/// Called when the prop is moved mid-routine: the character is put back at its entry point and
	/// the prop's door, phenomenon object and window are reset before the base handling runs.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		SetPosition(m_EntryPos);
		if (m_Decoparts != null) 
		{
			m_Decoparts.transform.localScale 		= Vector3.one;										//! 開始時の回転状況によって、小道具が突っ込んでくるタイミングがあるので、リセットを入れる
			m_Decoparts.transform.localRotation 	= Quaternion.Euler(Vector3.zero);
			m_Decoparts.ResetDoor();
			m_Decoparts.ResetPhenomObject();
			m_Decoparts.CloseWindow();
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	/// <summary>
	/// Stores the prop and parameter, then runs the mode named by actionType; a type matching none
	/// of the three cases does nothing.
	/// </summary>
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts					= decoparts as Halloween15Castle1;
		m_Param						= param_ as Halloween15Castle1.RoutineParam;
		m_EntryPos					= m_Param.entryPoint;

		switch (m_Param.actionType) 
		{
			case Halloween15Castle1.ActionType.WINDOW:
			{
				RunAsyncAndBlockedResume(_WindowMode());
				yield return null;
			} break;
			case Halloween15Castle1.ActionType.ENTERING:
			{
				RunAsyncAndBlockedResume(_StayMode());
				yield return null;
			} break;
			case Halloween15Castle1.ActionType.RIDE:
			{
				RunAsyncAndBlockedResume(_RideMode());
				yield return null;
			} break;
		}
	}

	/// <summary>
	/// Back view when entering and front view when leaving, with the side mirrored by the object
	/// manager's turn: entering faces right when not turned and left when turned, and leaving faces
	/// the opposite side.
	/// </summary>
	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		if (IsEnteringRoom) 
		{
			character.SetBack();
			if (objManager.HasTurned) {
				character.SetLeft();
			} else {
				character.SetRight();
			}
		} else {

			character.SetFront();
			if (objManager.HasTurned) {
				character.SetRight();
			} else {
				character.SetLeft();
			}
		}
	}

	/// <summary>
	/// Uses the same door entry and exit as _StayMode, with a window visit in between that either
	/// crawls prone through the window or walks to it and poses.
	/// </summary>
	private IEnumerator _WindowMode()
	{
		var param							= m_Param.enteringAndWindowParams;
		List<Vector3>toDoorPositions		= param.toDoorPoints;
		List<Vector3> thresholdPosition		= param.thresholdPoints;
		Vector3 stayPosition				= param.stayPoint;
		GotoRunningLinerNoNormalize(toDoorPositions.ToArray(), false, 1f, false);
		yield return null;

		UpdateCharacterDivision(true);
		
		animeManager.PlayLoop(CharaAnime.Wait, false);
		yield return new WaitForSeconds(0.5f);
		
		// Locks the prop's animation and waits for any running one to end, so the door does not
		// open mid-animation; the lock is released once the door is closed behind the character.
		m_Decoparts.RequestLockAnimation(true);
		while (m_Decoparts.IsAnimating()) yield return null;
		
		m_Decoparts.OpenDoor();
		
		GotoRunningLinerNoNormalize(thresholdPosition.ToArray(), false, 1f, false);
		yield return null;
		
		GotoRunningLinerNoNormalize(stayPosition, false);
		yield return null;
		
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
		
		// playing is true only while the character is inside the room; it is cleared before the
		// walk out.
		playing = true;	

		// 部屋の光を付ける
		m_Decoparts.SetLight(true);
		m_Decoparts.SetSmog(true);
		
		
		animeManager.Play(CharaAnime.Sit, null, false);
		
		// The character sits 0.1 further along local +z; for example, (1, 0, 2) becomes (1, 0,
		// 2.1).
		var sitDownPosition					= character.transform.localPosition;
		sitDownPosition						+= Vector3.forward * 0.1f;
		SetPosition(sitDownPosition);

		UpdateCharacterDivision(false);

		m_Decoparts.PlayPhenomAnimation();

		// Prone branch: crawls from windowFromPoint through windowThresholdPoint to windowToPoint,
		// lies there for a random time between minViewSec and maxViewSec, crawls back over the
		// same points and returns to stayPoint.
		if (param.isLieProne)
		{
			PlayLoop(CharaAnime.LieProne);
			yield return null;
			yield return new WaitForSeconds(2f);
			SetPosition(param.windowFromPoint);
			yield return null;
			m_Decoparts.OpenWindow();
			yield return null;
			PlayAnimeAndMoveAsync(CharaAnime.LieProne, param.windowThresholdPoint, 0.2f);
			yield return null;
			PlayAnimeAndMoveAsync(CharaAnime.LieProne, param.windowToPoint, 0.2f);
			yield return null;
			PlayLoop(CharaAnime.Lay);
			yield return null;
			WaitForSecondWithRequestingAbort(Random.Range(param.minViewSec, param.maxViewSec));
			yield return null;
			PlayLoop(CharaAnime.LieProne);
			yield return null;
			PlayAnimeAndMoveAsync(CharaAnime.LieProne, param.windowThresholdPoint, 0.2f);
			yield return null;
			PlayAnimeAndMoveAsync(CharaAnime.LieProne, param.windowFromPoint, 0.2f);
			yield return null;
			m_Decoparts.CloseWindow();
			yield return null;
			SetPosition(param.stayPoint);  
			yield return null;
			yield return new WaitForSeconds(2f);
			yield return null;
		}
		else
		{ 

			// 窓際へ
			SetLookDirection(param.windowFromPoint);		
			PlayLoop(CharaAnime.Wait);
			yield return null;
			yield return new WaitForSeconds(2f);
			KeepGotoNoNormalize(param.windowFromPoint);
			yield return null;
			
			//! 窓を開けるようにこちらを向く
			SetLookDirection(param.windowThresholdPoint);
			KeepGotoNoNormalize(param.windowThresholdPoint);
			yield return null;
			SetLookDirection(param.windowToPoint);		
			KeepGotoNoNormalize(param.windowToPoint);
			yield return null;
			KeepGotoNoNormalize(param.windowToPoint);
			yield return null;
			m_Decoparts.OpenWindow();
			yield return null;
			// Faces back-left when the window leads toward larger x, otherwise back-right; for
			// example, threshold x 1 and target x 2 gives BACK_LEFT.
			character.Direction	= (param.windowThresholdPoint.x < param.windowToPoint.x) ? Character.DIRECTION.BACK_LEFT : Character.DIRECTION.BACK_RIGHT;
			PlayLoop(CharaAnime.Wait);
			yield return null;
			
			yield return new WaitForSeconds(2f); 
			
			// Random.value lies in [0, 1], so about 60% of visits do the sign pose (reserve clip,
			// looped pose for up to 2 seconds, reserve clip again) and the rest play the witch
			// clip.
			if (Random.value < 0.6f) 
			{
				PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false);
				yield return null;
				animeManager.PlayLoop(CharaAnime.SigPose, false);
				WaitForSecondWithRequestingAbort(2);
				yield return null;
				PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false);
				yield return null;
			} 
			else 
			{
				PlayAnimeAsync(CharaAnime.Witch);
				yield return null;
			}
			
			m_Decoparts.PlayFeverAnimation();
	
			PlayLoop(CharaAnime.Wait);
			yield return null;
			yield return new WaitForSeconds(2f);
			
			m_Decoparts.CloseWindow();
			yield return null;
			
			SetLookDirection(param.windowThresholdPoint);
			KeepGotoNoNormalize(param.windowThresholdPoint);
			yield return null;
			SetLookDirection(param.windowFromPoint);		
			KeepGotoNoNormalize(param.windowFromPoint);
			yield return null;
			SetPosition(param.stayPoint);  
			yield return null;
			yield return new WaitForSeconds(2f);
			yield return null;
		}
		// Leaving needs the animation to settle and CanExitRoom to report true; the loop checks
		// both every frame.
		m_Decoparts.RequestLockAnimation(true);
		while (m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom()) yield return null;

		playing						= false;

		// 部屋の光を暗くする
		m_Decoparts.SetLight(false);
		m_Decoparts.SetSmog(false);

		m_Decoparts.OpenDoor();		
		
		//戻る
		GotoRunningLinerNoNormalize(thresholdPosition.ToArray(), false, 1f, false);
		yield return null;
			
		//戻る
		toDoorPositions.Reverse();
		GotoRunningLinerNoNormalize(toDoorPositions.ToArray(), false, 1f, false);
		yield return null;
		
		//戻る
		GotoRunningLinerNoNormalize(m_EntryPos, false, 1f, false);

		yield return null;
			
		// Position is normalized only once the character is back outside at the entry point.
		SetNormalizePosition();
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);

		
		// The integer Random.Range excludes its upper bound, giving 0 to 3: FarmCare on 0 or 1
		// (half the time), tumble then surprise on 2, and no reaction on 3.
		switch (Random.Range(0, 4))
		{
			case 0:
			case 1:
			{
				PlayAnimeAsync(CharaAnime.FarmCare);
				yield return null;
			} break;
			case 2:
			{
				PlayAnimeAsync(CharaAnime.Tumble);
				yield return null;
				PlayAnimeAsync(CharaAnime.Surprise);
				yield return null;
			} break;
			
		}
		// Only window mode ends with Escape, taken from the prop's center.
		Escape(decoparts.GetCenter(), 3);
		yield return null;
	}

	/// <summary>
	/// Enters through the door under the animation lock, sits at stayPoint for a random time
	/// between minStaySec and maxStaySec, then leaves by the reversed door path.
	/// </summary>
	private IEnumerator _StayMode()
	{
		var param							= m_Param.enteringParams;
		List<Vector3>toDoorPositions		= param.toDoorPoints;
		List<Vector3> thresholdPositions	= param.thresholdPoints;
		Vector3 stayPosition				= param.stayPoint;
		GotoRunningLinerNoNormalize(toDoorPositions.ToArray(), false, 1f, false);
		yield return null;

		UpdateCharacterDivision(true);

		animeManager.PlayLoop(CharaAnime.Wait, false);
		yield return new WaitForSeconds(0.5f);
		
		m_Decoparts.RequestLockAnimation(true);
		while (m_Decoparts.IsAnimating()) yield return null;
		
		m_Decoparts.OpenDoor();
		
		GotoRunningLinerNoNormalize(thresholdPositions.ToArray(), false, 1f, false);
		yield return null;
		
		GotoRunningLinerNoNormalize(stayPosition, false);
		yield return null;
		
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
		
		playing = true;	

		// 部屋の光を付ける
		m_Decoparts.SetLight(true);
		m_Decoparts.SetSmog(true);
		
		animeManager.Play(CharaAnime.Sit, null, false);
		
		var sitDownPosition					= character.transform.localPosition;
		sitDownPosition						+= Vector3.forward * 0.1f;
		SetPosition(sitDownPosition);

		UpdateCharacterDivision(false);
		
		WaitForSecondWithRequestingAbort(Random.Range(param.minStaySec, param.maxStaySec));
		yield return null;

		m_Decoparts.RequestLockAnimation(true);
		while (m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom()) yield return null;

		playing						= false;

		// 部屋の光を暗くする
		m_Decoparts.SetLight(false);
		m_Decoparts.SetSmog(false);

		m_Decoparts.OpenDoor();		
		
		//戻る
		GotoRunningLinerNoNormalize(thresholdPositions.ToArray(), false, 1f, false);
		yield return null;
			
		//戻る
		toDoorPositions.Reverse();
		GotoRunningLinerNoNormalize(toDoorPositions.ToArray(), false, 1f, false);
		yield return null;
		
		//戻る
		GotoRunningLinerNoNormalize(m_EntryPos, false, 1f, false);

		yield return null;
			
		SetNormalizePosition();
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
		
		// Values 0 to 3 each come up a quarter of the time: Glad, FarmCare, tumble then surprise,
		// or no reaction.
		switch (Random.Range(0, 4))
		{
			case 0:
			{
				PlayAnimeAsync(CharaAnime.Glad);
				yield return null;
			} break;
			case 1:
			{
				PlayAnimeAsync(CharaAnime.FarmCare);
				yield return null;
			} break;
			case 2:
			{
				PlayAnimeAsync(CharaAnime.Tumble);
				yield return null;
				PlayAnimeAsync(CharaAnime.Surprise);
				yield return null;
			} break;
			
		}
	}
	
	/// <summary>
	/// Hops up through landingPoints in order, walks to sleepPoint and crouches for a random time,
	/// walks back to the last landing point and jumps down to the entry point. landingPoints must
	/// hold at least one point, because its last element is indexed after the loop.
	/// </summary>
	private IEnumerator _RideMode()
	{
		var param					= m_Param.ridingParams;
		var entryPosition			= m_Param.entryPoint;
		var landingPositions		= param.landingPoints;
		var sleepPosition			= param.sleepPoint;
		
		HideShadow();
		
		//! 高いところにジャンプ
		{
			for (int i = 0; i < landingPositions.Length; i++)
			{
				var landingPosition			= landingPositions[i];
				var basePosition			= GetPosition();
				// Quadratic curve from the current spot to the landing spot; its control point is
				// the midpoint raised by twice Character.JumpVector, so the path arcs over both
				// ends.
				var bezier					= new Bezier2(basePosition, (basePosition + landingPosition) * 0.5f + Character.JumpVector * 2, landingPosition);
				
				// Back-left when the landing is at larger x, else back-right, and FRONT is added
				// when the landing is higher; for example, (0,0) to (1,2) gives BACK_LEFT | FRONT.
				character.Direction			= (basePosition.x < landingPosition.x) ? Character.DIRECTION.BACK_LEFT : Character.DIRECTION.BACK_RIGHT;
				if (basePosition.y < landingPosition.y) character.Direction 	|= Character.DIRECTION.FRONT;
				
				PlayAnimeAsync(CharaAnime.Jump1);
				yield return null;
				
				// The same facing is set again before the airborne part.
				character.Direction			= (basePosition.x < landingPosition.x) ? Character.DIRECTION.BACK_LEFT : Character.DIRECTION.BACK_RIGHT;
				if (basePosition.y < landingPosition.y) character.Direction 	|= Character.DIRECTION.FRONT;
				
				animeManager.Play(CharaAnime.Jump2, null, false);
				
				// Elapsed time divided by the Jump2 length is the curve parameter; for example,
				// with a 0.5 s clip, 0.25 s in evaluates the curve at 0.5.
				var limit					= animeManager.GetAnimeLength(CharaAnime.Jump2);
				var t						= 0f;
				while (t < limit)
				{
					SetPosition(bezier.GetPointAtTime(t / limit));
					t						+= Time.deltaTime;
					yield return null;
				}
				// The loop exits before t reaches the clip length, so the end of the curve is set
				// explicitly to land exactly on the point.
				SetPosition(bezier.GetPointAtTime(1f));
				animeManager.PlayLoop(CharaAnime.HalfSitting, false);
				
				yield return null;

				yield return new WaitForSeconds(0.2f);
			}
		}
		
		//! 寝るところに横移動
		{
			SetLookDirection(sleepPosition);
			GotoWalkLinerNoNormalize(sleepPosition);
			yield return null;
			
			animeManager.PlayLoop(CharaAnime.Crouch, false);
			WaitForSecondWithRequestingAbort(Random.Range(param.minSleepSec, param.maxSleepSec));
			
			yield return null;
		}
		
		//! 起き上がって移動
		{
			// Returns to the last landing point, which is where the jump down starts.
			SetLookDirection(landingPositions[landingPositions.Length - 1]);
			GotoWalkLinerNoNormalize(landingPositions[landingPositions.Length - 1]);
			yield return null;
		}
		
		//! 飛び降りる処理
		{
			var basePosition				= landingPositions[landingPositions.Length - 1];
			// Same arc construction as the way up, running from the last landing point down to the
			// entry point.
			var bezier						= new Bezier2(basePosition, (basePosition + entryPosition) * 0.5f + Character.JumpVector * 2, entryPosition);
			
			// Going down, the character faces back-right when the entry point has smaller x, and
			// FRONT is added when the entry point is not lower than the start.
			character.Direction				= (entryPosition.x < basePosition.x) ? Character.DIRECTION.BACK_RIGHT : Character.DIRECTION.BACK_LEFT;
			if (entryPosition.y >= basePosition.y) character.Direction 		|= Character.DIRECTION.FRONT;
			
			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;
			
			character.Direction				= (entryPosition.x < basePosition.x) ? Character.DIRECTION.BACK_RIGHT : Character.DIRECTION.BACK_LEFT;
			if (entryPosition.y >= basePosition.y) character.Direction 	|= Character.DIRECTION.FRONT;
			
			animeManager.Play(CharaAnime.Jump2, null, false);
			
			var limit							= animeManager.GetAnimeLength(CharaAnime.Jump2);
			var t								= 0f;
			while (t < limit)
			{
				SetPosition(bezier.GetPointAtTime(t / limit));
				t								+= Time.deltaTime;
				yield return null;
			}
		}
		
		// The descent loop stops short of the curve's end, so the character is placed on the entry
		// point before the landing clip plays.
		SetPosition(entryPosition);
		PlayAnimeAsync(CharaAnime.Jump3);

		yield return null;
		yield return null;
	}
}
