/*
 * Loads four accessory shelf lists (coordinate, recommend, head and body) from JSON text kept by
 * PrefsAccessor and hands them out as cached model lists. For each list, a private getter
 * substitutes a default JSON string when the stored one is null or empty. The matching public
 * Get*Space method re-parses only when that text differs from the text it last parsed, then stores
 * the new text and a freshly built list in shared static fields. The text is split on whitespace,
 * and each non-empty piece is deserialized as one shelf model. IsJsonSameAsBefore returns true
 * only after all four Get*Space methods have parsed the text that is currently stored.
 */
using System.Collections.Generic;
using UnityEngine;
using Drarivan;

public class AccessoryNetworkHelper
{
    public static bool m_HasUpdateBuyableAccessoryList = true;

    /// <summary>
    /// Fallbacks used when the stored string is null or empty. Each ends in a newline, which Split
    /// turns into a trailing empty piece that the parse loop skips, so a default yields exactly one
    /// model.
    /// </summary>
    private static string m_DefaultCoordinateJson = "{\"items\":[]}\n";
    private static string m_DefaultRecommendJson = "{\"items\":[]}\n";
    private static string m_DefaultHeadJson = "{\"items\":[]}\n";
    /// <summary>
    /// Unlike the other three defaults, the body default lists one entry in items.
    /// </summary>
    private static string m_DefaultBodyJson = "{\"items\":[1486]}\n";

    /// <summary>
    /// Text that each Get*Space last parsed. These stay empty until the first call, and because the
    /// getters never return an empty string, that first call always parses.
    /// </summary>
    private static string m_BeforeReadCoordinateJson = string.Empty;
    private static string m_BeforeReadRecommendJson = string.Empty;
    private static string m_BeforeReadHeadJson = string.Empty;
    private static string m_BeforeReadBodyJson = string.Empty;

    public static bool m_IsShowAccessoryNews = false;

    /// <summary>
    /// Each Get*Space returns this same list instance until the stored text changes. It then builds
    /// a new list instead of clearing the old one, so lists that callers already hold keep their
    /// earlier contents.
    /// </summary>
    private static List<AccessoryCoordinateShelfModel> m_CachedCoordinateSpace = new List<AccessoryCoordinateShelfModel>();
    private static List<AccessoryRecommendShelfModel> m_CachedRecommendSpace = new List<AccessoryRecommendShelfModel>();
    private static List<AccessoryHeadShelfModel> m_CachedHeadSpace = new List<AccessoryHeadShelfModel>();
    private static List<AccessoryBodyShelfModel> m_CachedBodySpace = new List<AccessoryBodyShelfModel>();

    /// <summary>
    /// Re-reads all four stored strings on each call. Any category not yet loaded through its
    /// Get*Space counts as changed, so the result stays false until all four have been read.
    /// </summary>
    public static bool IsJsonSameAsBefore()
    {
        if (m_BeforeReadCoordinateJson == string.Empty || GetCoordinateJson() != m_BeforeReadCoordinateJson)
        {
            return false;
        }

        if (m_BeforeReadRecommendJson == string.Empty || GetRecommendJson() != m_BeforeReadRecommendJson)
        {
            return false;
        }

        if (m_BeforeReadHeadJson == string.Empty || GetHeadJson() != m_BeforeReadHeadJson)
        {
            return false;
        }

        if (m_BeforeReadBodyJson == string.Empty || GetBodyJson() != m_BeforeReadBodyJson)
        {
            return false;
        }

        return true;
    }

    private static string GetCoordinateJson()
    {
        string json = PrefsAccessor.GetAccessoryCoordinateSpaceList();
        if (string.IsNullOrEmpty(json))
        {
            return m_DefaultCoordinateJson;
        }
        return json;
    }

