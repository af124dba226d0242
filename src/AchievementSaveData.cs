/*
 * Serializable save data mapping string keys to achievement records, each record holding a long c
 * and a bool u.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable()]
public class AchievementSaveData
{
	[Serializable()]
	public class AchievementRecord
	{
		public long c;
		public bool u;
	}

	public Dictionary<string, AchievementRecord> records = new Dictionary<string, AchievementRecord>();
}
