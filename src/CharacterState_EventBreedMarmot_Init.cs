/*
 * Init state for the marmot event that does no setup of its own. Each frame it requests the marmot
 * work state, passing the parameter on unchanged.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_EventBreedMarmot_Init : CharacterStateBase
{
	public CharacterState_EventBreedMarmot_Init(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.EventBreedMarmot_Init, CharacterStateType.Work)
	{
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		while (true)
		{
			ChangeState(CharacterState.EventBreedMarmot_Work, param);
			yield return null;
		}
	}
}
