/*
 * Starts the rascal event by switching to EventBreedRascal_Work with the same param, and repeats
 * that request each frame while this state still runs.
 */
using UnityEngine;

public class CharacterState_EventBreedRascal_Init : CharacterStateBase
{
	public CharacterState_EventBreedRascal_Init(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.EventBreedRascal_Init, CharacterStateType.Work)
	{
	}

	public override System.Collections.IEnumerator Routine(object param, bool resumed)
	{
		while (true)
		{
			ChangeState(CharacterState.EventBreedRascal_Work, param);
			yield return null;
		}
	}
}
