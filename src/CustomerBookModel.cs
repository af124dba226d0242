/*
 * Serializable customer book: an unlocked flag plus a string-keyed table of info entries, each
 * reading its achievement-state list through a property that fills it to four slots.
 */
using System;
using System.Collections.Generic;

[Serializable()]
public class CustomerBookModel
{
	[Serializable()]
	public class Info
	{
		public System.Collections.Generic.List<int> IsAchieveClearedList
		{
			get
			{
				// Pads the stored list with zeros until it has at least four entries, so indexes 0
				// to 3 are always readable; a loaded list [1] becomes [1,0,0,0] in place.
				while (isAchieveClearedList.Count < 4)
				{
					isAchieveClearedList.Add(0);
				}
				return isAchieveClearedList;
			}
			set { isAchieveClearedList = value; }
		}

		public bool hasWelcomed;
		public int fpoint;
		public int ocount;
		public int wcount;
		public bool opened;
		public List<int> isAchieveClearedList = new List<int>(); // 0:未クリア, 1:クリア済未報酬受取, 2:報酬受け取り済み
	}

	public bool isUnlocked;
	public Dictionary<string, Info> achievement = new Dictionary<string, Info>();
}
