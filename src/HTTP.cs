using System.Collections.Generic;
using Drarivan.Networking;

/// <summary>
/// Helpers for the form API and the server's web pages. Inside namespace Drarivan.Networking the
/// name HTTP means that namespace's request runner instead.
/// </summary>
public static class HTTP
{
	/// <summary>
	/// Prefix of cache keys that must not outlive an engine upgrade.
	/// </summary>
	public const string Unity_Version = "2017.4";

	/// <summary>
	/// Form fields from alternating keys and values: ("k1", "v1", "k2", "v2"). A null value is
	/// sent as an empty string.
	/// </summary>
	public static Dictionary<string, string> MakePostParams2(params string[] keyValues)
	{
		Dictionary<string, string> ret = new Dictionary<string, string>();
		for (int i = 0; i + 1 < keyValues.Length; i += 2)
		{
			ret[keyValues[i]] = keyValues[i + 1] ?? string.Empty;
		}
		return ret;
	}

	/// <summary>
	/// URL of a page outside /ajax on the API host, e.g. "/help/top" gives http://host/help/top;
	/// https when the host is secure or forceSecure is set.
	/// </summary>
	public static string CreateNonAjaxURL(bool forceSecure, string path)
	{
		string scheme = forceSecure ? "https" : Credentials.Instance.scheme;
		return scheme + "://" + Credentials.Instance.apiHost + path;
	}
}
