using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The flower beds' draws and lists on top of FlowerBedSettings: the seeds a player can hold, the
/// seed an order gives, the flower a seed grows into, the flowers the florist's goods take, and the
/// butterflies seen in the present term.
/// </summary>
public class FlowerBedSettingsUtil
{
	private const string BUTTERFLY_COUNT = "ButterflyCount";
	private const string BUTTERFLY_TERM = "ButterflyTerm";

	/// <summary>
	/// The flower table (FlowerBedSettings.FLOWER_POP_RATE) of each seed, by season (spring, summer,
	/// autumn) and grade (normal, good, best): the florist's seeds and the normal seeds the explorer
	/// finds (each the key of its own table).
	/// </summary>
	private static readonly Dictionary<ItemList, ItemList> SEED_POP_TABLE = new Dictionary<ItemList, ItemList>()
	{
		{ ItemList.FLORISTSEEDSPRINGNORMAL,	ItemList.NORMALFLOWERSEEDA },
		{ ItemList.FLORISTSEEDSPRINGGOOD,	ItemList.NORMALFLOWERSEEDB },
		{ ItemList.FLORISTSEEDSPRINGBEST,	ItemList.NORMALFLOWERSEEDC },
		{ ItemList.FLORISTSEEDSUMMERNORMAL,	ItemList.NORMALFLOWERSEEDD },
		{ ItemList.FLORISTSEEDSUMMERGOOD,	ItemList.NORMALFLOWERSEEDE },
		{ ItemList.FLORISTSEEDSUMMERBEST,	ItemList.NORMALFLOWERSEEDF },
		{ ItemList.FLORISTSEEDAUTUMNNORMAL,	ItemList.NORMALFLOWERSEEDG },
		{ ItemList.FLORISTSEEDAUTUMNGOOD,	ItemList.NORMALFLOWERSEEDH },
		{ ItemList.FLORISTSEEDAUTUMNBEST,	ItemList.NORMALFLOWERSEEDI },
		{ ItemList.NORMALFLOWERSEEDA,		ItemList.NORMALFLOWERSEEDA },
		{ ItemList.NORMALFLOWERSEEDB,		ItemList.NORMALFLOWERSEEDB },
		{ ItemList.NORMALFLOWERSEEDC,		ItemList.NORMALFLOWERSEEDC },
		{ ItemList.NORMALFLOWERSEEDD,		ItemList.NORMALFLOWERSEEDD },
		{ ItemList.NORMALFLOWERSEEDE,		ItemList.NORMALFLOWERSEEDE },
		{ ItemList.NORMALFLOWERSEEDF,		ItemList.NORMALFLOWERSEEDF },
		{ ItemList.NORMALFLOWERSEEDG,		ItemList.NORMALFLOWERSEEDG },
		{ ItemList.NORMALFLOWERSEEDH,		ItemList.NORMALFLOWERSEEDH },
		{ ItemList.NORMALFLOWERSEEDI,		ItemList.NORMALFLOWERSEEDI },
	};

	static FlowerBedSettingsUtil m_Instance = null;

	private List<ItemList> m_FlowerSeedList = null;
	private Dictionary<int, Pair<ItemList, int>> m_CacheOrderSeedLot = null;
	private Dictionary<ItemList, Dictionary<ItemList, int>> m_LotFloristGoods = new Dictionary<ItemList, Dictionary<ItemList, int>>();

	private FlowerBedSettingsUtil()
	{
	}

