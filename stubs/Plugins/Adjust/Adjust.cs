// Stand-in for the attribution SDK (namespace com.adjust.sdk): there is no attribution service here, so a tracked
// event is written to the log.
using UnityEngine;

namespace com.adjust.sdk
{
	public class AdjustEvent
	{
		public string eventToken;

		public AdjustEvent(string eventToken)
		{
			this.eventToken = eventToken;
		}
	}

	public class Adjust
	{
		public static void trackEvent(AdjustEvent adjustEvent)
		{
			if (adjustEvent != null)
			{
				Debug.Log("Adjust: event tracked, token=" + adjustEvent.eventToken);
			}
		}
	}
}
