/*
 * Sends a character to the grave's action point to half-sit facing its center for waitTime or
 * until an abort is requested; if the grave is then in its invisible state, the character
 * shudders, escapes from the center and, 30 percent of the time, plays a further reaction.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Grave : CharacterState_DecopartsBase
{
	private Grave m_Deco;

	private Grave.RoutineParam m_Param;

	public CharacterState_Decoparts_Grave(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Grave)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null && m_Param != null)
		{
			((Grave)decoparts).Finish(m_Param.useFlag);
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Deco = (Grave)decoparts;
		m_Param = (Grave.RoutineParam)param_;
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 toPosition = basePosition + m_Param.actionPoint;
		KeepGotoNoNormalize(toPosition);
		yield return null;
		SetLookDirection(m_Deco.GetCenter());
		animeManager.PlayLoop(CharaAnime.HalfSitting, false);
		float wait_time = m_Param.waitTime;
		float action_time = 0f;
		// A waitTime of zero or less skips the wait.
		while (!RequestingAbort() && wait_time > 0f)
		{
			float dt = Time.deltaTime;
			wait_time -= dt;
			action_time += dt;
			yield return null;
		}
		// In any other grave state the routine ends after the wait with no reaction.
		if (m_Deco.GetGraveState() == Grave.VisiableState.Invisiable)
		{
			Shudder(1.6f, 0.07f, 0.08f);
			yield return null;
			Escape(decoparts.GetCenter(), 3);
			yield return null;
			if (UnityEngine.Random.Range(0, 100) < 30)
			{
				PlayAnimeAsync(CharaAnime.FarmCare, false);
				yield return null;
			}
		}
	}
}
