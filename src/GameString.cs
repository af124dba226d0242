using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts by key, read from the string table Resources/GameString.txt: one
/// "KEY&lt;tab&gt;text" a line, "\n" in a text standing for a line break. A key the table lacks
/// gives the key itself, but a name's reading (KEY_r, read by the level-up and flower dialogs, which show
/// it only when there is one) gives null. The table holds one text a key, so the system and popup flags find the
/// same text.
/// </summary>
public static class GameString
{
	private const string TABLE_PATH = "GameString";

	private static Dictionary<string, string> s_Table;

	public static string GetString(string key, bool isSystem = false, bool isPopup = false)
	{
		if (key == null)
		{
			return string.Empty;
		}
		string text;
		if (_GetTable().TryGetValue(key, out text))
		{
			return text;
		}
		return key.EndsWith("_r") ? null : key;
	}

	/// <summary>The text as a part of a sentence: on one line.</summary>
	public static string GetStringInSentence(string key, bool isSystem = false, bool isPopup = false)
	{
		return GetString(key, isSystem, isPopup).Replace("\n", string.Empty);
	}

	private static Dictionary<string, string> _GetTable()
	{
		if (s_Table == null)
		{
			s_Table = new Dictionary<string, string>();
			TextAsset asset = Resources.Load<TextAsset>(TABLE_PATH);
			if (asset != null)
			{
				foreach (string line in asset.text.Split('\n'))
				{
					int tab = line.IndexOf('\t');
					if (tab <= 0)
					{
						continue;
					}
					s_Table[line.Substring(0, tab)] = line.Substring(tab + 1).TrimEnd('\r').Replace("\\n", "\n");
				}
			}
		}
		return s_Table;
	}
}
