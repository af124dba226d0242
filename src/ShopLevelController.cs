/*
 * Tracks shop level from accumulated experience on two tracks: a real one (totalExperience,
 * shopLevel, maxShopLevel) and a dummy one (dummyTotalExperience, dummyShopLevel,
 * dummyMaxShopLevel), which the rank title, remaining-experience and max-level getters read. All
 * static calls go through sInstance, which Awake sets, so Awake has to run before any of them.
 * Initialize restores saved values, rebuilds the per-item counters in yetCountItems, and then
 * _Reset derives the real level and copies the real track into the dummy one. After that,
 * AddShopExperience moves the real track and AddDummyShopExperience the dummy one; AddShopLevel
 * calls both.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ショップレベル抑制
/// </summary>
public class ShopLevelController : MonoBehaviour
{
	public const int MAX_LEVEL_EXPERIENCE = -1;
	
	/// <summary>
	/// パラメータ
	/// </summary>
	[SerializeField]
	private ShopLevelParam param;
	// レベル
	private int shopLevel;
	private int dummyShopLevel;
	private int dummyMaxShopLevel;
	private int dummyTotalExperience;
	private int maxShopLevel;
	private int totalExperience;
	// ショップが開いているか
	private bool opened;

	/// <summary>
	/// +補てんでカウントするアイテムリスト
	/// </summary>
	private Dictionary<ItemList, int> yetCountItems
		= new Dictionary<ItemList, int>();

	/// <summary>
	/// Uses the dummy level plus one; for example, dummy level 2 gives "RANKTITLE3", and a shop
	/// that is not open (level -1) gives "RANKTITLE0".
	/// </summary>
	public static string GetRankTitleKeyString()
	{
		int level = GetDummyShopLevel();
		return "RANKTITLE" + (level + 1).ToString();
	}

	public static int GetLimitLevel()
	{
		return sInstance.param.GetLimitLevel();
	}

	/// <summary>
	/// +補てんでカウントするアイテムリストにアイテムを追加
	/// </summary>
	/// <param name="key"></param>
	/// <param name="n"></param>
	public static void AddYetCountItem(ItemList key, int n = 1)
	{
		var yets = sInstance.yetCountItems;

		int count;
		if (false == yets.TryGetValue(key, out count))
		{
			yets.Add(key, n);
		}
		else
		{
			yets[key] = count + n;
		}
	}

	public static Dictionary<ItemList, int> GetYetCountItems()
	{
		return sInstance.yetCountItems;
	}

	/// <summary>
	/// +補てんでカウントするアイテムリストに存在していたらデクリメント
	/// </summary>
	/// <param name="key"></param>
	public static bool DecrimentIfYetCount(ItemList key)
	{
		var yets = sInstance.yetCountItems;

		int count;
		if (false == yets.TryGetValue(key, out count))
		{
			return false;
		}
		else
		{
			if (--count <= 0)
			{
				yets.Remove(key);
			}
			else
			{
				yets[key] = count;
			}
			return true;
		}
	}



	/// <summary>
	/// 共振っぽい経験値加算（ダミーに加算）
	/// ※特殊条件でのみ使用
	/// </summary>
	/// <param name="point"></param>
	public static void AddDummyShopExperience(int point)
	{
		Debug.Log("adddummy:" + point);
		sInstance._AddDummyShopExperience(point);
	}

	/// <summary>
	/// 共振っぽい経験値加算
	/// </summary>
	/// <param name="point"></param>
	public static void AddShopExperience(int point)
	{
		sInstance._SetExperience(sInstance.totalExperience + point);
	}

	private static void _OnDummyLevelUp(int level)
	{
		TutorialController.OnLevelUp();
	}

	/// <summary>
	/// ショップレベルを取得。
	/// 開いていない場合は-1
	/// </summary>
	/// <returns></returns>
	public static int GetShopLevel()
	{
		return sInstance.opened ? sInstance.shopLevel : -1;
	}

	/// <summary>
	/// ダミーのショップレベルを取得。
	/// 開いていない場合は-1
	/// </summary>
	/// <returns></returns>
	public static int GetDummyShopLevel()
	{
		return sInstance.opened ? sInstance.dummyShopLevel : -1;
	}

	/// <summary>
	/// 次のレベルまでの残り経験値を取得するのだ
	/// </summary>
	/// <returns></returns>
	public static int GetRemainExperienceToNextLevel()
	{
		if (sInstance.dummyShopLevel == sInstance.param.GetLimitLevel())
		{
			return -1;
		}

		return sInstance._GetRemainExperience(
			sInstance.dummyShopLevel, sInstance.dummyTotalExperience);
	}

	public static int GetDummyTotalExperience()
	{
		return sInstance.dummyTotalExperience;
	}

	public static int GetMaxShopLevel()
	{
		return sInstance.dummyMaxShopLevel;
	}

	/// <summary>
	/// 次の現在よりレベルが大きなアイテムを作るのに
	/// 必要な値を取得
	/// </summary>
	/// <returns></returns>
	public static int GetTotalExpByOrder()
	{
		return sInstance.totalExperience;
	}

	/// <summary>
	/// ショップを開いているか
	/// </summary>
	/// <returns></returns>
	public static bool IsOpened()
	{
		return sInstance.opened;
	}

	/// <summary>
	/// 情報を反映
	/// (DictionaryのキーがItemListではなくintだと復号で旨くいかないので2つ用意)
	/// </summary>
	/// <param name="maxLevel"></param>
	/// <param name="opened"></param>
	/// <param name="totalExp"></param>
	/// <param name="yetCount"></param>
	/// <param name="yetCount2"></param>
	public static void Initialize(
		int maxLevel,
		bool opened,
		int totalExp,
		Dictionary<int, int> yetCount,
		Dictionary<string, int> yetCount2)
	{
		sInstance.maxShopLevel = maxLevel;
		sInstance.totalExperience = totalExp;
		sInstance.opened = opened ||
			(PlayerController.GetLevel() >= 3);

		sInstance.yetCountItems = new Dictionary<ItemList, int>();
		if (yetCount != null &&
			yetCount.Count > 0)
		{
			foreach (var pair in yetCount)
			{
				sInstance.yetCountItems.Add((ItemList)pair.Key, pair.Value);
			}
		}
		else if (yetCount2 != null &&
			yetCount2.Count > 0)
		{
			foreach (var pair in yetCount2)
			{
				try
				{
					ItemList key =
						(ItemList)System.Enum.Parse(typeof(ItemList), pair.Key);
					sInstance.yetCountItems.Add(key, pair.Value);
				}
				catch (System.Exception)
				{

				}
			}
		}

		// This must come last, because _Reset derives both levels from the totalExperience and
		// maxShopLevel set above.
		sInstance._Reset();
	}

	/// <summary>
	/// 状態初期化
	/// </summary>
	public static void Initialize()
	{
		Initialize(
			0,
			false,
			0,
			new Dictionary<int, int>(),
			new Dictionary<string, int>());

		if(PlayerController.sInstance.IsFirstMap())
		{
			OrderShopPositionManager.sInstance.SetShop(true);
		}
	}

	/// <summary>
	/// ショップ解禁
	/// </summary>
	/// <returns></returns>
	public static void Open()
	{
		sInstance.opened = true;
	}


	/// <summary>
	/// 経験値取得
	/// </summary>
	/// <returns></returns>
	public static int GetExperience()
	{
		return sInstance._GetExperience();
	}

	/// <summary>
	/// 次のレベルに必要な経験値
	/// </summary>
	/// <returns></returns>
	public static int GetNextLevelExperience()
	{
		return sInstance.param.GetNeedLevelUpExperience(sInstance.shopLevel);
	}

	/// <summary>
	/// 現在のレベルから次のレベルに必要な経験値のパーセント
	/// </summary>
	/// <returns></returns>
	public static float GetExperiencePersent()
	{
		// Progress within the current real level, clamped to 0..1.
		return Mathf.Clamp01(
			(float)GetExperience() /
			(float)GetNextLevelExperience());
	}

	/// <summary>
	/// 現在のレベルで獲得済みの経験値の取得
	/// </summary>
	/// <returns></returns>
	private int _GetExperience()
	{
		int exp = totalExperience;

		for (int i = 0; i < shopLevel; ++i)
		{
			exp -= param.GetNeedLevelUpExperience(i);
		}

		return exp;
	}

	/// <summary>
	/// 経験値加算（ダミーに加算）
	/// </summary>
	/// <param name="point"></param>
	private void _AddDummyShopExperience(int point)
	{
		dummyTotalExperience += point;
		int nextLevel = _GetLevelByTotalExperience(dummyTotalExperience);
		if (dummyShopLevel == nextLevel)
		{
			return;
		}

		int prevMaxLevel = dummyMaxShopLevel;
		dummyMaxShopLevel = Mathf.Max(dummyMaxShopLevel, nextLevel);
		dummyShopLevel = nextLevel;
		if (nextLevel > prevMaxLevel)
		{
			_OnDummyLevelUp(nextLevel);
		}
	}

	/// <summary>
	/// 経験値から現在のレベルを取得
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	private int _GetLevelByTotalExperience(int e)
	{
		int i = 0;
		for (; i < param.GetLimitLevel(); ++i)
		{
			int need = param.GetNeedLevelUpExperience(i);
			if (e < need)
			{
				break;
			}
			e -= need;
		}
		return i;
	}

	/// <summary>
	/// Subtracts the needs of levels 0 through level and negates the result; with needs [10,20],
	/// level 1 and a total of 25, this gives -(25-30) = 5.
	/// </summary>
	private int _GetRemainExperience(int level, int total)
	{
		if (level == param.GetLimitLevel())
		{
			return -1;
		}

		for (int i = 0; i <= level; ++i)
		{
			int need = param.GetNeedLevelUpExperience(i);
			total -= need;
		}

		return -total;
	}


	/// <summary>
	/// 引数分で経験値を加算
	/// </summary>
	/// <param name="e"></param>
	private void _SetExperience(int e)
	{
		int diff = e - totalExperience;
		totalExperience = e;

		if (shopLevel >= 0)
		{
			shopLevel = _GetLevelByTotalExperience(totalExperience);
			maxShopLevel = Mathf.Max(maxShopLevel, shopLevel);
		}

		if (diff < 0)
		{
			// 被りが残っている場合は取得済みの経験値を减らす
			dummyTotalExperience += diff;
		}
	}

	/// <summary>
	/// 内部状態リセット
	/// </summary>
	private void _Reset()
	{
		// Passing the current total makes diff zero, so this only recomputes shopLevel and
		// maxShopLevel before the dummy track copies them.
		_SetExperience(totalExperience);
		dummyTotalExperience = totalExperience;
		dummyMaxShopLevel = maxShopLevel;
		dummyShopLevel = shopLevel;
	}

	//デバッグ用
	public static void DebugAddShopLevel()
	{
		AddShopLevel();
	}

	/// <summary>
	/// Adds the dummy track's remaining experience to both tracks so they advance together, then
	/// writes the real shop level to the EXTEND_SHOP_HOUSE achievement.
	/// </summary>
	public static void AddShopLevel()
	{
		int next = GetRemainExperienceToNextLevel();
		AddShopExperience(next);
		AddDummyShopExperience(next);

		AchievementController.sInstance.Overwrite("EXTEND_SHOP_HOUSE", GetShopLevel());
	}

	/// <summary>
	/// Set in Awake, and the most recent Awake replaces it.
	/// </summary>
	private static ShopLevelController sInstance;

	private void Awake()
	{
		sInstance = this;
	}
}
