using System;
using System.Collections.Generic;

/// <summary>
/// The flower book's entries (FlowerBedController): for a flower, how many were harvested, whether
/// its page was opened, and the state of its two goals (0: not reached, 1: reached and not yet
/// seen, 2 and above: seen).
/// </summary>
public class FlowerDictionaryModel
{
	[Serializable]
	public class Info
	{
		public int count;
		public bool opened;
		public List<int> isAchieveClearedList = new List<int>() { 0, 0 };

		public List<int> IsAchieveClearedList
		{
			get { return isAchieveClearedList; }
			set { isAchieveClearedList = value; }
		}
	}
}
