/*
 * Moves one tutorial character onto a tram. The param af names the TramController and a
 * characterId, which indexes that character's matrix and ride positions and staggers its start.
 * The character appears at the first beach-route point, waits, runs through every route point,
 * runs to its matrix slot, faces front-right and jumps to its ride position. It then loops the
 * Wait animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Tutorial_MoveTram : CharacterStateBase
{
	private bool m_HasReachedWorkPosition = false;
	private af m_Param = null;

	public class af
	{
		public TramController target;
		public int characterId;
	};

	public CharacterState_Tutorial_MoveTram(Character chara, CharacterAnimeManager anime, object param, bool resume) :
		base(chara, anime, CharacterState.Tutorial_MoveTram, CharacterStateType.Free)
	{
		RegisterInterrupt(_IsQuit, _GoBack);
	}

	public override IEnumerator Routine(object param_, bool resumed)
	{
		m_Param = (af)param_;

		const float CUSHION_TIME = 0.5f;

		SetPosition(NormalizePosition(m_Param.target.m_FromBeachRoute[0]));
		// The stagger grows with the id: id 0 starts at once, and id 2 waits 1 second.
		yield return new WaitForSeconds(CUSHION_TIME * m_Param.characterId);

		const float SPEED = 1.0f;
		{
			for (int i = 0; i < m_Param.target.m_FromBeachRoute.Count; ++i)
			{
				GotoRunningLinerNoNormalize(m_Param.target.m_FromBeachRoute[i], false, SPEED, false);
				yield return null;
			}
		}

		GotoRunningLinerNoNormalize(m_Param.target.m_TramMatrixPositions[m_Param.characterId], false, SPEED, false);
		yield return null;

		character.SetFront();
		character.SetRight();
		Jump(m_Param.target.m_TramRidePositions[m_Param.characterId]);

		yield return null;

		while (true)
		{
			PlayAnimeAsync(CharaAnime.Wait);
			yield return null;
		}
	}

	private bool _IsQuit()
	{
		// Reports false until both the param and its target are set.
		if (m_Param == null || m_Param.target == null)
		{ return false; }
		return m_HasReachedWorkPosition;
	}

	private IEnumerator _GoBack()
	{
		yield return null;
	}
}
