/// <summary>
/// The option parts a cat can put on (CharacterAnimeManager.ActiveOption): each is a child object of
/// the cat prefab named like the member.
/// </summary>
public enum CharaOption
{
	Apron,
}
