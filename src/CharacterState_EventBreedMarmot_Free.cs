/*
 * Drives a character through a free visit to a marmot bench event, running up to eleven actions
 * chosen by the bench component. DecopartsRoutine fetches the bench from the decoparts object,
 * readies it and plays a first wait. It then loops: GetNextAction picks an action from the
 * previous one, a transition routine walks or jumps between the wait, stroke and bench spots, and
 * the matching action routine plays. m_PreActionType and m_NowActionType carry the choice from one
 * pass to the next. On finish or when the decoparts move, the bench is reset and finished if it
 * was fetched.
 */
using System.Collections;

public class CharacterState_EventBreedMarmot_Free : CharacterState_DecopartsBase
{
	private MarmotEventBench m_Decoparts;
	private EventBreedManager m_EventBreed;
	/// <summary>
	/// Both start at NONE and are set to WAIT when the routine starts. The previous action decides
	/// which transition the next one needs.
	/// </summary>
	private MarmotEventBench.ACTION_TYPE m_PreActionType = MarmotEventBench.ACTION_TYPE.NONE;
	private MarmotEventBench.ACTION_TYPE m_NowActionType = MarmotEventBench.ACTION_TYPE.NONE;
	/// <summary>
	/// Starts true but is cleared before the first wait. While it is true, the loop runs a reset
	/// and a wait, and _WaitAction skips its wait.
	/// </summary>
	private bool m_IsDecopartsMoving = true;

