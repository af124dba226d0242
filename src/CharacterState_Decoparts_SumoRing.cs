/*
 * Runs one character through the sumo-ring play as a coroutine state. It first runs to the
 * character's entry point, then, by action type, acts as the east or west wrestler, the referee
 * (GUUJI) or a spectator. Each wrestler registers with the ring, recruits for up to 15 seconds,
 * then steps through the ring's scenario actions, pausing in FIGHT_WAITING before each one until
 * other code moves m_WrestlerState on. The referee and spectators poll the ring's wrestler list
 * and states every frame, and they leave once no wrestler remains registered. OnFinished and
 * OnDecopartsMoving restore the shadow, clear the particle and release the ring.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_SumoRing : CharacterState_DecopartsBase
{
	//現在のDecopartsインスタンス
	private SumoRing m_Decoparts = null;

	//相撲開始のパラメータ
	private SumoRing.RoutineParam m_Param = null;

	//力士の状態
	public SumoRing.WRESTLER_STATE m_WrestlerState = SumoRing.WRESTLER_STATE.NONE;

	//デフォルト座標データ保持用
	private Vector3 m_DefaultPosition = Vector3.zero;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="chara">キャラクター</param>
	/// <param name="anime">キャラクターアニメーション</param>
	/// <param name="param">遊びのパラメータ</param>
	/// <param name="resume">再開？（true = 再開）</param>
	public CharacterState_Decoparts_SumoRing(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_SumoRing)
	{
	}

	/// <summary>
	/// 状態終了時に呼ばれる
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();

		playing = false;

		//影を戻す
		RestoreShadow();

		// m_Decoparts is still null when DecopartsRoutine never ran, so this call, like the
		// Finish call below, is guarded.
		if (m_Decoparts != null)
		{
			m_Decoparts.UnregisterWrestler(this);
		}

		// Clears the Jitanda particle that a Rickshaw action may have left on.
		character.animeManager.SetJitandaParticle(false);

		//後片付け
		if (decoparts != null && m_Param != null)
		{
			((SumoRing)decoparts).Finish(m_Param.usemask);			
		}
	}

	/// <summary>
	/// 移動中
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		// Being an iterator, this body runs only when the returned enumerator is stepped, not at
		// the call. The base moving routine goes to RunAsyncAndBlockedResume before any of the
		// cleanup below.
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		
		playing = false;

		//影を戻す
		RestoreShadow();
		
		m_Decoparts.UnregisterWrestler(this);
		
		character.animeManager.SetJitandaParticle(false);

		//後片付け
		if (decoparts != null && m_Param != null)
		{
			((SumoRing)decoparts).Finish(m_Param.usemask);			
		}

		yield return null;
	}

	/// <summary>
	/// 遊びのルーチン
	/// </summary>
	/// <param name="param_">相撲のパラメータ</param>
	/// <param name="resumed">再開したか（true = 再開した）</param>
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		//ローカル変数にメンバをコピー
		m_Decoparts = (SumoRing)decoparts;
		// These casts throw InvalidCastException if decoparts is not a SumoRing or if param_ is of
		// another type.
		m_Param = (SumoRing.RoutineParam)param_;
		m_DefaultPosition = GetPosition();
		m_WrestlerState = SumoRing.WRESTLER_STATE.NONE;
		
		//まず、その力士の侵入ポイントか、必要なら回転した侵入ポイントの近くまでランニング
		Vector3 entryPointA = m_Decoparts.TransformPoint(m_Decoparts.m_EntryPointList[m_Param.index]);
		// XTurn negates x, giving the mirrored spot on the ring's other side; for example (1.5, 0,
		// 2) becomes (-1.5, 0, 2).
		Vector3 entryPointB = m_Decoparts.TransformPoint(XTurn(m_Decoparts.m_EntryPointList[m_Param.index]));

		Vector3 nowPosition = GetPosition();
		// Runs to whichever point is nearer: with A 3 units away and B 5 away it heads to A, and
		// on a tie it takes B.
		if(Vector3.Distance(entryPointA, nowPosition) < Vector3.Distance(entryPointB, nowPosition))
		{
			GotoRunningLiner(entryPointA);
			yield return null;
		}
		else
		{
			GotoRunningLiner(entryPointB);
			yield return null;
		}

		//侵入ポイントに近づいていなかったら、回転した侵入ポイントの近くまでランニング
		if(0.2f < (m_Decoparts.EntryPointList[m_Param.index] - GetPosition()).sqrMagnitude)
		{
			GotoRunningLiner(m_Decoparts.TransformPoint(XTurn(m_Decoparts.m_EntryPointList[m_Param.index])));
			yield return null;

			//西なら土俵の上側中央へ、東なら土俵の原点へ
			if(IsActionTypeWest())
			{
				GotoRunningLiner(m_Decoparts.CENTER_UP);
			}
			else
			{
				GotoRunningLiner(m_Decoparts.TransformPoint(Vector3.zero));
			}
			yield return null;
		}
		else
		{
			GotoRunningLiner(m_Decoparts.EntryPointList[m_Param.index]);
			yield return null;
		}

		//種類別
		playing = true;
		// Only the two wrestler types pass a SumoWrestlerParam. GUUJI and the gallery types first
		// run to the entry point again, and any type not listed does nothing here.
		switch(m_Param.actionType)
		{
		case SumoRing.ACTION_TYPE.EAST_SUMO:
			RunAsyncAndBlockedResume(_SUMO(m_Decoparts.m_EastSumoWrestler));
			break;
			
		case SumoRing.ACTION_TYPE.WEST_SUMO:
			RunAsyncAndBlockedResume(_SUMO(m_Decoparts.m_WestSumoWrestler));
			break;

		case SumoRing.ACTION_TYPE.GUUJI:
			GotoRunningLiner(m_Decoparts.EntryPointList[m_Param.index]);
			yield return null;

			RunAsyncAndBlockedResume(_GUUJI());
			break;

		case SumoRing.ACTION_TYPE.WEST_GALLARY1:
		case SumoRing.ACTION_TYPE.EAST_GALLARY1:
		case SumoRing.ACTION_TYPE.WEST_GALLARY2:
		case SumoRing.ACTION_TYPE.EAST_GALLARY2:
		case SumoRing.ACTION_TYPE.WEST_GALLARY3:
		case SumoRing.ACTION_TYPE.EAST_GALLARY3:
			GotoRunningLiner(m_Decoparts.EntryPointList[m_Param.index]);
			yield return null;

			RunAsyncAndBlockedResume(_Gallary());
			break;
		}

		yield return null;
		playing = false;
	}

	/// <summary>
	/// 相撲の係
	/// </summary>
	/// <returns>The sumo.</returns>
	/// <param name="sumoParam">Sumo parameter.</param>
	IEnumerator _SUMO(SumoRing.SumoWrestlerParam sumoParam)
	{
		//待機ポイントまでランニング
		GotoRunningLinerNoNormalize(sumoParam.WaitPoint, false);
		yield return null;

		//視線：土俵の中央
		SetLookDirection(m_Decoparts.GetCenter());

		//待機ポイントに到着したらレジスタ
		m_Decoparts.RegisterWrestler(this);
		// From here the ring's wrestler list includes this character. _Recruitment counts that
		// list, and the referee and spectator loops keep running while it is non-empty.
		m_WrestlerState = SumoRing.WRESTLER_STATE.WAITING_UNDER_DOHYOU;

		//勧誘開始
		RunAsyncAndBlockedResume(_Recruitment());

		yield return null;
		// Reached once _Recruitment returns, either because the ring holds MAX_WRESTLER_COUNT
		// wrestlers or because 15 seconds have passed.
		m_WrestlerState = SumoRing.WRESTLER_STATE.MOVEING_ON_DOHYOU;

		//次の準備ポイントにジャンプ
		PlayJumpMotionAsync(sumoParam.ReadyPoint);
		yield return null;

		//BattleStartPointにも歩いていく
		GotoWalkLinerNoNormalize(sumoParam.BattleStartPoint);
		yield return null;
		
		m_WrestlerState = SumoRing.WRESTLER_STATE.WAITING_ON_DOHYOU;
		
		//蹲踞
		PlayLoop(CharaAnime.HalfSitting);
		yield return null;
		
		WaitForSecond(1f);
		yield return null;
		
		//先に準備完了
		m_WrestlerState = SumoRing.WRESTLER_STATE.READIED_ON_DOHYOU;
		
		//二人とも土俵に到着するまで待機
		while(true)
		{
			//全員が準備完了になったら
			if(m_Decoparts.IsAllWrestlerStateOver(SumoRing.WRESTLER_STATE.READIED_ON_DOHYOU))
			{
				//ブチ抜く
				break;
			}
			// Polls once per frame. This character set READIED_ON_DOHYOU before the loop, so
			// another wrestler running the same check counts it as ready.
			yield return null;
		}

		// Set before the fight coroutine starts. That coroutine sets FIGHT_WAITING again before
		// every action and ends by setting FIGHT_FINISHED.
		m_WrestlerState = SumoRing.WRESTLER_STATE.FIGHT_WAITING;
		RunAsyncAndBlockedResume(_SUMO_FIGHT());

		yield return null;

		//勝敗決定ポーズ
		if(IsActionTypeWest())
		{
			// The west wrestler always takes the winning pose and the east one a losing pose. The
			// result is not read from the scenario.
			PlayAnimeAsync(CharaAnime.FastTurn, 2);
			yield return null;

			PlayAnimeAsync(CharaAnime.SigPose, 13);
			yield return null;
		}
		else
		{
			//負けポーズはランダムで選ぶ
			if(50 < UnityEngine.Random.Range(0, 100))
			{
				// Range(0, 100) yields 0 to 99, so draws of 51 to 99 pick Angry (49%) and draws of
				// 0 to 50 pick Surprise then Heartbroken (51%).
				PlayAnimeAsync(CharaAnime.Angry, 2);
				yield return null;
			}
			else
			{
				PlayAnimeAsync(CharaAnime.Surprise);
				yield return null;
				
				PlayAnimeAsync(CharaAnime.Heartbroken, 5);
				yield return null;
			}
		}

		//控え土俵に移動
		m_WrestlerState = SumoRing.WRESTLER_STATE.GOOUT_FROM_DOHOU;
		GotoRunningLinerNoNormalize(sumoParam.ReadyPoint, false);
		yield return null;
		
		//待機ポイントにジャンプ
		PlayJumpMotionAsync(sumoParam.WaitPoint);
		yield return null;		

		//出口に移動
		GotoRunningLinerNoNormalize(m_Decoparts.ExitPointList[m_Param.index], false);
		yield return null;
		m_WrestlerState = SumoRing.WRESTLER_STATE.NONE;

		// This drops the wrestler from m_Wrestlers. When the count reaches zero, the referee and
		// spectator loops break and head for their exits.
		m_Decoparts.UnregisterWrestler(this);

		yield return null;
	}

	/// <summary>
	/// 相撲のファイト係
	/// </summary>
	/// <returns>The sumo fight.</returns>
	IEnumerator _SUMO_FIGHT()
	{
		int scenarioCount = 0;
		// Steps through every action of every scenario in order. Both counts are re-read from the
		// ring on each pass.
		while(scenarioCount < m_Decoparts.GetScenarioCount())
		{
			int actionCount = 0;
			while(actionCount < m_Decoparts.GetScenarioActionCount(scenarioCount))
			{
				// Nothing in this coroutine leaves FIGHT_WAITING, so each action starts only after
				// other code changes the public state.
				m_WrestlerState = SumoRing.WRESTLER_STATE.FIGHT_WAITING;
				while(m_WrestlerState == SumoRing.WRESTLER_STATE.FIGHT_WAITING) yield return null;
				
				m_WrestlerState = SumoRing.WRESTLER_STATE.FIGHT_ACTIONING;
				SumoRing.ScenarioAction action = m_Decoparts.GetScenarioAction(scenarioCount, actionCount);
				// Each scenario action carries separate west and east targets and animations. The
				// target is passed through the ring's TransformPoint before use.
				Vector3 nextPos = m_Decoparts.TransformPoint(IsActionTypeWest() ? action.westPos : action.eastPos);
				CharaAnime nextAnime = IsActionTypeWest() ? action.westAnime : action.eastAnime;
				float actionTime = action.time;
				bool isActionTimeEnable = action.isTimeEnable;

				// Untimed actions only play the animation in place. The timed branches move the
				// character and choose their handling by animation.
				if(isActionTimeEnable)
				{
					//移動時間指定あり
					if(nextAnime == CharaAnime.Dive)
					{
						//移動時間指定あり３		 
						SetLookDirection(nextPos);
						
						Vector3 middlePosition = Vector3.Lerp(GetPosition(), nextPos, 0.5f);
						// A three-point Bezier from the halfway point to the target, with its
						// control point midway between those two and raised by half of
						// Character.JumpVector. For example, from x 0 to x 4 the arc runs from x 2
						// to x 4, with the control point at x 3.
						Bezier2 bezier = new Bezier2(middlePosition, (nextPos + middlePosition) * 0.5f + Character.JumpVector * 0.5f, nextPos);
						
						animeManager.Play(CharaAnime.Jump2);
						
						//頂点の前にDive状態に入る
						float nowTime = 0f;
						bool hasSwitched = false;
						while(nowTime < actionTime)
						{
							nowTime += Time.deltaTime;
							float lerp = Mathf.Clamp01((float)nowTime / actionTime);
							// lerp is clamped to 0..1. Dive replaces Jump2 once, on the first
							// frame past half of actionTime, so after about 0.5 s when actionTime
							// is 1.
							if(!hasSwitched && 0.5f < lerp)
							{
								animeManager.Play(CharaAnime.Dive);
								hasSwitched = true;
							}
							SetPosition(bezier.GetPointAtTime(lerp));
							yield return null;
						}
						
						//２秒くらい潜水
						WaitForSecond(2f);
						yield return null;
						
						//潜水から復帰はしない・・・
					}
					else if(nextAnime == CharaAnime.Jump1)
					{
						PlayJumpMotionAsync(nextPos, 10.8f);
						yield return null;
						
						SetLookDirection(m_Decoparts.LEFT_UP);
						yield return null;
						
						//土俵ポーズ
						PlayLoop(CharaAnime.Wait);
						yield return null;
					}
					else if(nextAnime == CharaAnime.Tumble)
					{
						//（コロンではなく回転だが）コロンコロン
						Vector3 startPos = GetPosition();
						
						//初動の溜め
						WaitForSecond(0.4f);
						yield return null;
						
						float tumbleLimit = animeManager.GetAnimeLength(CharaAnime.Tumble1);
						// Tumble1 is given half of actionTime for its move to nextPos.
						PlayAnimeAndMoveAsync(CharaAnime.Tumble1, nextPos, (float)actionTime / 2f);
						yield return null;
						
						//ケツ方向へのコロン、Loopがバグをはらんでるので1秒で強制的に抜ける
						WaitForSecond(1f);
						yield return null;
						
						animeManager.PlayLoop(CharaAnime.Wait, false);
						yield return null;
					}
					else if(nextAnime == CharaAnime.Rickshaw)
					{
						//ジタンダパーティクルを出す
						character.animeManager.SetJitandaParticle(true);
						// The particle stays on after this action. It is switched off by the next
						// timed non-Rickshaw action or by OnFinished/OnDecopartsMoving, but
						// untimed actions leave it on.
						PlayAnimeAndMoveAsync(nextAnime, nextPos, actionTime);	
						yield return null;
					}
					else if(nextAnime == CharaAnime.FastTurn)
					{
						//裁判長の回転はあらたにして、お待ちアニメとは同時にやらない・・
						if(animeManager.CurrentAnime != CharaAnime.FastTurn)
						{
							// When FastTurn is already playing, this action is skipped entirely,
							// including its move to nextPos.
							PlayAnimeAndMoveAsync(nextAnime, nextPos, actionTime);	
							yield return null;
						}
					}
					else if(nextAnime == CharaAnime.Wait)
					{
						//一秒休憩ポーズをさせる
						SetPosition(nextPos);
						yield return null;						
						
						PlayLoop(CharaAnime.Wait);
						yield return null;
						
						//一定時間停止する
						WaitAsync(actionTime);
						// This is the one timed branch that spends actionTime as a pause rather
						// than as a move duration.
						yield return null;
					}
					else
					{
						PlayAnimeAndMoveAsync(nextAnime, nextPos, actionTime);	
						yield return null;
					}

					if(nextAnime != CharaAnime.Rickshaw)
					{
						character.animeManager.SetJitandaParticle(false);
					}
				}
				else
				{
					//移動時間指定なし
					PlayAnimeAsync(nextAnime);
					yield return null;
				}
				yield return null;

				++actionCount;
			}
			yield return null;
			++scenarioCount;
		}
		// The referee's FIGHT_FINISHED check and the spectators' cheering both wait on this state.
		m_WrestlerState = SumoRing.WRESTLER_STATE.FIGHT_FINISHED;
	}

	/// <summary>
	/// 審判ｗの方
	/// </summary>
	/// <returns>The guuji.</returns>
	IEnumerator _GUUJI()
	{
		//土俵の外
		GotoRunningLiner(m_Decoparts.m_Guuji.WaitPoint);
		yield return null;
		
		//視線：土俵の中央
		SetLookDirection(m_Decoparts.GetCenter());
		
		//通常ジャンプで
		PlayJumpMotionAsync(m_Decoparts.m_Guuji.ReadyPoint);
		yield return null;
		
		while(true)
		{
			//終了判定、力士がもう居ない
			if(m_Decoparts.m_Wrestlers.Count == 0)
			{
				// This is the only exit from the loop: every wrestler has unregistered, either at
				// the end of _SUMO or when its state ends.
				break;
			}
			
			// FIGHT_FINISHED is tested before FIGHT_WAITING, so the finishing pose wins when both
			// checks pass.
			if(m_Decoparts.IsAllWrestlerStateOver(SumoRing.WRESTLER_STATE.FIGHT_FINISHED))
			{
				//結んでるだけだが、髭結いポーズ
				PlayAnimeAsync(CharaAnime.FarmCare, 2);
				yield return null;
				
				PlayLoop(CharaAnime.Wait);
				yield return null;
			}
			else if(m_Decoparts.IsAllWrestlerStateOver(SumoRing.WRESTLER_STATE.FIGHT_WAITING))
			{
				//フアン気味に高速
				PlayLoop(CharaAnime.SumouRefereeFast);
				yield return null;
			}
			else
			{
				//だから結んでるだけだが、髭結いポーズ
				PlayLoop(CharaAnime.SumouReferee);
				yield return null;
			}
		}
		
		SetLookDirection(m_Decoparts.m_Guuji.WaitPoint);
		PlayJumpMotionAsync(m_Decoparts.m_Guuji.WaitPoint);
		yield return null;
		
		//出口に移動
		GotoRunningLinerNoNormalize(m_Decoparts.ExitPointList[m_Param.index], false);
		yield return null;
	}

	/// <summary>
	/// ギャラリーの方
	/// </summary>
	/// <returns>The gallary.</returns>
	IEnumerator _Gallary()
	{
		//観戦ポイントに移動
		GotoRunningLinerNoNormalize(m_Decoparts.GallaryPointList[m_Param.index], false);
		yield return null;
		
		//視線：土俵の中央
		SetLookDirection(m_Decoparts.GetCenter());
		
		//ずっとウェイト
		PlayLoop(CharaAnime.Wait);
		yield return null;
		
		while(true)
		{
			//終了判定、力士がもう居ない
			if(m_Decoparts.m_Wrestlers.Count == 0)
			{
				break;
			}
			
			if(m_Decoparts.IsAllWrestlerStateOver(SumoRing.WRESTLER_STATE.FIGHT_FINISHED))
			{
				// Same 49% odds as the losing pose: a draw of 51 to 99 cheers with a possible
				// voice, otherwise the spectator rests for 4 s.
				if(50 < UnityEngine.Random.Range(0, 100))
				{
					PlayAnimeAsync(CharaAnime.GladMute2, 1);
					PlayRandomCatVoice();
					yield return null;
				}
				else
				{
					PlayLoop(CharaAnime.Wait);
					yield return null;

					WaitAsync(4f);
					yield return null;
				}
				
				yield return null;			
			}
			yield return null;			
		}
		
		//出口に移動
		GotoRunningLinerNoNormalize(m_Decoparts.ExitPointList[m_Param.index], false);
		yield return null;
	}

	/// <summary>
	/// 西か。
	/// </summary>
	/// <returns><c>true</c>, if action type west was ised, <c>false</c> otherwise.</returns>
	bool IsActionTypeWest()
	{
		// GUUJI and every EAST_* type return false, so the referee follows the east-side routes;
		// for example, it runs to the ring's transformed origin rather than CENTER_UP.
		return m_Param.actionType == SumoRing.ACTION_TYPE.WEST_SUMO ||
			m_Param.actionType == SumoRing.ACTION_TYPE.WEST_GALLARY1 ||
				m_Param.actionType == SumoRing.ACTION_TYPE.WEST_GALLARY2 ||
				m_Param.actionType == SumoRing.ACTION_TYPE.WEST_GALLARY3;
	}

	/// <summary>
	/// 土俵上の人員募集
	/// </summary>
	/// <returns>The recruitment.</returns>
	IEnumerator _Recruitment()
	{
		float nowWaitTime = 0f;
		float maxWaitTime = 15f;
		
		//控えの位置から振り向きもせずに、テコテコ来る味が出る
		animeManager.PlayLoop(CharaAnime.Wait, false);
		
		// Stops at whichever comes first: the ring holding MAX_WRESTLER_COUNT wrestlers, or 15 s
		// of summed frame time.
		while(m_Decoparts.GetWrestlers().Count < SumoRing.MAX_WRESTLER_COUNT && nowWaitTime < maxWaitTime)
		{
			nowWaitTime += Time.deltaTime;
			// Another free cat is sent only when GetGotoDecopartsChara reports 0, and at most once
			// per frame.
			if(decoparts.GetGotoDecopartsChara() == 0)
			{
				character.GotoFreeCatToDecoparts(objManager, false, SumoRing.MAX_TARGET_COUNT - 1);
			}
			
			yield return null;
		}
	}

	/// <summary>
	/// Xターン。
	/// </summary>
	/// <returns>The turn.</returns>
	/// <param name="p">P.</param>
	Vector3 XTurn(Vector3 p)
	{
		//Xを単純にマイナスにする
		p.x = -p.x;

		return p;
	}

	/// <summary>
	/// A cat's voice, or nothing (40%).
	/// </summary>
	void PlayRandomCatVoice()
	{
		// Draws 0 to 39 play nothing (40%), 40 to 55 play CatVoice1 (16%), 56 to 70 play CatVoice2
		// (15%), 71 to 85 play CatVoice3 (15%) and 86 to 99 play CatVoice4 (14%).
		int nRand = UnityEngine.Random.Range(0, 100);
		if (nRand < 40) {
		} else if (nRand <= 55) {
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice1);
		} else if (nRand <= 70) {
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice2);
		} else if (nRand <= 85) {
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice3);
		} else {
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice4);
		}
	}
}
