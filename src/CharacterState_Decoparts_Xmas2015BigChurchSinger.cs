using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A free cat the church's pianist summoned to sing: it runs to its start point, walks its route
/// onto the stage, sings at its action point while the church is playing, then walks back
/// (ReverseRoutes when Reverse is set, else its route backwards) and leaves by its exit point.
/// Start, action and exit points are offsets from the church; route points are already placed.
/// </summary>
public class CharacterState_Decoparts_Xmas2015BigChurchSinger : CharacterStateBase
{
	Xmas2015BigChurch m_Decoparts;
	Xmas2015BigChurch.SingerParam m_Param;

	public CharacterState_Decoparts_Xmas2015BigChurchSinger(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Xmas2015BigChurchSinger, CharacterStateType.Play)
	{
		RoutineTraits = Character.ROUTINE_TRAITS.DelayMovedState;
	}

	public override void OnFinished()
	{
		base.OnFinished();
		SetRotate(0f);
	}

	bool _IsContinued()
	{
		return m_Decoparts != null && m_Decoparts.Playing && !RequestingAbort();
	}

	public override IEnumerator Routine(object param_, bool resumed)
	{
		m_Param = (Xmas2015BigChurch.SingerParam)param_;
		m_Decoparts = m_Param.Instance;
		m_Decoparts.SingerAssign(this, m_Param);

		GotoRunning(m_Decoparts.GetComponent<ObjectManager>(), m_Param.EntryPoint, false);
		yield return null;

		if (!_IsContinued())
		{
			// The show ended (or the church went away) on the way.
			PlayAngryOrHeartBrokenAnimeAsync();
			yield return null;
			QuitCurrentState();
			yield return null;
			yield break;
		}

		foreach (var route in m_Param.Routes)
		{
			GotoRunningLinerNoNormalize(route.Point, false, route.Speed > 0f ? route.Speed : 1f);
			yield return null;
		}

		var basePosition = m_Decoparts.transform.localPosition;
		GotoRunningLinerNoNormalize(basePosition + m_Param.ActionPoint, false, 1f);
		yield return null;

		var sang = false;
		while (_IsContinued())
		{
			SetLookDirection(m_Decoparts.GetCenter());
			if (m_Decoparts.Singing && Random.Range(0, 100) < 80)
			{
				PlayAnimeAsync(CharaAnime.Sing, 1);
				sang = true;
			}
			else
			{
				PlayAnimeAsync(CharaAnime.GladMute, 1);
			}
			yield return null;
		}

		if (sang && !RequestingAbort())
		{
			PlayAnimeAsync(CharaAnime.Glad, 1);
			yield return null;
		}

		List<Vector3> back = new List<Vector3>();
		if (m_Param.Reverse && m_Param.ReverseRoutes != null && m_Param.ReverseRoutes.Count > 0)
		{
			foreach (var route in m_Param.ReverseRoutes)
			{
				back.Add(route.Point);
			}
		}
		else
		{
			foreach (var route in m_Param.Routes)
			{
				back.Add(route.Point);
			}
			back.Reverse();
		}
		if (m_Decoparts != null)
		{
			back.Add(m_Decoparts.transform.localPosition + m_Param.ExitPoint);
		}
		if (back.Count > 0)
		{
			GotoRunningLinerNoNormalize(back.ToArray(), false, 1f);
			yield return null;
		}

		if (sang)
		{
			character.LastUseDecopartsTime = GameController.GetNowTime();
		}
		QuitCurrentState();
		yield return null;
	}
}