	public CharacterState_EventBreedMarmot_Free(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.EventBreedMarmot_Free)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		if (m_Decoparts != null)
		{
			// Reset and Finish run only once DecopartsRoutine has fetched the bench; before that
			// the field is null.
			m_Decoparts.MarmotReset();
			m_Decoparts.Finish();
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if (m_Decoparts != null)
		{
			m_Decoparts.MarmotReset();
			m_Decoparts.Finish();
		}
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_EventBreed = decoparts.GetComponent<EventBreedManager>();
		m_Decoparts = m_EventBreed.GetComponent<MarmotEventBench>();
		// Both action types are set to WAIT here, so the first GetNextAction call sees WAIT as the
		// previous action.
		m_Decoparts.MarmotReady();
		m_PreActionType = MarmotEventBench.ACTION_TYPE.WAIT;
		m_NowActionType = MarmotEventBench.ACTION_TYPE.WAIT;
		m_IsDecopartsMoving = false;
		RunAsyncAndBlockedResume(_WaitAction());
		yield return null;
		// nowLoopindex grows by one after each chosen action, and the loop breaks once it exceeds
		// 10. So at most 11 actions run (indices 0 to 10) unless an abort ends the loop first.
		int maxLoopIndex = 10;
		int nowLoopindex = 0;
		while (!RequestingAbort())
		{
			if (maxLoopIndex < nowLoopindex)
			{
				break;
			}
			if (m_IsDecopartsMoving)
			{
				m_PreActionType = MarmotEventBench.ACTION_TYPE.WAIT;
				m_NowActionType = MarmotEventBench.ACTION_TYPE.WAIT;
				RunAsyncAndBlockedResume(_ResetAction());
				yield return null;
				RunAsyncAndBlockedResume(_WaitAction());
				yield return null;
				m_IsDecopartsMoving = false;
			}
			else
			{
				m_PreActionType = m_NowActionType;
				// Each case first moves the character from the previous action's spot to the new
				// one, telling the bench about the change, then plays the action. When the
				// previous action used the same spot, no move is made.
				m_NowActionType = m_Decoparts.GetNextAction(m_PreActionType);
				switch (m_NowActionType)
				{
				case MarmotEventBench.ACTION_TYPE.FRONT_STROKE:
					{
						// From any bench action the character gets off the bench and passes the
						// wait spot before reaching the stroke spot.
						if (m_PreActionType == MarmotEventBench.ACTION_TYPE.BENCH_SIT ||
							m_PreActionType == MarmotEventBench.ACTION_TYPE.BENCH_SLEEP ||
							m_PreActionType == MarmotEventBench.ACTION_TYPE.BENCH_GLAD)
						{
							m_Decoparts.MarmotBenchToStroke();
							RunAsyncAndBlockedResume(_BenchToWaitPosition());
							yield return null;
							RunAsyncAndBlockedResume(_WaitToStrokePosition());
							yield return null;
						}
						else if (m_PreActionType == MarmotEventBench.ACTION_TYPE.WAIT)
						{
							m_Decoparts.MarmotWaitToStroke();
							RunAsyncAndBlockedResume(_WaitToStrokePosition());
							yield return null;
						}
						// This case has no yield of its own; the yield after the switch follows
						// it.
						RunAsyncAndBlockedResume(_FrontStrokeAction());
						break;
					}
				// A bench action that follows another bench action matches neither branch below,
				// so the character stays on the bench.
				case MarmotEventBench.ACTION_TYPE.BENCH_SIT:
					{
						if (m_PreActionType == MarmotEventBench.ACTION_TYPE.FRONT_STROKE)
						{
							m_Decoparts.MarmotStrokeToBench();
							RunAsyncAndBlockedResume(_StrokeToWaitPosition());
							yield return null;
							RunAsyncAndBlockedResume(_WaitToBenchPosition());
							yield return null;
						}
						else if (m_PreActionType == MarmotEventBench.ACTION_TYPE.WAIT)
						{
							m_Decoparts.MarmotWaitToBench();
							RunAsyncAndBlockedResume(_WaitToBenchPosition());
							yield return null;
						}
						RunAsyncAndBlockedResume(_BenchSitAction());
						yield return null;
						break;
					}
				case MarmotEventBench.ACTION_TYPE.BENCH_SLEEP:
					{
						if (m_PreActionType == MarmotEventBench.ACTION_TYPE.FRONT_STROKE)
						{
							m_Decoparts.MarmotStrokeToBench();
							RunAsyncAndBlockedResume(_StrokeToWaitPosition());
							yield return null;
							RunAsyncAndBlockedResume(_WaitToBenchPosition());
							yield return null;
						}
						else if (m_PreActionType == MarmotEventBench.ACTION_TYPE.WAIT)
						{
							m_Decoparts.MarmotWaitToBench();
							RunAsyncAndBlockedResume(_WaitToBenchPosition());
							yield return null;
						}
						RunAsyncAndBlockedResume(_BenchSleepAction());
						yield return null;
						break;
					}
				case MarmotEventBench.ACTION_TYPE.BENCH_GLAD:
					{
						if (m_PreActionType == MarmotEventBench.ACTION_TYPE.FRONT_STROKE)
						{
							m_Decoparts.MarmotStrokeToBench();
							RunAsyncAndBlockedResume(_StrokeToWaitPosition());
							yield return null;
							RunAsyncAndBlockedResume(_WaitToBenchPosition());
							yield return null;
						}
						else if (m_PreActionType == MarmotEventBench.ACTION_TYPE.WAIT)
						{
							m_Decoparts.MarmotWaitToBench();
							RunAsyncAndBlockedResume(_WaitToBenchPosition());
							yield return null;
						}
						RunAsyncAndBlockedResume(_BenchGladAction());
						yield return null;
						break;
					}
				// Returning to wait undoes whichever spot the previous action used; a previous
				// WAIT needs no move.
				case MarmotEventBench.ACTION_TYPE.WAIT:
					{
						if (m_PreActionType == MarmotEventBench.ACTION_TYPE.BENCH_SIT ||
							m_PreActionType == MarmotEventBench.ACTION_TYPE.BENCH_SLEEP ||
							m_PreActionType == MarmotEventBench.ACTION_TYPE.BENCH_GLAD)
						{
							m_Decoparts.MarmotBenchToWait();
							RunAsyncAndBlockedResume(_BenchToWaitPosition());
							yield return null;
						}
						else if (m_PreActionType == MarmotEventBench.ACTION_TYPE.FRONT_STROKE)
						{
							m_Decoparts.MarmotStrokeToWait();
							RunAsyncAndBlockedResume(_StrokeToWaitPosition());
							yield return null;
						}
						RunAsyncAndBlockedResume(_WaitAction());
						yield return null;
						break;
					}
				}
				// A value with no matching case only costs a frame, yet it still counts toward the
				// 11-action limit.
				yield return null;
				nowLoopindex++;
			}
		}
		yield break;
	}

