/*
 * Declares the trapeze act's character state, which adds no behaviour and builds the base with
 * Decoparts_Flower.
 */
using UnityEngine;

/// <summary>
/// ブランコ0【 サーカス演目（ひまわり）】
/// </summary>
public class CharacterState_Decoparts_CircusTrapeze : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_CircusTrapeze(
		Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Flower)
	{
	}
}
