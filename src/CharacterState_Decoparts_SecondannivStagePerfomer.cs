/*
 * Drives one character as a performer on a StageSecondanniv stage. DecopartsRoutine registers the
 * character with the stage, then runs its steps in a fixed order: walk to the waiting point, wait
 * for StartPerformance, take the start position until the stage reports all performers ready, play
 * the action lists, and leave. m_PerformerState records the current phase and ends the walking and
 * waiting loops when outside code changes it. OnFinished and the abort path both hand the
 * performer slot back through _ReleasePerfomer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// パフォーマー
/// </summary>
public class CharacterState_Decoparts_SecondannivStagePerfomer : CharacterState_DecopartsBase
{
	//============================================================

	public enum PerformerState
	{
		/// <summary>
		/// Each state is its own bit, but the code here only assigns these values and compares them
		/// one at a time.
		/// </summary>
		ToWaitPoint		= 1 << 0,
		Wait			= 1 << 1,
		StartPerformance= 1 << 2,
		StandBy			= 1 << 3,
		NowPerformance	= 1 << 4,
		EndPerformance	= 1 << 5,
		Abort			= 1 << 6,
	}

	//============================================================
	// メンバ変数

	/// <summary>
	/// ステージ
	/// </summary>
	private StageSecondanniv m_Stage;

	/// <summary>
	/// パフォーマー
	/// </summary>
	private StageSecondanniv.Performer m_Performer;

	/// <summary>
	/// 公演
	/// </summary>
	private StageSecondanniv.Performance m_Performance;

	/// <summary>
	/// 状態
	/// </summary>
	public PerformerState m_PerformerState;

	/// <summary>
	/// 公演中止かのフラグ
	/// </summary>
	public bool m_IsPerformanceAbort;

	//============================================================
	// メソッド

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="chara"></param>
	/// <param name="anime"></param>
	/// <param name="param"></param>
	/// <param name="resume"></param>
	public CharacterState_Decoparts_SecondannivStagePerfomer (Character chara, CharacterAnimeManager anime, object param, bool resume) : base (chara, anime, CharacterState.Decoparts_SecondannivStagePerfomer)
	{
	}

	/// <summary>
	/// 設置物を操作し終わるまで実行するコルーチン
	/// </summary>
	protected override IEnumerator OnDecopartsMoving ()
	{
		// m_Stage stays null until DecopartsRoutine has run, so the stage is reset only when it
		// was claimed. Music, window light, both doors and both screens are turned off before the
		// base movement continues.
		if (m_Stage != null) {
			m_Stage.StopStageBGM ();
			m_Stage.OffWindowLight ();
			m_Stage.CloseFirstFloorDoor ();
			m_Stage.CloseSecondFloorDoor ();
			m_Stage.OffSubscreen ();
			m_Stage.OffMainScreen ();
		}
		PlayAngryOrHeartBrokenAnimeAsync();
		yield return null;
		// The base movement routine starts only after the reaction animation has been started.
		RunAsyncAndBlockedResume (base.OnDecopartsMoving (), null, null);
		yield return null;
	}

	/// <summary>
	/// 終了
	/// </summary>
	public override void OnFinished ()
	{
		// QuitState is set only here, before the slot is released and before the base class
		// finishes.
		QuitState = true;
		if (m_Stage != null) {
			_ReleasePerfomer ();
		}
		base.OnFinished ();
	}

	/// <summary>
	/// ステートを終了する
	/// </summary>
	public bool QuitState {
		get;
		private set;
	}

	/// <summary>
	/// 公演開始
	/// </summary>
	/// <param name="performance"></param>
	public void StartPerformance(StageSecondanniv.Performance performance)
	{
		// This ends the wait in _WaitPerfomanceStart, whose loop runs only while the state is
		// Wait. If this is called during the walk in _ToWaitPoint, that walk also stops early, and
		// _WaitPerfomanceStart keeps StartPerformance instead of resetting the state to Wait.
		m_Performance = performance;
		m_PerformerState = PerformerState.StartPerformance;
	}

	/// <summary>
	/// デコパーツ処理
	/// </summary>
	/// <param name="param_"></param>
	/// <param name="resumed"></param>
	protected override IEnumerator DecopartsRoutine (object param_, bool resumed)
	{
		// The cast throws if the decoration is not a StageSecondanniv.
		m_Stage = (StageSecondanniv) decoparts;
		m_PerformerState = PerformerState.Wait;

		// パフォーマーを登録する
		m_Performer = m_Stage.AssignPerformer (character, this);
		// A null result means the stage gave no slot, so the state quits without moving.
		if (m_Performer == null) {
			QuitCurrentState();
			yield return null;
		} else {
			// 待機態勢へ
			RunAsyncAndBlockedResume (_ToWaitPoint (), null, null);
			yield return null;
			// パフォーマンスの開始を待つ
			RunAsyncAndBlockedResume (_WaitPerfomanceStart (), null, null);
			yield return null;
			// パフォーマンスのポジションへ
			RunAsyncAndBlockedResume (_ToPerformancePosition(), null, null);
			yield return null;
			// パフォーマンスを行う
			RunAsyncAndBlockedResume (_Performance(), null, null);
			yield return null;
			// 退場ポジションへ
			RunAsyncAndBlockedResume (_ExitPerfomancePosition(), null, null);
			yield return null;
		}
	}

	/// <summary>
	/// 待機態勢へ
	/// </summary>
	/// <returns></returns>
	private IEnumerator _ToWaitPoint ()
	{
		m_PerformerState = PerformerState.ToWaitPoint;

		// 待機態勢のポジションへ移動する
		List<Vector3> toWaitPoints = m_Stage.GetPerformerToWaitPoint ();
		int positionIndex = 0;
		m_Stage.OpenFirstFloorDoor ();
		m_Stage.OnWindowLight ();
		// Moves through the route one point per pass. The loop stops after the last point, or
		// earlier if the state leaves ToWaitPoint. For example, with 3 points and no change of
		// state, it visits indices 0, 1 and 2.
		while (m_PerformerState == PerformerState.ToWaitPoint && positionIndex < toWaitPoints.Count) {
			GotoRunningLinerNoNormalize (toWaitPoints [positionIndex]);
			yield return null;
			positionIndex++;
		}
	}

	/// <summary>
	/// 公演開始を待つ
	/// </summary>
	/// <returns></returns>
	private IEnumerator _WaitPerfomanceStart ()
	{
		// A StartPerformance set during the walk is kept, so the wait loop below is skipped.
		if (m_PerformerState != PerformerState.StartPerformance) {
			m_PerformerState = PerformerState.Wait;
		}
		SetLookDirection (m_Stage.GetVisitorCenter ());
		animeManager.PlayLoop (CharaAnime.Wait, false);

		// しかし時間には制限もある
		float waitLimit = 30.0f;
		// Runs until the state leaves Wait, the 30-second budget is used up, or the abort flag is
		// set. Each pass subtracts the frame's deltaTime from the budget.
		while (m_PerformerState == PerformerState.Wait  && 0 < waitLimit && m_Performer.state.m_IsPerformanceAbort == false) {
			// 待機ステートに行かせる時間が進む
			waitLimit -= Time.deltaTime;
			// 待機地点から離れていたら
			Vector3 waitPoint = m_Stage.GetPerformerWaitPoint (m_Performer);
			// A squared distance of 0.01 means the performer is more than 0.1 units from its
			// point, which can move when the stage reassigns points.
			if ((GetPosition ()-waitPoint).sqrMagnitude > 0.01f) {
				// 近づく
				GotoWalkLinerNoNormalize (waitPoint);
				yield return null;
				// アニメを戻す
				PlayLoop (CharaAnime.Wait);
			}
			// 視線は舞台を向かせる
			SetLookDirection (m_Stage.GetVisitorCenter ());
			yield return null;
		}

		// The performer aborts if time ran out below zero or the flag is set. Otherwise it falls
		// through to the next step in DecopartsRoutine.
		bool isAbort = waitLimit < 0 || m_Performer.state.m_IsPerformanceAbort;
		if (isAbort) {
			// 公演が中止になった
			m_PerformerState = PerformerState.Abort;
			m_Stage._AbortPerformance ();

			// 退場
			GotoRunningLinerNoNormalize (TransformPoint (m_Stage.m_PerformerDefines.ToOutPoint));
			yield return null;
			m_Stage.OpenFirstFloorDoor ();
			// LastPoint is indexed by the performer's index, so each performer leaves to its own
			// point.
			GotoRunningLinerNoNormalize (TransformPoint (m_Stage.m_PerformerDefines.LastPoint [m_Performer.index]));
			yield return null;

			// 残念アニメ
			PlayAnimeAsync(CharaAnime.Heartbroken, 5, false);
			yield return null;

			// オプションオブジェを戻す
			m_Stage.ResetOptionObjects ();

			// この人は元に戻る
			_ReleasePerfomer ();
			yield return null;
			QuitCurrentState();
			yield return null;
		}
		
	}

	/// <summary>
	/// 公演開始ポジションへ
	/// </summary>
	/// <returns></returns>
	private IEnumerator _ToPerformancePosition()
	{
		// 開始態勢へ
		// 中にはいるまでは入り口のドアが開く
		m_Stage.OpenSecondFloorDoor ();
		GotoRunningLinerNoNormalize (decoparts.TransformPoint (m_Stage.m_PerformerDefines.InRoute));
		yield return null;
		// 開始態勢へ
		GotoRunningLinerNoNormalize (TransformPoint (m_Performance.startPoint [m_Performer.index]));
		yield return null;
		SetLookDirection (m_Stage.GetVisitorCenter ());
		PlayLoop (CharaAnime.Wait);
		// 待機態勢へ
		m_PerformerState = PerformerState.StandBy;
		yield return null;

		// Clears the flag that makes seated visitors cheer in their routine.
		m_Stage.IsPerformerEntering = false;

		// 全員の準備が出来るまで待つ
		while (m_Stage.IsAllStandby () == false) {
			// Polls the stage once per frame. The second-floor door closes only after the stage
			// reports that everyone is ready.
			yield return null;
		}
		// 準備が出来たので
		m_Stage.CloseSecondFloorDoor ();
	}

	/// <summary>
	/// 公演する
	/// </summary>
	/// <returns></returns>
	private IEnumerator _Performance()
	{
		// l never changes, so action.left ^ l is always the opposite of action.left.
		bool l = true;
		bool visitorIsLeft = Character.IsLeft (character.Direction);

		// ドアを閉める
		m_Stage.CloseFirstFloorDoor ();
		m_Stage.CloseSecondFloorDoor ();
		m_Stage.OnSubscreen ();
		m_Stage.OnMainScreen (m_Performance.mainScreenGenre);
		yield return null;

		// ライブ直後の間
		WaitAsync (1.0f, false);
		yield return null;

		int actionIndex = 0;
		// The count starts at -1 for the first list. With a Performance loopActionLoopCount of 2,
		// it plays first (-1), loop (0), loop (1) and last (2), then breaks at 3. With 0, the loop
		// list is skipped.
		int loopActionLoopCount = -1;
		bool isSinger = m_Stage.IsSinger (m_Performer);
		List<StageSecondanniv.PerformerAction> actions = isSinger ? m_Performance.singerFirstActions : m_Performance.firstActions;

		m_Stage.PlayStageBGM ();
		m_PerformerState = PerformerState.NowPerformance;

		// 公演アクションをすべて行う
		while (true) {
			// Each list must be non-empty, or this index throws. The last list is never mirrored.
			// Odd-indexed performers flip each action when isMirror is set. For example, with
			// visitorIsLeft true and action.left false, SetLeftOrRight gets true, or false when
			// mirrored.
			StageSecondanniv.PerformerAction action = actions [actionIndex];

			// ミラー対称にするための反転を行う
			if (loopActionLoopCount == m_Performance.loopActionLoopCount) {
				// 最終解
				character.SetLeftOrRight (visitorIsLeft ^ action.left);
			} else if (m_Performer.index % 2 == 1 && m_Performance.isMirror) {
				// ミラー
				character.SetLeftOrRight (visitorIsLeft ^ (action.left ^ l));
			} else {
				character.SetLeftOrRight (visitorIsLeft ^ action.left);
			}

			// A loopCount of zero or less still plays the action once. A loopCount of 3 plays it
			// three times.
			for (int loop=System.Math.Max (1, action.loopCount); 0<loop; loop--) {
				PlayLoopOnlyOnce (action.anime);
				yield return null;
			}

			// アクションを更新する
			if (++actionIndex == actions.Count) {
				// 現在のリストを終えてしまった
				loopActionLoopCount++;	// ループしたのでカウントを増やす
				actionIndex = 0;		// やることはかわらないのでアクションを最初にもどす

				// ループ回数を見て次に再生するリストを変更する
				if (loopActionLoopCount < m_Performance.loopActionLoopCount) {
					// 通常の演奏リストへ
					actions = isSinger ? m_Performance.singerLoopActions : m_Performance.loopActions;
				} else if (loopActionLoopCount == m_Performance.loopActionLoopCount) {
					// 最終演奏リストへ
					actions = isSinger ? m_Performance.singerLastActions : m_Performance.lastActions;
				} else {
					// 全てのループが終わったのでここで終わる
					break;
				}
			}
		}

		// ステージ演出を終わらせる
		m_Stage.StopStageBGM ();
		m_Stage.OffMainScreen ();
		m_Stage.OffSubscreen ();
		// Particles start only after every list has finished.
		m_Stage.PlayParticles ();

		// 終了態勢へ
		m_PerformerState = PerformerState.EndPerformance;
		// 最初は落ち着く
		PlayAnimeAsync(CharaAnime.Wait, false);
		yield return null;
		// With no visitors left, the performer turns to another performer and celebrates instead
		// of pausing.
		if (m_Stage.GetVisitorCount() > 0) {
			// 間を少しあける
			PlayAnimeAsync(CharaAnime.Wait, 2, false);
			yield return null;
		} else {
			// 誰もいない場合
			// 誰かを喜ぶ
			_LookAtherPerformer ();

			// 喜ぶ
			PlayAnimeAsync(CharaAnime.GladMute2, 5, false);
			yield return null;
		}
	}

	/// <summary>
	/// 退場位置へ
	/// </summary>
	/// <returns></returns>
	private IEnumerator _ExitPerfomancePosition ()
	{
		// 中に戻る
		m_Stage.OpenSecondFloorDoor ();
		// The exit reverses the entry: second-floor door and OutRoute, then first-floor door,
		// ToOutPoint and the performer's own LastPoint.
		GotoRunningLinerNoNormalize (TransformPoint (m_Stage.m_PerformerDefines.OutRoute));
		yield return null;

		// 出口へ
		m_Stage.OpenFirstFloorDoor ();
		GotoRunningLinerNoNormalize (TransformPoint (m_Stage.m_PerformerDefines.ToOutPoint));
		yield return null;
		GotoRunningLinerNoNormalize (TransformPoint (m_Stage.m_PerformerDefines.LastPoint [m_Performer.index]));
		yield return null;
		m_PerformerState = PerformerState.EndPerformance;

		// 終わり
		yield return null;
	}

	/// <summary>
	/// パフォーマーを解放する
	/// </summary>
	private void _ReleasePerfomer ()
	{
		// Guards both references, so calling this twice from the abort path and OnFinished does
		// not touch a null stage.
		if (m_Performer != null && m_Stage != null) {
			m_Stage.ReleasePerformer (m_Performer);
		}
	}

	/// <summary>
	/// 誰かを喜ぶ
	/// </summary>
	private void _LookAtherPerformer ()
	{
		List<StageSecondanniv.Performer> performers = m_Stage.GetPerformers ();

		// 自分しかいなければ終わり
		if (performers.Count <= 1) {
			return;
		}

		// ランダムで喜んでくれるパフォーマーを決める
		// ループしているのは、自分を喜んでしまうとバカにみえてしまうので、
		// それを避ける確率調整
		for (int r = 0; r < 5; r++) {
			StageSecondanniv.Performer perfomer = performers [Random.Range (0, performers.Count)];
			if (perfomer == m_Performer) {
				continue;
			}
			// パフォーマーがいなくなる可能性があるのでnull判定しておく
			if (perfomer != null && perfomer.chara != null) {
				SetLookDirection (perfomer.chara.transform.localPosition);
			}
			break;
		}
	}

	/// <summary>
	/// 猫語
	/// </summary>
	private void _PlaySing ()
	{
		// The Vocal effect is started only when it is not already playing, so repeated calls do
		// not layer it.
		SoundManager sounds = EL_Singleton<SoundManager>.GetInstance ();
		// 歌が鳴っていない場合は歌を鳴らしておく
		if (sounds.IsPlayingSE(SoundManager.SE.Vocal) == false) {
			sounds.Play (SoundManager.SE.Vocal, -1);
		}
	}
}
