/*
 * Runs one character's part in a ball-toss game. DecopartsRoutine builds throw spots from the left
 * or right list by characterIndex, registers with the game and runs to a random spot. It then
 * polls the decoration's m_State each frame until RESULTING or an abort, finishes the decoration
 * and runs to the exit. Each GAMING pass runs _GamingMode, which pre-rolls a hit or miss, launches
 * a ball on a Bezier arc from an animation callback and moves the character to a new spot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_BallTossGame : CharacterState_DecopartsBase {
	private BallTossGame.RoutineParam m_Param;
	private BallTossGame m_Decoparts;
	/// <summary>
	/// The character index, passed to GetFailedPosition to choose where a missed ball lands.
	/// </summary>
	private int m_Index;
	private Vector3 m_DefaultPos = Vector3.zero;
	/// <summary>
	/// The decoration's local position; it offsets the param points and turns the character's
	/// position into a ball position relative to the decoration.
	/// </summary>
	private Vector3 m_BasePos = Vector3.zero;
	private Vector3 m_EntryPos = Vector3.zero;
	/// <summary>
	/// Absolute throw spots, filled from throwPointsL or throwPointsR when the routine starts;
	/// GetThrowPosition picks from this list.
	/// </summary>
	private List<Vector3> m_ThrowsPos = new List<Vector3>();
	private Vector3 m_ExitPos = Vector3.zero;
	public CharacterState_Decoparts_BallTossGame(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_BallTossGame){

	}

	public override void OnFinished() {
		GotoWalkLiner(m_DefaultPos);
		base.OnFinished();
	}
	protected override IEnumerator OnDecopartsMoving() {
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		// 影有効
		RestoreShadow();
		animeManager.SetActiveShadow(true);
		playing = false;
		if (decoparts != null) {
			((BallTossGame)decoparts).Finish();
		}
		yield return null;
	}
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed) {
		m_Param = (BallTossGame.RoutineParam)param_;
		m_Decoparts = (BallTossGame)decoparts;
		m_DefaultPos = GetPosition();
		// 位置情報
		m_Index = m_Param.characterIndex;
		m_BasePos = decoparts.transform.localPosition;
		m_EntryPos = m_BasePos + m_Param.entryPoint;

		// Index 0 takes the left-side list, and any other index takes the right-side list.
		if (m_Param.characterIndex == 0) {
			foreach (Vector3 p in m_Param.throwPointsL) {
				m_ThrowsPos.Add(m_BasePos + p);
			}
		} else {
			foreach (Vector3 p in m_Param.throwPointsR) {
				m_ThrowsPos.Add(m_BasePos + p);
			}
		}
		m_ExitPos = m_BasePos + m_Param.exitPoint;

		//ColorAlphaTableを抜きがちなので注意
		animeManager.SetToolColor(CharaAnime.Tamaire, "TamaireTama", m_Param.ballColor);
			

		//参加位置
		playing = true;
		// The character registers with the game and heads for a random throw spot; the arrival
		// report follows after the yield.
		m_Decoparts.EntryToManager();
		GotoRunningLiner(GetThrowPosition(),false,true);
		yield return null;

		// 到着報告
		m_Decoparts.OnCharacterReached();
		// NOT_ENTRY only waits, while WAIT_READY and COUNTDOWN re-issue idle or jump motions on
		// each pass; apart from an abort, RESULTING is the only state that leaves the loop.
		while (true) {
			if (RequestingAbort()) {
				break;
			}
			//準備期間中
			if (m_Decoparts.m_State == BallTossGameState.NOT_ENTRY) {
				yield return null;
			}
			//開始前は、デコパーツの方を向いて待機
			else if (m_Decoparts.m_State == BallTossGameState.WAIT_READY) {
				animeManager.PlayLoop(CharaAnime.Wait);
				SetLookDirection(decoparts.transform.localPosition);
				character.SetFront();
				yield return null;
			}
			//カウントダウン中は、その場でジャンプ
			else if (m_Decoparts.m_State == BallTossGameState.COUNTDOWN) {
				PlayJumpMotionAsync(GetPosition());
				yield return null;
			}
			else if (m_Decoparts.m_State == BallTossGameState.GAMING) {
				// One throw cycle per pass; the loop runs another while the state stays GAMING.
				RunAsyncAndBlockedResume(_GamingMode());
				yield return null;
			}
			//終了時は結果でしぐさを切り替える
			else if (m_Decoparts.m_State == BallTossGameState.RESULTING) {
				// When IsMost is true, the character cheers, gloats to each side, turns back and
				// holds for 2 s; otherwise it plays a heartbroken clip.
				if (m_Decoparts.IsMost()) {
					PlayAnimeAsync(CharaAnime.GladMute, 4, false);
					yield return null;
					character.SetLeftOrRight(true);
					PlayAnimeAsync(CharaAnime.FishingSuccess, 2); //他のキャラに向けて
					yield return null;
					character.SetLeftOrRight(false);
					PlayAnimeAsync(CharaAnime.FishingSuccess, 2);
					yield return null;

					PlayAnimeAsync(CharaAnime.FastTurn, 1); //自分に向ける
					yield return null;
					character.SetLeftOrRight(true);
					PlayAnimeAsync(CharaAnime.FishingSuccessWait);
					float now = 0f;
					float limit = 2f;
					while (now < limit) {
						now += Time.deltaTime;
						yield return null;
					}
					yield return null;
				} else {
					PlayAnimeAsync(CharaAnime.Heartbroken2, 10);
					yield return null;
				}
				break;
			}
			yield return null;

		}
		//終了
		playing = false;
		if (decoparts != null) {
			((BallTossGame)decoparts).Finish();
		}
		// The exit run happens after both a result and an abort.
		GotoRunningLiner(m_ExitPos, false, true);
		yield return null;
	}

	private Vector3 GetThrowPosition() {
		// Integer Random.Range excludes the max, so the index is 0..Count-1; the list must hold at
		// least one point.
		return m_ThrowsPos[Random.Range(0, m_ThrowsPos.Count)];
	}

	protected IEnumerator _GamingMode() {
		// 成功か失敗か先抽選
		bool isSuccess = (Random.Range(0, 100) < 60);

		// isSuccess is a 60% hit roll (0..59 of 0..99), made before the throw so that the callback
		// and the later reaction agree.
		CharacterAnimeManager.CALLBACK_INFO[] callbacks = {
			//アニメの投げるタイミング
			new CharacterAnimeManager.CALLBACK_INFO(0, () => {

				if (isSuccess) {
					//成功
					GameObject successTama = m_Decoparts.GenerateSuccessBall();
					if (successTama != null) {
							// The ball starts at the character's position relative to the
							// decoration, lifted by the hand offset y and shifted by the offset x
							// toward the facing side. E.g. character (5,2,0), base (3,0,0), offset
							// (0.4,1) facing right gives (2.4,3,0).
							successTama.transform.localPosition = character.transform.localPosition - m_BasePos;
							successTama.transform.localPosition += m_Decoparts.m_HandOffsetPoint.y * Vector3.up;
	
							if(Character.IsLeft(character.Direction))successTama.transform.localPosition -= m_Decoparts.m_HandOffsetPoint.x * Vector3.right;
							else successTama.transform.localPosition += m_Decoparts.m_HandOffsetPoint.x * Vector3.right;

						Vector3 fromPos = successTama.transform.localPosition;
						Vector3 toPos = m_Decoparts.m_BallTarget.localPosition;
						// The control point is the midpoint plus twice the m_MaxBallHeight vector,
						// which sets the arc's height toward m_BallTarget.
						Vector3 middlePos = (fromPos + toPos) * 0.5f + m_Decoparts.m_MaxBallHeight * 2;
						successTama.GetComponent<BallTossGameBall>().SetBezier(new Bezier2(fromPos, middlePos, toPos));
						// iTween tweens a value from 0 to 1 over m_BallSpeed seconds, calling
						// OnUpdateBallPos on the ball with each value.
						iTween.ValueTo(successTama, iTween.Hash("from", 0, "to", 1, "time", m_Decoparts.m_BallSpeed, "onupdate", "OnUpdateBallPos"));
					}

				} else {
					//失敗
					GameObject failedTama = m_Decoparts.GenerateFailedBall();
					if (failedTama != null) {
						failedTama.transform.localPosition = character.transform.localPosition - m_BasePos;
						failedTama.transform.localPosition += m_Decoparts.m_HandOffsetPoint.y * Vector3.up;

						if(Character.IsLeft(character.Direction))failedTama.transform.localPosition -= m_Decoparts.m_HandOffsetPoint.x * Vector3.right;
						else failedTama.transform.localPosition += m_Decoparts.m_HandOffsetPoint.x * Vector3.right;

						Vector3 fromPos = failedTama.transform.localPosition;
						Vector3 toPos = m_Decoparts.GetFailedPosition(m_Index);
						Vector3 middlePos = (fromPos + toPos) * 0.5f + m_Decoparts.m_MaxBallHeight * 2;
						failedTama.GetComponent<BallTossGameBall>().SetBezier(new Bezier2(fromPos, middlePos, toPos));
						// Misses land on the index-specific failed spot and, unlike hits, also get
						// an OnCompleteBallPos call when the tween ends.
						iTween.ValueTo(failedTama, iTween.Hash("from", 0, "to", 1, "time", m_Decoparts.m_BallSpeed, "onupdate", "OnUpdateBallPos", "oncomplete", "OnCompleteBallPos"));
					}
				}
			})
		};

		character.SetFront();
		SetLookDirection(decoparts.transform.localPosition);
		PlayAnimeAsync(CharaAnime.Tamaire, callbacks); //自分に向ける
		yield return null;
		PlayLoop(CharaAnime.Wait);
		float now = 0f;
		// Float Random.Range gives a pause of 0 to 1 s before the reaction.
		float limit = Random.Range(0f, 1f);
		while (now < limit) {
			now += Time.deltaTime;
			yield return null;
		}

		//リアクションを出す
		if (isSuccess) {
			// Hits cheer only about a third of the time (0..32 of 0..99), while misses always show
			// anger.
			if (Random.Range(0, 100) < 33){
				PlayAnimeAsync(CharaAnime.GladMute);
				yield return null;
			}
		}
		else {
			PlayAnimeAsync(CharaAnime.ShortAngry);
			yield return null;
		}
		// Moves to a newly drawn throw spot, which can be the current one, then idles facing the
		// decoration.
		GotoRunningLiner(GetThrowPosition(), false, true);
		yield return null;
		PlayLoop(CharaAnime.Wait);
		SetLookDirection(decoparts.transform.localPosition);
		character.SetFront();
		yield return null;
	}
}
