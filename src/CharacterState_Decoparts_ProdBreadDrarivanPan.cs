/// <summary>
/// All behaviour comes from CharacterState_DecopartsBase; the constructor only passes the
/// Decoparts_ProdBreadDrarivanPan state id.
/// </summary>
public class CharacterState_Decoparts_ProdBreadDrarivanPan : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_ProdBreadDrarivanPan (Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_ProdBreadDrarivanPan)
	{
	}
}
