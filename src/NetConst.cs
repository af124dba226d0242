/// <summary>
/// Constants shared with the server.
/// </summary>
public static class NetConst
{
	/// <summary>Display languages as the server names them; compared with Property.LanguageIndex.</summary>
	public static class LanguageIndex
	{
		public const Property.LANGUAGES JP = Property.LANGUAGES.JP;
	}
}
