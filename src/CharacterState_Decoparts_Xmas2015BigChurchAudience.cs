using System.Collections;
using UnityEngine;

/// <summary>
/// A free cat the church's pianist summoned to listen: it comes in by its entry, threshold and
/// middle points, watches from its action point (cheering now and then) while the church is
/// playing, and leaves by its exit point. All points are offsets from the church.
/// </summary>
public class CharacterState_Decoparts_Xmas2015BigChurchAudience : CharacterStateBase
{
	Xmas2015BigChurch m_Decoparts;

	public CharacterState_Decoparts_Xmas2015BigChurchAudience(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Xmas2015BigChurchAudience, CharacterStateType.Play)
	{
		RoutineTraits = Character.ROUTINE_TRAITS.DelayMovedState;
	}

	bool _IsContinued()
	{
		return m_Decoparts != null && m_Decoparts.Playing && !RequestingAbort();
	}

	public override IEnumerator Routine(object param_, bool resumed)
	{
		var param = (Xmas2015BigChurch.AudienceParam)param_;
		m_Decoparts = param.Instance;
		var basePosition = m_Decoparts.transform.localPosition;

		GotoRunning(m_Decoparts.GetComponent<ObjectManager>(), param.EntryPoint, false);
		yield return null;

		GotoRunningLinerNoNormalize(new[] {
			basePosition + param.ThreholdPoint,
			basePosition + param.MiddlePoint,
			basePosition + param.ActionPoint }, false, 1f);
		yield return null;

		var watched = false;
		while (_IsContinued())
		{
			SetLookDirection(m_Decoparts.GetCenter());
			if (Random.value > 0.9f)
			{
				m_Decoparts.PlayCheerSE();
			}
			PlayAnimeAsync(Random.Range(0, 100) < 80 ? CharaAnime.Wait : CharaAnime.GladMute2, 2);
			watched = true;
			yield return null;
		}

		if (m_Decoparts != null && watched && !RequestingAbort())
		{
			PlayAnimeAsync(CharaAnime.Glad, 1);
			yield return null;
			character.LastUseDecopartsTime = GameController.GetNowTime();
		}
		else if (Random.Range(0, 100) < 70)
		{
			PlayAnimeAsync(CharaAnime.Angry, 1);
			yield return null;
		}

		GotoRunningLinerNoNormalize(basePosition + param.ExitPoint, false, 1f);
		yield return null;

		QuitCurrentState();
		yield return null;
	}
}
