/*
 * Keeps a character waiting in a deco part's queue. DecopartsRoutine claims a wait point through
 * queue.Assign, then loops until an abort. At each check it may wake the character ahead or skip
 * forward, and it moves up while the next point is free. It leaves the loop once it is at the top
 * and the part accepts it; between checks it picks idle actions by percentage. On acceptance it
 * frees its point, walks to the queue's entryPoint and changes to queue.transitionState. Other
 * characters reach it through WakeUp, Sleeping, BeSkiped and WaitPointIndex.
 */
using System.Collections;
using BrainDsl;
using UnityEngine;

public class CharacterState_Decoparts_QueueSystem : CharacterState_DecopartsBase {

	public CharacterState_Decoparts_QueueSystem(Character chara ,CharacterAnimeManager anime ,object param ,bool resume) : base(chara ,anime ,CharacterState.Decoparts_QueueSystem)
	{}

	public override void OnFinished()
	{
		base.OnFinished();

		// 解除.
		if(queue != null) {
			// The wait point is freed here as well as on each exit path of DecopartsRoutine.
			queue.ReleaseWaitPointSafe(this);
		}

		playing = false;
	}

	protected override void TapReaction()
	{
		taped = true;
	}

	// 寝てる？
	public bool Sleeping {
		// True only while more than 3 seconds of sleep remain, so a character in its last 3
		// seconds reads as awake.
		get{ return this.sleepTime > 3.0f; }
	}

	// 	眠る.
	private IEnumerator _Sleep()
	{
		wakeup = false;
		sleepTime = Random.Range(queue.minSleepTime, queue.maxSleepTime);

		// The XOR flips the fixed sleep side when the part is turned.
		if(queue.fixedSleepDirection) {
			this.character.SetLeftOrRight(queue.sleepDirection ^ decoparts.IsTurned());
		}

		PlayAnimeAsync(CharaAnime.SleepBegin);
		yield return null;

		animeManager.PlayLoop(CharaAnime.Sleeping);
		while(sleepTime > 0 && !RequestingAbort()) {
			// タッチされたらリアクション
			if(taped) {
				taped = false;

				// 起きる
				if (Random.Range(0, 100) < 80)
				{
					// A tap wakes the character on rolls 0 to 79, an 80 in 100 chance. Otherwise
					// it grumbles and falls asleep again with a fresh sleep time.
					sleepTime = 0;
					PlayAnimeAsync(CharaAnime.Surprise);
					yield return null;
					yield break;
				}
				// 起きない
				else
				{
					PlayAnimeAsync(CharaAnime.Angry);
					yield return null;
					PlayAnimeAsync(CharaAnime.SleepBegin);
					yield return null;
					animeManager.PlayLoop(CharaAnime.Sleeping);
					sleepTime = Random.Range(queue.minSleepTime, queue.maxSleepTime);
				}
			}

			// 起きる
			else if(wakeup) {
				// A WakeUp call from elsewhere ends the sleep on the next frame.
				wakeup = false;
				sleepTime = 0;
				break;
			}


			float dt = Time.deltaTime;

			sleepTime -= dt;
			yield return null;

		}

		PlayAnimeAsync(CharaAnime.SleepEnd);
		yield return null;


		// After waking, a character marked BeSkiped looks around before returning to the queue
		// loop.
		if(BeSkiped && !RequestingAbort()) {
			RunAsyncAndBlockedResume(_LookAround());
			yield return null;
		}
	}

	// 起こされる.
	public void WakeUp()
	{
		wakeup = true;
	}

	// その場でキョロキョロ.
	private IEnumerator _LookAround()
	{
		animeManager.PlayLoop(CharaAnime.Wait);
		character.SetFront();

		float time = Random.Range(queue.minLookAround, queue.maxLookAround);
		float action = 0;

		while(time>0 && !RequestingAbort()) {
			// Each time 0.5 seconds build up, it picks left or right at random and redraws only if
			// the facing changed.
			if(action > 0.5f) {

				Character.DIRECTION direction = character.Direction;

				character.SetLeftOrRight(Random.Range(0, 2) == 0);

				action -= 0.5f;

				if (character.Direction != direction) {
					animeManager.UpdateImage ();
				}
			}

			float dt = Time.deltaTime;

			time -= dt;
			action += dt;
			yield return null;
		}
	}

