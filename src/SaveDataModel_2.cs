using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's save (format version 2): the data shared by both islands, and one part per
/// island (the second island's is null until that island exists). Each part is stored as its own
/// JSON text (SaveDataManager) and backed up to the server as common / island1 / island2. The game
/// changes these objects in place; SaveDataManager.Save writes them out.
/// </summary>
[Serializable]
public class SaveDataModel_2
{
	public CommonSaveData m_commonData = new CommonSaveData();
	public FirstIslandData m_firstIslandData = new FirstIslandData();
	public SecondIslandData m_secondIslandData = null;

	[Serializable]
	public class UserData
	{
		public MAP_TYPE curMap = MAP_TYPE.FIRST_MAP;
		/// <summary>The player's level, experience, coins and item counts (PlayerController); a new player starts at level 1; items is null until the first save.</summary>
		public int level = 1;
		public int exp;
		public long money;
		public int[] items;
	}

	[Serializable]
	public class CommonSaveData
	{
		public int version = Property.SAVE_DATA_VERSION;
		public UserData user = new UserData();
		public SystemSaveModel systemData = new SystemSaveModel();
		public FunctionNoteSaveModel functionNote = new FunctionNoteSaveModel();
		public PuzzleDataModel puzzleData = new PuzzleDataModel();
		public FacilityCommonModel facilityCommonData = new FacilityCommonModel();
		public MoneyLog useMoneyLog = new MoneyLog();
		/// <summary>
		/// The easel placed last (SaveDataManager.UpdateEaselID).
		/// </summary>
		public ItemList easelId = ItemList.NONE;
		/// <summary>Fishing's save record (FishingController: the fishing place's repair, level, experience, rods, catches, event and order unlock).</summary>
		public FishingModel fishing = new FishingModel();
		/// <summary>The bait factory's queue and its made bait (it stands at the fishing place, not among an island's objects).</summary>
		public ObjectData baitFactory = new ObjectData();
		/// <summary>The tram's repair (its ExtendBuildingObject: start time, done), which takes the player to the second island.</summary>
		public FishingModel.BrokenInfo tram = new FishingModel.BrokenInfo();
		/// <summary>The fishery's save record (FisheryController.GetBrokenInfo / SetSaveDataToBrokenInfo: the harbour's repair).</summary>
		public FisheryModel fishery = new FisheryModel();
		/// <summary>The explorer's save record (ExplorerController.GetSaveData / SetSaveData: the cave's repair and the trip).</summary>
		public ExplorerModel explorer = new ExplorerModel();
		/// <summary>Achievement progress (AchievementController.GetSaveData / SetSaveData).</summary>
		public AchievementSaveData achievement = new AchievementSaveData();
		/// <summary>The facilities running (FacilityBuildController.CreateSaveData / Load).</summary>
		public FacilityBuildModel facilityBuild = new FacilityBuildModel();
		/// <summary>The event currencies (EventController.GetNewEventCurrencyModel / SetNewEventCurrencyModel).</summary>
		public NewEventCurrencyModel eventCurrency = new NewEventCurrencyModel();
		/// <summary>The order shop's level state (ShopLevelController.Initialize); null until the first save.</summary>
		public ShopLevelData shopLevel;
		/// <summary>The storage box (PlayerController.m_BoxItemList2): item name to count.</summary>
		public Dictionary<string, int> box = new Dictionary<string, int>();
		/// <summary>The flower book's records, one for both islands: the harvest totals (FlowerBedController.Recoard2) and the book's entries (Achieve), which FlowerBedController changes in place once SaveDataManager.StartUniteFlowerDictionarySaveData hands them over.</summary>
		public Dictionary<string, FlowerBedModel.FlowerRecordNew> flowerRecord = new Dictionary<string, FlowerBedModel.FlowerRecordNew>();
		public Dictionary<string, FlowerDictionaryModel.Info> flowerDictionary = new Dictionary<string, FlowerDictionaryModel.Info>();
	}

	/// <summary>What ShopLevelController.Initialize takes back: the highest level, whether the shop is open, the experience from orders and the items still owed by name.</summary>
	[Serializable]
	public class ShopLevelData
	{
		public int maxLevel;
		public bool opened;
		public int totalExp;
		public Dictionary<string, int> yetCount = new Dictionary<string, int>();
	}

