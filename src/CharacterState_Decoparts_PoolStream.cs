/*
 * Runs a character through a pool or bridge decoration. The routine stores the param, casts the
 * decoration, and chooses one coroutine by action type and, for pool actions, by pool type. The
 * pool coroutines share a queue on the decoration. The state enqueues itself, waits at its wait
 * point until IsPoolQueuePeek accepts it, and dequeues right after jumping in. The float,
 * swim-back and ball rides follow a point list, split their time by segment length and add a
 * repeating vertical swing. Splashes run as delayed coroutines hosted on the decoration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_PoolStream : CharacterState_DecopartsBase
{
	/// <summary>
	/// Set in DecopartsRoutine. Its index picks this character's entry, exit and wait points, and
	/// its usemask goes back to the decoration in OnFinished.
	/// </summary>
	private PoolStream.RoutineParam m_Param;

	private PoolStream m_Decoparts;

	public CharacterState_Decoparts_PoolStream(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_PoolStream)
	{
	}

	public override void OnFinished()
	{
		// m_Decoparts is assigned only in DecopartsRoutine, so Finish is skipped if the routine
		// never started.
		if (m_Decoparts != null)
		{
			m_Decoparts.Finish(m_Param.usemask);
		}
		RestoreShadow();
		base.OnFinished();
		playing = false;
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// A character moved while in the pool still has its shadow hidden, so the shadow is
		// restored before the base moving routine runs.
		RestoreShadow();
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		playing = false;
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Param = (PoolStream.RoutineParam)param_;
		m_Decoparts = (PoolStream)decoparts;
		switch (m_Param.actionType)
		{
		case PoolStream.ACTION_TYPE.BRIDGE1:
			RunAsyncAndBlockedResume(_BridgeAction());
			break;
		case PoolStream.ACTION_TYPE.POOL1:
		case PoolStream.ACTION_TYPE.POOL2:
		case PoolStream.ACTION_TYPE.POOL3:
		case PoolStream.ACTION_TYPE.POOL4:
			// The state enqueues before walking over, so queue order follows the order in which
			// the routines start. The matching DequeuePool call is in each pool coroutine, after
			// the jump.
			m_Decoparts.EnqueuePool(this);
			// A pool type other than these three starts no coroutine, and the routine ends after
			// one frame.
			switch (m_Param.poolType)
			{
			case PoolStream.POOL_TYPE.FLOAT:
				RunAsyncAndBlockedResume(_PoolFloatAction());
				break;
			case PoolStream.POOL_TYPE.SWIM:
				RunAsyncAndBlockedResume(_PoolSwimAction());
				break;
			case PoolStream.POOL_TYPE.BALL:
				RunAsyncAndBlockedResume(_PoolBallAction());
				break;
			}
			break;
		}
		yield return null;
	}

	/// <summary>
	/// Walks from the entry point to the first bridge point and along the whole bridge. It then
	/// does five random idle rounds and walks the reversed route back to the entry.
	/// </summary>
	private IEnumerator _BridgeAction()
	{
		Vector3 entryPoint = m_Decoparts.EntryPointList[m_Param.index];
		// The list is copied so that the Reverse call below does not reorder the decoration's own
		// BridgePointList.
		List<Vector3> route = new List<Vector3>(m_Decoparts.BridgePointList);
		Vector3 startPoint = route[0];
		GotoRunningLinerNoNormalize(entryPoint, false, 1f);
		yield return null;
		GotoRunningLinerNoNormalize(route[0], false, 1f);
		yield return null;
		SetLookDirection(route[route.Count - 1]);
		GotoRunningLinerNoDirection(route.ToArray());
		yield return null;
		m_Decoparts.PlayMainSplash();
		// Random.Range(0, 3) on ints gives 0, 1 or 2: FarmCare, Sing, or a plain wait of 3 to 5
		// seconds.
		for (int i = 0; i < 5; i++)
		{
			character.Direction = (UnityEngine.Random.Range(0, 2) == 0) ? Character.DIRECTION.BackRight : Character.DIRECTION.BackLeft;
			int rand = UnityEngine.Random.Range(0, 3);
			if (rand == 0)
			{
				PlayAnimeAsync(CharaAnime.FarmCare, 2);
			}
			else if (rand == 1)
			{
				PlayAnimeAsync(CharaAnime.Sing, 2);
			}
			else
			{
				PlayLoop(CharaAnime.Wait);
				float nowTime = 0f;
				float maxTime = UnityEngine.Random.Range(3f, 5f);
				while (nowTime < maxTime)
				{
					nowTime += Time.deltaTime;
					yield return null;
				}
			}
			yield return null;
		}
		// Reversing the copy turns the far end into the start, so the walk below retraces the
		// bridge back to route[0].
		route.Reverse();
		SetLookDirection(route[route.Count - 1]);
		GotoRunningLinerNoDirection(route.ToArray());
		yield return null;
		GotoRunningLinerNoNormalize(entryPoint, false, 1f);
		yield return null;
	}

	/// <summary>
	/// Queues at the wait point, jumps onto the first pool point, and floats along PoolPointList
	/// over m_PoolFloatTotalTime. It then jumps out to the end point and walks to the exit.
	/// </summary>
	private IEnumerator _PoolFloatAction()
	{
		Vector3 entryPoint = m_Decoparts.EntryPointList[m_Param.index];
		Vector3 exitPoint = m_Decoparts.ExitPointList[m_Param.index];
		Vector3 startPoint = m_Decoparts.PoolStartPoint;
		Vector3 endPoint = m_Decoparts.PoolEndPoint;
		List<Vector3> routeList = new List<Vector3>(m_Decoparts.PoolPointList);
		GotoRunningLinerNoNormalize(entryPoint, false, 1f);
		yield return null;
		GotoRunningLinerNoNormalize(m_Decoparts.PoolWaitPointList[m_Param.index], false, 1f);
		yield return null;
		SetLookDirection(startPoint);
		PlayLoop(CharaAnime.Wait);
		// Polls every frame while standing in the Wait loop until the queue reports this state at
		// its head.
		while (!m_Decoparts.IsPoolQueuePeek(this))
		{
			yield return null;
		}
		GotoRunningLinerNoNormalize(startPoint, false, 1f);
		yield return null;
		SetLookDirection(routeList[0]);
		PlayJumpMotionAsync(routeList[0]);
		yield return null;
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.pool);
		HideShadow();
		// Dequeuing right after the jump lets the next queued character head for the start point
		// while this one is still floating.
		m_Decoparts.DequeuePool();
		// Both splash delays are counted from this moment, so the front splash (index 0) and back
		// splash (index 1) can be timed apart.
		PlaySplashDelay(0, m_Decoparts.m_PoolFloatSplashTimeFlont);
		PlaySplashDelay(1, m_Decoparts.m_PoolFloatSplashTimeBack);
		float totalTime = 0f;
		// The curve starts and ends at zero offset with the down and up swings as control points,
		// so each swing cycle begins and ends level.
		Bezier3 swingBezier = new Bezier3(Vector3.zero, new Vector3(0f, m_Decoparts.m_PoolWaveDownSwing, 0f), new Vector3(0f, m_Decoparts.m_PoolWaveUpSwing), Vector3.zero);
		float totalMagnitude = 0f;
		// Sums the segment lengths. With fewer than two points the sum stays 0 and the movement
		// loop below does not run.
		for (int j = 0; j < routeList.Count - 1; j++)
		{
			totalMagnitude += (routeList[j] - routeList[j + 1]).magnitude;
		}
		PlayLoop(CharaAnime.SitWithFloat);
		int i = 0;
		while (i < routeList.Count - 1)
		{
			float nowTime = 0f;
			// Each segment gets time in proportion to its length, so speed stays even. Example:
			// segments of 2 and 6 (total 8) with a total time of 4 give 1 s and 3 s.
			float maxTime = m_Decoparts.m_PoolFloatTotalTime * ((routeList[i] - routeList[i + 1]).magnitude / totalMagnitude);
			SetLookDirection(routeList[i + 1]);
			while (nowTime < maxTime)
			{
				nowTime += Time.deltaTime;
				totalTime += Time.deltaTime;
				// totalTime keeps running across segments, so the swing phase does not restart at
				// each point. Example: an interval of 2 with totalTime 3.5 samples the curve at
				// 1.5 / 2 = 0.75.
				Vector3 swing = swingBezier.GetPointAtTime(totalTime % m_Decoparts.m_PoolWaveSwingInterval / m_Decoparts.m_PoolWaveSwingInterval);
				SetPosition(Vector3.Lerp(routeList[i], routeList[i + 1], nowTime / maxTime) + swing);
				yield return null;
			}
			// Snapping to the exact point drops the swing offset left from the last frame before
			// the next segment starts.
			SetPosition(routeList[i + 1]);
			i++;
		}
		RestoreShadow();
		PlayJumpMotionAsync(endPoint);
		yield return null;
		GotoRunningLinerNoNormalize(endPoint, false, 1f);
		yield return null;
		GotoRunningLinerNoNormalize(exitPoint, false, 1f);
		yield return null;
	}

	/// <summary>
	/// Same queue entry as the float ride, but the character first swims along SwimFrontPointList
	/// at m_SwimSpeed. It then rides back on its back along SwimBackPointList over
	/// m_SwimBackTotalTime, with the same length-weighted timing and swing.
	/// </summary>
	private IEnumerator _PoolSwimAction()
	{
		Vector3 entryPoint = m_Decoparts.EntryPointList[m_Param.index];
		Vector3 exitPoint = m_Decoparts.ExitPointList[m_Param.index];
		Vector3 startPoint = m_Decoparts.PoolStartPoint;
		Vector3 endPoint = m_Decoparts.PoolEndPoint;
		GotoRunningLinerNoNormalize(entryPoint, false, 1f);
		yield return null;
		GotoRunningLinerNoNormalize(m_Decoparts.PoolWaitPointList[m_Param.index], false, 1f);
		yield return null;
		SetLookDirection(startPoint);
		PlayLoop(CharaAnime.Wait);
		while (!m_Decoparts.IsPoolQueuePeek(this))
		{
			yield return null;
		}
		GotoRunningLinerNoNormalize(startPoint, false, 1f);
		yield return null;
		SetLookDirection(m_Decoparts.SwimFrontPointList[0]);
		PlayJumpMotionAsync(m_Decoparts.SwimFrontPointList[0]);
		yield return null;
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.pool);
		HideShadow();
		m_Decoparts.DequeuePool();
		PlaySplashDelay(0, m_Decoparts.m_SwimSplashTimeFlont);
		PlaySplashDelay(1, m_Decoparts.m_SwimSplashTimeBack);
		PlayAnimeAsync(CharaAnime.SwimStart);
		yield return null;
		foreach (Vector3 nextPosition in m_Decoparts.SwimFrontPointList)
		{
			SetLookDirection(nextPosition);
			GotoLinerAssignedCharaAnime(nextPosition, m_Decoparts.m_SwimSpeed, CharaAnime.SwimLoop, baseEndup: false);
			yield return null;
			// Each forward leg ends by snapping to its target, so the next leg starts from the
			// exact point.
			SetPosition(nextPosition);
		}
		List<Vector3> routeList = new List<Vector3>(m_Decoparts.SwimBackPointList);
		float totalTime = 0f;
		Bezier3 swingBezier = new Bezier3(Vector3.zero, new Vector3(0f, m_Decoparts.m_PoolWaveDownSwing, 0f), new Vector3(0f, m_Decoparts.m_PoolWaveUpSwing), Vector3.zero);
		float totalMagnitude = 0f;
		for (int j = 0; j < routeList.Count - 1; j++)
		{
			totalMagnitude += (routeList[j] - routeList[j + 1]).magnitude;
		}
		character.SetBack();
		PlayLoop(CharaAnime.TumbleNow);
		SetLookDirection(routeList[0]);
		int i = 0;
		while (i < routeList.Count - 1)
		{
			float nowTime = 0f;
			float maxTime = m_Decoparts.m_SwimBackTotalTime * ((routeList[i] - routeList[i + 1]).magnitude / totalMagnitude);
			SetLookDirection(routeList[i + 1]);
			while (nowTime < maxTime)
			{
				nowTime += Time.deltaTime;
				totalTime += Time.deltaTime;
				Vector3 swing = swingBezier.GetPointAtTime(totalTime % m_Decoparts.m_PoolWaveSwingInterval / m_Decoparts.m_PoolWaveSwingInterval);
				SetPosition(Vector3.Lerp(routeList[i], routeList[i + 1], nowTime / maxTime) + swing);
				yield return null;
			}
			SetPosition(routeList[i + 1]);
			i++;
		}
		RestoreShadow();
		PlayJumpMotionAsync(endPoint);
		yield return null;
		GotoRunningLinerNoNormalize(endPoint, false, 1f);
		yield return null;
		GotoRunningLinerNoNormalize(exitPoint, false, 1f);
		yield return null;
	}

	/// <summary>
	/// Follows the float ride's steps, but uses BallPointList and the SitWithBall loop. Segment
	/// timing comes from m_PoolFloatTotalTime.
	/// </summary>
	private IEnumerator _PoolBallAction()
	{
		Vector3 entryPoint = m_Decoparts.EntryPointList[m_Param.index];
		Vector3 exitPoint = m_Decoparts.ExitPointList[m_Param.index];
		Vector3 startPoint = m_Decoparts.PoolStartPoint;
		Vector3 endPoint = m_Decoparts.PoolEndPoint;
		List<Vector3> routeList = new List<Vector3>(m_Decoparts.BallPointList);
		GotoRunningLinerNoNormalize(entryPoint, false, 1f);
		yield return null;
		GotoRunningLinerNoNormalize(m_Decoparts.PoolWaitPointList[m_Param.index], false, 1f);
		yield return null;
		SetLookDirection(startPoint);
		PlayLoop(CharaAnime.Wait);
		while (!m_Decoparts.IsPoolQueuePeek(this))
		{
			yield return null;
		}
		GotoRunningLinerNoNormalize(startPoint, false, 1f);
		yield return null;
		SetLookDirection(routeList[0]);
		PlayJumpMotionAsync(routeList[0]);
		yield return null;
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.pool);
		HideShadow();
		m_Decoparts.DequeuePool();
		PlaySplashDelay(0, m_Decoparts.m_BallSplashTimeFlont);
		PlaySplashDelay(1, m_Decoparts.m_BallSplashTimeBack);
		float totalTime = 0f;
		Bezier3 swingBezier = new Bezier3(Vector3.zero, new Vector3(0f, m_Decoparts.m_PoolWaveDownSwing, 0f), new Vector3(0f, m_Decoparts.m_PoolWaveUpSwing), Vector3.zero);
		float totalMagnitude = 0f;
		for (int j = 0; j < routeList.Count - 1; j++)
		{
			totalMagnitude += (routeList[j] - routeList[j + 1]).magnitude;
		}
		animeManager.PlayLoop(CharaAnime.SitWithBall);
		PlayLoop(CharaAnime.SitWithBall);
		int i = 0;
		while (i < routeList.Count - 1)
		{
			float nowTime = 0f;
			float maxTime = m_Decoparts.m_PoolFloatTotalTime * ((routeList[i] - routeList[i + 1]).magnitude / totalMagnitude);
			SetLookDirection(routeList[i + 1]);
			while (nowTime < maxTime)
			{
				nowTime += Time.deltaTime;
				totalTime += Time.deltaTime;
				Vector3 swing = swingBezier.GetPointAtTime(totalTime % m_Decoparts.m_PoolWaveSwingInterval / m_Decoparts.m_PoolWaveSwingInterval);
				SetPosition(Vector3.Lerp(routeList[i], routeList[i + 1], nowTime / maxTime) + swing);
				yield return null;
			}
			SetPosition(routeList[i + 1]);
			i++;
		}
		RestoreShadow();
		PlayJumpMotionAsync(endPoint);
		yield return null;
		GotoRunningLinerNoNormalize(endPoint, false, 1f);
		yield return null;
		GotoRunningLinerNoNormalize(exitPoint, false, 1f);
		yield return null;
	}

	/// <summary>
	/// Runs on the decoration's coroutine host, so the countdown proceeds alongside this state's
	/// blocking steps.
	/// </summary>
	private void PlaySplashDelay(int index, float maxTime)
	{
		m_Decoparts.StartCoroutine(_PlaySplash(index, maxTime));
	}

	private IEnumerator _PlaySplash(int index, float maxTime)
	{
		float nowTime = 0f;
		// Counts frame time until maxTime is reached. With maxTime ≤ 0 the loop is skipped and the
		// splash plays inside the StartCoroutine call.
		while (nowTime < maxTime)
		{
			nowTime += Time.deltaTime;
			yield return null;
		}
		m_Decoparts.PlaySplash(index);
	}
}
