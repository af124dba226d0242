/*
 * Serializable friend island layout: a page count, an array of box types, a string-keyed table of
 * page and index positions, and a registration-finished flag.
 */
using System;
using System.Collections.Generic;

[Serializable()]
public class FriendIslandModel
{
	[Serializable]
	public class IslandBoxInfo
	{
		public int type;
	}

	[Serializable]
	public class IslandInfo
	{
		public int page;
		public int index;
	}

	public int maxPages = 0;
	public IslandBoxInfo[] islandBoxList = new IslandBoxInfo[0];
	public Dictionary<string, IslandInfo> islandInfoTable = new Dictionary<string, IslandInfo>();
	public bool hasRegisterFinished = false;
}
