/// <summary>
/// The constructor only gives the Decoparts_ProdoctOctopusPot state id to
/// CharacterState_DecopartsBase.
/// </summary>
public class CharacterState_Decoparts_ProdoctOctopusPot : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_ProdoctOctopusPot (Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_ProdoctOctopusPot)
	{
	}
}
