/*
 * Sends a character into a CDPHouse deco part to sit on a chair, rug or cushion, or to sleep in
 * the bed, and then back out. DecopartsRoutine runs to the entry point picked by the param's
 * index, hands one of four action coroutines to RunAsyncAndBlockedResume, then runs back to that
 * same entry point. Each action walks the part's inbound route and plays its animations at the
 * action points. It holds the pose for a random time and then retraces the route in reverse.
 * OnFinished releases the part through Finish, and OnDecopartsMoving resets the part's transform
 * and bed props.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_CDPHouse : CharacterState_DecopartsBase
{
	private CDPHouse m_Decoparts;

	private CDPHouse.RoutineParam m_Param;

	private int m_Index;

	public CharacterState_Decoparts_CDPHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_CDPHouse)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		// Both fields are set in DecopartsRoutine, so if the state ends earlier they are null and
		// Finish is skipped.
		if (m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.Finish(m_Param.useMask);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if (m_Decoparts != null)
		{
			m_Decoparts.transform.localScale = Vector3.one;
			m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		// _InBedAction hides and shows the futon and lamp part-way through, so moving the part
		// mid-action resets both.
		if (m_Param.actionType == CDPHouse.ActionEnum.IN_BED)
		{
			m_Decoparts.ResetFuton();
			m_Decoparts.ResetLamp();
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts = (CDPHouse)decoparts;
		m_Param = (CDPHouse.RoutineParam)param_;
		m_Index = m_Param.index;
		// Entry points are chosen per character by the param's index. isNormalize is false for
		// this run and for every other run in this class.
		GotoRunningLinerNoNormalize(m_Decoparts.EntryPointList[m_Index], isNormalize: false);
		yield return null;
		// Any action type not listed skips straight to the run back to the entry point.
		switch (m_Param.actionType)
		{
		case CDPHouse.ActionEnum.SIT_CHAIR:
			RunAsyncAndBlockedResume(_SitChairAction());
			break;
		case CDPHouse.ActionEnum.SIT_RAG:
			RunAsyncAndBlockedResume(_SitRagAction());
			break;
		case CDPHouse.ActionEnum.IN_BED:
			RunAsyncAndBlockedResume(_InBedAction());
			break;
		case CDPHouse.ActionEnum.SIT_CUSHION:
			RunAsyncAndBlockedResume(_SitCushionAction());
			break;
		}
		yield return null;
		GotoRunningLinerNoNormalize(m_Decoparts.EntryPointList[m_Index], isNormalize: false);
		yield return null;
	}

	private IEnumerator _SitChairAction()
	{
		Vector3[] inRoutePointList = m_Decoparts.m_SitChair.inRoutePointList;
		// The inbound route is walked in list order, one leg per yield. Points go through
		// TransformPoint before use.
		foreach (Vector3 point in inRoutePointList)
		{
			GotoRunningLinerNoNormalize(TransformPoint(point), isNormalize: false);
			yield return null;
		}
		// The character faces left-down and hides the shadow before sitting. While seated it turns
		// right-down, and it turns left-down again before getting up.
		SetLookDirection(m_Decoparts.LEFT_DOWN);
		HideShadow();
		yield return null;
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, TransformPoint(m_Decoparts.m_SitChair.actionPointList[0]), 0.3f);
		yield return null;
		PlayAnimeAndMoveAsync(CharaAnime.Sit2, TransformPoint(m_Decoparts.m_SitChair.actionPointList[0]), 0.3f);
		yield return null;
		SetLookDirection(m_Decoparts.RIGHT_DOWN);
		PlayLoop(CharaAnime.Sit2);
		// Random.Range with float bounds includes both ends, so a minActionTime of 3 and a
		// maxActionTime of 6 give a hold of 3 to 6 seconds.
		WaitAsync(UnityEngine.Random.Range(m_Decoparts.m_SitChair.minActionTime, m_Decoparts.m_SitChair.maxActionTime));
		yield return null;
		SetLookDirection(m_Decoparts.LEFT_DOWN);
		HideShadow();
		yield return null;
		PlayAnimeAndMoveAsync(CharaAnime.Sit2, TransformPoint(m_Decoparts.m_SitChair.actionPointList[0]), 0.3f);
		yield return null;
		// Getting up reuses Sitdown2 but moves to the last inbound route point, where the reversed
		// walk begins.
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, TransformPoint(m_Decoparts.m_SitChair.inRoutePointList[m_Decoparts.m_SitChair.inRoutePointList.Length - 1]), 0.3f);
		yield return null;
		// Walks the route backwards. With three points, i = 0, 1, 2 visits indices 2, 1, 0, ending
		// at the first route point before the routine runs back to the entry point.
		for (int i = 0; i < m_Decoparts.m_SitChair.inRoutePointList.Length; i++)
		{
			Vector3 point2 = m_Decoparts.m_SitChair.inRoutePointList[m_Decoparts.m_SitChair.inRoutePointList.Length - i - 1];
			GotoRunningLinerNoNormalize(TransformPoint(point2), isNormalize: false);
			yield return null;
		}
	}

	/// <summary>
	/// Follows the same steps as _SitChairAction on the m_SitRag data, but the facing is set only
	/// once, to left-down, before sitting.
	/// </summary>
	private IEnumerator _SitRagAction()
	{
		Vector3[] inRoutePointList = m_Decoparts.m_SitRag.inRoutePointList;
		foreach (Vector3 point in inRoutePointList)
		{
			GotoRunningLinerNoNormalize(TransformPoint(point), isNormalize: false);
			yield return null;
		}
		SetLookDirection(m_Decoparts.LEFT_DOWN);
		HideShadow();
		yield return null;
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, TransformPoint(m_Decoparts.m_SitRag.actionPointList[0]), 0.3f);
		yield return null;
		PlayAnimeAndMoveAsync(CharaAnime.Sit2, TransformPoint(m_Decoparts.m_SitRag.actionPointList[0]), 0.3f);
		yield return null;
		PlayLoop(CharaAnime.Sit2);
		WaitAsync(UnityEngine.Random.Range(m_Decoparts.m_SitRag.minActionTime, m_Decoparts.m_SitRag.maxActionTime));
		yield return null;
		HideShadow();
		yield return null;
		PlayAnimeAndMoveAsync(CharaAnime.Sit2, TransformPoint(m_Decoparts.m_SitRag.actionPointList[0]), 0.3f);
		yield return null;
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, TransformPoint(m_Decoparts.m_SitRag.inRoutePointList[m_Decoparts.m_SitRag.inRoutePointList.Length - 1]), 0.3f);
		yield return null;
		for (int i = 0; i < m_Decoparts.m_SitRag.inRoutePointList.Length; i++)
		{
			Vector3 point2 = m_Decoparts.m_SitRag.inRoutePointList[m_Decoparts.m_SitRag.inRoutePointList.Length - i - 1];
			GotoRunningLinerNoNormalize(TransformPoint(point2), isNormalize: false);
			yield return null;
		}
	}

	/// <summary>
	/// Uses two action points, so actionPointList needs at least two entries. Index 0 serves
	/// Sitdown2 and Situp2, and index 1 serves the sleep animations.
	/// </summary>
	private IEnumerator _InBedAction()
	{
		Vector3[] inRoutePointList = m_Decoparts.m_InBed.inRoutePointList;
		foreach (Vector3 point in inRoutePointList)
		{
			GotoRunningLinerNoNormalize(TransformPoint(point), isNormalize: false);
			yield return null;
		}
		// The futon is hidden during the 2-second running wait and the sit-down, and it is shown
		// again only after SleepChairBegin.
		m_Decoparts.HideFuton();
		WaitAsync(2f, isRunning: true);
		yield return null;
		HideShadow();
		SetLookDirection(m_Decoparts.RIGHT_UP);
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, TransformPoint(m_Decoparts.m_InBed.actionPointList[0]), 0.3f);
		yield return null;
		SetLookDirection(m_Decoparts.RIGHT_DOWN);
		// SetPosition snaps the character to the second action point before SleepChairBegin, so
		// the animation starts there instead of moving over from the first point.
		SetPosition(TransformPoint(m_Decoparts.m_InBed.actionPointList[1]));
		PlayAnimeAndMoveAsync(CharaAnime.SleepChairBegin, TransformPoint(m_Decoparts.m_InBed.actionPointList[1]), 0.3f);
		yield return null;
		// Futon and lamp are shown while Sleeping loops, and both are hidden again before
		// SleepChairEnd plays.
		m_Decoparts.ShowFuton();
		m_Decoparts.ShowLamp();
		PlayLoop(CharaAnime.Sleeping);
		WaitAsync(UnityEngine.Random.Range(m_Decoparts.m_InBed.minActionTime, m_Decoparts.m_InBed.maxActionTime));
		yield return null;
		m_Decoparts.HideFuton();
		m_Decoparts.HideLamp();
		SetLookDirection(m_Decoparts.RIGHT_DOWN);
		PlayAnimeAndMoveAsync(CharaAnime.SleepChairEnd, TransformPoint(m_Decoparts.m_InBed.actionPointList[1]), 1f);
		yield return null;
		SetLookDirection(m_Decoparts.RIGHT_UP);
		SetPosition(TransformPoint(m_Decoparts.m_InBed.actionPointList[0]));
		PlayAnimeAndMoveAsync(CharaAnime.Situp2, TransformPoint(m_Decoparts.m_InBed.inRoutePointList[m_Decoparts.m_InBed.inRoutePointList.Length - 1]), 0.3f);
		yield return null;
		WaitAsync(1f, isRunning: true);
		yield return null;
		m_Decoparts.ShowFuton();
		for (int i = 0; i < m_Decoparts.m_InBed.inRoutePointList.Length; i++)
		{
			Vector3 point2 = m_Decoparts.m_InBed.inRoutePointList[m_Decoparts.m_InBed.inRoutePointList.Length - i - 1];
			GotoRunningLinerNoNormalize(TransformPoint(point2), isNormalize: false);
			yield return null;
		}
	}

	/// <summary>
	/// Follows the same steps as _SitRagAction on the m_SitCushion data, but the character faces
	/// right-down instead of left-down.
	/// </summary>
	private IEnumerator _SitCushionAction()
	{
		Vector3[] inRoutePointList = m_Decoparts.m_SitCushion.inRoutePointList;
		foreach (Vector3 point in inRoutePointList)
		{
			GotoRunningLinerNoNormalize(TransformPoint(point), isNormalize: false);
			yield return null;
		}
		SetLookDirection(m_Decoparts.RIGHT_DOWN);
		HideShadow();
		yield return null;
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, TransformPoint(m_Decoparts.m_SitCushion.actionPointList[0]), 0.3f);
		yield return null;
		PlayAnimeAndMoveAsync(CharaAnime.Sit2, TransformPoint(m_Decoparts.m_SitCushion.actionPointList[0]), 0.3f);
		yield return null;
		PlayLoop(CharaAnime.Sit2);
		WaitAsync(UnityEngine.Random.Range(m_Decoparts.m_SitCushion.minActionTime, m_Decoparts.m_SitCushion.maxActionTime));
		yield return null;
		HideShadow();
		yield return null;
		PlayAnimeAndMoveAsync(CharaAnime.Sit2, TransformPoint(m_Decoparts.m_SitCushion.actionPointList[0]), 0.3f);
		yield return null;
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, TransformPoint(m_Decoparts.m_SitCushion.inRoutePointList[m_Decoparts.m_SitCushion.inRoutePointList.Length - 1]), 0.3f);
		yield return null;
		for (int i = 0; i < m_Decoparts.m_SitCushion.inRoutePointList.Length; i++)
		{
			Vector3 point2 = m_Decoparts.m_SitCushion.inRoutePointList[m_Decoparts.m_SitCushion.inRoutePointList.Length - i - 1];
			GotoRunningLinerNoNormalize(TransformPoint(point2), isNormalize: false);
			yield return null;
		}
	}
}
