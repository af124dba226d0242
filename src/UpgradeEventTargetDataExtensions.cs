using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public static class UpgradeEventTargetDataExtensions
{

	/// <summary>
	/// ターゲットデータリストから id が 指定したIDと同じデータを返します。
	/// </summary>
	/// <returns>The target data.</returns>
	/// <param name="data">Data.</param>
	/// <param name="targetId">Target identifier.</param>
	public static UpgradeEventTargetData GetTargetData(this IEnumerable<UpgradeEventTargetData> data, int targetId)
    {
        // Matches on the resolved targetId rather than id; gives null when nothing matches.
        return data.FirstOrDefault(x => x.targetId == targetId);
    }
}
