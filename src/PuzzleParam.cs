/*
 * Stores puzzle rows in a public array; Clone gives a shallow memberwise copy of one row.
 */
using UnityEngine;
using System;

public class PuzzleParam : DataClassBase
{
	public Param[] Params;

	[Serializable]
	public class Param : ICloneable
	{
		public int id;
		public ItemList pictID;
		public ItemList pieceID;
		public ItemList thumbnailID;
		public int divCnt;
		public string hintTag;
		public string commentTag;
		public string titleTag;

		public object Clone ()
		{
			return  MemberwiseClone();
		}
	}
}
