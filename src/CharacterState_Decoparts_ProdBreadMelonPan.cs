/// <summary>
/// Uses CharacterState_DecopartsBase behaviour unchanged, passing only its own CharacterState value
/// to the base constructor.
/// </summary>
public class CharacterState_Decoparts_ProdBreadMelonPan : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_ProdBreadMelonPan(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_ProdBreadMelonPan)
	{
	}
}
