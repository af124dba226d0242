/*
 * Runs a character's visit to a JapaneseCastle decoration in one of two modes, chosen by
 * RoutineParam.actionType. ENTERING walks in through a door, sits while the decoration animates,
 * then walks back out. RIDE jumps onto the decoration along a curve, sleeps, and jumps back to the
 * entry. DecopartsRoutine stores m_Decoparts and m_Param, which OnFinished needs for Finish, and
 * m_EntryPos, which OnDecopartsMoving uses to put the character back before it resets the
 * decoration. If actionType matches neither mode, the routine does nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_JapaneseCastle : CharacterState_DecopartsBase {
	// 子オブジェクト
	JapaneseCastle		m_Decoparts;
	JapaneseCastle.RoutineParam m_Param;

	// 洞窟入口位置
	Vector3	m_EntryPos		= Vector3.zero;

	// コンストラクタ
	public CharacterState_Decoparts_JapaneseCastle(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_JapaneseCastle) {
	}

	// 終了処理
	public override void OnFinished() {
		base.OnFinished();

		RestoreShadow();

		// Both fields stay null until DecopartsRoutine runs, so Finish is called only once a visit
		// has begun.
		if (m_Decoparts != null && m_Param != null){
			m_Decoparts.Finish( m_Param.useMask);
		}
	}

	// 基本的にはオーバーライドして呼ばないこと
	protected override IEnumerator OnDecopartsMoving() {
		// 影表示
		RestoreShadow();

		// The character is placed at the entry point, and the decoration's scale, rotation and
		// door are reset before the base moving coroutine starts.
		SetPosition( m_EntryPos);
		if( m_Decoparts != null){
			m_Decoparts.transform.localScale = Vector3.one;
			m_Decoparts.transform.localRotation = Quaternion.Euler( Vector3.zero);
			m_Decoparts.ResetDoor();
		}

		// 移動
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	// デコパーツを召喚して処理を行います。
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed) {
		m_Decoparts = (JapaneseCastle)decoparts;
		m_Param = (JapaneseCastle.RoutineParam)param_;

		// 洞窟入口位置
		m_EntryPos = m_Param.entryPoint;

		if( JapaneseCastle.ActionType.ENTERING == m_Param.actionType){
			RunAsyncAndBlockedResume(_StayMode());
			yield return null;
		}else if( JapaneseCastle.ActionType.RIDE == m_Param.actionType){
			RunAsyncAndBlockedResume(_RideMode());
			yield return null;
		}
	}

	/// <summary>
	/// Plays the tap animation once, waits animTime seconds counted in frame time, then waits a
	/// fixed extra second. A non-positive animTime skips the frame loop.
	/// </summary>
	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		JapaneseCastle decoHouse = (JapaneseCastle)decoparts;

		float now = 0.0f;
		float limit = animTime;

		decoHouse.PlayTapAnimation();
		while (now < limit){
			now += Time.deltaTime;
			yield return null;
		}
		yield return new WaitForSeconds(1.0f);
	}

	/// <summary>
	/// Same timing as the first stay animation, but it plays the normal animation and ends with a
	/// random 0.1 to 0.5 second pause.
	/// </summary>
	protected IEnumerator _StayAnimation(float animTime)
	{
		JapaneseCastle decoHouse = (JapaneseCastle)decoparts;

		float now = 0.0f;
		float limit = animTime;

		decoHouse.PlayAnimation();
		while (now < limit){
			now += Time.deltaTime;
			yield return null;
		}
		yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
	}

	/// <summary>
	/// When entering, the character gets SetBack plus SetLeft if objManager.HasTurned, otherwise
	/// SetRight. When seated or leaving, it gets SetFront with the sides swapped: SetRight when
	/// turned, SetLeft otherwise.
	/// </summary>
	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		if (IsEnteringRoom){
			character.SetBack();
			if (objManager.HasTurned){
				character.SetLeft();
			}
			else{
				character.SetRight();
			}
		}
		else{
			character.SetFront();
			if (objManager.HasTurned) {
				character.SetRight();
			}
			else{
				character.SetLeft();
			}
		}
	}

	IEnumerator _StayMode()
	{
		Vector3 entryPosition = m_Param.entryPoint;
		Vector3 thresholdPosition = m_Param.thresholdPoint;
		Vector3 stayPosition = m_Param.stayPoint;

		// キャラ描画順序変更
		UpdateCharacterDivision(true);

		// 待機状態からスタート
		animeManager.Play(CharaAnime.Wait);
		yield return new WaitForSeconds(0.5f);

		//--- 洞窟入室時処理 ---

		// アニメーションロック リクエスト
		m_Decoparts.RequestLockAnimation(true);
		// The lock is requested first, and the routine waits until IsAnimating reports false
		// before opening the door. The lock is released only after the door has closed behind the
		// character.
		while (m_Decoparts.IsAnimating()){
			yield return null;
		}

		// 入口扉 開け演出
		RunAsyncAndBlockedResume(m_Decoparts.PlayOpenDoorAnimation());
		yield return null;

		// 通過地点へ
		GotoRunningLinerNoNormalize(thresholdPosition, false, 1.0f, false);
		yield return null;

		// 滞在位置へ歩く
		GotoRunningLinerNoNormalize(stayPosition, false, 1.0f, false);
		yield return null;

		// 入口扉 閉め演出
		RunAsyncAndBlockedResume(m_Decoparts.PlayCloseDoorAnimation());
		yield return null;

		// アニメーションロック リリース
		m_Decoparts.RequestLockAnimation(false);

		// 表示 始動
		playing = true;

		// 点灯
		m_Decoparts.SetLight(true);

		// 入口から出てくる煙
		m_Decoparts.SetSmog(true);

		// 座る
		animeManager.Play(CharaAnime.Sit);
		Vector3 sitDownPosition = character.transform.localPosition;
		// The seat is 0.1 along Vector3.forward from where the walk ended. The matching 0.1 step
		// back before leaving returns the character to the stay point.
		sitDownPosition += Vector3.forward * 0.1f;
		SetPosition(sitDownPosition);

		// キャラ描画順序変更
		UpdateCharacterDivision(false);

		// 滞在時アニメーション
		RunAsyncAndBlockedResume(_FirstStayAnimation(m_Param.stayAnimTime));
		yield return null;

		// 滞在中の待機時間処理
		for (int stayCount = Random.Range(m_Param.minStayCount, m_Param.maxStayCount); 0 < stayCount && !RequestingAbort(); --stayCount){
			RunAsyncAndBlockedResume(_StayAnimation(m_Param.stayAnimTime));
			yield return null;
		}

		// 洞窟内アニメーション終了待ち
		m_Decoparts.RequestLockAnimation(true);
		// Leaving waits until the decoration is idle and CanExitRoom reports true. The lock then
		// stays held until the door closes after the walk out.
		while (m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom()){
			yield return null;
		}
		Vector3 sitUpPosition = character.transform.localPosition;
		sitUpPosition += Vector3.back * 0.1f;
		SetPosition(sitUpPosition);



		//--- 洞窟退室時処理 ---

		// 表示 終了
		playing = false; 

		// 消灯
		m_Decoparts.SetLight(false);

		// 入口から出てくる煙
		m_Decoparts.SetSmog(false);

		// 入口扉 開け演出
		RunAsyncAndBlockedResume(m_Decoparts.PlayOpenDoorAnimation());
		yield return null;

		// 入口に向かって歩く
		GotoRunningLinerNoNormalize(thresholdPosition, false, 1.0f, false);
		yield return null;

		// 入口位置へ
		GotoRunningLinerNoNormalize(entryPosition, false, 1.0f, false);
		yield return null;

		// Normalization is applied only once the character is back at the entry, because every
		// walk inside used the NoNormalize variants.
		SetNormalizePosition();

		// 入口扉 閉め演出
		RunAsyncAndBlockedResume(m_Decoparts.PlayCloseDoorAnimation());
		yield return null;

		// アニメーションロック リリース
		m_Decoparts.RequestLockAnimation(false);

		// 通常状態へ戻る
		switch( Random.Range(0,4)){
			case 0: PlayAnimeAsync(CharaAnime.Glad, false); yield return null; break;
			case 1: PlayAnimeAsync(CharaAnime.FarmCare, false); yield return null; break;
			case 2: PlayAnimeAsync(CharaAnime.Tumble, false); yield return null; PlayAnimeAsync(CharaAnime.Surprise, false); yield return null; break;
		}
	}

	IEnumerator _RideMode()
	{
		Vector3 entryPosition = m_Param.entryPoint;
		Vector3 landingPosition = m_Param.landingPoint;
		Vector3 sleepPosition = m_Param.sleepPoint;

		// 影を使わない
		HideShadow();

		{
			// 乗車
			Bezier2 bezier = new Bezier2(
				entryPosition,
				(entryPosition + landingPosition) * 0.5f + Character.JumpVector * 2,
				landingPosition);

			// 飛ぶキャラの向き変更
			character.Direction =
				((entryPosition.x < landingPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left)
				| ((entryPosition.y < landingPosition.y) ? Character.DIRECTION.Down : Character.DIRECTION.Up);

			// 踏切りモーション
			PlayAnimeAsync(CharaAnime.Jump1, false);
			yield return null;

			// 飛ぶキャラの向き変更
			character.Direction =
				((entryPosition.x < landingPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left)
				| ((entryPosition.y < landingPosition.y) ? Character.DIRECTION.Down : Character.DIRECTION.Up);

			// 飛ぶモーション
			animeManager.Play(CharaAnime.Jump2);
			float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
			float t = 0;
			// t / limit climbs toward 1 over the Jump2 clip length, but the last sample inside the
			// loop stays below 1. The point at 1.0 is therefore set after the loop so the
			// character lands exactly.
			while (t < limit)
			{
				SetPosition(bezier.GetPointAtTime(t / limit));
				t += Time.deltaTime;
				yield return null;
			}
			SetPosition(bezier.GetPointAtTime(1.0f));
		}

		// キャラ着地モーション
		animeManager.PlayLoop(CharaAnime.HalfSitting);
		yield return null;

		// タイミング調整
		yield return new WaitForSeconds(0.2f);

		// 眠るような目クローズ状態へ
		SetLookDirection(sleepPosition);

		// 就寝位置へ移動
        GotoWalkLinerNoNormalize(sleepPosition, null, 1.0f);
		yield return null;

		// 後ろ向きへ
		SetDirection(true);

		// 寝る動作開始（終了待ち）
		PlayAnimeAsync(CharaAnime.SleepBegin);
		yield return null;

		// 寝ているモーション
		animeManager.PlayLoop(CharaAnime.Sleeping);

		// ランダム時間待つ
		{
			float t = 0;
			float limit = Random.Range(m_Param.minSleepSec, m_Param.maxSleepSec);
			// The sleep length is a random float between minSleepSec and maxSleepSec. An abort
			// request ends the wait early, but the wake-up and the return jump still play.
			while (t < limit && !RequestingAbort())
			{
				t += Time.deltaTime;
				yield return null;
			}
		}

		// 起きる動作（終了待ち）
		PlayAnimeAsync(CharaAnime.SleepEnd);
		yield return null;

		// 目を開ける
		SetLookDirection(landingPosition);

		// 着地位置へ
		GotoWalkLinerNoNormalize(landingPosition, null, 1.0f);
		yield return null;

		{
			Bezier2 bezier = new Bezier2(
				landingPosition,
				(landingPosition + entryPosition) * 0.5f + Character.JumpVector * 2,
				entryPosition);

			// 飛ぶキャラの向き変更
			character.Direction =
				((entryPosition.x < landingPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right)
				| ((entryPosition.y < landingPosition.y) ? Character.DIRECTION.Up : Character.DIRECTION.Down);

			// 踏切りモーション
			PlayAnimeAsync(CharaAnime.Jump1, false);
			yield return null;

			// 飛ぶキャラの向き変更
			character.Direction =
				((entryPosition.x < landingPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right)
				| ((entryPosition.y < landingPosition.y) ? Character.DIRECTION.Up : Character.DIRECTION.Down);

			// 飛ぶモーション
			animeManager.Play(CharaAnime.Jump2);
			float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
			float t = 0;
			while (t < limit)
			{
				SetPosition(bezier.GetPointAtTime(t / limit));
				t += Time.deltaTime;
				yield return null;
			}
		}
		// The return loop also stops short of a factor of 1, so the character is set onto the
		// entry point, which is the curve's end point.
		SetPosition(entryPosition);

		// 伸びしろ
		PlayAnimeAsync(CharaAnime.Jump3);
		yield return null;
		yield return null;
	}
}
