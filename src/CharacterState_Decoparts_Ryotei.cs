/*
 * Runs a character's visit to a Ryotei decoration. If the stand is closed, the character plays
 * Angry and the stand flag is changed. Otherwise the character walks the threshold path and sits.
 * It stays until an abort request, a random time limit, or the facility's cooking or waiting items
 * run out. Seat 0 also waits until fewer than two seats are taken. Then it stands up and walks the
 * path in reverse to the entry. OnFinished releases the decoration by useMask.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_Ryotei : CharacterState_DecopartsBase
{
	private Ryotei.RoutineParam m_RoutineParam;

	private Ryotei m_Ryotei;

	private Vector3 m_BasePosition = Vector3.zero;

	private Vector3 m_EntryPosition = Vector3.zero;

	private Vector3 m_SitPosition = Vector3.zero;

	/// <summary>
	/// Holds absolute threshold positions, which are reversed in place for the walk out.
	/// </summary>
	private List<Vector3> m_ThreshouldPositions = new List<Vector3>();

	public CharacterState_Decoparts_Ryotei(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Ryotei)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null && m_RoutineParam != null)
		{
			((Ryotei)decoparts).Finish(m_RoutineParam.useMask);
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_RoutineParam = (Ryotei.RoutineParam)param_;
		m_Ryotei = (Ryotei)decoparts;
		m_BasePosition = decoparts.transform.localPosition;
		m_EntryPosition = m_BasePosition + m_RoutineParam.entryPoint;
		m_SitPosition = m_BasePosition + m_RoutineParam.sitPoint;
		foreach (Vector3 threthouldPoint in m_RoutineParam.threthouldPoints)
		{
			m_ThreshouldPositions.Add(m_BasePosition + threthouldPoint);
		}
		int index = m_RoutineParam.index;
		if (m_Ryotei.CloseRyouteiStand)
		{
			PlayAnimeAsync(CharaAnime.Angry);
			yield return null;
			m_Ryotei.ChangeRyouteiStandFlag();
		}
		else
		{
			GotoWalkLinerNoNormalize(m_ThreshouldPositions.ToArray());
			yield return null;
			SetLookDirection(m_EntryPosition);
			PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, m_SitPosition, m_RoutineParam.sitTime);
			yield return null;
			SetPosition(m_SitPosition);
			SetLookDirection(decoparts.GetCenter());
			animeManager.PlayLoop(CharaAnime.Sit2);
			float limit = Random.Range(m_RoutineParam.minActionTime, m_RoutineParam.maxActionTime);
			float time = 0f;
			// The stay ends at the first of these: an abort request, a non-positive cooking start
			// time, an empty wait list, or the random limit being reached.
			while (!RequestingAbort() && m_RoutineParam.facility.m_CookingStartTime > 0 && m_RoutineParam.facility.GetWaitItemList().Count > 0 && limit > time)
			{
				time += Time.deltaTime;
				yield return null;
			}
			if (index == 0)
			{
				// The character at index 0 keeps sitting while GetSits() is 2 or more.
				while (m_Ryotei.GetSits() >= 2)
				{
					yield return null;
				}
			}
			// After reversing, element 0 is the last point walked in, so the character stands up
			// onto it and retraces the path.
			m_ThreshouldPositions.Reverse();
			SetLookDirection(m_EntryPosition);
			PlayAnimeAndMoveAsync(CharaAnime.Situp2, m_ThreshouldPositions[0], m_RoutineParam.sitTime);
			yield return null;
			SetPosition(m_ThreshouldPositions[0]);
			GotoWalkLinerNoNormalize(m_ThreshouldPositions.ToArray());
			yield return null;
			// The final walk goes from the threshold path to the entry position.
			GotoWalkLinerNoNormalize(m_EntryPosition, null, 1f);
			yield return null;
		}
	}
}
