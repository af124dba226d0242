using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What is kept of the travelers (TravelerController.LoadSaveData / UpdateMasterSaveData): the player's
/// own traveler (chara: its looks, colours unlocked, likes, the present it brought, the letters read)
/// and the base (process: repaired, dictionary unlocked, the trip under way), and which treasures of
/// the dictionary are known (dictionaryNewFlag, as Bits text).
/// </summary>
[Serializable]
public class TravelerSaveData
{
	[Serializable]
	public class CharaData
	{
		public int headID = -1;
		public int bodyID = -1;
		public Color color = Color.white;
		public bool hasPresent;
		public int likeCount;
		public List<int> unlockedColorID = new List<int>();
		/// <summary>Read flags of the letters, in mail list order (Bits text).</summary>
		public string letterReadFlag = new string('0', TravelerController.LETTER_MAX);
		/// <summary>The newest letter when the flags were last lined up.</summary>
		public int letterTopID = -1;
	}

	[Serializable]
	public class ProcessData
	{
		public bool isRepair;
		/// <summary>Seconds the base's repair still takes.</summary>
		public int repairTime;
		public bool isUnlockDictionary;
		/// <summary>When the traveler left (GameController.GetNowTime), 0 while it is home.</summary>
		public long startTime;
		/// <summary>Seconds the trip takes.</summary>
		public int needTime;
	}

	public CharaData chara = new CharaData();
	public ProcessData process = new ProcessData();
	public string dictionaryNewFlag = string.Empty;

	/// <summary>Takes over every value of src (its lists copied, not shared).</summary>
	public void Copy(TravelerSaveData src)
	{
		chara.headID = src.chara.headID;
		chara.bodyID = src.chara.bodyID;
		chara.color = src.chara.color;
		chara.hasPresent = src.chara.hasPresent;
		chara.likeCount = src.chara.likeCount;
		chara.unlockedColorID = new List<int>(src.chara.unlockedColorID);
		chara.letterReadFlag = src.chara.letterReadFlag;
		chara.letterTopID = src.chara.letterTopID;
		process.isRepair = src.process.isRepair;
		process.repairTime = src.process.repairTime;
		process.isUnlockDictionary = src.process.isUnlockDictionary;
		process.startTime = src.process.startTime;
		process.needTime = src.process.needTime;
		dictionaryNewFlag = src.dictionaryNewFlag;
	}
}
