// Stand-in for the game's native bridge (the Android/iOS plug-in that the phone build calls for
// store pages, sharing, analytics page views, install referrers and process control). There is no
// device here: calls that would open something on the phone, or end the app, are logged; share
// targets and other apps count as not installed, and no purchase is restored.
using UnityEngine;

public static class Native
{
	/// <summary>
	/// Result of a share call.
	/// </summary>
	public enum ErrorCode
	{
		SUCCESS,
		NOT_INSTALL,
		FAILED,
	}

	public static void TrackPageView(string page)
	{
		Debug.Log("[Native] TrackPageView " + page);
	}

	public static void OpenURL(string url)
	{
		Debug.Log("[Native] OpenURL " + url);
	}

	public static void goReview()
	{
		Debug.Log("[Native] goReview");
	}

	public static void openLocationSettings()
	{
		Debug.Log("[Native] openLocationSettings");
	}

	public static void OpenMail(string subject, string body, string address)
	{
		Debug.Log("[Native] OpenMail to=" + address + " subject=" + subject);
	}

	public static void PostLine(string text)
	{
		Debug.Log("[Native] PostLine " + text);
	}

	public static void CopyText(string text)
	{
		Debug.Log("[Native] CopyText " + text);
	}

	/// <summary>
	/// No share app is installed here.
	/// </summary>
	public static ErrorCode ShareTwitter(string text, byte[] image)
	{
		Debug.Log("[Native] ShareTwitter " + text);
		return ErrorCode.NOT_INSTALL;
	}

	public static bool CheckTwitterEnable()
	{
		return false;
	}

	public static bool checkInstallPackage(string packageName)
	{
		return false;
	}

	/// <summary>
	/// Where a shared screenshot would be written; nothing is written here, so the file does not
	/// exist.
	/// </summary>
	public static string GetImagePath()
	{
		return string.Empty;
	}

	public static bool IsLowDevice()
	{
		return false;
	}

	/// <summary>
	/// The device reports no install referrer.
	/// </summary>
	public static UserFromAttributeData GetInstallReferrer()
	{
		return null;
	}

	public static void PublishInstallToFacebook()
	{
		Debug.Log("[Native] PublishInstallToFacebook");
	}

	/// <summary>
	/// Nothing was bought on this device, so nothing is restored.
	/// </summary>
	public static void RestorePurchasedItem(bool showResult)
	{
		Debug.Log("[Native] RestorePurchasedItem: no purchase to restore");
	}

	public static void applicationQuit()
	{
		Debug.Log("[Native] applicationQuit");
	}

	/// <summary>
	/// On the phone this kills the app after a broken save was reported; here there is no process
	/// of the device's to end, so it is logged.
	/// </summary>
	public static void ProcessKillCommit()
	{
		Debug.Log("[Native] ProcessKillCommit");
	}
}
