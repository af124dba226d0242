using System;
using System.Collections.Generic;

/// <summary>
/// The puzzles in the common save (SaveDataModel_2.CommonSaveData.puzzleData): the pieces placed in
/// each puzzle (Bits as text) and the ids of the unlocked puzzles.
/// </summary>
[Serializable]
public class PuzzleDataModel
{
	[Serializable]
	public class Data
	{
		public int id;
		public string pieces;
	}

	public List<Data> puzzleList = new List<Data>();
	public List<int> unlockPuzzle = new List<int>();
}
