/*
 * Drives a character through a house decoration in one of two ways, chosen by the routine
 * parameter: walking in through the door to sit and play the house's animations, or jumping onto a
 * landing point, sleeping there and jumping back. DecopartsRoutine caches the decoration, the
 * parameter and the entry point in fields, then runs the chosen coroutine through
 * RunAsyncAndBlockedResume. OnDecopartsMoving uses those fields to reset the character and the
 * decoration when the state is interrupted by a move. OnFinished uses them to restore the shadow
 * hidden by the ride path and to finish the decoration.
 */
using UnityEngine;
using System;
using System.Collections;

public class CharacterState_Decoparts_HouseWithRide : CharacterState_DecopartsBase
{
	/// <summary>
	/// Stays null until DecopartsRoutine runs, which is why OnFinished and OnDecopartsMoving test
	/// it before use.
	/// </summary>
	private HouseWithRide	 						m_Decoparts = null;
	private HouseWithRide.RoutineParam				m_Param	= null;
	/// <summary>
	/// Copied from the parameter's entry point; it is the final walk target when leaving the room
	/// and the spot the character is snapped back to on a move.
	/// </summary>
	private Vector3									m_EntryPos = Vector3.zero;
	
	public CharacterState_Decoparts_HouseWithRide (Character chara, CharacterAnimeManager anime, object param, bool resume)
		 : base (chara, anime, CharacterState.Decoparts_HouseWithRide)
	{
	}
	
	/// <summary>
	/// The shadow is restored unconditionally because _RideMode hides it and may be cut short;
	/// Finish is only called once DecopartsRoutine has filled both fields.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();
		
		RestoreShadow();
		
