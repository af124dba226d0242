/*
 * Drives one audience member at the StageSecondanniv stage. DecopartsRoutine claims a seat, then
 * loops until an abort is requested, any performer aborts, or Quit is called. Away from its seat,
 * the visitor runs through the from-position to the seat. Once seated, it plays an action queued
 * by Action, cheers while a performer is entering, or nods at random intervals while a performance
 * is on. Afterwards it may show disappointment before leaving, and OnFinished returns the seat.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 二周年ステージ観客
/// </summary>
public class CharacterState_Decoparts_SecondannivStageVisitor : CharacterState_DecopartsBase
{
	//============================================================
	// 定数

	private static int ACTION_INTERVAL_MIN	= 1;	// アクションインターバル
	/// <summary>
	/// The bounds are ints, so Random.Range returns 1 or 2 seconds.
	/// </summary>
	private static int ACTION_INTERVAL_MAX	= 3;	// アクションインターバル

	//============================================================
	// メンバ変数

	/// <summary>
	/// ステージ
	/// </summary>
	private StageSecondanniv				stage;

	/// <summary>
	/// パラメータ
	/// </summary>
	private StageSecondanniv.RoutineParam	param;

	/// <summary>
	/// 自分
	/// </summary>
	private StageSecondanniv.Visitor		visitor;

	/// <summary>
	/// アクションするタイプ
	/// </summary>
	private StageSecondanniv.VisitorAction	action;

	/// <summary>
	/// アクションの継続時間
	/// </summary>
	private long						m_Period;

	/// <summary>
	/// 終了する
	/// </summary>
	private bool							quit;

	//============================================================
	// メソッド

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="chara"></param>
	/// <param name="anime"></param>
	/// <param name="param"></param>
	/// <param name="resume"></param>
	public CharacterState_Decoparts_SecondannivStageVisitor (Character chara, CharacterAnimeManager anime, object param, bool resume) : base (chara, anime, CharacterState.Decoparts_SecondannivStageVisitor)
	{
	}

	/// <summary>
	/// 終了
	/// </summary>
	public override void OnFinished ()
	{
		playing = false;
		// The seat is returned only if one was assigned.
		if (stage != null && visitor != null) {
			stage.ReleaseVisitor (visitor);
		}
		SetNormalizePosition ();
		base.OnFinished ();
	}

	/// <summary>
	/// アクションを起こす
	/// </summary>
	/// <param name="action_"></param>
	/// <param name="period_"></param>
	public void Action (StageSecondanniv.VisitorAction action_, long period_ = -1)
	{
		// 時間が未設定だったら今のフレームのみのアクションにする
		if (period_ == -1) {
			// The default period ends half a second from now, as measured by GameController.
			period_ = GameController.GetAfterTime (0.5f);
		}

		// This only stores the request. The routine plays it the next time the visitor is seated,
		// and drops it if m_Period has passed by then.
		action = action_;
		m_Period = period_;
	}

	/// <summary>
	/// トランスフォーム
	/// </summary>
	/// <param name="p"></param>
	/// <returns></returns>
	private Vector3 _TransformPoint (Vector3 p) { return stage.TransformPoint (p); }

	/// <summary>
	/// 終了する
	/// </summary>
	public void Quit ()
	{
		quit = true;
	}

	/// <summary>
	/// デコパーツ処理
	/// </summary>
	/// <param name="param_"></param>
	/// <param name="resumed"></param>
	protected override IEnumerator DecopartsRoutine (object param_, bool resumed)
	{
		stage = (StageSecondanniv) decoparts;
		param = (StageSecondanniv.RoutineParam) param_;

		// 席を登録する
		visitor = stage.AssignVisitor (character, this);
		if (visitor == null) {
			// 登録席がなかった
			PlayAnimeAsync(CharaAnime.Angry, false);
			yield return null;
			QuitCurrentState ();
			yield return null;
		}

		float actionInterval = Random.Range (ACTION_INTERVAL_MIN, ACTION_INTERVAL_MAX);

		playing = true;
		// Any performer abort ends every visitor's loop, not just this one's.
		while (RequestingAbort () == false && stage.IsAnyPerformerAbort () == false && quit == false) {
			Vector3 fromPosition = stage.GetVisitorFromPosition (visitor);
			Vector3 waitPosition = stage.GetVisitorWaitPosition (visitor);

			// A squared distance of 0.001 is about 0.03 units, which counts as seated.
			if ((waitPosition - GetPosition ()).sqrMagnitude < 0.001f) {
				// すでに席についている
				// アクションを時分の行動で行うか
				if (action != StageSecondanniv.VisitorAction.None) {
					// The action is cleared whether or not it played, so each request runs at most
					// once.
					if (GameController.GetNowTime () < m_Period) {
						RunAsyncAndBlockedResume (_Action (), null, null);
						yield return null;
					}
					action = StageSecondanniv.VisitorAction.None;
				} else if (stage.IsPerformerEntering) {
					// 誰かがステージ入る準備をしているので
					stage.PlayCheerSE ();
					// Cheers 1 to 3 times, since the integer upper bound is excluded.
					PlayAnimeAsync (CharaAnime.GladMute2, Random.Range (1, 4), false);
					yield return null;
					WaitAsync (Random.Range (0.1f, 0.4f), true);
					yield return null;
				} else {
					// ランダムでアクションを起こす
					actionInterval -= Time.deltaTime;
					// Nods only while a performance is set. When a nod fires, a new 1- or 2-second
					// interval is drawn.
					if (stage.m_NowPerformance != null && actionInterval < 0.0f) {
						actionInterval = Random.Range (ACTION_INTERVAL_MIN, ACTION_INTERVAL_MAX);

						// ぶんぶんとうなづく
						PlayAnimeAsync (CharaAnime.Turn, 2, false);
						yield return null;
						PlayLoop (CharaAnime.Wait);
					}
				}
				// 少し異なるアクションしたいのでwaitを入れてあげる
				WaitAsync (Random.Range (0.1f, 0.4f), false);
				yield return null;
			} else {
				// 座席に移動する
				GotoRunningLinerNoNormalize (fromPosition);
				yield return null;
				GotoRunningLinerNoNormalize (waitPosition);
				yield return null;
				// 舞台を見る
				SetLookDirection (stage.GetLookPoint ());
				animeManager.PlayLoop (CharaAnime.Wait, false);
			}
		}
		playing = false;

		// パフォーマーが退場したので
		if (stage.IsAnyPerformerAbort ()) {
			// Values 0 to 79 (80%) show heartbreak, 80 to 89 (10%) show anger, and 90 to 99 leave
			// without a reaction.
			int random = Random.Range (0, 100);
			if (random < 80) {
				// 辛いぶんぶんを行うおも
				PlayAnimeAsync(CharaAnime.Heartbroken, 8, false);
				yield return null;
			} else if (random < 90) {
				// 怒る
				PlayAnimeAsync(CharaAnime.Angry, false);
				yield return null;
			}
		}

		// 席から離れる
		Vector3 toPosition = stage.GetVisitorToPosition (visitor);
		GotoRunningLinerNoNormalize (toPosition);
		yield return null;
	}

	/// <summary>
	/// アクション
	/// </summary>
	/// <returns></returns>
	private IEnumerator _Action ()
	{
		// None and other values skip straight to restoring the wait loop.
		switch (action) {
		case StageSecondanniv.VisitorAction.Glad:
			PlayAnimeAsync (CharaAnime.GladMute2, Random.Range (2, 4), false);
			yield return null;
			break;

		case StageSecondanniv.VisitorAction.AngryOrHeartBroken:
			PlayAngryOrHeartBrokenAnimeAsync ();
			yield return null;
			break;
		}

		// 元に戻す
		PlayLoop (CharaAnime.Wait);
	}
}
