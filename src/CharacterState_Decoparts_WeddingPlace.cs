/*
 * Drives one character through a wedding ceremony on a WeddingPlace deco part, as groom, bride,
 * priest or one of the guests. DecopartsRoutine stores the WeddingPlace and its RoutineParam, then
 * starts the coroutine for the character's role. Each role registers itself on the WeddingPlace,
 * walks between points mapped through TransPoint, and polls the shared m_State, moving to its next
 * step only when that state changes. The public m_Has* flags record how far the character has got.
 * OnFinished and OnDecopartsMoving undo the registration and call Finish.
 */
using UnityEngine;
using System.Collections;
using ex2D;

public class CharacterState_Decoparts_WeddingPlace : CharacterState_DecopartsBase
{
	/// <summary>
	/// Both are assigned in DecopartsRoutine and stay null until it runs, which is why OnFinished
	/// and OnDecopartsMoving check them.
	/// </summary>
	private WeddingPlace m_Decoparts;
	private WeddingPlace.RoutineParam	m_Param;

	/// <summary>
	/// Progress flags, only ever set to true in this class: groom and bride set them step by step,
	/// the priest sets three at once, and a guest sets only m_HasSitDown.
	/// </summary>
	public bool m_HasArrivedStartPoint = false;
	public bool m_HasArrivedTurnPoint = false;
	public bool m_HasArrivedMainPoint = false;
	public bool m_HasReadyToPlayBGM = false;
	public bool m_HasFinishBGM = false;
	public bool m_HasArrivedExitPoint = false;
	public bool m_HasSitDown = false;

	public CharacterState_Decoparts_WeddingPlace(Character chara, CharacterAnimeManager anime, object param, bool resume)
		:base(chara, anime, CharacterState.Decoparts_WeddingPlace)
	{
	}

	/// <summary>
	/// Restores the shadow, clears this character's role slot on the WeddingPlace and calls Finish.
	/// A groom also requests the BGM stop here, which his routine otherwise does only after
	/// PLAYING_BGM ends.
	/// </summary>
	public override void OnFinished()
	{
		animeManager.SetActiveShadow (true);
		RestoreShadow();

		if( m_Decoparts != null )
		{
			UnregistRoleType();
			if (m_Param != null) {
				m_Decoparts.Finish (m_Param.useMask);

				if (m_Param.roleType == WeddingPlace.RoleType.GROOM) {
					m_Decoparts.RequestStopBGM ();
				}
			}
		}
		base.OnFinished();
	}

	/// <summary>
	/// Does the same cleanup as OnFinished, without the groom's BGM stop, before handing over to
	/// the base moving routine.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		animeManager.SetActiveShadow (true);
		RestoreShadow();

