/// <summary>
/// The motions an accessory can give its wearer (WearAccessoryInfo.SpecialMotion is the cat's animation to
/// play); None: the accessory has no motion of its own.
/// </summary>
public static class SpecialMotionList
{
	public const CharaAnime None = CharaAnime.None;
}
