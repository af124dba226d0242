using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public static class UpgradeEventItemDataExtensions
{
    /// <summary>
    /// アップグレードに使われるアイテムのデータから指定したIDのデータを返します
    /// </summary>
    /// <returns>The item data.</returns>
    /// <param name="data">Data.</param>
    /// <param name="itemId">Item identifier.</param>
    public static UpgradeEventItemData GetItemData(this IEnumerable<UpgradeEventItemData> data, int itemId)
    {
        // Compares the resolved itemId, not itemObjectId; gives null when nothing matches.
        return data.FirstOrDefault(x => x.itemId == itemId);
    }
}
