/*
 * Serializable data holding a total, a moved count, an array of Option entries each wrapping an
 * int array, a string-to-int table and an int list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable()]
public class DrarivanModel
{
	[Serializable()]
	public class Option
	{
		public Option()
		{
		}

		/// <summary>
		/// Keeps the passed array itself, not a copy, and a null argument replaces the empty
		/// default with null.
		/// </summary>
		public Option(int[] _accessories)
		{
			this.ac = _accessories;
		}

		public int[] ac = new int[0];
	}

	public int total = 0;
	public int movedNum;
	public Option[] options = new Option[0];
	public Dictionary<string, int> workInfoTable = new Dictionary<string, int>();
	public List<int> movingList = new List<int>();
}
