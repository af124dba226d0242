/*
 * Holds one language's messages, looked up by numeric id.
 */
using System.Collections.Generic;
using UnityEngine;

public class MessageData : DataClassBase
{
    public enum LANGUAGE
    {
        JAPAN,
        ENGLISH,
        KOREAN,
        CHINESE,
        TAIWAN,

        MAX_NUM,
    }

    public LANGUAGE language;

    public List<string> data = new List<string>();

    /// <summary>
    /// Suffixes in LANGUAGE order, so the enum cast picks the matching one; MAX_NUM has no entry.
    /// </summary>
    public static readonly string[] language_suffix =
    {
        "ja",
        "en",
        "kr",
        "ch",
        "tw"
    };

    public static string GetCurrentSuffix(LANGUAGE lang = LANGUAGE.JAPAN)
    {
        return language_suffix[(int)lang];
    }

    public string GetString(int id)
    {
        // Ids past the end log an error and return empty.
        if (id >= data.Count)
        {
            Debug.LogError("Invalid Message Key:" + id);
            return string.Empty;
        }
        return data[id];
    }
}