    public static List<AccessoryCoordinateShelfModel> GetCoordinateSpace()
    {
        var sceneDataJson = GetCoordinateJson();
        // Trace with nothing stored: the getter returns "{\"items\":[]}\n", which differs from the
        // empty initial field, so it is parsed. A second call with the same stored text goes
        // straight to the cached list.
        if (m_BeforeReadCoordinateJson != sceneDataJson)
        {
            m_BeforeReadCoordinateJson = sceneDataJson;
            // String.Split with no arguments splits on every whitespace character, so
            // "{\"items\":[]}\n" becomes the JSON object plus one empty string. Each stored record
            // therefore has to be a whitespace-free JSON object.
            List<string> splitedJsonList = new List<string>(sceneDataJson.Split());
            m_CachedCoordinateSpace = new List<AccessoryCoordinateShelfModel>();
            if (splitedJsonList != null && 0 < splitedJsonList.Count)
            {
                for (int i = 0; i < splitedJsonList.Count; ++i)
                {
                    string parseJson = splitedJsonList[i];
                    // Empty pieces, such as the one after a trailing newline or between two
                    // adjacent whitespace characters, are skipped rather than deserialized.
                    if (parseJson != null && parseJson != string.Empty)
                    {
                        m_CachedCoordinateSpace.Add(JSONSerializer.Deserialize<AccessoryCoordinateShelfModel>(parseJson));
                    }
                }
            }
        }
        return m_CachedCoordinateSpace;
    }

    private static string GetRecommendJson()
    {
        string json = PrefsAccessor.GetAccessoryRecommendSpaceList();
        if (string.IsNullOrEmpty(json))
        {
            return m_DefaultRecommendJson;
        }
        return json;
    }

    public static List<AccessoryRecommendShelfModel> GetRecommendSpace()
    {
        var sceneDataJson = GetRecommendJson();
        // Same change check and whitespace split as the coordinate list, applied to the recommend
        // text.
        if (m_BeforeReadRecommendJson != sceneDataJson)
        {
            m_BeforeReadRecommendJson = sceneDataJson;
            List<string> splitedJsonList = new List<string>(sceneDataJson.Split());
            m_CachedRecommendSpace = new List<AccessoryRecommendShelfModel>();
            if (splitedJsonList != null && 0 < splitedJsonList.Count)
            {
                for (int i = 0; i < splitedJsonList.Count; ++i)
                {
                    string parseJson = splitedJsonList[i];
                    if (parseJson != null && parseJson != string.Empty)
                    {
                        m_CachedRecommendSpace.Add(JSONSerializer.Deserialize<AccessoryRecommendShelfModel>(parseJson));
                    }
                }
            }
        }
        return m_CachedRecommendSpace;
    }

    private static string GetHeadJson()
    {
        string json = PrefsAccessor.GetAccessoryHeadSpaceList();
        if (string.IsNullOrEmpty(json))
        {
            return m_DefaultHeadJson;
        }
        return json;
    }

    public static List<AccessoryHeadShelfModel> GetHeadSpace()
    {
        var sceneDataJson = GetHeadJson();
        // Same change check and whitespace split as the coordinate list, applied to the head text.
        if (m_BeforeReadHeadJson != sceneDataJson)
        {
            m_BeforeReadHeadJson = sceneDataJson;
            List<string> splitedJsonList = new List<string>(sceneDataJson.Split());
            m_CachedHeadSpace = new List<AccessoryHeadShelfModel>();
            if (splitedJsonList != null && 0 < splitedJsonList.Count)
            {
                for (int i = 0; i < splitedJsonList.Count; ++i)
                {
                    string parseJson = splitedJsonList[i];
                    if (parseJson != null && parseJson != string.Empty)
                    {
                        m_CachedHeadSpace.Add(JSONSerializer.Deserialize<AccessoryHeadShelfModel>(parseJson));
                    }
                }
            }
        }
        return m_CachedHeadSpace;
    }

    private static string GetBodyJson()
    {
        string json = PrefsAccessor.GetAccessoryBodySpaceList();
        if (string.IsNullOrEmpty(json))
        {
            return m_DefaultBodyJson;
        }
        return json;
    }

    public static List<AccessoryBodyShelfModel> GetBodySpace()
    {
        var sceneDataJson = GetBodyJson();
        // Same change check and whitespace split as the coordinate list, applied to the body text,
        // whose default yields one model carrying the single listed item.
        if (m_BeforeReadBodyJson != sceneDataJson)
        {
            m_BeforeReadBodyJson = sceneDataJson;
            List<string> splitedJsonList = new List<string>(sceneDataJson.Split());
            m_CachedBodySpace = new List<AccessoryBodyShelfModel>();
            if (splitedJsonList != null && 0 < splitedJsonList.Count)
            {
                for (int i = 0; i < splitedJsonList.Count; ++i)
                {
                    string parseJson = splitedJsonList[i];
                    if (parseJson != null && parseJson != string.Empty)
                    {
                        m_CachedBodySpace.Add(JSONSerializer.Deserialize<AccessoryBodyShelfModel>(parseJson));
                    }
                }
            }
        }
        return m_CachedBodySpace;
    }
}
