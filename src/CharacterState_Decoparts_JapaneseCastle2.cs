/*
 * Runs a character's visit to a JapaneseCastle2 decoration in one of two modes, chosen by
 * RoutineParam.actionType. ENTERING opens the door with OpenDoor, runs through each point of
 * thresholdPoints to the stay point and sits while the decoration animates. It then leaves through
 * the same points in reverse order. RIDE hops across every entry of landingPoints, walks to the
 * sleep point, sleeps, walks back to the last landing point and jumps home in a single spinning
 * arc. m_Decoparts and m_Param are set by DecopartsRoutine and used by OnFinished, and m_EntryPos
 * is used by OnDecopartsMoving.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_JapaneseCastle2 : CharacterState_DecopartsBase {
	// 子オブジェクト
	JapaneseCastle2		m_Decoparts;
	JapaneseCastle2.RoutineParam m_Param;

	// 洞窟入口位置
	Vector3	m_EntryPos		= Vector3.zero;

	// コンストラクタ
	public CharacterState_Decoparts_JapaneseCastle2(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_JapaneseCastle2) {
	}

	// 終了処理
	public override void OnFinished() {
		base.OnFinished();

		RestoreShadow();

		// Both fields stay null until DecopartsRoutine runs, so Finish is called only for a visit
		// that has begun.
		if (m_Decoparts != null && m_Param != null){
			m_Decoparts.Finish( m_Param.useMask);
		}
	}

	// 基本的にはオーバーライドして呼ばないこと
	protected override IEnumerator OnDecopartsMoving() {
		// 影表示
		RestoreShadow();

		// The character is put back at the entry, and the decoration's scale, rotation and door
		// are reset before the base moving coroutine starts.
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
		m_Decoparts = (JapaneseCastle2)decoparts;
		m_Param = (JapaneseCastle2.RoutineParam)param_;

		// 洞窟入口位置
		m_EntryPos = m_Param.entryPoint;

		if( JapaneseCastle2.ActionType.ENTERING == m_Param.actionType){
			RunAsyncAndBlockedResume(_StayMode());
			yield return null;
		}else if( JapaneseCastle2.ActionType.RIDE == m_Param.actionType){
			RunAsyncAndBlockedResume(_RideMode());
			yield return null;
		}
	}

	/// <summary>
	/// Starts the tap animation, waits animTime seconds of frame time, and then waits one more
	/// fixed second.
	/// </summary>
	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		JapaneseCastle2 decoHouse = (JapaneseCastle2)decoparts;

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
	/// Starts the normal animation, waits animTime, and then adds a random pause of 0.1 to 0.5
	/// seconds.
	/// </summary>
	protected IEnumerator _StayAnimation(float animTime)
	{
		JapaneseCastle2 decoHouse = (JapaneseCastle2)decoparts;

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
	/// When entering, the character gets SetBack, then SetLeft if objManager.HasTurned, otherwise
	/// SetRight. Otherwise it gets SetFront with the sides swapped.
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
		Vector3[] thresholdPositions = m_Param.thresholdPoints;
		Vector3 stayPosition = m_Param.stayPoint;

		// キャラ描画順序変更
		UpdateCharacterDivision(true);

		// 待機状態からスタート
		animeManager.Play(CharaAnime.Wait);
		yield return new WaitForSeconds(0.5f);

		//--- 洞窟入室時処理 ---

		// アニメーションロック リクエスト
		m_Decoparts.RequestLockAnimation(true);
		// The lock is requested, and the door opens only once IsAnimating is false. The lock is
		// held until the door closes again.
		while (m_Decoparts.IsAnimating()){
			yield return null;
		}

		// 入口扉 開け演出
		m_Decoparts.OpenDoor();
		yield return null;

		// 通過地点へ
		foreach (Vector3 p in thresholdPositions){
			GotoRunningLinerNoNormalize(p, false, 1.0f, false);
			yield return null;
		}

		// 滞在位置へ歩く
		GotoRunningLinerNoNormalize(stayPosition, false, 1.0f, false);
		yield return null;

		// 入口扉 閉め演出
		m_Decoparts.CloseDoor();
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
		// The seat is 0.1 forward of the stay point, and the step back before leaving undoes that
		// offset.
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
		// Leaving waits for an idle decoration and for CanExitRoom to report true.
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
		m_Decoparts.OpenDoor();
		yield return null;

		// 入口に向かって歩く
		System.Array.Reverse(thresholdPositions);
		GotoRunningLinerNoNormalize(thresholdPositions, false, 1.0f, false);
		yield return null;

		// 入口位置へ
		GotoRunningLinerNoNormalize(entryPosition, false, 1.0f, false);
		yield return null;

		SetNormalizePosition();

		// 入口扉 閉め演出
		m_Decoparts.CloseDoor();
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
		Vector3[] landingPositions = m_Param.landingPoints;
		Vector3 sleepPosition = m_Param.sleepPoint;

		// 影を使わない
		HideShadow();

		// 乗車
		Vector3 beforePosition = entryPosition;
		// Each landing point is one hop from the previous point, and the first hop starts from the
		// entry. Entry A with landings B and C gives hops A→B and B→C, each with take-off, flight,
		// landing pose and a 0.2 second pause. An empty array runs no hop.
		foreach (Vector3 landingPosition in landingPositions){
			Bezier2 bezier = new Bezier2(
				beforePosition,
				(beforePosition + landingPosition) * 0.5f + Character.JumpVector * 2,
				landingPosition);

			// 飛ぶキャラの向き変更
			character.Direction =
				((beforePosition.x < landingPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left)
				| ((beforePosition.y < landingPosition.y) ? Character.DIRECTION.Down : Character.DIRECTION.Up);

			// 踏切りモーション
			PlayAnimeAsync(CharaAnime.Jump1, false);
			yield return null;

			// 飛ぶキャラの向き変更
			character.Direction =
				((beforePosition.x < landingPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left)
				| ((beforePosition.y < landingPosition.y) ? Character.DIRECTION.Down : Character.DIRECTION.Up);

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
			// The flight loop stops just short of a factor of 1, so the exact landing point is set
			// here.
			SetPosition(bezier.GetPointAtTime(1.0f));

			// キャラ着地モーション
			animeManager.PlayLoop(CharaAnime.HalfSitting);
			yield return null;

			// タイミング調整
			yield return new WaitForSeconds(0.2f);

			beforePosition = landingPosition;
		}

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
			// Sleeps for a random time between minSleepSec and maxSleepSec. An abort request cuts
			// the wait short.
			float limit = Random.Range(m_Param.minSleepSec, m_Param.maxSleepSec);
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
		Vector3 lastLandingPosition = landingPositions[landingPositions.Length - 1];
		SetLookDirection(lastLandingPosition);

		// 着地位置へ
		GotoWalkLinerNoNormalize(lastLandingPosition, null, 1.0f);
		yield return null;

		{
			Bezier2 bezier = new Bezier2(
				lastLandingPosition,
				(lastLandingPosition + entryPosition) * 0.5f + Character.JumpVector * 2,
				entryPosition);

			// 飛ぶキャラの向き変更
			character.Direction =
				((entryPosition.x < lastLandingPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right)
				| ((entryPosition.y < lastLandingPosition.y) ? Character.DIRECTION.Up : Character.DIRECTION.Down);

			// 踏切りモーション
			PlayAnimeAsync(CharaAnime.Jump1, false);
			yield return null;

			// 飛ぶキャラの向き変更
			character.Direction =
				((entryPosition.x < lastLandingPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right)
				| ((entryPosition.y < lastLandingPosition.y) ? Character.DIRECTION.Up : Character.DIRECTION.Down);

			// 飛ぶモーション
			PlayLoop(CharaAnime.FastTurn);
			// The return flight loops FastTurn and lasts four clip lengths. A 0.5 s clip gives a 2
			// s arc.
			float limit = animeManager.GetAnimeLength(CharaAnime.FastTurn) * 4;
			float t = 0;
			while (t < limit)
			{
				SetPosition(bezier.GetPointAtTime(t / limit));
				t += Time.deltaTime;
				yield return null;
			}
		}
		// The loop ends with a factor below 1, so the character is set onto the entry point, which
		// is the curve's end point.
		SetPosition(entryPosition);

		// 伸びしろ
		PlayAnimeAsync(CharaAnime.Jump3);
		yield return null;
		yield return null;
	}
}
