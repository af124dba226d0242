/*
 * Drives a character through a two-mode house decoration selected by the routine parameter's
 * action type. In the entering mode it walks in through the door, sits while the house plays its
 * animations a random number of times, then walks back out. In the ride mode it walks in, crawls
 * from the sleep point to the landing point, plays one random performance and jumps to the
 * parameter's last point. DecopartsRoutine fills the shared fields that OnFinished and
 * OnDecopartsMoving later read. Both modes are run through RunAsyncAndBlockedResume.
 */
using UnityEngine;
using System;
using System.Collections;

public class CharacterState_Decoparts_HouseWithRide2 : CharacterState_DecopartsBase
{
	/// <summary>
	/// Null until DecopartsRoutine assigns it; the two overrides below check for null before using
	/// it.
	/// </summary>
	private HouseWithRide2	 						m_Decoparts = null;
	private HouseWithRide2.RoutineParam				m_Param	= null;
	/// <summary>
	/// Entry point kept for the exit walk and for snapping the character back when the state is
	/// moved.
	/// </summary>
	private Vector3									m_EntryPos = Vector3.zero;
	
	public CharacterState_Decoparts_HouseWithRide2 (Character chara, CharacterAnimeManager anime, object param, bool resume)
		 : base (chara, anime, CharacterState.Decoparts_HouseWithRide2)
	{
	}
	
	/// <summary>
	/// Restores the shadow that _RideMode hides, then finishes the decoration with the parameter's
	/// mask flag if the routine has started.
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
		
		// Clears any scale, rotation or door state left by an interrupted animation before the
		// base moving routine runs.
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
		// Casts throw for a different decoration or parameter type; every coroutine below relies
		// on these fields.
		m_Decoparts = (HouseWithRide2)decoparts;
		m_Param = (HouseWithRide2.RoutineParam)param_;
		m_EntryPos = m_Param.entryPoint;
		
