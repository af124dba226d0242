/// <summary>
/// A state with no behaviour of its own, built on CharacterState_DecopartsBase with the
/// Decoparts_ProdChikenChickBottom state id.
/// </summary>
public class CharacterState_Decoparts_ProdChikenChickBottom : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_ProdChikenChickBottom (Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_ProdChikenChickBottom)
	{
	}
}
