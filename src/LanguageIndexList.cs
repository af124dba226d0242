/// <summary>
/// Display languages by name, for comparing with Property.LanguageIndex.
/// </summary>
public static class LanguageIndexList
{
	public const Property.LANGUAGES JAPANESE = Property.LANGUAGES.JP;
}
