// Stand-in for the local-notification plug-in (schedules the phone's own notifications). Nothing
// is scheduled here, so cancelling has nothing to do.
using UnityEngine;

public static class LocalNotificationPlugin
{
	public static void CancelAll()
	{
		Debug.Log("[LocalNotificationPlugin] CancelAll");
	}
}
