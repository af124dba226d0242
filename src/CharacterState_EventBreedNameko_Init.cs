/*
 * Keeps a character at the entry point of the NamekoEventReward on the GameObject passed as param,
 * facing left-down, and requests EventBreedNameko_Work each frame; a param that is not a
 * GameObject makes the constructor's cast throw.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_EventBreedNameko_Init : CharacterStateBase
{
	NamekoEventReward m_Decoparts	= null;	// イベント中.

	public CharacterState_EventBreedNameko_Init( Character chara, CharacterAnimeManager anime, object param, bool resume )
		: base( chara, anime, CharacterState.EventBreedNameko_Init, CharacterStateType.Work )
	{
		m_Decoparts = ((GameObject)param).GetComponent<NamekoEventReward>();
	}

	public override IEnumerator Routine (object param, bool resumed)
	{
		// ずっとその場にいる.
		while (true) {
			SetPosition (m_Decoparts.GetEntryPoint());
			SetLookDirection (m_Decoparts.LEFT_DOWN);
			ChangeState(CharacterState.EventBreedNameko_Work, param);
			yield return null;
		}
	}
}
