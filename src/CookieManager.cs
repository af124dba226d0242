using UnityEngine;

/// <summary>
/// Keeps the server's session cookie. SetCookie takes a raw Set-Cookie value
/// ("name=value; path=/; ..."); GetCookie gives "name=value" for the Cookie header. The cookie is
/// kept in PlayerPrefs, so a restart keeps the session.
/// </summary>
public class CookieManager : Singleton<CookieManager>
{
	const string PREFS_KEY = "Cookie";

	protected override void Initialize()
	{
	}

	/// <summary>
	/// The stored "name=value", or an empty string.
	/// </summary>
	public static string GetCookie()
	{
		return PlayerPrefs.GetString(PREFS_KEY, string.Empty);
	}

	public static bool HasCookie()
	{
		return !string.IsNullOrEmpty(GetCookie());
	}

	public static void SetCookie(string rawCookie)
	{
		PlayerPrefs.SetString(PREFS_KEY, GetNameValue(rawCookie));
	}

	/// <summary>
	/// True when the raw value starts with a non-empty "name=value".
	/// </summary>
	public static bool IsValidCookie(string rawCookie)
	{
		string nameValue = GetNameValue(rawCookie);
		int eq = nameValue.IndexOf('=');
		return eq > 0 && eq < nameValue.Length - 1;
	}

	public string getPtCookieName()
	{
		string cookie = GetCookie();
		int eq = cookie.IndexOf('=');
		return eq > 0 ? cookie.Substring(0, eq) : string.Empty;
	}

	public string GetPtCookieValue()
	{
		string cookie = GetCookie();
		int eq = cookie.IndexOf('=');
		return eq > 0 ? cookie.Substring(eq + 1) : string.Empty;
	}

	static string GetNameValue(string rawCookie)
	{
		if (string.IsNullOrEmpty(rawCookie))
		{
			return string.Empty;
		}
		int end = rawCookie.IndexOf(';');
		return (end >= 0 ? rawCookie.Substring(0, end) : rawCookie).Trim();
	}
}
