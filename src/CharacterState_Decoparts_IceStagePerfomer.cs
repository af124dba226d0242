/*
 * Runs one character's turn as a performer on an ice stage decoration. The character claims a
 * performer slot, then idles at its wait point in _Wait until the stage starts a performance.
 * _Performance then takes over: the character walks on stage, may tumble or wipe out, waits until
 * all performers are ready, plays its action lists and walks off. DecopartsRoutine repeats that
 * pair only while Encore was called during the show. The stage reads PerformerState,
 * AbortPerformance and QuitState, and pushes in StartPerformance, NotifyLeave and Encore.
 * OnFinished and OnDecopartsMoving undo the effects, music, micstand and slot claim.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_IceStagePerfomer : CharacterState_DecopartsBase
{
	/// <summary>
	/// Apart from Wait (1) and StartPerformance (2), each value doubles the one before: StandBy 4,
	/// NowPerformance 8, EndPerformance 16, Move 32, Abort 64.
	/// </summary>
	public enum am
	{
		Wait = 1,
		StartPerformance,
		StandBy = StartPerformance << 1,
		NowPerformance = StandBy << 1,
		EndPerformance = NowPerformance << 1,
		Move = EndPerformance << 1,
		Abort = Move << 1
	}

	public am PerformerState { get; private set; }

	IceStage IceStage;
	IceStage.RoutineParam param;
	IceStage.Performer performer;
	IceStage.Performance performance;

	public bool AbortPerformance;

	/// <summary>
	/// Holds one flag per performer index, so every performer.index must be below 10. _MoveOnStage
	/// sets a flag when a tumble becomes a wipeout, and the flag then selects the wipeout action
	/// lists and route behaviour.
	/// </summary>
	private bool[] wipeouted = new bool[10];

	private Character leaveChara;

	bool encore;

	/// <summary>
	/// Called from outside during _Wait, this setting is what ends the wait. _Wait only restores
	/// Wait while the state is still its own temporary Move.
	/// </summary>
	public void StartPerformance(IceStage.Performance performance)
	{
		this.performance = performance;
		PerformerState = am.StartPerformance;
	}

	public void NotifyLeave(CharacterState_Decoparts_IceStagePerfomer target)
	{
		leaveChara = target.character;
	}

	public bool QuitState { get; private set; }

	private UnityEngine.GameObject micstand;

	public CharacterState_Decoparts_IceStagePerfomer(
		Character chara,
		CharacterAnimeManager anime,
		object param,
		bool resume
	)
		: base(chara, anime, CharacterState.Decoparts_IceStagePerfomer)
	{
	}

	/// <summary>
	/// When the stage reports this performer as full and no abort is pending, the character
	/// switches to GotoDecoparts with the object manager as target and leaves this state.
	/// </summary>
	private void _CheckFull()
	{
		if (!IceStage.FullPerformer(performer))
		{
			return;
		}
		if (!RequestingAbort())
		{
			ChangeState(
				CharacterState.GotoDecoparts,
				new CharacterState_GotoDecoparts.TargetParam(objManager, null)
			);
			QuitCurrentState();
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		IceStage = (IceStage)decoparts;

		param = (IceStage.RoutineParam)param_;
		PerformerState = am.Wait;

		performer = IceStage.AssignPerformer(character, this);
		// With no free slot, the character hands off to GotoDecoparts unless an abort is already
		// requested, and then quits.
		if (performer == null)
		{
			if (!RequestingAbort())
			{
				ChangeState(
				CharacterState.GotoDecoparts,
				new CharacterState_GotoDecoparts.TargetParam(objManager, null));
				yield return null;
			}
			QuitCurrentState();
			yield return null;
		}

		// Each pass runs one wait and one performance. Only an Encore call during the performance
		// makes the loop repeat.
		do
		{
			RunAsyncAndBlockedResume(_Wait());
			yield return null;
			RunAsyncAndBlockedResume(_Performance());
			yield return null;

			// For an encore, the character takes the repeat route back to its wait point before
			// the next _Wait starts.
			if (encore)
			{
				GotoRunningLinerNoNormalize(TransformPoint(IceStage.perfomerRepeatRoute), false);
				yield return null;
				GotoRunningLinerNoNormalize(IceStage.GetPerformerWaitPoint(performer), false);
				yield return null;
				PlayAnimeAsync(CharaAnime.FarmCare, false);
				yield return null;
			}

			_CheckFull();
			yield return null;
		}
		while (encore && !RequestingAbort());
	}

	public void Encore()
	{
		encore = true;
	}

	private IEnumerator _Performance()
	{
		// The flag is cleared here, so only Encore calls made during this performance count.
		encore = false;

		int performerIndex = performer.index;
		wipeouted[performerIndex] = false;

		// The in-route can set wipeouted for this index, and that decides everything that follows.
		RunAsyncAndBlockedResume(_MoveOnStage(IceStage.perfomerInRoute[performerIndex]));
		yield return null;

		if (!wipeouted[performerIndex])
		{
			GotoRunningLinerNoNormalize(TransformPoint(performance.startPoint[performerIndex]), false);
			yield return null;
		}

		// 踊り場中央へ観光客方向

		SetLookDirection(IceStage.GetVisitorCenter());
		// The side the character faces after turning toward the visitors is the reference that
		// each action's left flag flips against.
		bool visitorIsLeft = Character.IsLeft(character.Direction);
		PlayLoop(CharaAnime.Wait);
		PerformerState = am.StandBy;
		IceStage.EntryPerformer = false;

		_ActiveMicstand();

		// Standby ends when every performer is ready, or early when an abort, a leaving performer
		// or AbortPerformance is seen.
		while (!IceStage.IsAllStandby() &&
			!RequestingAbort() &&
			leaveChara == null &&
			 !AbortPerformance)
		{
			yield return null;
		}

		yield return null;
		WaitAsync(1);
		yield return null;

		bool isSinger = IceStage.IsSinger(performer);

		int actionIndex = 0;
		int loopCount = -1;

		List<IceStage.PerformerAction> actions = !wipeouted[performerIndex]
			? (!isSinger ? performance.firstActions : performance.singerFirstActions)
			: performance.wipeoutFirstActions;

		// A wiped-out performer with only one start point gives up its slot, tells the stage it
		// left, and sets AbortPerformance, then ends without playing anything.
		if (wipeouted[performerIndex] && 1 == performance.startPoint.Length)
		{
			_Release();
			IceStage.NotifyLeave(this);
			QuitCurrentState();
			AbortPerformance = true;
			yield break;
		}

		if (!wipeouted[performerIndex] || 1 < performance.startPoint.Length)
		{
			IceStage.PlayIceStageBGM();

			if (performance.isSnowing)
			{
				IceStage.startEffectInterval(3f);
			}
		}

		PerformerState = am.NowPerformance;
		while (true)
		{
			// A partner leaving, AbortPerformance or a requested abort all end the show. The music
			// stops and AbortPerformance is set so that other performers see it as well.
			if (leaveChara != null ||
				AbortPerformance ||
				RequestingAbort())
			{
				if (RequestingAbort())
				{
					IceStage.NotifyLeave(this);
				}

				IceStage.StopIceStageBGM();

				AbortPerformance = true;

				// 誰か去ったので離脱させる
				if (leaveChara != null)
				{
					PlayLoop(CharaAnime.Heartbroken2);
					float time = 0f;
					while (time < 5f && !RequestingAbort())
					{
						time += Time.deltaTime;
						SetLookDirection(leaveChara.transform.localPosition);
						yield return null;
					}
				}

				_InactiveMicstand();

				if (!RequestingAbort())
				{ // 強制離脱ではない
					PlayAnimeAsync(CharaAnime.Heartbroken, 5 + performerIndex, false);
					yield return null;

					// On a normal exit, each out-route leg walks at WalkSpeed. The leg time is the
					// 2D distance divided by that speed, for example 3 units at speed 1.5 takes 2
					// s.
					foreach (IceStage.RoutePoint rp in IceStage.perfomerOutRoute[performerIndex].routes)
					{
						Vector3 p = TransformPoint(rp.routePosition);
						SetLookDirection(p);

						PlayLoop(CharaAnime.HeartbrokenWalk);

						float time = ((Vector2)(p - GetPosition())).magnitude / character.WalkSpeed;
						if (rp.isjumpMove)
						{
							PlayJumpMotionAsync(p, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
						}
						else
						{
							MoveLinearAsyncWithTime(p, time);
						}
						yield return null;
					}
				}
				else
				{
					// 強制離脱
					foreach (IceStage.RoutePoint rp in IceStage.perfomerOutRoute[performerIndex].routes)
					{
						Vector3 p = decoparts.TransformPoint(rp.routePosition);
						SetLookDirection(p);

						if (rp.isjumpMove)
						{
							PlayJumpMotionAsync(p, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
						}
						else
						{
							GotoRunningLinerNoNormalize(p, false);
						}

						yield return null;
					}
				}
				QuitCurrentState();
				yield return null;
				break;
			}

			IceStage.PerformerAction action = actions[actionIndex];

			// The XOR mirrors the facing only when action.left is true.
			character.SetLeftOrRight(visitorIsLeft ^ action.left);

			Vector3 basePosition = character.transform.localPosition;

			float oneLoopTime = animeManager.GetAnimeLength(action.anime);
			// Every action runs at least once. With an animation 0.5 s long and loopCount 3,
			// totalTime is 1.5 s.
			float totalTime = Mathf.Max(1, action.loopCount) * oneLoopTime;
			float currentTime = 0f;

			if (action.withMove)
			{
				SetLookDirection(IceStage.TransformPoint(action.moveTo));
			}

			int loop = Mathf.Max(1, action.loopCount);

			while (loop > 0 && !RequestingAbort() && leaveChara == null && !AbortPerformance)
			{
				RestoreShadow();

				if (!action.withJump && !action.withMove)
				{
					PlayLoopOnlyOnce(action.anime);
					yield return null;
				}
				else
				{
					animeManager.Play(action.anime);
					for (float time = 0f;
						time < oneLoopTime &&
						!RequestingAbort() &&
						leaveChara == null &&
						!AbortPerformance;
							time += Time.deltaTime)
					{
						// currentTime is not reset between loops, so timeRatio goes from 0 to 1
						// across all loops of the action, not once per loop. In the example above
						// it is about 0.33 after the first loop.
						currentTime += Time.deltaTime;

						float timeRatio = Mathf.Clamp01(currentTime / totalTime);

						Vector3 jumpPos = Vector3.zero;
						if (action.withJump)
						{
							HideShadow();

							jumpPos.y = calcHeight(action.a, action.q, timeRatio);
						}
						Vector3 movePos = basePosition;
						if (action.withMove)
						{
							movePos = Vector3.Lerp(basePosition, IceStage.TransformPoint(action.moveTo), timeRatio);
						}

						character.transform.localPosition = movePos + jumpPos;

						yield return null;
					}
				}
				--loop;
			}

			// Lists run in this order: the first actions, then the loop actions
			// performance.loopCount times, then the last actions, then the end. With
			// performance.loopCount 2, loopCount goes 0 and 1 (loop actions), 2 (last actions) and
			// 3 (end). With 0 it goes straight to the last actions.
			if (++actionIndex == actions.Count)
			{
				++loopCount;
				actionIndex = 0;
				if (loopCount < performance.loopCount)
				{
					actions = !wipeouted[performerIndex]
						? (!isSinger ? performance.loopActions : performance.singerLoopActions)
						: performance.wipeoutLoopActions;
				}
				else if (loopCount == performance.loopCount)
				{
					actions = !wipeouted[performerIndex]
						? (!isSinger ? performance.lastActions : performance.singerLastActions)
						: performance.wipeoutLastActions;
				}
				else
				{
					IceStage.StopIceStageBGM();

					if (performance.isSnowing)
					{
						IceStage.endEffectInterval();
					}

					PerformerState = am.EndPerformance;

					PlayAnimeAsync(CharaAnime.Wait, false);
					yield return null;
					_InactiveMicstand();

					// With visitors present, the Wait animation repeat count grows with the
					// performer index. With no visitors, the character looks at a random other
					// performer and plays GladMute2.
					if (0 < IceStage.GetVisitors())
					{
						PlayAnimeAsync(CharaAnime.Wait, 2 + performerIndex, false);
						yield return null;
					}
					else
					{
						_LookAtherPerformer();
						PlayAnimeAsync(CharaAnime.GladMute2, 5, false);
						yield return null;
					}

					foreach (IceStage.RoutePoint rp in IceStage.perfomerOutRoute[performerIndex].routes)
					{
						Vector3 p = decoparts.TransformPoint(rp.routePosition);
						SetLookDirection(p);

						// A wiped-out performer never jumps on the way out. Jump points become
						// running legs.
						if (rp.isjumpMove && !wipeouted[performerIndex])
						{
							PlayJumpMotionAsync(p, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
						}
						else
						{
							GotoRunningLinerNoNormalize(p, false);
						}
						yield return null;
					}
					GotoRunningLinerNoNormalize(TransformPoint(IceStage.perfomerLastPoint[performerIndex]), false);
					yield return null;
					if (!encore &&
						0 < IceStage.GetVisitors())
					{
						// Random.Range with ints excludes the upper bound, so each branch has a
						// 50% chance.
						if (Random.Range(0, 100) < 50)
						{
							PlayAnimeAsync(CharaAnime.FarmCare, false);
							yield return null;
						}
						else
						{
							PlayAnimeAsync(CharaAnime.Glad, 3, false);
							yield return null;
						}
					}
					break;
				}
			}
			yield return null;
		}
		PerformerState = am.EndPerformance;
	}

	private IEnumerator _Wait()
	{
		PerformerState = am.Wait;

		SetLookDirection(IceStage.GetVisitorCenter());
		animeManager.PlayLoop(CharaAnime.Wait, false);

		const float actionInterval = 5f;
		float actionTimer = 0f;

		const float waitLimit = 30f;
		// The character waits 30 s. After that it stays only while visitors exist.
		float t = waitLimit;

		while (!RequestingAbort() &&
			(
				PerformerState == am.Wait &&
				(0f < t || IceStage.ExistVisitor())
			))
		{
			float deltaTime = Time.deltaTime;
			actionTimer += deltaTime;
			t -= deltaTime;

			// Move marks this tick as the routine's own. If StartPerformance is called before the
			// check below, the state is not put back to Wait and the loop ends.
			PerformerState = am.Move;
			if (actionTimer > actionInterval)
			{
				PlayAnimeAsync(CharaAnime.SurpriseMute, false);
				yield return null;
				PlayLoop(CharaAnime.Wait);
				actionTimer -= actionInterval;
			}

			Vector3 waitPoint = IceStage.GetPerformerWaitPoint(performer);

			// The character walks back when it is more than 0.1 units from its wait point, because
			// the squared distance is compared with 0.01.
			if ((GetPosition() - waitPoint).sqrMagnitude > 0.01f)
			{
				GotoWalkLiner(waitPoint);
				yield return null;
				PlayLoop(CharaAnime.Wait);
			}

			if (PerformerState == am.Move)
			{
				PerformerState = am.Wait;
			}

			_CheckFull();

			SetLookDirection(IceStage.GetVisitorCenter());

			yield return null;
		}

		// The character leaves on a requested abort, or when time ran out with no visitors. It
		// releases the slot, plays angry/heartbroken or heartbroken, and quits.
		if (RequestingAbort() ||
			(0f > t && !IceStage.ExistVisitor()))
		{
			PerformerState = am.Abort;

			_Release();

			// 待機状態だったら、怒ったかハートブレイク
			if (RequestingAbort())
			{
				PlayAngryOrHeartBrokenAnimeAsync();
				yield return null;
			}
			else
			{
				PlayAnimeAsync(CharaAnime.Heartbroken, 5, false);
				yield return null;
			}
			QuitCurrentState();
			yield return null;
		}
	}

	private IEnumerator _MoveOnStage(IceStage.Route perfomerInRoute)
	{
		Vector3 startPos = character.transform.localPosition;
		// startPos is the spot a wiped-out performer slides back to, slightly offset and pulled
		// forward in z from where the climb began.
		startPos += new Vector3(-0.1f * 1f, -0.1f * 1f, -1.01f * 1f);

		foreach (IceStage.RoutePoint rp in perfomerInRoute.routes)
		{
			Vector3 p = decoparts.TransformPoint(rp.routePosition);
			SetLookDirection(p);

			if (rp.isjumpMove)
			{
				PlayJumpMotionAsync(p, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
				yield return null;

				// After a jump, the first roll against tumbleProb decides a tumble. A second roll
				// against wipeoutProb decides whether the tumble becomes a wipeout.
				// Random.Range(0, 99) returns 0 to 98.
				if (Random.Range(0, 99) < IceStage.tumbleProb)
				{
					animeManager.PlayLoop(CharaAnime.Run);

					for (float t = 0f; t < 1f; t += Time.deltaTime)
					{
						yield return null;
					}

					if (Random.Range(0, 99) < IceStage.wipeoutProb)
					{
						wipeouted[performer.index] = true;
						animeManager.PlayLoop(CharaAnime.Tumble);
						for (float maxTime = animeManager.GetAnimeLength(CharaAnime.Tumble), t = 0f;
							t < maxTime;
							t += Time.deltaTime)
						{
							character.transform.localPosition = Vector3.Lerp(p, startPos, Mathf.Clamp01(t / maxTime));
							yield return null;
						}

						// Subtracting -1.02 raises z by 1.02. The net z offset from the original
						// position becomes -1.01 + 1.02 = +0.01.
						startPos.z -= -1.02f;

						SetPosition(startPos);

						PlayAngryOrHeartBrokenAnimeAsync();
						yield return null;
					}
					else
					{
						PlayAnimeAsync(CharaAnime.Tumble, false);
						yield return null;

						PlayAngryOrHeartBrokenAnimeAsync();
						yield return null;
					}
				}
			}
			else
			{
				GotoRunningLinerNoNormalize(p, false);
				yield return null;
			}
		}
	}

	public override void OnFinished()
	{
		RestoreShadow();

		QuitState = true;

		// Clears the flags of every index, not just this performer's.
		for (var i = 0; i < wipeouted.Length; ++i)
		{
			wipeouted[i] = false;
		}

		if (IceStage != null)
		{
			IceStage.endEffectInterval();

			_Release();
		}
		base.OnFinished();
	}

	private void _Release()
	{
		if (performer != null &&
			IceStage != null)
		{
			IceStage.ReleasePerformer(performer);
		}
	}

	/// <summary>
	/// When the decoration is moved, the character stops the stage music and effects, hides the mic
	/// and plays an angry/heartbroken reaction before the base handling runs.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		for (var i = 0; i < wipeouted.Length; ++i)
		{
			wipeouted[i] = false;
		}

		if (IceStage != null)
		{
			IceStage.StopIceStageBGM();
			IceStage.endEffectInterval();
		}
		_InactiveMicstand();
		PlayAngryOrHeartBrokenAnimeAsync();
		yield return null;
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	private void _ActiveMicstand()
	{
		micstand = IceStage.SetActiveMicstand(performer);
	}

	/// <summary>
	/// Clearing the field makes repeated calls harmless.
	/// </summary>
	private void _InactiveMicstand()
	{
		if (micstand == null)
		{
			return;
		}
		if (IceStage != null)
		{
			IceStage.SetInactiveMicstand(micstand);
		}
		micstand = null;
	}

	/// <summary>
	/// Tries up to five random picks, skipping itself. If every pick is itself, the facing is left
	/// unchanged.
	/// </summary>
	private void _LookAtherPerformer()
	{
		List<IceStage.Performer> performers = IceStage.GetPerformers();
		if (2 > performers.Count)
		{
			return;
		}

		for (int i = 0; i < 5; ++i)
		{
			IceStage.Performer other = performers[Random.Range(0, performers.Count)];
			if (other == performer)
			{
				continue;
			}

			if (other != null && other.chara != null)
			{
				SetLookDirection(other.chara.transform.localPosition);
			}
			break;
		}
	}

	/// <summary>
	/// Starts the Vocal sound effect with -1 only if it is not already playing.
	/// </summary>
	private void _PlaySing()
	{
		SoundManager sound = EL_Singleton<SoundManager>.GetInstance();
		if (sound.IsPlayingSE(SoundManager.SE.Vocal))
		{
			return;
		}
		sound.Play(SoundManager.SE.Vocal, -1);
	}

	/// <summary>
	/// The result works out to q * (1 - (2t - 1)^2): 0 at t = 0 and t = 1, and the peak q at t =
	/// 0.5. With a = 2, q = 1 and t = 0.25, b ≈ 0.707, c ≈ 0.354 and h = 0.75. Once a is positive,
	/// it cancels out.
	/// </summary>
	private float calcHeight(float a, float q, float t)
	{
		if (a <= 0f || q <= 0f)
		{
			return 0f;
		}

		float b = Mathf.Sqrt(q / a);
		float c = 2 * b * t;
		float h = (-a) * Mathf.Pow(c - b, 2f) + q;
		return h;
	}

	private void _Log(string str)
	{
		Debug.Log(str);
	}
}
