/// <summary>
/// Display languages by name, for comparing with (int)Property.LanguageIndex.
/// </summary>
public enum LANGUAGE_KIND
{
	JAPANESE = (int)Property.LANGUAGES.JP,
}
