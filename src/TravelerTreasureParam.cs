/*
 * Stores treasure rows in a public array; Clone returns a shallow memberwise copy of one row.
 */
using UnityEngine;
using System;

public class TravelerTreasureParam : DataClassBase
{
	public	Param[] Params;

	[Serializable]
	public class Param : ICloneable
	{
		public int no;
		public ItemList id;
		public int rare;
		public string textKey;
		public FunctionType functionNote;

		public object Clone ()
		{
			return  MemberwiseClone();
		}
	}
}