	public static FlowerBedSettingsUtil I
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new FlowerBedSettingsUtil();
			}
			return m_Instance;
		}
	}

	/// <summary>
	/// The seeds (the seed of each flower, in the order of the flowers).
	/// </summary>
	public List<ItemList> FlowerSeedList
	{
		get
		{
			if (m_FlowerSeedList == null)
			{
				m_FlowerSeedList = new List<ItemList>();
				foreach (FlowerBedSettingsBase.FlowerMaterial material in FlowerBedSettings.FLOWER_MATERIAL.Values)
				{
					if (!m_FlowerSeedList.Contains(material.Seed))
					{
						m_FlowerSeedList.Add(material.Seed);
					}
				}
			}
			return m_FlowerSeedList;
		}
	}

	/// <summary>
	/// The seed (and how many) an order gives, drawn by the weights of ORDER_SEED_TYPE_RATE.
	/// </summary>
	public Pair<ItemList, int> LotOrderSeed()
	{
		if (m_CacheOrderSeedLot == null)
		{
			m_CacheOrderSeedLot = new Dictionary<int, Pair<ItemList, int>>();
			int index = 0;
			foreach (DropPerItem item in FlowerBedSettings.ORDER_SEED_TYPE_RATE)
			{
				for (int i = 0; i < item.Per; i++)
				{
					m_CacheOrderSeedLot.Add(index, new Pair<ItemList, int>(item.Item, item.Qua));
					index++;
				}
			}
		}
		return m_CacheOrderSeedLot[UnityEngine.Random.Range(0, m_CacheOrderSeedLot.Count)];
	}

	/// <summary>
	/// The flower a seed grows into, drawn by the weights of its FLOWER_POP_RATE table; NONE for an
	/// item that is no seed.
	/// </summary>
	public ItemList LotFlower(ItemList seed)
	{
		ItemList table;
		Dictionary<ItemList, int> rates;
		if (!SEED_POP_TABLE.TryGetValue(seed, out table) || !FlowerBedSettings.FLOWER_POP_RATE.TryGetValue(table, out rates))
		{
			return ItemList.NONE;
		}
		int total = 0;
		foreach (int rate in rates.Values)
		{
			total += rate;
		}
		int lot = UnityEngine.Random.Range(0, total);
		foreach (KeyValuePair<ItemList, int> rate in rates)
		{
			if (lot < rate.Value)
			{
				return rate.Key;
			}
			lot -= rate.Value;
		}
		return ItemList.NONE;
	}

	/// <summary>
	/// The flowers the florist's goods take: for each variety it needs, the colours the player holds
	/// most of come first; what they lack falls on one colour of the variety drawn at random.
	/// </summary>
	public Dictionary<ItemList, int> LotFloristGoods(ItemList goods)
	{
		Dictionary<ItemList, int> result = new Dictionary<ItemList, int>();
		List<FlowerBedSettingsBase.GoodsMaterial> materials;
		if (!FlowerBedSettings.FLORIST_GOODS_MATERIAL.TryGetValue(goods, out materials))
		{
			return result;
		}
		foreach (FlowerBedSettingsBase.GoodsMaterial material in materials)
		{
			if (material.Variety == FlowerBedSettingsBase.VARIETY.NONE)
			{
				continue;
			}
			List<ItemList> flowers = new List<ItemList>();
			foreach (KeyValuePair<ItemList, FlowerBedSettingsBase.FlowerMaterial> flower in FlowerBedSettings.FLOWER_MATERIAL)
			{
				if (flower.Value.Variety == material.Variety)
				{
					flowers.Add(flower.Key);
				}
			}
			flowers.Sort((x, y) => PlayerController.GetItemCount(y) - PlayerController.GetItemCount(x));

			int rest = material.Count;
			foreach (ItemList flower in flowers)
			{
				int take = Mathf.Min(rest, PlayerController.GetItemCount(flower));
				if (take > 0)
				{
					AddCount(result, flower, take);
					rest -= take;
				}
			}
			if (rest > 0 && flowers.Count > 0)
			{
				AddCount(result, flowers[UnityEngine.Random.Range(0, flowers.Count)], rest);
			}
		}
		return result;
	}

	private static void AddCount(Dictionary<ItemList, int> counts, ItemList item, int count)
	{
		int held;
		counts.TryGetValue(item, out held);
		counts[item] = held + count;
	}

	/// <summary>
	/// Keeps the flowers drawn for the goods, so that making them takes the flowers shown.
	/// </summary>
	public void SaveLotFloristGoods(ItemList goods, Dictionary<ItemList, int> flowers)
	{
		m_LotFloristGoods[goods] = flowers;
	}

	/// <summary>
	/// The flowers kept for the goods, or a new draw when none are kept.
	/// </summary>
	public Dictionary<ItemList, int> LoadLotFloristGoods(ItemList goods)
	{
		Dictionary<ItemList, int> flowers;
		if (!m_LotFloristGoods.TryGetValue(goods, out flowers))
		{
			flowers = LotFloristGoods(goods);
			m_LotFloristGoods[goods] = flowers;
		}
		return flowers;
	}

	/// <summary>
	/// How many butterflies came in the present term (BUTTERFLY_TERM_OF_MIN minutes of the server's
	/// day); the count starts over with each term.
	/// </summary>
	public int GetButterflyDayCount()
	{
		DateTime now = ServerStatusController.GetCurrentServerTime();
		string term = now.ToString("yyyyMMdd") + ((now.Hour * 60 + now.Minute) / FlowerBedSettings.BUTTERFLY_TERM_OF_MIN).ToString();
		if (term != PlayerPrefs.GetString(BUTTERFLY_TERM, string.Empty))
		{
			PlayerPrefs.SetString(BUTTERFLY_TERM, term);
			PlayerPrefs.SetInt(BUTTERFLY_COUNT, 0);
		}
		return PlayerPrefs.GetInt(BUTTERFLY_COUNT, 0);
	}

	/// <summary>One more butterfly came in the present term.</summary>
	public void CountButterfly()
	{
		PlayerPrefs.SetInt(BUTTERFLY_COUNT, GetButterflyDayCount() + 1);
	}

	/// <summary>
	/// The draws are made again from the settings now in force.
	/// </summary>
	public void ClearCache()
	{
		m_CacheOrderSeedLot = null;
	}
}
