/*
 * Holds settings for the PKIDS collaboration event behind a lazily created singleton: a fixed set
 * of four decoration items, the event name and enable level, and drop rates taken from
 * PKidsParameterModel when it is enabled and from defaults otherwise. LotOrderPKidsCoin draws a
 * coin reward from a weighted table that it builds once and keeps until ClearCache.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 公式コラボイベント「PLAY KIDS TV 12月号」
/// </summary>
public class PKidsSettings
{
	#region 定義

	/// <summary>
	/// 公式コラボイベント「PLAY KIDS TV 12月号」での道具リスト
	/// </summary>
	private static readonly HashSet<ItemList> PKidsDecoparts = new HashSet<ItemList>
	{
		ItemList.PKIDSSTAGE,
		ItemList.PKIDSSWING,
		ItemList.PKIDSFOUNTAIN,
		ItemList.PKIDSMUKKUCAR,
	};
	static PKidsSettings m_Instance = null;

	/// <summary>
	/// イベント名
	/// </summary>
	public static string EVENT_NAME = "PKIDS";

	/// <summary>
	/// イベントが有効になるレベル
	/// </summary>
	public static int ENABLE_LEVEL = 10;

	#endregion

	private PKidsSettings()
	{
	}

	#region プロパティ

	/// <summary>
	/// PKidsSettingsのインスタンスを取得する
	/// </summary>
	public static PKidsSettings I {
		get {
			return GetInstance();
		}
	}

	/// <summary>
	/// シングルトンパターンでのインスタンスの取得
	/// </summary>
	static PKidsSettings GetInstance()
	{
		// Created on the first call and reused afterwards.
		if (m_Instance == null) {
			m_Instance = new PKidsSettings();
		}
		return m_Instance;
	}

	/// <summary>
	/// 公式コラボイベント「PLAY KIDS TV 12月号」での道具か
	/// </summary>
	public bool IsPKidsDecoparts(ItemList item)
	{
		foreach (var decoparts in PKidsDecoparts) {
			if (decoparts == item) {
				return true;
			}
		}
		return false;
	}



	/// <summary>
	/// 注文アイテムのドロップ率[PlayKidsPerDayプラグイン]
	/// </summary>
	public static float ORDER_PKIDSCOIN_RATE {
		get {
			if (PKidsParameterModel.IsEnable) {
				return PKidsParameterModel.ORDER_PKIDSCOIN_RATE;
			}
			return 1f;
		}
	}

	/// <summary>
	/// 注文アイテムのドロップ率[PlayKidsPerDayプラグイン]
	/// </summary>
	public static List<DropPerItem> ORDER_PKIDSCOIN_TYPE_RATE {
		get {
			if (PKidsParameterModel.IsEnable) {
				return PKidsParameterModel.ORDER_PKIDSCOIN_TYPE_RATE;
			}
			return PKidsParameterBase.ORDER_PKIDSCOIN_TYPE_RATE;
		}
	}
	Dictionary<int, Pair<ItemList, int>> m_CacheOrderPKidsCoinLot = null;
	#endregion

	/// <summary>
	/// 注文アイテム：コインのドロップ率抽選
	/// </summary>
	public Pair<ItemList, int> LotOrderPKidsCoin()
	{
		// Each DropPerItem gets Per consecutive keys, so weights of 3 and 1 make keys 0-2 the
		// first item and key 3 the second, giving a 3:1 draw. The table keeps the rates read when
		// it was built until ClearCache drops it.
		if (m_CacheOrderPKidsCoinLot == null) {
			m_CacheOrderPKidsCoinLot = new Dictionary<int, Pair<ItemList, int>>();
			int iter = 0;
			foreach (var rate in ORDER_PKIDSCOIN_TYPE_RATE) {
				for (int i = 0; i < rate.Per; ++i) {
					m_CacheOrderPKidsCoinLot.Add(iter, new Pair<ItemList, int>(rate.Item, rate.Qua));
					iter++;
				}
			}
		}
		// The int overload of Random.Range excludes its maximum, so keys 0 to Count-1 can be
		// drawn; with an empty table the lookup throws.
		return m_CacheOrderPKidsCoinLot[Random.Range(0, m_CacheOrderPKidsCoinLot.Count)];
	}

	/// <summary>
	/// キャッシュクリア[プラグイン配信直後可]
	/// </summary>
	public void ClearCache()
	{
		m_CacheOrderPKidsCoinLot = null;
	}

}
