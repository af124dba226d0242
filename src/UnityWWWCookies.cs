using UnityEngine;

/// <summary>
/// Reads cookies from a finished WWW.
/// </summary>
public static class UnityWWWCookies
{
	/// <summary>
	/// The response's Set-Cookie header as sent (the engine upper-cases header names), or an empty
	/// string when there is none.
	/// </summary>
	public static string GetRawCookieString(WWW www)
	{
		string raw;
		if (www.responseHeaders != null && www.responseHeaders.TryGetValue("SET-COOKIE", out raw))
		{
			return raw;
		}
		return string.Empty;
	}
}
