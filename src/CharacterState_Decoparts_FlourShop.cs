/*
 * Gives the FlourShop decoration a routine that waits one frame and ends, so the character does
 * nothing there.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_FlourShop : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_FlourShop(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_FlourShop)
	{
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		yield return null;
		yield break;
	}
}