		if(m_Decoparts != null && m_Param != null) {
			m_Decoparts.Finish(m_Param.useMask);
		}
	}
	
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		
		// スケールの初期化。決戦が動いてる最中にキャラルームに再移動すると残ったまま状態にならないよう初期化対応
		SetPosition(m_EntryPos);
		
		// Scale, rotation and door state are reset so a decoration left mid-animation starts
		// clean; this runs before the base moving routine is awaited.
		if(m_Decoparts != null) {
			m_Decoparts.transform.localScale = Vector3.one;
			m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			m_Decoparts.ResetDoor();
		}
		
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		
		yield return null;
	}
	
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		// Both casts throw if the decoration or parameter is of another type; these fields must be
		// set before any sub-routine reads them.
		m_Decoparts = (HouseWithRide)decoparts;
		m_Param = (HouseWithRide.RoutineParam)param_;
		m_EntryPos = m_Param.entryPoint;
		
		// Any action type other than the two below makes the routine end immediately without
		// moving the character.
		switch(m_Param.actionType) {
			case HouseWithRide.ActionType.ENTERING :
				RunAsyncAndBlockedResume(_StayMode());
				yield return null;
				break;
				
			case HouseWithRide.ActionType.RIDE :
				RunAsyncAndBlockedResume(_RideMode());
				yield return null;
				break;
		}
	}
	
	/// <summary>
	/// Starts the tap animation, waits animTime seconds counted frame by frame, then a fixed extra
	/// second.
	/// </summary>
	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		HouseWithRide decoHouse = (HouseWithRide)this.decoparts;
		float now = 0f;
		float limit = animTime;
		
		decoHouse.PlayTapAnimation();
		
		while(now < limit) {
			now += Time.deltaTime;
			yield return null;
		}
		
		yield return new WaitForSeconds(1.0f);
	}
	
	/// <summary>
	/// Same as _FirstStayAnimation but uses the regular animation and a random 0.1–0.5 s pause, so
	/// repeated plays are unevenly spaced.
	/// </summary>
	protected IEnumerator _StayAnimation(float animTime)
	{
		HouseWithRide decoHouse = (HouseWithRide)this.decoparts;
		float now = 0f;
		float limit = animTime;
		
		decoHouse.PlayAnimation();
		
		while(now < limit) {
			now += Time.deltaTime;
			yield return null;
		}
		
		yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.5f));
	}
	
	/// <summary>
	/// Entering faces the character away from the camera and exiting faces it forward, with the
	/// horizontal side swapped between the two cases and again when objManager.HasTurned is set.
	/// </summary>
	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		if(IsEnteringRoom) {
			// 部屋に入る時
			character.SetBack();
			if(objManager.HasTurned) {
				character.SetLeft();
			}
			else {
				character.SetRight();
			}
		}
		else {
			// 部屋から出る時
			character.SetFront();
			if(objManager.HasTurned) {
				character.SetRight();
			}
			else {
				character.SetLeft();
			}
		}
	}
	
	private IEnumerator _StayMode()
	{
		Vector3 thresholdPosition = m_Param.thresholdPoint;
		Vector3 stayPosition = m_Param.stayPoint;
		
		UpdateCharacterDivision(true);
		
		animeManager.Play(CharaAnime.Wait);
		yield return new WaitForSeconds(0.5f);
		
		// 1人用のドアの為、アニメ終了を待って扉を開く
		m_Decoparts.RequestLockAnimation(true);
		// The decoration's animation is locked first and the door opens only after the current
		// animation ends; the lock is released once the door is closed again.
		while(m_Decoparts.IsAnimating()) {
			yield return null;
		}
		m_Decoparts.OpenDoor();
		
		// 入り口まで移動して部屋へ移動
		GotoRunningLinerNoNormalize(thresholdPosition, false);
		yield return null;
		GotoRunningLinerNoNormalize(stayPosition, false);
		yield return null;
		
		// ドアを閉じてアニメ再生を許可する
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
		// playing stays true only while the character is seated, between closing the door here and
		// standing up below.
		playing = true;
		
		// ドアを閉めると同時に演出を開始する。
		m_Decoparts.SetLight(true);
		m_Decoparts.SetSmog(true);
		
		animeManager.Play(CharaAnime.Sit);
		// The 0.1 forward shift here is undone by the 0.1 backward shift on standing, so the exit
		// walk starts from the unshifted spot.
		Vector3 sitDownPosition = character.transform.localPosition;
		sitDownPosition += Vector3.forward * 0.1f; // ライブ2Dの都合、前後に10cmずれる為、調整
		SetPosition(sitDownPosition);
		
		UpdateCharacterDivision(false);
		
		// 座った直後にタップアニメ
		RunAsyncAndBlockedResume(_FirstStayAnimation(m_Param.stayAnimTime));
		yield return null;
		
		// ライブ2D開始後、タップアニメを一定期間再生させる
		int stayCount = UnityEngine.Random.Range(m_Param.minStayCount, m_Param.maxStayCount);
		while(stayCount > 0 && !RequestingAbort()) {
			RunAsyncAndBlockedResume(_StayAnimation(m_Param.stayAnimTime));
			--stayCount;
			yield return null;
		}
		
		// 抜けられる状態になるまで待つ
		m_Decoparts.RequestLockAnimation(true);
		// Leaving waits both for the running animation to stop and for the decoration to report
		// that the room can be exited.
		while(m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom()) {
			yield return null;
		}
		
		// 抜ける準備に入る際に、移動量をキャンセルして、立った場所から移動する。
		Vector3 sitUpPosition = character.transform.localPosition;
		// ライブ2Dの都合、前後に10cmずれる為、調整
		sitUpPosition += Vector3.back * 0.1f;
		SetPosition(sitUpPosition);
		playing = false;
		m_Decoparts.SetLight(false);
		m_Decoparts.SetSmog(false);
		m_Decoparts.OpenDoor();
		
		GotoRunningLinerNoNormalize(thresholdPosition, false);
		yield return null;
		
		GotoRunningLinerNoNormalize(m_EntryPos, false);
		yield return null;
		
		// ドアから出たら移動量の計算に戻して、終了
		SetNormalizePosition();
		// The door is closed and the lock released only after SetNormalizePosition, once the
		// character is back at the entry point.
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
		
		// ランダムでアニメを再生する
		switch(UnityEngine.Random.Range(0, 4)) {
			// Random.Range(0, 4) yields 0 to 3; 3 has no case, so about one exit in four plays no
			// extra animation.
			case 0 :
				PlayAnimeAsync(CharaAnime.Glad);
				yield return null;
				break;
			
			case 1 :
				PlayAnimeAsync(CharaAnime.FarmCare);
				yield return null;
				break;
			
			case 2 :
				PlayAnimeAsync(CharaAnime.Tumble);
				yield return null;
				
				PlayAnimeAsync(CharaAnime.Surprise);
				yield return null;
				break;
		}
	}
	
	
	private IEnumerator _RideMode()
	{
		Vector3 entryPosition = m_Param.entryPoint;
		Vector3 landingPosition = m_Param.landingPoint;
		Vector3 sleepPosition = m_Param.sleepPoint;
		
		HideShadow();
		
		{
			// Quadratic curve whose control point is the midpoint raised by twice JumpVector,
			// giving an arc that starts at the entry point and ends at the landing point.
			Bezier2 bezier = new Bezier2(entryPosition, (entryPosition + landingPosition) * 0.5f + Character.JumpVector * 2.0f, landingPosition);
		
			// The Left flag is set when the target lies at larger x and Up when it lies at larger
			// y; the two flags are combined.
			character.Direction = (
				(entryPosition.x < landingPosition.x ? Character.DIRECTION.Left : 0) | 
				(entryPosition.y < landingPosition.y ? Character.DIRECTION.Up : 0)
			);
		
			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;
		
			// The same facing is applied again after Jump1 has finished, before Jump2 starts.
			character.Direction = (
				(entryPosition.x < landingPosition.x ? Character.DIRECTION.Left : 0) | 
				(entryPosition.y < landingPosition.y ? Character.DIRECTION.Up : 0)
			);

			animeManager.Play(CharaAnime.Jump2);
			
			{
				// Jump2's length sets the flight time, so t / limit runs from 0 up to just below
				// 1; at 60 fps a 0.5 s clip gives about 30 steps.
				float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
				
				{
					float t = 0;
					while(t < limit) {
						SetPosition(bezier.GetPointAtTime(t / limit));
						t += Time.deltaTime;
						yield return null;
					}
				}
			}
		
			// Snaps to the exact landing point, since the loop never reaches t = 1 and is skipped
			// entirely when the length is zero.
			SetPosition(bezier.GetPointAtTime(1));
		}
		
		// 着陸した所で浮遊処理
		animeManager.PlayLoop(CharaAnime.HalfSitting);
		yield return null;
		yield return new WaitForSeconds(0.2f);

		SetLookDirection(sleepPosition);
		GotoWalkLinerNoNormalize(sleepPosition);
		yield return null;
		
		SetDirection(true);		// note: canvas側だとy軸で反転
		
		PlayAnimeAsync(CharaAnime.SleepBegin);
		yield return null;
		animeManager.PlayLoop(CharaAnime.Sleeping);
		{
			float t = 0;
			// The float Random.Range includes both ends; an abort request breaks the sleep early
			// but the wake and return jump still play.
			float limit = UnityEngine.Random.Range(m_Param.minSleepSec, m_Param.maxSleepSec);
			while(t < limit) {
				if(RequestingAbort()) {
					break;
				}
				t += Time.deltaTime;
				yield return null;
			}
		}
		
		PlayAnimeAsync(CharaAnime.SleepEnd);
		yield return null;
		
		//屋根の上に戻る
		SetLookDirection(landingPosition);
		GotoWalkLinerNoNormalize(landingPosition);
		yield return null;
		
		{
			Bezier2 bezier = new Bezier2(landingPosition, (landingPosition + entryPosition) * 0.5f + Character.JumpVector * 2.0f, entryPosition);
			
			// The flags are inverted relative to the outward jump because the character now
			// travels from the landing point back to the entry point.
			character.Direction = (
				(entryPosition.x < landingPosition.x ? 0 : Character.DIRECTION.Left) | 
				(entryPosition.y < landingPosition.y ? 0 : Character.DIRECTION.Up)
			);

			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;

			character.Direction = (
				(entryPosition.x < landingPosition.x ? 0 : Character.DIRECTION.Left) | 
				(entryPosition.y < landingPosition.y ? 0 : Character.DIRECTION.Up)
			);

			animeManager.Play(CharaAnime.Jump2);
			
			{
				float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
				
				{
					float t = 0;
					while(t < limit) {
						SetPosition(bezier.GetPointAtTime(t / limit));
						t += Time.deltaTime;
						yield return null;
					}
				}
			}
		}

		// Snapping to the entry point finishes the return jump, since the loop stops short of the
		// curve's end.
		SetPosition(entryPosition);
		PlayAnimeAsync(CharaAnime.Jump3);
		yield return null;
		yield return null;
	}
}