	// 先の席にいる人が待機しているか.
	private bool _IsWaitedOnNext()
	{
		// At the top this returns false, so the move-up loop in DecopartsRoutine always enters its
		// body there and leaves through the IsTop branch.
		if(queue.IsTop(this)) {
			return false;
		}

		return queue.IsWaited(queue.NextWaitPoint(WaitPointIndex));
	}

	// 待機ルーチン.
	protected override IEnumerator DecopartsRoutine(object param_ ,bool resumed)
	{
		playing = true;

		var param = param_ as QueueSystem.RoutineParam;
		queue = param.queueSystem;

		// 待ち状態に.
		if(!queue.Assign(this ,param)) {
			yield break;
		}

		var nextChara = queue.GetNextChara(this);
		float actionTimer = 0, checkTimer = 0;
		bool useDecoparts = false;
		bool first = true; // 入ってきたとき.
		int random;

		while(!RequestingAbort()) {
			float dt = Time.deltaTime;

			// 前の人が動き出しそう.
			var nextNextChara = queue.GetNextChara(this);
			// nextChara is cleared after skipping ahead or sleeping, so those moves are not taken
			// as the character ahead changing.
			if(nextChara!=null && nextNextChara!=null && nextChara!=nextNextChara) {
				PlayAnimeAsync(CharaAnime.Angry);
				yield return null;
			}
			nextChara = nextNextChara;

			// チェック.
			checkTimer -= dt;
			if(checkTimer<=0) {
				// スキップ可能.
				if (queue.IsSkippable(this)) {
					// Percentages are subtracted from one roll. With wakeupParsentOnSkippable 20
					// and skippedParsentOnSkippable 30, rolls 0 to 19 wake the next character, 20
					// to 49 skip ahead, and 50 to 99 do neither.
					random = Random.Range(0, 100) - queue.wakeupParsentOnSkippable;
					if (random < 0) {
						PlayAnimeAsync(CharaAnime.GladMute2, 2);
						// 向きを補正.
						yield return null;
						queue.WalkupNextChara(this);
					} else if((random -= queue.skippedParsentOnSkippable) < 0) {
						// スキップ先は空気を読んでちょっと歩く
						queue.SkipWaitPoint(this);
						Vector3 p = queue.GetSkipPointPosition(this);

						nextChara = null;
						PlayAnimeAsync(CharaAnime.Wait, 3);
						yield return null;
						// The character first walks to the skip point, then to its newly assigned
						// wait point.
						GotoRunningLinerNoNormalize (p, false);
						yield return null;
						GotoRunningLinerNoNormalize(queue.GetWaitPointPosition(this), false);
						yield return null;
					}
				}


				while(!_IsWaitedOnNext()) {
					if(queue.IsTop(this)) {

						// 座る.
						if(decoparts.AcceptableFromQueue() && queue.TryAccept()) {
							useDecoparts = true;
							break;
						}
						// 座れない.

						break;
					}


					// 次の人が寝ている
					if (queue.IsSleepingPrevChara(this))
					{
						if(Random.Range(0, 100) < 50) {
							SetLookDirection(queue.GetPrevWaitPointPosition(this));
							PlayAnimeAsync(CharaAnime.GladMute2, 2);
							// 向きを補正.
							yield return null;
							queue.WalkupPrevChara(this);
						}
					}
					


					queue.MoveNextWaitPoint(this);
					Vector3 p = queue.GetWaitPointPosition(this);
					
					// The first move after joining uses KeepGotoNoNormalize; later moves walk.
					if(first) {
						KeepGotoNoNormalize (p);
					} else {
						GotoWalkLinerNoNormalize(p);
					}
					yield return null;
				}

				if(useDecoparts) {
					break;
				}

				checkTimer = Random.Range(queue.minCheckInterval ,queue.maxCheckInterval);
			}

			// 待機状態.
			animeManager.PlayLoop(CharaAnime.Wait);
			first = false;

			// 行動チェック.
			actionTimer += dt;

			// タッチされた
			if (taped)
			{
				taped = false;
				if(Random.Range(0, 100) < 70) {
					PlayAnimeAsync(CharaAnime.Surprise);
					yield return null;
				} else {
					PlayAnimeAsync(CharaAnime.Glad);
					yield return null;
				}
				animeManager.PlayLoop(CharaAnime.Wait);
			}

			// Actions fire once actionInterval has built up, and subtracting the interval keeps
			// the overshoot. The action roll below is reduced step by step. At the top, a sleep
			// roll is not taken, but the value is already reduced: sleepParsent 10 and a roll of 5
			// leave -5, which then picks looking around.
			if(actionTimer < queue.actionInterval) {
				yield return null;
				continue;
			}

			// 行動!
			actionTimer -= queue.actionInterval;

			// どれにするか決める.
			random = Random.Range(0, 100);

			// 寝る.
			if ((random = random - queue.sleepParsent) < 0 && !queue.IsTop(this)) {
				RunAsyncAndBlockedResume(_Sleep());
				yield return null;
				// Zeroing checkTimer runs a queue check on the first frame after waking.
				checkTimer = 0;
				nextChara = null;
				animeManager.PlayLoop(CharaAnime.Wait);
			}
			// なんか動く,キョロキョロ.
			else if((random = random - queue.lookAroundParsent) < 0) {
				RunAsyncAndBlockedResume(_LookAround());
				yield return null;
			}
			// 見る.
			else if((random = random - queue.lookToDecoparts) < 0) {
				SetLookDirection (this.decoparts.GetCenter());

				if(decoparts != null && decoparts.Working) {
					PlayAnimeAsync(CharaAnime.GladMute2 ,Random.Range(2 ,4));
					yield return null;
					animeManager.PlayLoop(CharaAnime.Wait);
				}
			}
			// 振り向く.
			else if((random = random - queue.turnParsent) < 0) {
				this.character.SetLeftOrRight();

				PlayAnimeAsync(CharaAnime.FastTurn ,Random.Range(5 ,10));
				yield return null;
				PlayLoop(CharaAnime.Wait);
			}
			// 楽器を持ってたら引く.
			else if((random = random - queue.danceParsent) < 0) {
				bool left = Util.RandomBool();

				this.character.SetLeftOrRight(left);

				PlayAnimeAsync(CharaAnime.DrumNoTool ,3);
				yield return null;

				this.character.SetLeftOrRight(!left);

				PlayAnimeAsync(CharaAnime.DrumNoTool ,3);
				yield return null;
				PlayLoop(CharaAnime.Wait);
			}
			else if(queue.IsTop(this)) {
				// 一番上だったら見る.
				SetLookDirection (decoparts.GetCenter());
			} else {
				// それ以外は次の人のほう.
				SetLookDirection(queue.GetNextWaitPointPosition(this));
			}

			yield return null;
		}

		// 目的が違うからやめる.
		if(!RequestingAbort()) {
			// The wait point is freed before walking, so characters behind can move up.
			if(useDecoparts) {
				queue.ReleaseWaitPointSafe (this);
				// デコパーツに入る.
				GotoWalkLinerNoNormalize(
					decoparts.TransformPoint(queue.entryPoint));
				yield return null;
				if(!RequestingAbort()) {
					ChangeState(queue.transitionState
							    ,new DecopartsManager.Param(decoparts ,null ,queue.transitionState));
					yield break;
				}
			}
		}

		// 後から処理.
		if(RequestingAbort()) {
			// On abort, the character shows anger or heartbreak 80 times in 100 before freeing its
			// wait point and quitting.
			if(Random.Range(0, 100) < 80)
			{
				PlayAngryOrHeartBrokenAnimeAsync();
				yield return null;
			}

			queue.ReleaseWaitPointSafe(this);
			QuitCurrentState();
			yield return null;
		} else {
			queue.ReleaseWaitPointSafe(this);
		}
	}

	private QueueSystem queue = null;
	private bool taped = false;
	/// <summary>
	/// sleepTime also drives Sleeping and is zeroed on any wake-up.
	/// </summary>
	private float sleepTime = 0;
	public bool BeSkiped = false;
	private bool wakeup = false;

	// waitpoint index
	public int WaitPointIndex = -1;
}
