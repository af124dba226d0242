/*
 * Keeps each item's evolution level in a static, replaceable save model, stored as an int under
 * the item's numeric value written as a string.
 */
using ex2D;
using UnityEngine;

public static class EvolutionItemController
{
    public enum Level
    {
        NONE,
        LEVEL1,
        LEVEL2,
    }

    /// <summary>
    /// Shared by all callers, and SetSaveData swaps in the model that later reads and writes use.
    /// </summary>
    private static EvolutionItemModel m_SaveData = new EvolutionItemModel();

    public static EvolutionItemModel GetSaveData()
    {
        return m_SaveData;
    }

    public static void SetSaveData(EvolutionItemModel data)
    {
        m_SaveData = data;
    }

    // "進化？" はい or 手放す ex2D.Item のレベルを引数のレベルに変更
    public static void SetItemLevel(ItemList item, Level level)
    {
        // For example, an item whose value is 5 uses the key "5".
        string key = ((int) item).ToString();
        if (m_SaveData.target.ContainsKey(key))
        {
            m_SaveData.target[key] = (int) level;
        }
        else
        {
            m_SaveData.target.Add(key,(int) level);
        }
    }

    // "進化？" でのアイテムレベル取得
    public static Level GetItemLevel(ItemList item)
    {
        string key = ((int) item).ToString();
        if(m_SaveData.target.ContainsKey(key))
        {
            return (Level)m_SaveData.target[key];
        }
        // Items with no stored entry report NONE.
        return Level.NONE;
    }
}
