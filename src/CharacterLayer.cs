/*
 * Holds two fixed tables of per-key float Z values and exposes them by key, by index and as lazily
 * built key and value arrays. The index-based getters depend on each array keeping the
 * dictionary's enumeration order, so the i-th key pairs with the i-th value. Lookups fall back
 * rather than fail on some bad input: an index past the end of the option table gives entry 0, an
 * unknown option key gives key "1", and a negative accessory index gives 0. All caches are filled
 * on first read and never rebuilt.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CharacterLayer
{
	/// <summary>
	/// Keys "0" to "60" rise by about 0.0003 per step, from -0.0100 at "0" through 0 at "33" to
	/// 0.0080 at "60"; the entry order is also the index order used by GetOptionZValue.
	/// </summary>
	private static readonly Dictionary<string, float> optionZValueDict = new Dictionary<string, float>
	{
		{ "0", -0.0100f },
		{ "1", -0.0096f },
		{ "2", -0.0093f },
		{ "3", -0.0090f },
		{ "4", -0.0087f },
		{ "5", -0.0084f },
		{ "6", -0.0081f },
		{ "7", -0.0078f },
		{ "8", -0.0075f },
		{ "9", -0.0072f },
		{ "10", -0.0069f },
		{ "11", -0.0066f },
		{ "12", -0.0063f },
		{ "13", -0.0060f },
		{ "14", -0.0057f },
		{ "15", -0.0054f },
		{ "16", -0.0051f },
		{ "17", -0.0048f },
		{ "18", -0.0045f },
		{ "19", -0.0042f },
		{ "20", -0.0039f },
		{ "21", -0.0036f },
		{ "22", -0.0033f },
		{ "23", -0.0030f },
		{ "24", -0.0027f },
		{ "25", -0.0024f },
		{ "26", -0.0021f },
		{ "27", -0.0018f },
		{ "28", -0.0015f },
		{ "29", -0.0012f },
		{ "30", -0.0009f },
		{ "31", -0.0006f },
		{ "32", -0.0003f },
		{ "33", 0.00f },
		{ "34", 0.0003f },
		{ "35", 0.0006f },
		{ "36", 0.0009f },
		{ "37", 0.0011f },
		{ "38", 0.0014f },
		{ "39", 0.0017f },
		{ "40", 0.0020f },
		{ "41", 0.0023f },
		{ "42", 0.0026f },
		{ "43", 0.0029f },
		{ "44", 0.0032f },
		{ "45", 0.0035f },
		{ "46", 0.0038f },
		{ "47", 0.0041f },
		{ "48", 0.0044f },
		{ "49", 0.0047f },
		{ "50", 0.0050f },
		{ "51", 0.0053f },
		{ "52", 0.0056f },
		{ "53", 0.0059f },
		{ "54", 0.0062f },
		{ "55", 0.0065f },
		{ "56", 0.0068f },
		{ "57", 0.0071f },
		{ "58", 0.0074f },
		{ "59", 0.0077f },
		{ "60", 0.0080f }
	};


	/// <summary>
	/// Labelled entries whose order defines the accessory index used by GetToolOptionZValue and
	/// TryGetAccessoryZValue; the labels themselves form the key array from
	/// AccessoryToolDisplayIndexArray.
	/// </summary>
	private static readonly Dictionary<string, float> accessoryOptionZValueDict = new Dictionary<string, float>
	{
		{ "服：本体より手前(袖など)", -0.0056f },
		{ "服：頭より手前(帽子など)", -0.0042f },
		{ "服：体より手前(ベースの服)", -0.0036f },
		{ "服：マスクより奥(左腕など)", -0.0027f },
		{ "服：後ろの腕より奥(羽衣)", 0.0062f },
		{ "服：後ろ向きで体より手前(羽衣)", -0.006f },
		{ "服：加工施設の手の手前(Foodなど)", -1.7f },
		{ "服：ドラムセットの手より手前(袖)", -0.0063f },
		{ "服：釣りのときの腕より前", -0.053f },
		{ "服：袖より前(頭)", -0.0057f },
		{ "服：釣りのときの袖よりも前", -0.055f },
		{ "袖と頭の間(マフラー)", -0.0050f },
		{ "〜2〜", 0.0f },
		{ "〜3〜", 0.0f },
		{ "〜4〜", 0.0f },
		{ "〜5〜", 0.0f },
		{ "〜6〜", 0.0f },
		{ "〜7〜", 0.0f },
		{ "〜8〜", 0.0f },
		{ "〜9〜", 0.0f },

		{ "柄：右頰、体、、脚", -0.003f },
		{ "柄：背中ぶち１", -0.003f },
		{ "柄：背中ぶち２", -0.0033f },
		{ "柄：左サビ、ハチ", -0.0033f },
		{ "柄：トラ後", -0.0033f },
		{ "柄：トラ尻尾", -0.0066f },
		{ "柄：トラ頭", -0.0036f },
		{ "柄：右耳", -0.0039f },
		{ "柄：目", -0.0039f },
		{ "柄：尻尾ベース", -0.0063f },
		{ "柄：尻尾カバー", -0.0066f },
		{ "柄：腕", -0.0063f }
	};

	private string[] m_optionZValueDictKeyCache = null;
	private float[] m_optionZValueDictValueCache = null;
	private string[] m_accessoryOptionZValueDictKeyCache = null;
	/// <summary>
	/// Static, unlike the other three caches, so the accessory value array is built once and shared
	/// by every instance and by the static getters.
	/// </summary>
	private static float[] m_accessoryOptionZValueDictValueCache = null;

	public static Dictionary<string, float> m_AccessoryOptionZValueDict { get { return CharacterLayer.accessoryOptionZValueDict; } }

	public string[] DisplayIndexArray
	{
		get
		{
			if (this.m_optionZValueDictKeyCache == null)
			{
				this.m_optionZValueDictKeyCache = CharacterLayer.optionZValueDict.Keys.ToArray();
			}
			return this.m_optionZValueDictKeyCache;
		}
	}

	public string[] AccessoryToolDisplayIndexArray
	{
		get
		{
			if (this.m_accessoryOptionZValueDictKeyCache == null)
			{
				this.m_accessoryOptionZValueDictKeyCache = CharacterLayer.accessoryOptionZValueDict.Keys.ToArray();
			}
			return this.m_accessoryOptionZValueDictKeyCache;
		}
	}

	/// <summary>
	/// Keys and Values of the same unchanged Dictionary enumerate in matching order, so index i
	/// here pairs with DisplayIndexArray[i].
	/// </summary>
	public float[] OptionZValueArray
	{
		get
		{
			if (this.m_optionZValueDictValueCache == null)
			{
				this.m_optionZValueDictValueCache = CharacterLayer.optionZValueDict.Values.ToArray();
			}
			return this.m_optionZValueDictValueCache;
		}
	}

	public static float[] ToolOptionZValueArray
	{
		get
		{
			if (m_accessoryOptionZValueDictValueCache == null)
			{
				m_accessoryOptionZValueDictValueCache = CharacterLayer.accessoryOptionZValueDict.Values.ToArray();
			}
			return CharacterLayer.m_accessoryOptionZValueDictValueCache;
		}
	}

	public Dictionary<string, float> OptionZValueDict
	{
		get
		{
			return CharacterLayer.optionZValueDict;
		}
	}

	/// <summary>
	/// Only the upper bound is checked: an index at or past the end, such as 61, falls back to
	/// entry 0, which is -0.0100.
	/// </summary>
	public float GetOptionZValue(int index)
	{
		float[] valueArray = this.OptionZValueArray;
		if (index < valueArray.Length)
		{
			return this.OptionZValueArray[index];
		}
		return this.OptionZValueArray[0];
	}

	public float GetToolOptionZValue(int index)
	{
		float[] valueArray = CharacterLayer.ToolOptionZValueArray;
		if (index < valueArray.Length)
		{
			return CharacterLayer.ToolOptionZValueArray[index];
		}
		return CharacterLayer.ToolOptionZValueArray[0];
	}

	/// <summary>
	/// An unknown key such as "61" returns the value stored under "1", -0.0096, not 0.
	/// </summary>
	public static float TryGetOptionZValue(string key)
	{
		float value = 0.0f;
		if (CharacterLayer.optionZValueDict.TryGetValue(key, out value) == true)
		{
			return value;
		}
		return CharacterLayer.optionZValueDict["1"];
	}

	/// <summary>
	/// Any negative index yields 0; otherwise the index reads the accessory value array directly,
	/// without the fallback to entry 0 that GetToolOptionZValue applies.
	/// </summary>
	public static float TryGetAccessoryZValue(int index)
	{
		if (index < 0)
		{
			return 0.0f;
		}
		return CharacterLayer.ToolOptionZValueArray[index];
	}
}
