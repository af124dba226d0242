// Stand-in for the native network bridge (the phone plug-in that reports the app's version code
// and a unique device id and registers for push notifications). The device id is made once and
// kept in PlayerPrefs; there is no push service.
using UnityEngine;

public static class NetworkNative
{
	const string DEVICE_ID_KEY = "NetworkNative.DeviceId";

	/// <summary>
	/// The app's version code, sent as apv / X-Apv.
	/// </summary>
	const int VERSION_CODE = 1;

	public static int getNativeVersionCode()
	{
		return VERSION_CODE;
	}

	public static string getApv()
	{
		return VERSION_CODE.ToString();
	}

	/// <summary>
	/// A random id made on first use and kept in PlayerPrefs.
	/// </summary>
	public static string getUniqueDeviceId()
	{
		string id = PlayerPrefs.GetString(DEVICE_ID_KEY, string.Empty);
		if (string.IsNullOrEmpty(id))
		{
			id = System.Guid.NewGuid().ToString("N");
			PlayerPrefs.SetString(DEVICE_ID_KEY, id);
			PlayerPrefs.Save();
		}
		return id;
	}

	public static void createRegistrationId()
	{
		Debug.Log("[NetworkNative] createRegistrationId: no push service");
	}
}