	/// <summary>
	/// Each step faces its target before moving: walk to the wait spot, walk under the bench, then
	/// jump onto it.
	/// </summary>
	private IEnumerator _WaitToBenchPosition()
	{
		SetLookDirection(TransformPoint(m_Decoparts.m_WaitParam.position));
		GotoRunningLinerNoNormalize(TransformPoint(m_Decoparts.m_WaitParam.position), false, 1f, false);
		yield return null;
		SetLookDirection(TransformPoint(m_Decoparts.m_BenchCommonParam.underBenchPosition));
		GotoRunningLinerNoNormalize(TransformPoint(m_Decoparts.m_BenchCommonParam.underBenchPosition), false, 1f, false);
		yield return null;
		SetLookDirection(TransformPoint(m_Decoparts.m_BenchCommonParam.onBenchPosition));
		PlayJumpMotionAsync(TransformPoint(m_Decoparts.m_BenchCommonParam.onBenchPosition), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		yield break;
	}

	/// <summary>
	/// Reverse of _WaitToBenchPosition: settle on the bench spot, jump down under it, then walk to
	/// the wait spot.
	/// </summary>
	private IEnumerator _BenchToWaitPosition()
	{
		SetLookDirection(TransformPoint(m_Decoparts.m_BenchCommonParam.onBenchPosition));
		GotoRunningLinerNoNormalize(TransformPoint(m_Decoparts.m_BenchCommonParam.onBenchPosition), false, 1f, false);
		yield return null;
		SetLookDirection(TransformPoint(m_Decoparts.m_BenchCommonParam.underBenchPosition));
		PlayJumpMotionAsync(TransformPoint(m_Decoparts.m_BenchCommonParam.underBenchPosition), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		SetLookDirection(TransformPoint(m_Decoparts.m_WaitParam.position));
		GotoRunningLinerNoNormalize(TransformPoint(m_Decoparts.m_WaitParam.position), false, 1f, false);
		yield return null;
		yield break;
	}

	/// <summary>
	/// Routes to and from the stroke spot always pass through the wait spot.
	/// </summary>
	private IEnumerator _WaitToStrokePosition()
	{
		SetLookDirection(TransformPoint(m_Decoparts.m_WaitParam.position));
		GotoRunningLinerNoNormalize(TransformPoint(m_Decoparts.m_WaitParam.position), false, 1f, false);
		yield return null;
		SetLookDirection(TransformPoint(m_Decoparts.m_FrontStrokeParam.position));
		GotoRunningLinerNoNormalize(TransformPoint(m_Decoparts.m_FrontStrokeParam.position), false, 1f, false);
		yield return null;
		yield break;
	}

	private IEnumerator _StrokeToWaitPosition()
	{
		SetLookDirection(TransformPoint(m_Decoparts.m_FrontStrokeParam.position));
		GotoRunningLinerNoNormalize(TransformPoint(m_Decoparts.m_FrontStrokeParam.position), false, 1f, false);
		yield return null;
		SetLookDirection(TransformPoint(m_Decoparts.m_WaitParam.position));
		GotoRunningLinerNoNormalize(TransformPoint(m_Decoparts.m_WaitParam.position), false, 1f, false);
		yield return null;
		yield break;
	}

	/// <summary>
	/// Only spends one frame.
	/// </summary>
	private IEnumerator _ResetAction()
	{
		yield return null;
		yield break;
	}

	private IEnumerator _WaitAction()
	{
		// Faces the event's transformed (0, 0, 0) point before idling.
		SetLookDirection(TransformPoint(new UnityEngine.Vector3(0f, 0f)));
		// When the flag is set it is only cleared, and no wait animation plays.
		if (m_IsDecopartsMoving)
		{
			m_IsDecopartsMoving = false;
		}
		else
		{
			animeManager.PlayLoop(CharaAnime.Wait, false);
			// The wait length is random between the bench's wait minimum and maximum and ends
			// early on abort.
			WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(m_Decoparts.m_WaitParam.minTime, m_Decoparts.m_WaitParam.maxTime));
			yield return null;
		}
		yield break;
	}

	private IEnumerator _BenchSitAction()
	{
		animeManager.PlayLoop(CharaAnime.HalfSitting, false);
		yield return null;
		// The half-sitting pose is held for halfSitTime twice, turning toward lookPoint between
		// the two holds.
		WaitForSecond(m_Decoparts.m_BenchCommonParam.halfSitTime);
		yield return null;
		SetLookDirection(TransformPoint(m_Decoparts.m_BenchCommonParam.lookPoint));
		WaitForSecond(m_Decoparts.m_BenchCommonParam.halfSitTime);
		yield return null;
		// Sitting down moves the character to sitPosition over the length of the Sitdown clip.
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown, TransformPoint(m_Decoparts.m_BenchSitParam.sitPosition), animeManager.GetAnimeLength(CharaAnime.Sitdown));
		yield return null;
		// These counts come from the int overload of Random.Range, whose maximum is excluded. With
		// minLoopCount 2 and maxLoopCount 4 the outer loop runs 2 or 3 times; equal bounds give
		// exactly that count.
		int randLoopCount = UnityEngine.Random.Range(m_Decoparts.m_BenchSitParam.minLoopCount, m_Decoparts.m_BenchSitParam.maxLoopCount);
		for (int loopIndex = 0; loopIndex < randLoopCount; loopIndex++)
		{
			int count = UnityEngine.Random.Range(m_Decoparts.m_BenchSitParam.minCount, m_Decoparts.m_BenchSitParam.maxCount);
			for (int index = 0; index < count; index++)
			{
				m_Decoparts.MarmotBenchSit();
				animeManager.PlayLoop(CharaAnime.Sit, false);
				// An abort only cuts the current wait short; the loop counts still run to the end.
				WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(m_Decoparts.m_BenchSitParam.minTime, m_Decoparts.m_BenchSitParam.maxTime));
				yield return null;
			}
		}
		// Standing up returns the character to onBenchPosition, the spot the bench-to-wait route
		// starts from.
		PlayAnimeAndMoveAsync(CharaAnime.Situp, TransformPoint(m_Decoparts.m_BenchCommonParam.onBenchPosition), animeManager.GetAnimeLength(CharaAnime.Situp));
		yield return null;
		yield break;
	}

	private IEnumerator _BenchSleepAction()
	{
		animeManager.PlayLoop(CharaAnime.HalfSitting, false);
		yield return null;
		WaitForSecond(m_Decoparts.m_BenchCommonParam.halfSitTime);
		yield return null;
		SetLookDirection(TransformPoint(m_Decoparts.m_BenchCommonParam.lookPoint));
		WaitForSecond(m_Decoparts.m_BenchCommonParam.halfSitTime);
		yield return null;
		// Sleeping faces its own lookPoint, and after SleepEnd the character turns back to the
		// bench lookPoint.
		SetLookDirection(TransformPoint(m_Decoparts.m_BenchSleepParam.lookPoint));
		PlayAnimeAsync(CharaAnime.SleepBegin, false);
		yield return null;
		animeManager.PlayLoop(CharaAnime.Sleeping, false);
		WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(m_Decoparts.m_BenchSleepParam.minTime, m_Decoparts.m_BenchSleepParam.maxTime));
		yield return null;
		PlayAnimeAsync(CharaAnime.SleepEnd, false);
		yield return null;
		SetLookDirection(TransformPoint(m_Decoparts.m_BenchCommonParam.lookPoint));
		yield break;
	}

	private IEnumerator _BenchGladAction()
	{
		SetLookDirection(TransformPoint(m_Decoparts.m_BenchCommonParam.lookPoint));
		// Each outer pass plays Glad once per gladCount, notifying the bench each time, then idles
		// in Wait for a random time.
		int randLoopCount = UnityEngine.Random.Range(m_Decoparts.m_BenchGladParam.minLoopCount, m_Decoparts.m_BenchGladParam.maxLoopCount);
		for (int loopIndex = 0; loopIndex < randLoopCount; loopIndex++)
		{
			int gladCount = UnityEngine.Random.Range(m_Decoparts.m_BenchGladParam.minCount, m_Decoparts.m_BenchGladParam.maxCount);
			for (int index = 0; index < gladCount; index++)
			{
				m_Decoparts.MarmotBenchGlad();
				PlayAnimeAsync(CharaAnime.Glad, 1, false);
				yield return null;
			}
			animeManager.PlayLoop(CharaAnime.Wait, false);
			WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(m_Decoparts.m_BenchGladParam.minTime, m_Decoparts.m_BenchGladParam.maxTime));
			yield return null;
		}
		yield break;
	}

	private IEnumerator _FrontStrokeAction()
	{
		// The bench is notified once at the start, not on each loop.
		m_Decoparts.MarmotStroke();
		int randLoopCount = UnityEngine.Random.Range(m_Decoparts.m_FrontStrokeParam.minLoopCount, m_Decoparts.m_FrontStrokeParam.maxLoopCount);
		for (int index = 0; index < randLoopCount; index++)
		{
			SetLookDirection(TransformPoint(m_Decoparts.m_FrontStrokeParam.strokeLookPoint));
			// The stroke animation repeats a random number of times. The character then faces
			// waitLookPoint and idles for a random, abortable time.
			PlayAnimeAsync(CharaAnime.HalfSittingStrokeBack, UnityEngine.Random.Range(m_Decoparts.m_FrontStrokeParam.minCount, m_Decoparts.m_FrontStrokeParam.maxLoopCount), false);
			yield return null;
			SetLookDirection(TransformPoint(m_Decoparts.m_FrontStrokeParam.waitLookPoint));
			animeManager.PlayLoop(CharaAnime.Wait, false);
			WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(m_Decoparts.m_FrontStrokeParam.minTime, m_Decoparts.m_FrontStrokeParam.maxTime));
			yield return null;
		}
		yield break;
	}

	/// <summary>
	/// Maps the bench's stored positions through the bench's own TransformPoint.
	/// </summary>
	private UnityEngine.Vector3 TransformPoint(UnityEngine.Vector3 p)
	{
		return m_Decoparts.TransformPoint(p);
	}

	private void WaitForSecondWithRequestingAbort(float s)
	{
		RunAsyncAndBlockedResume(_WaitForSecondWithRequestingAbort(s));
	}

	private IEnumerator _WaitForSecondWithRequestingAbort(float s)
	{
		// Counts frame time down and exits on the first frame an abort is requested.
		while (s > 0f)
		{
			s -= UnityEngine.Time.deltaTime;
			if (RequestingAbort())
			{
				break;
			}
			yield return null;
		}
		yield break;
	}

}