		// Unlisted action types leave the routine with no movement.
		switch(m_Param.actionType) {
			case HouseWithRide2.ActionType.ENTERING :
				RunAsyncAndBlockedResume(_StayMode());
				yield return null;
				break;
				
			case HouseWithRide2.ActionType.RIDE :
				RunAsyncAndBlockedResume(_RideMode());
				yield return null;
				break;
		}
	}
	
	/// <summary>
	/// Starts the tap animation, waits animTime seconds counted by frame time, then one more
	/// second.
	/// </summary>
	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		HouseWithRide2 decoHouse = (HouseWithRide2)this.decoparts;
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
	/// Starts the regular animation, waits animTime seconds, then pauses a random 0.1–0.5 s between
	/// repeats.
	/// </summary>
	protected IEnumerator _StayAnimation(float animTime)
	{
		HouseWithRide2 decoHouse = (HouseWithRide2)this.decoparts;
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
	/// Picks back or front for entering or leaving and a horizontal side that flips with
	/// objManager.HasTurned and between the two cases.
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
		
		// ※ライブ2Dの際に、部屋の中にこのコルーチンで入る位置まで移動した段階でキャラが表示される為
		//	コルーチン開始時にキャラを消す対応を入れようにも、その1フレームに表示されてしまうので対応できない
		//	よって、ここでキャラの消去は行わない方針
		
		UpdateCharacterDivision(true);
		
		animeManager.Play(CharaAnime.Wait);
		yield return new WaitForSeconds(0.5f);
		
		// 1人用のドアの為、アニメ終了を待って扉を開く
		m_Decoparts.RequestLockAnimation(true);
		// Waits for the running animation to finish under the lock before opening the door.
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
		// playing is true only for the seated period and is cleared when the character stands up.
		playing = true;
		
		// ドアを閉めると同時に演出を開始する。
		m_Decoparts.SetLight(true);
		// Unlike HouseWithRide, no smoke effect is started here; only the light is switched on.
		animeManager.Play(CharaAnime.Sit);
		// The forward 0.1 here and the backward 0.1 on standing cancel out.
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
		// Exit waits until no animation is running and CanExitRoom reports true.
		while(m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom()) {
			yield return null;
		}
		
		// 抜ける準備に入る際に、移動量をキャンセルして、立った場所から移動する。
		Vector3 sitUpPosition = character.transform.localPosition;
		// ライブ2Dの都合、前後に10cmずれる為、調整
		sitUpPosition += Vector3.back * 0.1f;
		SetPosition(sitUpPosition);
		playing = false;
		m_Decoparts.OpenDoor();
		
		GotoRunningLinerNoNormalize(thresholdPosition, false);
		yield return null;
		
		GotoRunningLinerNoNormalize(m_EntryPos, false);
		yield return null;
		
		// ドアから出たら移動量の計算に戻して、終了
		SetNormalizePosition();
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
		
		// ランダムでアニメを再生する
		switch(UnityEngine.Random.Range(0, 4)) {
			// Values 0 to 3 are possible and 3 has no case, so some exits add no animation.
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
		Vector3 thresholdPosition = m_Param.thresholdPoint;
		Vector3 stayPosition = m_Param.stayPoint;
		Vector3 entryPosition = m_Param.entryPoint;
		Vector3 landingPosition = m_Param.landingPoint;
		Vector3 sleepPosition = m_Param.sleepPoint;
		
		HideShadow();
		UpdateCharacterDivision(true);
		
		animeManager.Play(CharaAnime.Wait);
		yield return new WaitForSeconds(0.5f);
		
		// 1人用のドアの為、アニメ生成を待って扉を開く
		m_Decoparts.RequestLockAnimation(true);
		while(m_Decoparts.IsAnimating()) {
			yield return null;
		}
		
		// ドアを開けると同時に照明演出を開始する
		m_Decoparts.SetLight(true);
		
		m_Decoparts.OpenDoor();
		
		// 入り口まで移動して部屋へ移動
		GotoRunningLinerNoNormalize(thresholdPosition, false);
		yield return null;
		GotoRunningLinerNoNormalize(stayPosition, false);
		yield return null;
		
		// ドアを閉じてアニメ再生を許可する
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
		
		yield return null;
		yield return new WaitForSeconds(0.5f);
		
		SetLookDirection(landingPosition);
		
		// Facing depends on whether the decoration is turned.
		if(decoparts.IsTurned()) {
			character.Direction = Character.DIRECTION.Right;
		}
		else {
			character.Direction = Character.DIRECTION.Left;
		}
		PlayLoop(CharaAnime.CrawlFront);
		yield return null;
		
		// Teleports to the sleep point before crawling back toward the landing point.
		SetPosition(sleepPosition);
		yield return null;
		
		// 近い為、移動速度上げて移動する
		float time = 0.0f;
		// Fixed 2 s crawl; time is clamped to max so the last frame lands exactly on
		// landingPosition, for example 1 s in gives the midpoint.
		float max = 2.0f;
		while(true)
		{
			time += Time.deltaTime;
			if(time >= max)
			{
				time = max;
			}
			
			Vector3 pos = Vector3.Lerp(sleepPosition, landingPosition, (time / max));
			SetPosition(pos);
			
			if(time >= max)
			{
				break;
			}
			
			yield return null;
		}
		
		// ランダムで演出を入れる
		int rnd = UnityEngine.Random.Range(0, 100);
		if(rnd <= 33) {
			PlayAnimeAsync(CharaAnime.Sing);
			yield return null;
		}
		else if(rnd <= 66) {
			PlayAnimeAsync(CharaAnime.HipDance);
			yield return null;
		}
		else {
			PlayAnimeAsync(CharaAnime.Glad, 3);
			yield return null;
		}
		
		//屋根の上に戻る
		Bezier2 bezier = new Bezier2(landingPosition, (landingPosition + m_Param.lastPoint) * 0.5f + Character.JumpVector * 2.0f, m_Param.lastPoint);
		
		// Left is set unless lastPoint lies at smaller x, and Up unless it lies at smaller y.
		character.Direction = (
			(m_Param.lastPoint.x < landingPosition.x ? 0 : Character.DIRECTION.Left) | 
			(m_Param.lastPoint.y < landingPosition.y ? 0 : Character.DIRECTION.Up)
		);

		PlayAnimeAsync(CharaAnime.Jump1);
		yield return null;

		character.Direction = (
			(m_Param.lastPoint.x < landingPosition.x ? 0 : Character.DIRECTION.Left) | 
			(m_Param.lastPoint.y < landingPosition.y ? 0 : Character.DIRECTION.Up)
		);

		animeManager.Play(CharaAnime.Jump2);
		
		{
			// Flight lasts the Jump2 clip length; t / limit stays below 1 inside the loop.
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

		// Snaps onto lastPoint because the loop never reaches the curve's end.
		SetPosition(m_Param.lastPoint);
		PlayAnimeAsync(CharaAnime.Jump3);
		yield return null;
		yield return null;
	}
	
}