		if( m_Decoparts != null )
		{
			UnregistRoleType();
			if (m_Param != null) 
			{
				m_Decoparts.Finish (m_Param.useMask);
			}
		}
		return base.OnDecopartsMoving ();
	}

	/// <summary>
	/// Groom, bride and priest each occupy a single slot that is reset to null; a guest is removed
	/// from the shared guest list. Reads m_Param.roleType, so m_Param must already be set.
	/// </summary>
	private void UnregistRoleType()
	{
		switch (m_Param.roleType) {
		case WeddingPlace.RoleType.GROOM:
			{
				m_Decoparts.m_GroomChara = null;
			}
			break;

		case WeddingPlace.RoleType.BRIDE:
			{
				m_Decoparts.m_BrideChara = null;
			}
			break;

		case WeddingPlace.RoleType.PRIEST:
			{
				m_Decoparts.m_PriestChara = null;
			}
			break;

		case WeddingPlace.RoleType.GUEST:
			{
				m_Decoparts.m_GuestCharas.Remove (this);
			}
			break;
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		// The cast assumes the base decoparts is a WeddingPlace; a different part type throws
		// InvalidCastException.
		m_Decoparts = (WeddingPlace)decoparts;

		m_Param = (WeddingPlace.RoutineParam)param_;
		// Reset so that a value left by an earlier run does not carry into this one.
		isCanceled = false;

		switch (m_Param.roleType) 
		{
		case WeddingPlace.RoleType.GROOM:
			{
				RunAsyncAndBlockedResume (_GroomMainRoutine());
				yield return null;
			}
			break;

		case WeddingPlace.RoleType.BRIDE:
			{
				RunAsyncAndBlockedResume (_BrideMainRoutine());
				yield return null;
			}
			break;

		case WeddingPlace.RoleType.PRIEST:
			{
				RunAsyncAndBlockedResume (_PRIEST());
				yield return null;
			}
			break;

		case WeddingPlace.RoleType.GUEST:
			{
				RunAsyncAndBlockedResume (_GUEST());
				yield return null;
			}
			break;
		}
		yield return null;
	}

	/// <summary>
	/// Becomes true only when the groom or bride waits longer than m_WaitSitDownTime in
	/// GO_TO_STARTPOINT.
	/// </summary>
	public bool isCanceled
	{
		get;
		private set;
	}
					
	private IEnumerator _GroomMainRoutine()
	{
		WeddingPlace.Groom groom = m_Decoparts.m_GroomParam;
		// Registering here makes the groom visible to the bride's presence check and to her later
		// SetLookDirection.
		m_Decoparts.m_GroomChara = this;

		// 初期待機場所へ
		GotoRunningLinerNoNormalize(TransPoint(groom.startPoint));
		yield return null;

		m_HasArrivedStartPoint = true;
		isCanceled = false;

		float time = 0.0f;

		float oneSecAction = 0.0f;
		animeManager.PlayLoop(CharaAnime.Wait, false);

		// Stays here until the WeddingPlace leaves GO_TO_STARTPOINT or the timeout cancels the
		// ceremony.
		while(m_Decoparts.m_State == WeddingPlace.State.GO_TO_STARTPOINT)
		{
			time += Time.deltaTime;

			// 1秒ごとに行動チェック
			oneSecAction += Time.deltaTime;
			// At about 0.0167 s per frame, the sum first passes 1.0 on the 61st frame; resetting
			// to 0 drops the remainder, so the check runs roughly once per second.
			if(oneSecAction > 1.0f)
			{
				// Each tick, while the bride or priest is unregistered or fewer than 12 guests are
				// listed, GotoFreeCatToDecoparts is called with false and 10; the groom then faces
				// a random side and front or back, 50/50 each.
				oneSecAction = 0.0f;

				{
					// 3人が来ていない場合は座らずに開始
					if (m_Decoparts.m_BrideChara == null || m_Decoparts.m_PriestChara == null || m_Decoparts.m_GuestCharas.Count < 12) 
					{
						// 雑魚猫放出
						character.GotoFreeCatToDecoparts( objManager, false, 10 );
					}

					Character.DIRECTION beforeDirection = this.character.Direction;

					// 移動先の向きをランダムに変える
					this.character.SetLeftOrRight( UnityEngine.Random.Range(0,2) == 0 );
					this.character.SetFrontOrBack( UnityEngine.Random.Range(0,2) == 0 );

					// Redraws the sprite only when the random pick changed the direction.
					if (this.character.Direction != beforeDirection) 
					{
						this.animeManager.UpdateImage ();
					}
				}
			}


			// time counts only frames spent in this loop; with m_WaitSitDownTime of 20, for
			// example, the groom gives up about 20 seconds after reaching the start point.
			if(m_Decoparts.m_WaitSitDownTime < time)
			{
				// 待機時間経過により強制終了
				isCanceled = true;
				break;
			}
			yield return null;
		}
		// 強制終了したとき
		if (isCanceled == true) 
		{
			// Cancelled path: faces the exit, plays the heartbroken animation, then runs out
			// without any later ceremony step.
			this.SetLookDirection (TransPoint (groom.endPoint));
			PlayAnimeAsync (CharaAnime.Heartbroken, 3);

			yield return null;

			GotoRunningLinerNoNormalize (TransPoint (groom.endPoint));

			yield return null;
		} 
		// 座る処理終了
		else 
		{
			// 着席完了まで待機
			while (m_Decoparts.m_State == WeddingPlace.State.WAIT_SITDOWN) {
				yield return null;
			}
			// ターンポイントへ移動
			GotoWalkLinerNoNormalize (TransPoint (groom.turnPoint), null, 1.0f);
			yield return null;
			
			animeManager.PlayLoop (CharaAnime.Wait, false);
			m_HasArrivedTurnPoint = true;

			// 待機ポイント到達が集まるまで待機
			while (m_Decoparts.m_State == WeddingPlace.State.TO_TURN_POINT_GROOM_BRIDE) {
				yield return null;
			}

			// Only the groom requests the BGM, and only once the turn-point state is over.
			m_Decoparts.RequestPlayBGM ();

			// メインポイントへ移動
			GotoWalkLinerNoNormalize (TransPoint (groom.mainPoint), null, 1.5f);
			yield return null;
			
			animeManager.PlayLoop (CharaAnime.Wait, false);
			m_HasArrivedMainPoint = true;

			// メインポイント到達が集まるまで待機
			while (m_Decoparts.m_State == WeddingPlace.State.ENTERING_GROOM_BRIDE) {
				yield return null;
			}

			// BGM用待機
			yield return new WaitForSeconds (m_Decoparts.m_BGMTime);

			// BGM開始スタンバイ
			m_HasReadyToPlayBGM = true;

			// BGM再生
			while (m_Decoparts.m_State == WeddingPlace.State.READY_BGM) {
				yield return null;
			}

			// Reads m_BrideChara, so the bride must still be registered when READY_BGM ends.
			SetLookDirection (m_Decoparts.m_BrideChara.character.transform.localPosition);

			yield return new WaitForSeconds(1.0f);

			// The groom reports his BGM part done one second after facing the bride.
			m_HasFinishBGM = true;

			// BGM終了待ち
			while (m_Decoparts.m_State == WeddingPlace.State.PLAYING_BGM) {
				yield return null;
			}

			// The groom stops the BGM as soon as PLAYING_BGM ends.
			m_Decoparts.RequestStopBGM ();

			SetLookDirection (TransPoint (m_Decoparts.m_LookTargetBackDownPoint));

			yield return null;

			WaitForSecondWithRequestingAbort (2.0f);
			yield return null;

			// 見送りシグナル
			PlayAnimeAndWaitTime (CharaAnime.SigPoseReserve);
			yield return null;

			// 花火発射
			animeManager.PlayLoop (CharaAnime.SigPose, false);
			// Only the groom's routine requests the heart animation; the bride plays the same
			// poses without it.
			m_Decoparts.RequestHeartAnimation ();

			WaitForSecondWithRequestingAbort (2.0f);
			yield return null;

			PlayAnimeAndWaitTime (CharaAnime.SigPoseReserve);
			yield return null;
			animeManager.PlayLoop (CharaAnime.Wait, false);

			yield return new WaitForSeconds(3.0f);

			// exitまで移動
			GotoRunningLinerNoNormalize (TransPoint (groom.endPoint));
			yield return null;
			
			animeManager.PlayLoop (CharaAnime.Wait, false);
			// Set only after the exit run and the switch to the wait loop.
			m_HasArrivedExitPoint = true;

			yield return new WaitForSeconds(1.0f);
		}
	}

	/// <summary>
	/// Follows the groom's sequence with these differences: no random turning, no BGM or heart
	/// requests, and a bow toward the groom before m_HasFinishBGM.
	/// </summary>
	private IEnumerator _BrideMainRoutine()
	{
		WeddingPlace.Bride bride = m_Decoparts.m_BrideParam;
		m_Decoparts.m_BrideChara = this;

		// 初期待機場所へ
		GotoRunningLinerNoNormalize(TransPoint(bride.startPoint));
		yield return null;

		m_HasArrivedStartPoint = true;
		isCanceled = false;

		float time = 0.0f;

		float oneSecAction = 0.0f;
		animeManager.PlayLoop(CharaAnime.Wait, false);

		// The bride faces the front-down target from the start and keeps that facing while
		// waiting.
		SetLookDirection (TransPoint (m_Decoparts.m_LookTargetFrontDownPoint));

		while(m_Decoparts.m_State == WeddingPlace.State.GO_TO_STARTPOINT)
		{
			time += Time.deltaTime;

			// 1秒ごとに行動チェック
			oneSecAction += Time.deltaTime;
			if(oneSecAction > 1.0f)
			{
				oneSecAction = 0.0f;

				{
					// 3人が来ていない場合は座らずに開始
					if (m_Decoparts.m_GroomChara == null || m_Decoparts.m_PriestChara == null || m_Decoparts.m_GuestCharas.Count < 12) 
					{
						// 雑魚猫放出
						character.GotoFreeCatToDecoparts( objManager, false, 10 );
					}
				}
			}


			if(m_Decoparts.m_WaitSitDownTime < time)
			{
				// 待機時間経過により強制終了
				isCanceled = true;
				break;
			}
			yield return null;
		}
		// 強制終了したとき
		if (isCanceled == true) 
		{
			this.SetLookDirection (TransPoint(bride.endPoint));
			PlayAnimeAsync (CharaAnime.Heartbroken, 3);
			yield return null;
			
			GotoRunningLinerNoNormalize (TransPoint (bride.endPoint));
			yield return null;
		} 
		// 座る処理終了
		else {
			// 着席完了まで待機
			while (m_Decoparts.m_State == WeddingPlace.State.WAIT_SITDOWN) {
				yield return null;
			}
			// ターンポイントへ移動
			GotoWalkLinerNoNormalize (TransPoint (bride.turnPoint), null, 1.0f);
			yield return null;
			
			animeManager.PlayLoop (CharaAnime.Wait, false);
			m_HasArrivedTurnPoint = true;

			// 待機ポイント到達が集まるまで待機
			while (m_Decoparts.m_State == WeddingPlace.State.TO_TURN_POINT_GROOM_BRIDE) {
				yield return null;
			}

			// メインポイントへ移動
			GotoWalkLinerNoNormalize (TransPoint (bride.mainPoint), null, 1.5f);
			yield return null;

			animeManager.PlayLoop (CharaAnime.Wait, false);
			m_HasArrivedMainPoint = true;

			// メインポイント到達が集まるまで待機
			while (m_Decoparts.m_State == WeddingPlace.State.ENTERING_GROOM_BRIDE) {
				yield return null;
			}

			// BGM用待機
			yield return new WaitForSeconds (m_Decoparts.m_BGMTime);

			// BGM開始スタンバイ
			m_HasReadyToPlayBGM = true;

			// BGM再生
			while (m_Decoparts.m_State == WeddingPlace.State.READY_BGM) {
				yield return null;
			}

			// Needs m_GroomChara to be registered at this point.
			SetLookDirection(m_Decoparts.m_GroomChara.character.transform.localPosition);
			yield return new WaitForSeconds(1.0f);

			PlayAnimeAsync(CharaAnime.BrideBow, false);
			yield return null;

			animeManager.PlayLoop (CharaAnime.Wait, false);

			yield return new WaitForSeconds(3.0f);

			// Set only after the 1 s look, the bow and a further 3 s wait.
			m_HasFinishBGM = true;

			// BGM終了待ち
			while (m_Decoparts.m_State == WeddingPlace.State.PLAYING_BGM) {
				yield return null;
			}

			SetLookDirection (TransPoint (m_Decoparts.m_LookTargetBackDownPoint));

			yield return null;

			WaitForSecondWithRequestingAbort (2.0f);
			yield return null;

			// 見送りシグナル
			PlayAnimeAndWaitTime (CharaAnime.SigPoseReserve);
			yield return null;

			// 花火発射
			animeManager.PlayLoop (CharaAnime.SigPose, false);

			WaitForSecondWithRequestingAbort (2.0f);
			yield return null;

			PlayAnimeAndWaitTime (CharaAnime.SigPoseReserve);
			yield return null;
			animeManager.PlayLoop (CharaAnime.Wait, false);

			yield return new WaitForSeconds(3.0f);

			// exitまで移動
			GotoRunningLinerNoNormalize (TransPoint (bride.endPoint));
			yield return null;

			animeManager.PlayLoop (CharaAnime.Wait, false);
			m_HasArrivedExitPoint = true;

			yield return new WaitForSeconds(1.0f);
		}
	}

	/// <summary>
	/// The priest runs to the start point, through every threshold point in list order, then to the
	/// main point, and never times out.
	/// </summary>
	private IEnumerator _PRIEST()
	{
		WeddingPlace.Priest priest = m_Decoparts.m_PriestParam;
		m_Decoparts.m_PriestChara = this;

		// 初期待機場所へ
		GotoRunningLinerNoNormalize(TransPoint(priest.startPoint));
		yield return null;

		// 閾値へ移動
		foreach (Vector3 p in priest.thresholdPoints) {
			GotoRunningLinerNoNormalize(TransPoint(p));
			yield return null;
		}

		GotoRunningLinerNoNormalize(TransPoint(priest.mainPoint));
		yield return null;

		character.PlayLoopAnime( CharaAnime.Wait );

		// 他キャラクターは待機しなくてもよいので
		m_HasArrivedStartPoint = true;
		// Set at once so these flags never hold anything up; m_HasArrivedTurnPoint,
		// m_HasArrivedMainPoint and m_HasArrivedExitPoint stay false for the priest.
		m_HasReadyToPlayBGM = true;
		m_HasFinishBGM = true;

		// 終了まで待機
		while(m_Decoparts.m_State == WeddingPlace.State.GO_TO_STARTPOINT && !RequestingAbort())
		{
			yield return null;
		}

		// Each loop waits only while the state equals its value, so the chain relies on states
		// advancing in this order. A state already passed falls straight through, and an abort
		// request skips every remaining loop.
		while (m_Decoparts.m_State == WeddingPlace.State.WAIT_SITDOWN && !RequestingAbort()) 
		{
			yield return null;
		}

		while (m_Decoparts.m_State == WeddingPlace.State.TO_TURN_POINT_GROOM_BRIDE && !RequestingAbort()) 
		{
			yield return null;
		}

		while (m_Decoparts.m_State == WeddingPlace.State.ENTERING_GROOM_BRIDE && !RequestingAbort()) 
		{
			yield return null;
		}

		while (m_Decoparts.m_State == WeddingPlace.State.READY_BGM && !RequestingAbort()) 
		{
			yield return null;
		}

		while (m_Decoparts.m_State == WeddingPlace.State.PLAYING_BGM && !RequestingAbort()) 
		{
			yield return null;
		}

		while (m_Decoparts.m_State == WeddingPlace.State.OUT_GROOM_BRIDE && !RequestingAbort()) 
		{
			yield return null;
		}

		// 式がおわったら 退場位置へ
		GotoWalkLinerNoNormalize (TransPoint(priest.endPoint));
		yield return null;
	}

	private IEnumerator _GUEST()
	{
		WeddingPlace.Guest guest = m_Decoparts.m_GuestParam;
		// Adding itself raises m_GuestCharas.Count, which the groom and bride compare against 12.
		m_Decoparts.m_GuestCharas.Add (this);

		int index = m_Param.guestIndex;

		// A right guest with guestIndex 3 gets seatNumber 3 and seatLine 1; a left guest with
		// guestIndex 9 also gets seatNumber 3 and seatLine 1. Left indices must therefore be at
		// least 6, and each turn point serves two seats.
		int seatNumber = m_Param.isRight ? m_Param.guestIndex : m_Param.guestIndex - 6;
		int seatLine = seatNumber / 2;

		if (m_Param.isRight) 
		{
			GotoRunningLinerNoNormalize (TransPoint (guest.startPointRight));
			yield return null;

			GotoRunningLinerNoNormalize (TransPoint (guest.turnPointsRight [seatLine]));
			yield return null;

			GotoRunningLinerNoNormalize (TransPoint (guest.seatFrontRight [seatNumber]));
			yield return null;
		} 
		else 
		{
			GotoRunningLinerNoNormalize (TransPoint (guest.startPointLeft));
			yield return null;

			GotoRunningLinerNoNormalize (TransPoint (guest.turnPointsLeft [seatLine]));
			yield return null;

			GotoRunningLinerNoNormalize (TransPoint (guest.seatFrontLeft [seatNumber]));
			yield return null;
		}

		this.character.SetBack();

		SetLookDirectionLR (TransPoint(m_Decoparts.m_LookTargetFrontUpPoint), false);

		animeManager.Play (CharaAnime.Sitdown2);

		// 座る準備
		{
			// Slides to the sit point over the length of the Sitdown2 animation. Vector3.Lerp
			// clamps t to 1, so an overshooting last frame still lands exactly on toPosition.
			float actionTime = animeManager.GetAnimeLength (CharaAnime.Sitdown2);
			float time = 0.0f;

			Vector3 fromPosition = this.GetPosition();
			// m_SitPoints is indexed by the raw guestIndex, unlike the side arrays, which use
			// seatNumber.
			Vector3 toPosition  = TransPoint(m_Decoparts.m_SitPoints [index]);

			while (time < actionTime) 
			{
				time += Time.deltaTime;
				this.SetPosition(Vector3.Lerp (fromPosition, toPosition, time / actionTime));
				yield return null;
			}
		}

		animeManager.PlayLoop (CharaAnime.Sit2);
		m_HasSitDown = true;

		yield return null;



		// 終了まで待機
		while(m_Decoparts.m_State == WeddingPlace.State.GO_TO_STARTPOINT && !RequestingAbort())
		{
			yield return null;
		}

		while (m_Decoparts.m_State == WeddingPlace.State.WAIT_SITDOWN && !RequestingAbort()) 
		{
			yield return null;
		}

		while (m_Decoparts.m_State == WeddingPlace.State.TO_TURN_POINT_GROOM_BRIDE && !RequestingAbort()) 
		{
			yield return null;
		}

		while (m_Decoparts.m_State == WeddingPlace.State.ENTERING_GROOM_BRIDE && !RequestingAbort()) 
		{
			yield return null;
		}

		while (m_Decoparts.m_State == WeddingPlace.State.READY_BGM && !RequestingAbort()) 
		{
			yield return null;
		}

		while (m_Decoparts.m_State == WeddingPlace.State.PLAYING_BGM && !RequestingAbort()) 
		{
			yield return null;
		}

		// An abort skips standing up and cheering; the guest goes straight to its row's turn
		// point.
		if (!RequestingAbort()) 
		{
			animeManager.Play (CharaAnime.Situp);

			{
				float actionTime = animeManager.GetAnimeLength (CharaAnime.Situp);
				float time = 0.0f;

				Vector3 fromPosition = this.GetPosition();
				// Stands up by sliding back to the same seat-front point the guest arrived at.
				Vector3 toPosition  = TransPoint(!m_Param.isRight? guest.seatFrontLeft[seatNumber] : guest.seatFrontRight[seatNumber]);

				while (time < actionTime) 
				{
					time += Time.deltaTime;
					this.SetPosition(Vector3.Lerp (fromPosition, toPosition, time / actionTime));
					yield return null;
				}
				this.character.PlayLoopAnime (CharaAnime.Wait);

				if (m_Param.isRight) 
				{
					SetLookDirection (TransPoint (m_Decoparts.m_LookTargetBackUpPoint));
				} 
				else 
				{
					SetLookDirection (TransPoint (m_Decoparts.m_LookTargetFrontDownPoint));
				}
			}

			while (m_Decoparts.m_State == WeddingPlace.State.OUT_GROOM_BRIDE && !RequestingAbort()) 
			{
				// Random.value lies in [0,1], so each frame of OUT_GROOM_BRIDE requests an effect
				// about 40% of the time, at the seat-front point passed through RevTurn.
				if (0.6f < Random.value) {
					m_Decoparts.RequestEffect(
						RevTurn (!m_Param.isRight ? guest.seatFrontLeft [seatNumber] : guest.seatFrontRight [seatNumber])
					);
				}
					
				// The int overload of Random.Range excludes its upper bound, so the value passed
				// is 1, 2 or 3.
				PlayAnimeAsync (CharaAnime.Glad, Random.Range (1, 4));

				yield return null;
			}
		}

		// 退場位置へ移動
		if (m_Param.isRight) 
		{
			// The guest leaves by its row's turn point rather than its start point, whether or not
			// an abort was requested.
			GotoRunningLinerNoNormalize (TransPoint(guest.turnPointsRight[seatLine]));
			yield return null;
		} 
		else 
		{
			GotoRunningLinerNoNormalize (TransPoint(guest.turnPointsLeft[seatLine]));
			yield return null;
		}

		yield return null;
	}
		
	/// <summary>
	/// Maps a point through the stored WeddingPlace, so it can only be used after DecopartsRoutine
	/// has set m_Decoparts.
	/// </summary>
	private Vector3 TransPoint(Vector3 p)
	{
		return m_Decoparts.TransformPoint(p);
	}

	/// <summary>
	/// Like TransPoint, this uses m_Decoparts and needs DecopartsRoutine to have run first.
	/// </summary>
	private Vector3 RevTurn(Vector3 p)
	{
		return m_Decoparts.RevisionTurn(p);
	}
}