	/// <summary>
	/// Where the placed objects stand: cell to item (the ItemList value).
	/// </summary>
	[Serializable]
	public class ObjectData
	{
		public int x;
		public int y;
		public int item;
		/// <summary>The object stands turned (PlayerController.GetTurnObjectMapId).</summary>
		public bool turn;
		/// <summary>A fruit tree's, a field's or a flower bed's growth (TreeManager / FieldManager / FlowerBedManager.m_PlantTime, GameController.GetNowTime): 0 none, -1 a tree's fruits ripe.</summary>
		public long plantTime;
		/// <summary>A field's crop or a flower bed's seed (m_GrowItem, an ItemList value) while plantTime is set, and a bed's flower in bloom (m_Flower; NONE before).</summary>
		public int growItem;
		public int flower;
		/// <summary>A fruit tree's harvests (TreeManager.m_HarvestCount), its fruits still hanging (m_RemainingFruits, 1 each; null if none grew), its regrowth and regrow sign (m_isRegrow / m_isSign).</summary>
		public int harvestCount;
		public int[] fruits;
		public bool regrow;
		public bool sign;
		/// <summary>A processing facility's queue (its items and their speed) and its made goods not yet taken; plantTime is when the first queued one was begun (ProcessingFacilityManager.GetQueueSaveData).</summary>
		public int[] queue;
		public float[] queueRate;
		public int[] made;
		/// <summary>A pen's animals that are there, in order: each one's feeding time (AnimalManager.m_CareTime; 0 hungry).</summary>
		public long[] animals;
		/// <summary>A star rock's present (RockManager.m_RockStarItem, NONE: none kept, and m_RockStarItemCount) and whether it was broken (m_IsBroken).</summary>
		public int rockItem = (int)ItemList.NONE;
		public int rockCount;
		public bool rockBroken;
	}

	[Serializable]
	public class FieldData
	{
		public List<Vector2Int> coords = new List<Vector2Int>();
	}

	[Serializable]
	public class MapData
	{
		/// <summary>
		/// When the player last left this island (GameController.GetNowTime).
		/// </summary>
		public long leaveTime;
		public List<int> extend_area = new List<int>();
		public List<string> extend_time = new List<string>();
		/// <summary>
		/// When running works on this island finish (GameController.GetNowTime units).
		/// </summary>
		public List<long> timers = new List<long>();
	}

	/// <summary>
	/// The running works of an island (SaveDataManager.GetTimerList).
	/// </summary>
	public class TimerList
	{
		public List<long> finishTimes = new List<long>();

		public bool isNothing
		{
			get { return finishTimes.Count == 0; }
		}
	}

	[Serializable]
	public class IslandData
	{
		public List<ObjectData> objects = new List<ObjectData>();
		public FieldData field = new FieldData();
		public MapData map = new MapData();
		public DrarivanModel drarivan = new DrarivanModel();
		/// <summary>The island's cats' names, in the order the cats were made (GameController.SaveAll writes them, CreateFreeCat gives them back).</summary>
		public DrarivanNameModel drarivanName = new DrarivanNameModel();
		/// <summary>
		/// The tutorials finished on this island.
		/// </summary>
		public List<string> tutorialEnd = new List<string>();
	}

	[Serializable]
	public class FirstIslandData : IslandData
	{
		/// <summary>The visitors at the order shop (ShopLineManager.GetVisitorSaveData / LoadVisitors).</summary>
		public List<OrderShopModel.VisitorData> visitors = new List<OrderShopModel.VisitorData>();
	}

	[Serializable]
	public class SecondIslandData : IslandData
	{
		public CruiseShipInfo cruiseShipInfo = new CruiseShipInfo { cruiseShipLevel = CruiseShipInfo.KIND.LEVEL_01 };
		public CatShopInfo catShopInfo = new CatShopInfo();
		/// <summary>The customers' order counts and unlocks, and those still to be welcomed (CustomerManager.GetSaveData / GetWelcomeList / Load); null until the first save.</summary>
		public CustomerInfo customerInfo;
		public List<int> welcomeList;
		/// <summary>The customers' orders (CustomerManager.customerData): each customer comes back at the next start (SaveDataLoad).</summary>
		public List<OrderShopModel.CustomerData> orders;
	}

	public IslandData GetIslandData(MAP_TYPE map)
	{
		if (map == MAP_TYPE.FIRST_MAP)
		{
			return m_firstIslandData;
		}
		if (map == MAP_TYPE.SECOND_MAP)
		{
			return m_secondIslandData;
		}
		return null;
	}
}
