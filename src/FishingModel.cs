/*
 * Serializable fishing save state: level, exp and the rod in use, an extension record,
 * string-keyed rod and fish-record tables, event progress, a last rare-fish time held as a long,
 * and an order-unlock flag. FishRecord offers Copy so a record can be duplicated by value.
 */
using System;
using System.Collections.Generic;

[Serializable()]
public class FishingModel
{
	[Serializable()]
	public class RodInfo
	{
		public bool isBuy;
		public int count;
		public string time = string.Empty;
		public bool hasTapped;
		public float timeScale = 1.0f;
	}

	[Serializable()]
	public class BrokenInfo
	{
		public bool hasExtended;
		public string extendStartTime = "0";
	}

	[Serializable()]
	public class FishRecord
	{
		public int count;
		public float size;
		public int achieve1_state;
		public int achieve2_state;
		public int achieve3_state;
		public bool isNew;

		/// <summary>
		/// Builds a new record with each field copied one by one; every field is a value type, so
		/// later edits to the copy never reach the original.
		/// </summary>
		public FishRecord Copy()
		{
			FishRecord fishrecord = new FishRecord();
			fishrecord.count = this.count;
			fishrecord.size = this.size;
			fishrecord.achieve1_state = this.achieve1_state;
			fishrecord.achieve2_state = this.achieve2_state;
			fishrecord.achieve3_state = this.achieve3_state;
			fishrecord.isNew = this.isNew;
			return fishrecord;
		}
	}

	[Serializable()]
	public class Event
	{
		/// <summary>
		/// A fresh Event starts with number 2, not 0 or 1.
		/// </summary>
		public int number = 2;
		public float length = 0.0f;
		public int count = 0;
		public int getPresentNum = 0;
		public bool finishTutorialCameraMove = false;
		public bool finishTutorialTouch = false;
	}

	/// <summary>
	/// New saves start at level 1 with zero exp and no rod in use.
	/// </summary>
	public int level = 1;
	public int exp = 0;
	public string useRod = string.Empty;
	public BrokenInfo brokenInfo = new BrokenInfo();
	public Dictionary<string, RodInfo> rod = new Dictionary<string, RodInfo>();
	public Event fishevent = new Event();
	public Dictionary<string, FishRecord> record = new Dictionary<string, FishRecord>();
	public long rareFishLastTime;
	public bool isUnlockOrder;
}
