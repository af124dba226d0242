/*
 * Filters sequences of upgrade event data by whether each event reports itself active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public static class UpgradeEventDataExtentions
{
    /// <summary>
    /// 有効なイベントが含まれているかをを返します。
    ///　有効なイベントとは、開催期間であり、対象の施設が存在しているものを指します。
    /// </summary>
    /// <returns><c>true</c>イベントが開催されている。<c>false</c>イベントが開催されていない。</returns>
    /// <param name="data">Data.</param>
    public static bool IsEnableEvent(this IEnumerable<UpgradeEventData> data)
    {
        // A null list counts as having no active event.
        if (data == null) return false;

		return data.Any (x => x.IsActiveEvent());
    }

	public static IEnumerable<UpgradeEventData> GetActiveEvent(this IEnumerable<UpgradeEventData> data)
    {
		// Filtering is deferred, so IsActiveEvent is evaluated only when the result is enumerated.
		return data.Where (x => x.IsActiveEvent ());
    }
}
