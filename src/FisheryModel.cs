/*
 * Serializable fishery save state: the current fishing trip, with boat, route and start time as
 * strings plus a rich level, an extension record, and string-keyed tables of boat and route info.
 */
using System;
using System.Collections.Generic;

[Serializable()]
public class FisheryModel
{
	[Serializable()]
	public class FishingInfo
	{
		public bool isFishing;
		public string boat = string.Empty;
		public string route = string.Empty;
		public string startTime = string.Empty;
		public int richLevel;
	}

	[Serializable()]
	public class BrokenInfo
	{
		public bool hasExtended;
		public string extendStartTime = "0";
	}

	[Serializable()]
	public class BoatInfo
	{
		public bool isBuy;
		public int count;
		/// <summary>
		/// Boat time is a string defaulting to "0", like extendStartTime, while the trip startTime
		/// defaults to empty.
		/// </summary>
		public string time = "0";
		public float repairSpeed = 1.0f;
	}

	[Serializable()]
	public class RouteInfo
	{
		public bool hasTapped;
	}

	public FishingInfo fishingInfo = new FishingInfo();
	public BrokenInfo brokenInfo = new BrokenInfo();
	public Dictionary<string, BoatInfo> boat = new Dictionary<string, BoatInfo>();
	public Dictionary<string, RouteInfo> route = new Dictionary<string, RouteInfo>();
}
