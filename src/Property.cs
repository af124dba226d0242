using UnityEngine;

/// <summary>
/// Build-wide settings: the display language and the switches of a release build.
/// </summary>
public static class Property
{
	/// <summary>
	/// Display languages; the order is that of the language-specific objects (LanguageSwitch):
	/// JP, EN, KO, CN, TW. JA is another name for JP.
	/// </summary>
	public enum LANGUAGES
	{
		JP = 0,
		JA = JP,
		EN = 1,
		KO = 2,
		CN = 3,
		TW = 4,
	}

	/// <summary>
	/// The device language as a display language.
	/// </summary>
	public static class SYSTEM_LANGUAGE
	{
		public const LANGUAGES JAPANESE = LANGUAGES.JP;
	}

	/// <summary>Version of the save data this client writes; a newer save can't be read.</summary>
	public const int SAVE_DATA_VERSION = 1;

	/// <summary>Release build: debug output and debug bonuses are off.</summary>
	public static bool release = true;

	/// <summary>Asks the server for the debug daily login bonus.</summary>
	public static bool debugDaylyBonus = false;

	/// <summary>
	/// The display language, taken from the device: Japanese devices show Japanese, others English.
	/// </summary>
	public static LANGUAGES LanguageIndex
	{
		get
		{
			return Application.systemLanguage == SystemLanguage.Japanese ? LANGUAGES.JP : LANGUAGES.EN;
		}
	}

	public static bool IsJP()
	{
		return LanguageIndex == LANGUAGES.JP;
	}

	public static bool IsTW()
	{
		return LanguageIndex == LANGUAGES.TW;
	}
}
