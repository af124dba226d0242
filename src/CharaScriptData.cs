/*
 * Stores a character command script as a Unity asset: an ordered list of entries, each a
 * CharaScript.Type action with optional integer and float parameter arrays.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class CharaScriptData : ScriptableObject
{
	[SerializeField]
	public List<Data> data = new List<Data>();

	[System.Serializable]
	public class Data
	{
		public CharaScript.Type actionType;
		public int[] iParam;
		public float[] fParam;

		public Data()
		{
		}

		/// <summary>
		/// Omitted parameter arrays stay null rather than empty, so readers must null-check them
		/// before indexing.
		/// </summary>
		public Data(CharaScript.Type _type, int[] _iParam = null, float[] _fParam = null)
		{
			actionType = _type;
			iParam = _iParam;
			fParam = _fParam;
		}
	}
}
