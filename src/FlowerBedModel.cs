using System;

/// <summary>
/// The saved flower harvest counts (FlowerBedController): FlowerRecord is the old form,
/// FlowerRecordNew the present one (c: how many of the flower were harvested).
/// </summary>
public class FlowerBedModel
{
	[Serializable]
	public class FlowerRecord
	{
		public int count;
	}

	[Serializable]
	public class FlowerRecordNew
	{
		public int c;
	}
}
