/*
 * A character state for a sheet decoration that adds no behavior of its own and only passes its
 * state id to the base class.
 */
using UnityEngine;

public class CharacterState_Decoparts_FunassyiSheet : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_FunassyiSheet(
		Character chara,
		CharacterAnimeManager anime,
		System.Object param,
		bool resume)
		: base(chara, anime, CharacterState.Decoparts_FunassyiSheet)
	{
	}
}
