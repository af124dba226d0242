using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The rest of GameController: its fields (the master tables, the scene's parent objects ("boxes")
/// that hold each kind of placed object, cameras and prefabs), the island's clock and item look-ups
/// that the whole game calls, and the helpers of the start path (GameController.cs Start,
/// GameController.Map.cs MapSet): the grid comes from MapController, objects not yet built wait in
/// m_lateAction, and SaveAll writes the island back into the save.
/// Time is the server's clock (ServerStatusController), in DateTime ticks; differences are in
/// seconds. Item look-ups hand on to ItemListParam.
/// </summary>
public partial class GameController : MonoBehaviour
{
	public static GameController sInstance = null;

	//===================================================================
	// MASTER TABLES (set on the scene's object; else loaded from Resources/<Type>.param)
	//===================================================================
	public ItemListParam m_ItemList;
	public OrderList m_OrderList;
	public OrderListIsland2 OrderListIsland2;
	public LevelController m_LevelController;
	public FacilityDecoCsv FacilityDecoParam;
	public FlowerParam m_FlowerParam;
	public PuzzleParam m_PuzzleParam;
	public CharaAnimeOptionParam m_CharaAnimeOptionParam;
	public CharaAnimeOptionParam m_CharaAnimeOptionParamOld;
	public SpecialPresentRateParam m_SpecialPresentRateList;
	public CustomerCatSetting CustomerCatSetting;

	/// <summary>Item of each object id (ObjectId of ItemListParam).</summary>
	[NonSerialized]
	public Dictionary<int, ItemList> objectsItemList = new Dictionary<int, ItemList>();
	public List<exAtlas> itemAtlasList = new List<exAtlas>();
	public List<Material> itemSimpleColorMaterialList = new List<Material>();
	/// <summary>The ball toss game's four team colours, by index: white, red, yellow, blue (BallTossGame, ShopIconHelper).</summary>
	public Color[] BALLTOSSGAMECOLOR = new Color[] { Color.white, Color.red, Color.yellow, Color.blue };

	//===================================================================
	// SCENE
	//===================================================================
	public Camera m_MainCamera;
	public TouchController m_TouchController;
	/// <summary>The island: parent of everything placed that has no box of its own.</summary>
	public GameObject m_Game;
	public GameObject m_FieldBox;
	public GameObject m_FlowerBedBox;
	public GameObject m_ChickenCoopBox;
	public GameObject m_ApiaryBox;
	public GameObject m_CowPastureBox;
	public GameObject m_PigPenBox;
	public GameObject m_ValuableTreeBox;
	public GameObject m_TreeBox;
	public GameObject m_RockBox;
	public GameObject m_StarRockBox;
	public GameObject m_TileBox;
	public GameObject m_CatShopBox;
	public GameObject m_FacilityDecoBox;
	public GameObject m_GameTextBox;
	public GameObject m_DropEventItemBox;
	public GameObject m_FlowerSeedBox;
	public GameObject FacilityBox;
	public GameObject AmuseBox;
	public GameObject EventBreedBox;
	public GameObject UpgradeEventBox;
	public GameObject MissionBoardBox;
	public GameObject FlowerDictionaryBox;
	public GameObject FacilityEnhancerBox;
	public GameObject HideSeekBox;
	public CustomDecoPartsController CDPBox;
	public DecoPartConnectManager m_ConnectDecoPart;
	public DecoPartConnectManager m_UnderConnectDecoPart;
	public DecoPartConnectManager m_ConnectTileDecoPart;
	public Transform m_easelTrans;

	public GameObject m_OpenEffectsPrefab;
	public GameObject SmokeParticlePrefab;
	public GameObject m_BalloonCat;
	public GameObject m_ShopLevelUpEffect;
	public GameObject m_ExpStarPrefab;
	public GameObject m_FieldTextPrefab;
	[NonSerialized]
	public EventBoard m_EventBoard;

	/// <summary>The player bought something with real money in this run.</summary>
	[NonSerialized]
	public bool m_isUserPurchased = false;

	//===================================================================
	// STATE
	//===================================================================
	/// <summary>Placed objects that are built (MapSet).</summary>
	public List<ObjectManager> ObjectList = new List<ObjectManager>();

	private Dictionary<string, GameObject> m_ItemPrefabs = new Dictionary<string, GameObject>();
	private static HashSet<ProcessingFacilityManager> m_CachedFacilityList = new HashSet<ProcessingFacilityManager>();

	/// <summary>The island to load (0 first, 1 second; -1: the one the save is on).</summary>
	private static int m_loadMapNo = -1;
	public static int LoadMapNo
	{
		get { return m_loadMapNo; }
		set { m_loadMapNo = value; }
	}
	/// <summary>Coming back from a friend's island.</summary>
	public static bool BackToHome = false;
	public static bool DontOpenMoveFriendIslandDialog = false;
	/// <summary>The island was left by the cruise ship (island 2's order line).</summary>
	public static bool TouchCruiseShip = false;
	/// <summary>Each island-1 order's hash (Island1OrderUtil), by order id.</summary>
	public static Dictionary<int, ulong> OrderHashList = new Dictionary<int, ulong>();
	/// <summary>The queue of island-2 customers before the shop (GameController.cs Start fills it).</summary>
	public static Island2StackInfo[] island2StackInfo = new Island2StackInfo[0];

	// 遅延生成 (objects built a few per frame after the start)
	private const int LATE_ACT_CNT = 10;
	private const int LATE_ACT_FRAME = 1;
	private List<LateAction> m_lateAction = new List<LateAction>();
	private int m_lateActionTime = LATE_ACT_FRAME;
	private List<Vector2Int> m_lateCoords = new List<Vector2Int>();
	private List<int> m_releaseCntList = new List<int>();
	private List<float> m_releaseTimeList = new List<float>();

	// 他エリアのチェック (frames between two checks of the other island)
	private const int OTHER_MAP_CHECK_TIMER = 300;
	private int m_checkTimer = 0;
	private bool m_isCheckSecondBuild = false;
	private bool m_isCheckSecondCustomer = false;
	private long m_otherMapBuildTimer = 0;
	private long m_startTime = 0;
	private long m_ResumeTime = 0;

	private bool m_SecondStartFlag = true;
	private bool m_Quit = false;
	private bool isGetMyIslandAccess = false;
	private int m_FieldSoundCount = 0;
	private bool m_ExtendCruiseShipFlag = false;
	private bool m_EventCustomerEffectFlag = false;
	private Transform m_TargetAnimal;

	// カメラ
	private bool m_CameraMoveFlag = false;
	private float m_CameraMoveDeltaTime = 0f;
	private float m_CameraMoveRate = 1f;
	private Vector3 m_FromCameraPos;
	private Vector3 m_ToCameraPos;
	private bool m_CameraSizeFlag = false;
	private float m_CameraSizeDeltaTime = 0f;
	private float m_FromCameraSize;
	private float m_ToCameraSize;

	// スターロック
	[NonSerialized]
	public int ROCKSTAR_MAX_COUNT = 1;
	[NonSerialized]
	public int ROCKSTAR_RESPAWN_TIME = 0;
	private static long s_StarRockTime = 0;

	private static Stack<ExperienceStar> s_ExpStarPool = new Stack<ExperienceStar>();
	private static Dictionary<string, ItemList> s_ItemByName = null;
	private static Dictionary<int, ItemListParam.InnerClass> s_ParamByObjectId = null;

	/// <summary>Seconds of waiting one ruby skips (getShortageRubyCount).</summary>
	private const int SHORTAGE_SECONDS_PER_RUBY = 600;

	void Awake()
	{
		sInstance = this;
		_LoadTable(ref m_ItemList);
		_LoadTable(ref m_OrderList);
		_LoadTable(ref OrderListIsland2);
		_LoadTable(ref m_LevelController);
		_LoadTable(ref FacilityDecoParam);
		_LoadTable(ref m_FlowerParam);
		_LoadTable(ref m_PuzzleParam);
		_LoadTable(ref m_CharaAnimeOptionParam);
		_LoadTable(ref m_SpecialPresentRateList);
		_LoadTable(ref CustomerCatSetting);
		if (m_CharaAnimeOptionParamOld == null)
		{
			m_CharaAnimeOptionParamOld = m_CharaAnimeOptionParam;
		}
		s_ParamByObjectId = null;
		objectsItemList.Clear();
		foreach (ItemListParam.InnerClass param in m_ItemList.Param)
		{
			if (param.ShopType != ShopType.NONE && !objectsItemList.ContainsKey(param.ObjectId))
			{
				objectsItemList.Add(param.ObjectId, param.ObjectName);
			}
		}
	}

	void OnDestroy()
	{
		if (sInstance == this)
		{
			sInstance = null;
		}
	}

	private static void _LoadTable<T>(ref T table) where T : ScriptableObject
	{
		if (table == null)
		{
			table = Resources.Load<T>(typeof(T).Name + ".param");
		}
	}

	public static void ResetStaticValues()
	{
		m_CachedFacilityList.Clear();
		island2StackInfo = new Island2StackInfo[0];
		s_ExpStarPool.Clear();
		TouchCruiseShip = false;
	}

	public PuzzleParam GetPuzzleParam()
	{
		return m_PuzzleParam;
	}

	/// <summary>True while the island scene runs.</summary>
	public static bool IsInGameScene()
	{
		return sInstance != null;
	}

	/// <summary>True while the island runs under the boot scene's title (it starts its own BGM and touch then).</summary>
	public static bool IsStartBoot()
	{
		return BootController.sInstance != null && !BootController.QuitBootScene;
	}

	private bool IsTouchFree()
	{
		return TouchController.m_TouchableFlag && !TouchController.GetTouchingFlag() && !TouchController.IsMovingMode()
			&& Singleton<DialogManager>.I.ForefrontPanel == null;
	}

	//===================================================================
	// TIME
	//===================================================================
	public static long GetNowTime()
	{
		return ServerStatusController.GetCurrentServerTime().Ticks;
	}

	/// <summary>Seconds from a time to now (negative for a time to come).</summary>
	public static long GetDiffTime(long time)
	{
		return (GetNowTime() - time) / TimeSpan.TicksPerSecond;
	}

	/// <summary>The time a number of seconds from now.</summary>
	public static long GetAfterTime(float seconds)
	{
		return GetNowTime() + (long)(seconds * TimeSpan.TicksPerSecond);
	}

	public string ConvertTimer(int seconds)
	{
		return UIUtility.ConvertTime(seconds);
	}

	/// <summary>Rubies that skip a wait of this many seconds: one per started ten minutes.</summary>
	public static int getShortageRubyCount(long seconds)
	{
		if (seconds <= 0)
		{
			return 0;
		}
		return (int)((seconds + SHORTAGE_SECONDS_PER_RUBY - 1) / SHORTAGE_SECONDS_PER_RUBY);
	}

	/// <summary>Seconds until the first running work of an island finishes.</summary>
	private long GetWorkRestTime(SaveDataModel_2.TimerList timers)
	{
		long first = timers.finishTimes.Min();
		return -GetDiffTime(first);
	}

	//===================================================================
	// ITEMS
	//===================================================================
	public static ItemListParam.InnerClass GetItemParam(ItemList item)
	{
		if (sInstance == null || sInstance.m_ItemList == null)
		{
			return null;
		}
		return sInstance.m_ItemList.GetParam(item);
	}

	public static ItemListParam.InnerClass GetItemParam(string itemName)
	{
		ItemList item;
		return _TryGetItem(itemName, out item) ? GetItemParam(item) : null;
	}

	private static bool _TryGetItem(string itemName, out ItemList item)
	{
		if (s_ItemByName == null)
		{
			s_ItemByName = new Dictionary<string, ItemList>();
			foreach (ItemList value in Enum.GetValues(typeof(ItemList)))
			{
				string name = ItemNameCache.ToStringCache(value);
				if (!s_ItemByName.ContainsKey(name))
				{
					s_ItemByName.Add(name, value);
				}
			}
		}
		if (itemName == null)
		{
			item = ItemList.NONE;
			return false;
		}
		return s_ItemByName.TryGetValue(itemName, out item);
	}

	public static bool IsExistItem(string itemName)
	{
		ItemList item;
		return _TryGetItem(itemName, out item) && item != ItemList.NONE;
	}

	/// <summary>The item of that name (NONE for none).</summary>
	public static ItemList GetItemNameByName(string itemName)
	{
		ItemList item;
		return _TryGetItem(itemName, out item) ? item : ItemList.NONE;
	}

	public static bool TryGetItemByName(string itemName, out ItemListParam.InnerClass param)
	{
		param = GetItemParam(itemName);
		return param != null;
	}

	public static ItemListParam.InnerClass GetItemParamByObjectId(int objectId)
	{
		if (s_ParamByObjectId == null)
		{
			s_ParamByObjectId = new Dictionary<int, ItemListParam.InnerClass>();
			foreach (ItemListParam.InnerClass param in sInstance.m_ItemList.Param)
			{
				if (!s_ParamByObjectId.ContainsKey(param.ObjectId))
				{
					s_ParamByObjectId.Add(param.ObjectId, param);
				}
			}
		}
		ItemListParam.InnerClass ret;
		return s_ParamByObjectId.TryGetValue(objectId, out ret) ? ret : null;
	}

	/// <summary>The item (its box id) that an object id names.</summary>
	public static ItemList GetEnumCountByObjectId(int objectId)
	{
		ItemListParam.InnerClass param = GetItemParamByObjectId(objectId);
		return param != null ? param.ObjectName : ItemList.NONE;
	}

	/// <summary>Grid cells the item covers (1, 4, 9 ...).</summary>
	public static int GetDiamondSide(ItemList item)
	{
		ItemListParam.InnerClass param = GetItemParam(item);
		return param != null && param.DiamondSide > 0 ? param.DiamondSide : 1;
	}

	/// <summary>The coin price; -1 for an item sold for rubies.</summary>
	public static int GetCoinPrice(ItemList item)
	{
		ItemListParam.PriceParam price = sInstance.m_ItemList.GetPrice(item);
		return price.isRuby ? -1 : price.count;
	}

	/// <summary>The ruby price; 0 for an item sold for coins.</summary>
	public static int GetRubyPrice(ItemList item)
	{
		ItemListParam.PriceParam price = sInstance.m_ItemList.GetPrice(item);
		return price.isRuby ? price.count : 0;
	}

	/// <summary>The rubies a part costs when it is bought to complete a custom decoration: its ruby price, at least one.</summary>
	public static int GetRubyPriceAfterFixed(ItemList item)
	{
		return Mathf.Max(GetRubyPrice(item), 1);
	}

	public static int GetCatCoinPrice(ItemList item)
	{
		ItemListParam.InnerClass param = GetItemParam(item);
		return param != null ? param.CatCoin : 0;
	}

	public static int GetEventId(ItemList item)
	{
		ItemListParam.InnerClass param = GetItemParam(item);
		return param != null ? param.EventId : 0;
	}

	/// <summary>An event item's price in its event's currency (its cat coin price); 0 for other items.</summary>
	public static int GetEventCurrencyPrice(ItemList item)
	{
		ItemListParam.InnerClass param = GetItemParam(item);
		if (param == null || param.EventId == 0)
		{
			return 0;
		}
		return param.CatCoin;
	}

	/// <summary>The row of the cruise ship of a level (null for none).</summary>
	public static ItemListParam.InnerClass GetCruiseShipData(CruiseShipInfo.KIND level)
	{
		if (level == CruiseShipInfo.KIND.NONE || level >= CruiseShipInfo.KIND.NUM)
		{
			return null;
		}
		return GetItemParam((ItemList)((int)ItemList.CRUISESHIP_01 + (int)level));
	}

	/// <summary>Shop icons of colour variants are drawn in their own colours: the icon is untinted.</summary>
	public static void ColorVariationDeco(ItemList item, exSprite sprite)
	{
		if (sprite != null)
		{
			sprite.color = Color.white;
		}
	}

	/// <summary>At level 6 the axe and the pickaxe come into the shop (they are sold out before).</summary>
	public static void AXandPICKAXSell()
	{
		PlayerController.AddShopLineItemList(ItemList.AX);
		PlayerController.AddShopLineItemList(ItemList.PICKAX);
	}

	public static bool isAtMarkCheck(string mail)
	{
		if (string.IsNullOrEmpty(mail))
		{
			return false;
		}
		int at = mail.IndexOf('@');
		return at > 0 && at == mail.LastIndexOf('@') && at < mail.Length - 1;
	}

	//===================================================================
	// PLACED OBJECTS
	//===================================================================
	/// <summary>Buys an item for coins (or its event's coins), unturned, near the camera's centre.</summary>
	public ObjectManager ItemPurchase(ItemList item)
	{
		return ItemPurchase(item, false, false, Vector2Int.minValue);
	}

	private static List<Transform> _Children(GameObject box)
	{
		List<Transform> list = new List<Transform>();
		if (box != null)
		{
			foreach (Transform child in box.transform)
			{
				list.Add(child);
			}
		}
		return list;
	}

	private static Transform _Child(GameObject box, string name)
	{
		foreach (Transform child in _Children(box))
		{
			if (child.name == name)
			{
				return child;
			}
		}
		return null;
	}

	public static List<Transform> GetFacilityTransforms()
	{
		return _Children(sInstance.FacilityBox);
	}

	public static Transform GetFacilityTransform(string name)
	{
		return _Child(sInstance.FacilityBox, name);
	}

	public static List<Transform> GetAmuseTransforms()
	{
		return _Children(sInstance.AmuseBox);
	}

	public static List<Transform> GetFlowerBookTransforms()
	{
		return _Children(sInstance.FlowerDictionaryBox);
	}

	public static List<Transform> GetMissionBoardTransforms()
	{
		return _Children(sInstance.MissionBoardBox);
	}

	public static Transform GetMissionBoardTransform(string name)
	{
		return _Child(sInstance.MissionBoardBox, name);
	}

	public static List<Transform> GetFacilityDecoTransforms()
	{
		return _Children(sInstance.m_FacilityDecoBox);
	}

	public static List<Transform> GetFacilityDecoTransforms(string name)
	{
		return _Children(sInstance.m_FacilityDecoBox).Where(c => c.name == name).ToList();
	}

	private static List<Transform> GetCatShopTransforms()
	{
		return _Children(sInstance.m_CatShopBox);
	}

	private static int GetFacilityCount()
	{
		return _Children(sInstance.FacilityBox).Count(c => c.GetComponent<ProcessingFacilityManager>() != null);
	}

	/// <summary>Easels placed on this island and on the other one.</summary>
	public static int GetEaselCount()
	{
		int count = sInstance.m_easelTrans != null ? sInstance.m_easelTrans.childCount : 0;
		MAP_TYPE other = PlayerController.sInstance.IsFirstMap() ? MAP_TYPE.SECOND_MAP : MAP_TYPE.FIRST_MAP;
		Dictionary<Vector2Int, int> objects = SaveDataManager.GetObjectList(other);
		if (objects != null)
		{
			foreach (int item in objects.Values)
			{
				ItemListParam.InnerClass param = GetItemParam((ItemList)item);
				if (param != null && param.ShopType == ShopType.EASEL)
				{
					count++;
				}
			}
		}
		return count;
	}

	/// <summary>Keeps a built object in ObjectList (the island's built objects).</summary>
	private void AddFieldList(ObjectManager objManager)
	{
		if (!ObjectList.Contains(objManager))
		{
			ObjectList.Add(objManager);
		}
	}

	/// <summary>Marks the cells of an object that will be built later (m_lateAction), so nothing is put there meanwhile.</summary>
	private void SetTempMapData(int itemIndex, Vector2Int coord, string itemName, bool isTile = false)
	{
		ItemList item = (ItemList)itemIndex;
		int side = GetDiamondSide(item);
		int edge = 1;
		while (edge * edge < side)
		{
			edge++;
		}
		MapController.sInstance.SetObjectType(coord, edge, itemIndex, null, itemName, item, isTile);
	}

	/// <summary>Builds a floor tile item on a cell.</summary>
	private ObjectManager CreateTileObject(GameObject itemObj, int itemId, Vector2Int coord)
	{
		GameObject obj = Instantiate(itemObj);
		obj.transform.name = obj.transform.name.Replace("(Clone)", string.Empty);
		obj.transform.parent = m_TileBox.transform;
		if (obj.GetComponent<DecoPartConnect>() != null)
		{
			obj.transform.parent = MapController.sInstance.IsRoadObject((ItemList)itemId) ? m_UnderConnectDecoPart.transform : m_ConnectTileDecoPart.transform;
		}
		SetObjectManager(obj, itemId, coord);
		return obj.GetComponent<ObjectManager>();
	}

	/// <summary>
	/// Writes the island into the save: the items on its cells (each object once, on its front
	/// corner, and the floor tiles; its fruit trees', fields' and flower beds' growth), the fields its extension opened, its farm fields and cat count,
	/// the fishing place's repair, fishing progress and the bait factory's queue, the tram's repair, the fishery harbour's repair, achievements,
	/// running facilities and the event currencies; then stores the save.
	/// </summary>
	public static void SaveAll()
	{
		SaveDataModel_2 save = SaveDataManager.GetSaveData();
		if (save == null || !SaveDataManager.LoadFinishFlag || SaveDataManager.IsFriendSaveData() || MapController.sInstance == null || PlayerController.sInstance == null)
		{
			SaveDataManager.Save();
			return;
		}
		MAP_TYPE map = PlayerController.sInstance.GetMapType();
		SaveDataModel_2.IslandData island = save.GetIslandData(map);
		if (island != null)
		{
			island.objects.Clear();
			foreach (MapGridController grid in MapController.sInstance.GetAllGrids())
			{
				if (grid.m_TileType >= 0)
				{
					island.objects.Add(new SaveDataModel_2.ObjectData { x = grid.m_Coord.x, y = grid.m_Coord.y, item = grid.m_TileType });
				}
				if (grid.m_ObjectType >= 0)
				{
					island.objects.Add(new SaveDataModel_2.ObjectData { x = grid.m_Coord.x, y = grid.m_Coord.y, item = grid.m_ObjectType, turn = PlayerController.GetTurnObjectMapId().Contains(grid.m_Coord) });
				}
			}
			foreach (TreeManager tree in FindObjectsOfType<TreeManager>())
			{
				SaveDataModel_2.ObjectData data = FindObjectData(island, tree.GetComponent<ObjectManager>());
				if (data != null)
				{
					data.plantTime = tree.m_PlantTime;
					data.harvestCount = tree.m_HarvestCount;
					data.fruits = tree.m_RemainingFruits;
					data.regrow = tree.m_isRegrow;
					data.sign = tree.m_isSign;
				}
			}
			foreach (FieldManager field in FindObjectsOfType<FieldManager>())
			{
				SaveDataModel_2.ObjectData data = FindObjectData(island, field.GetComponent<ObjectManager>());
				if (data != null)
				{
					data.plantTime = field.m_PlantTime;
					data.growItem = (int)field.m_GrowItem;
				}
			}
			foreach (ProcessingFacilityManager facility in FindObjectsOfType<ProcessingFacilityManager>())
			{
				SaveDataModel_2.ObjectData data = FindObjectData(island, facility.GetComponent<ObjectManager>());
				if (data != null)
				{
					facility.GetQueueSaveData(data);
				}
			}
			foreach (DomesticAnimalManager pen in FindObjectsOfType<DomesticAnimalManager>())
			{
				SaveDataModel_2.ObjectData data = FindObjectData(island, pen.GetComponent<ObjectManager>());
				if (data != null)
				{
					data.animals = pen.m_AnimalsObject.GetComponentsInChildren<AnimalManager>().Select(a => a.m_CareTime).ToArray();
				}
			}
			foreach (RockManager rock in _GetStarRocks())
			{
				SaveDataModel_2.ObjectData data = FindObjectData(island, rock.GetComponent<ObjectManager>());
				if (data != null)
				{
					data.rockItem = (int)rock.m_RockStarItem;
					data.rockCount = rock.m_RockStarItemCount;
					data.rockBroken = rock.m_IsBroken;
				}
			}
			foreach (FlowerBedManager bed in FindObjectsOfType<FlowerBedManager>())
			{
				SaveDataModel_2.ObjectData data = FindObjectData(island, bed.GetComponent<ObjectManager>());
				if (data != null)
				{
					data.plantTime = bed.m_PlantTime;
					data.growItem = (int)bed.m_GrowItem;
					data.flower = (int)bed.m_Flower;
				}
			}
			if (map == MAP_TYPE.FIRST_MAP)
			{
				island.map.extend_area = new List<int>(ExtendFieldManager.m_ExtendedFieldIds);
				// An extension under way is kept by its start time, one a spot of the first island (its order there).
				island.map.extend_time = MapController.sInstance.GetFirstMapManager().GetComponentsInChildren<ExtendFieldManager>(true).Select(spot => spot.GetExtendStartTime().ToString()).ToList();
				save.m_firstIslandData.visitors = ShopLineManager.sInstance.GetVisitorSaveData();
			}
			island.field.coords = island.objects.Where(c => c.item == (int)ItemList.FIELD).Select(c => new Vector2Int(c.x, c.y)).ToList();
			island.drarivan.total = PlayerController.GetAllCatCount();
			// The names of the island's own cats in the order they were made (not travelers, customers, the shop's clerk or the coloured workers).
			island.drarivanName.names = sInstance.m_Game.GetComponentsInChildren<Character>(true).Where(c => c.SubParam == null && c.IsNormal() && !(c is Customer) && c.State != CharacterState.ShopCat).Select(c => c.m_NName).ToArray();
		}
		if (FishingController.sInstance != null && FishingController.sInstance.m_BrokenFishingPoint != null)
		{
			save.m_commonData.fishing.brokenInfo = FishingController.sInstance.GetBrokenInfo();
		}
		// The tram's repair (under way or done).
		if (MapController.sInstance.m_tramObject != null)
		{
			ExtendBuildingObject tram = MapController.sInstance.m_tramObject.GetComponent<ExtendBuildingObject>();
			save.m_commonData.tram = new FishingModel.BrokenInfo { extendStartTime = tram.GetExtendStartTime().ToString(), hasExtended = tram.HasExtended() };
		}
		if (FishingController.sInstance != null)
		{
			FishingModel fishing = save.m_commonData.fishing;
			fishing.level = FishingController.GetLevel();
			fishing.exp = FishingController.GetExp();
			fishing.useRod = FishingController.GetEquipRod().ToString();
			fishing.rod = new Dictionary<string, FishingModel.RodInfo>(FishingController.sInstance.m_RodList);
			fishing.record = new Dictionary<string, FishingModel.FishRecord>(FishingController.sInstance.m_FishRecordList);
			fishing.fishevent = FishingController.GetFishingEventModel();
			fishing.isUnlockOrder = FishingController.sInstance.IsUnlockFishOrder();
			FishingController.GetBaitFactory().GetComponent<ProcessingFacilityManager>().GetQueueSaveData(save.m_commonData.baitFactory);
		}
		if (FisheryController.sInstance != null)
		{
			save.m_commonData.fishery.brokenInfo = FisheryController.sInstance.GetBrokenInfo();
			// The boats (uses left, repair), the routes and the trip under way.
			save.m_commonData.fishery.boat = FisheryController.sInstance.GetBoatInfo();
			save.m_commonData.fishery.route = FisheryController.sInstance.GetRouteInfo();
			save.m_commonData.fishery.fishingInfo = FisheryController.sInstance.GetFishingInfo();
		}
		// The explorer's cave (its repair) and trip, which stand on the first island.
		if (ExplorerController.sInstance != null && PlayerController.sInstance.IsFirstMap())
		{
			save.m_commonData.explorer = ExplorerController.sInstance.GetSaveData();
		}
		save.m_commonData.achievement = AchievementController.GetSaveData();
		save.m_commonData.facilityBuild = FacilityBuildController.sInstance.CreateSaveData();
		if (EventController.sInstance != null)
		{
			save.m_commonData.eventCurrency = EventController.GetNewEventCurrencyModel();
		}
		SaveDataModel_2.ShopLevelData shop = new SaveDataModel_2.ShopLevelData();
		shop.maxLevel = ShopLevelController.GetMaxShopLevel();
		shop.opened = ShopLevelController.IsOpened();
		shop.totalExp = ShopLevelController.GetTotalExpByOrder();
		foreach (KeyValuePair<ItemList, int> pair in ShopLevelController.GetYetCountItems())
		{
			shop.yetCount[pair.Key.ToString()] = pair.Value;
		}
		save.m_commonData.shopLevel = shop;
		save.m_commonData.box = PlayerController.GetBox().ToDictionary(pair => pair.Key.ToString(), pair => pair.Value);
		SaveDataModel_2.UserData user = save.m_commonData.user;
		user.level = PlayerController.GetLevel();
		user.exp = PlayerController.sInstance.m_Experience;
		user.money = PlayerController.sInstance.m_Money;
		user.items = (int[])PlayerController.sInstance.m_ItemCount.Clone();
		if (map == MAP_TYPE.SECOND_MAP && CustomerManager.sInstance != null && save.m_secondIslandData != null)
		{
			save.m_secondIslandData.customerInfo = CustomerManager.sInstance.GetSaveData();
			save.m_secondIslandData.welcomeList = CustomerManager.sInstance.GetWelcomeList();
			save.m_secondIslandData.orders = CustomerManager.customerData;
		}
		SaveDataManager.Save();
	}

	/// <summary>Quitting keeps what the player has got: the island and the player's state are saved.</summary>
	private void OnApplicationQuit()
	{
		SaveAll();
	}

	/// <summary>The save's entry of a built object (its front cell and item), or null.</summary>
	private static SaveDataModel_2.ObjectData FindObjectData(SaveDataModel_2.IslandData island, ObjectManager objManager)
	{
		if (island == null || objManager == null)
		{
			return null;
		}
		return island.objects.Find(c => c.x == objManager.m_Coord.x && c.y == objManager.m_Coord.y && c.item == (int)objManager.m_Item);
	}

	/// <summary>
	/// A fruit tree, a field or a flower bed built from the save gets back its growth (what SaveAll wrote),
	/// before it starts (TreeManager.Start goes on growing from its plant time).
	/// </summary>
	private void ApplyGrowData(ObjectManager objManager)
	{
		SaveDataModel_2 save = SaveDataManager.GetSaveData();
		if (save == null || objManager == null)
		{
			return;
		}
		MAP_TYPE map = save.m_commonData.user.curMap != MAP_TYPE.MAX ? save.m_commonData.user.curMap : PlayerController.sInstance.GetMapType();
		SaveDataModel_2.ObjectData data = FindObjectData(save.GetIslandData(map), objManager);
		if (data == null)
		{
			return;
		}
		TreeManager tree = objManager.GetComponent<TreeManager>();
		if (tree != null)
		{
			tree.m_PlantTime = data.plantTime;
			tree.m_HarvestCount = data.harvestCount;
			if (data.fruits != null)
			{
				tree.m_RemainingFruits = data.fruits;
			}
			tree.m_isRegrow = data.regrow;
			tree.m_isSign = data.sign;
		}
		FieldManager field = objManager.GetComponent<FieldManager>();
		if (field != null && data.plantTime != 0)
		{
			field.m_GrowItem = (ItemList)data.growItem;
			field.m_PlantTime = data.plantTime;
			field.m_State = FieldManager.FieldState.Grow;
		}
		ProcessingFacilityManager facility = objManager.GetComponent<ProcessingFacilityManager>();
		if (facility != null)
		{
			facility.SetQueueSaveData(data);
		}
		// A pen's animals come back, hungry or growing their item from when they were fed.
		DomesticAnimalManager pen = objManager.GetComponent<DomesticAnimalManager>();
		for (int i = 0; pen != null && data.animals != null && i < data.animals.Length && i < pen.m_AnimalsObject.transform.childCount; i++)
		{
			AnimalManager animal = pen.m_AnimalsObject.transform.GetChild(i).GetComponent<AnimalManager>();
			animal.gameObject.SetActive(true);
			animal.SetStart();
			animal.m_CareTime = data.animals[i];
			animal.m_State = data.animals[i] != 0 ? AnimalManager.AnimalState.GROW : AnimalManager.AnimalState.NONE;
		}
		RockManager rock = objManager.GetComponent<RockManager>();
		if (rock != null && data.rockItem != (int)ItemList.NONE)
		{
			rock.m_RockStarItem = (ItemList)data.rockItem;
			rock.m_RockStarItemCount = data.rockCount;
			rock.m_IsBroken = data.rockBroken;
			rock.m_LocalItem.SetSprite(rock.m_RockStarItem);
		}
		FlowerBedManager bed = objManager.GetComponent<FlowerBedManager>();
		if (bed != null && data.plantTime != 0)
		{
			bed.m_GrowItem = (ItemList)data.growItem;
			bed.m_PlantTime = data.plantTime;
			bed.m_Flower = (ItemList)data.flower;
			bed.m_GrowState = bed.m_Flower != ItemList.NONE ? FlowerBedManager.GrowState.Bloom : FlowerBedManager.GrowState.Empty;
			if (bed.m_GrowState == FlowerBedManager.GrowState.Empty)
			{
				FlowerBedManager.GetGrowingField(bed.m_GrowItem).Add(bed);
			}
		}
	}

	/// <summary>
	/// The fishery's boats, routes and trip from the save (once the island's cats are there: a trip under way goes
	/// on with its crew aboard, a repair with its cat).
	/// </summary>
	private void ApplyFisherySaveData()
	{
		if (FisheryController.sInstance == null || FriendIslandController.In())
		{
			return;
		}
		FisheryModel fishery = SaveDataManager.GetSaveData().m_commonData.fishery;
		FisheryController.sInstance.SetSaveDataToBoatInfo(fishery.fishingInfo.boat, fishery.boat);
		FisheryController.sInstance.SetSaveDataToRouteInfo(fishery.route);
		FisheryController.sInstance.SetSaveDataToFishing(fishery.fishingInfo.boat, fishery.fishingInfo.route, fishery.fishingInfo.isFishing, fishery.fishingInfo.startTime, fishery.fishingInfo.richLevel);
	}

	/// <summary>
	/// Hands the loaded save to the game (what SaveAll writes besides the cells): the fishing
	/// place's repair, fishing progress and the bait factory's queue, the tram's repair, the fishery harbour's repair, achievements, running
	/// facilities, the player's event currencies, level, coins and items, and the island's cat count.
	/// </summary>
	private void ApplySaveData()
	{
		SaveDataModel_2 save = SaveDataManager.GetSaveData();
		if (FishingController.sInstance != null && FishingController.sInstance.m_BrokenFishingPoint != null)
		{
			FishingModel.BrokenInfo broken = save.m_commonData.fishing.brokenInfo;
			FishingController.sInstance.SetSaveDataToBroken(long.Parse(broken.extendStartTime), broken.hasExtended, PlayerController.sInstance.IsFirstMap());
		}
		if (MapController.sInstance != null && MapController.sInstance.m_tramObject != null)
		{
			MapController.sInstance.m_tramObject.GetComponent<ExtendBuildingObject>().SetSaveData(long.Parse(save.m_commonData.tram.extendStartTime), save.m_commonData.tram.hasExtended);
		}
		if (FishingController.sInstance != null && !FriendIslandController.In())
		{
			FishingModel fishing = save.m_commonData.fishing;
			FishingController.sInstance.m_FishingLevel = fishing.level;
			FishingController.sInstance.m_FishingExp = fishing.exp;
			FishingController.sInstance.m_RodList = new SortedDictionary<string, FishingModel.RodInfo>(fishing.rod);
			FishingController.sInstance.m_FishRecordList = new Dictionary<string, FishingModel.FishRecord>(fishing.record);
			FishingController.SetFishingEventModel(fishing.fishevent);
			FishingController.sInstance.SetUnlockFishOrder(fishing.isUnlockOrder);
			FishingController.GetBaitFactory().GetComponent<ProcessingFacilityManager>().SetQueueSaveData(save.m_commonData.baitFactory);
			if (fishing.rod.ContainsKey(fishing.useRod))
			{
				FishingController.EquipRod(GetItemNameByName(fishing.useRod));
			}
		}
		if (FisheryController.sInstance != null)
		{
			FisheryModel.BrokenInfo harbour = save.m_commonData.fishery.brokenInfo;
			FisheryController.sInstance.SetSaveDataToBrokenInfo(long.Parse(harbour.extendStartTime), harbour.hasExtended);
		}
		if (ExplorerController.sInstance != null && PlayerController.sInstance.IsFirstMap())
		{
			ExplorerController.sInstance.SetSaveData(save.m_commonData.explorer);
		}
		if (!FriendIslandController.In())
		{
			AchievementController.SetSaveData(save.m_commonData.achievement);
			FacilityBuildController.sInstance.Load(save.m_commonData.facilityBuild);
		}
		if (EventController.sInstance != null && !FriendIslandController.In())
		{
			EventController.SetNewEventCurrencyModel(save.m_commonData.eventCurrency);
		}
		SaveDataModel_2.UserData user = save.m_commonData.user;
		if (!FriendIslandController.In())
		{
			PlayerController.SetLevel(user.level);
			PlayerController.SetExperience(user.exp);
			PlayerController.SetDummyExperience(user.exp);
			PlayerController.SetMoney(user.money);
			PlayerController.SetDummyMoney(user.money, false);
			if (user.items != null)
			{
				PlayerController.SetItemCount(user.items);
				// The cat coins are kept as the item CATCOIN (PlayerController.SetCatCoin mirrors them there).
				PlayerController.SetCatCoin(PlayerController.GetItemCount(ItemList.CATCOIN));
				PlayerController.SetDisplayCatCoin(PlayerController.GetCatCoin(), false);
			}
			PlayerController.GetBox().Clear();
			foreach (KeyValuePair<string, int> pair in save.m_commonData.box)
			{
				PlayerController.AddBoxItemList(GetItemNameByName(pair.Key), pair.Value);
			}
			SaveDataModel_2.ShopLevelData shop = save.m_commonData.shopLevel;
			if (shop == null)
			{
				ShopLevelController.Initialize();
			}
			else
			{
				ShopLevelController.Initialize(shop.maxLevel, shop.opened, shop.totalExp, null, shop.yetCount);
				if (PlayerController.sInstance.IsFirstMap())
				{
					OrderShopPositionManager.sInstance.SetShop(true);
				}
			}
			if (PlayerController.sInstance.IsFirstMap())
			{
				ShopLineManager.sInstance.LoadVisitors(save.m_firstIslandData.visitors);
			}
		}
		PlayerController.SetAllCatCount(save.GetIslandData(PlayerController.sInstance.GetMapType()).drarivan.total);
		// The first island's extensions under way go on (as the save keeps them).
		if (PlayerController.sInstance.IsFirstMap() && !FriendIslandController.In())
		{
			ExtendFieldManager[] spots = MapController.sInstance.GetFirstMapManager().GetComponentsInChildren<ExtendFieldManager>(true);
			List<string> times = save.m_firstIslandData.map.extend_time;
			for (int i = 0; i < spots.Length && i < times.Count; i++)
			{
				spots[i].RequestResumeExtend(long.Parse(times[i]));
			}
			// Each signboard stands where its extended lines put it, the bridge, staircase and beach as they are opened.
			foreach (ExtendFieldManager spot in spots)
			{
				spot.ResetExtendField();
			}
		}
		// The trees built growing from the save join the growing trees, and a cat goes on watering them.
		TreeManager.ReloadTreeList();
	}

	/// <summary>
	/// A new first island gets its first objects: trees and rocks on the side land its extension has
	/// not opened yet (three rows of six, as RockTreeGenerator strews them), to be cleared with the
	/// axe and the pickaxe; a chicken coop with its three chickens on the open land; the goddess statue
	/// on the third land; and the items of the first order (the order table's first row), which the
	/// order tutorial asks for. A new second island gets its cat shop (red, CatShopInfo's first colour) on the
	/// cells its customers' queue places (island2StackInfo) go round, whose colour the shop changes.
	/// </summary>
	private void FirstObjectSet()
	{
		SaveDataModel_2 save = SaveDataManager.GetSaveData();
		if (save != null && PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP)
		{
			save.m_secondIslandData.objects.Add(new SaveDataModel_2.ObjectData { x = 15, y = 8, item = (int)ItemList.CATSHOP2_RED });
			return;
		}
		if (save == null || PlayerController.sInstance.GetMapType() != MAP_TYPE.FIRST_MAP)
		{
			return;
		}
		List<SaveDataModel_2.ObjectData> objects = save.m_firstIslandData.objects;
		int[] columns = { 1, 4, 7, 22, 25, 28 };
		int[] rows = { 2, 6, 10 };
		ItemList[] obstacles = { ItemList.TREE1, ItemList.ROCK, ItemList.TREE2, ItemList.TREE3 };
		int spotIndex = 0;
		foreach (int y in rows)
		{
			foreach (int x in columns)
			{
				if (!objects.Any(c => c.x == x && c.y == y))
				{
					objects.Add(new SaveDataModel_2.ObjectData { x = x, y = y, item = (int)obstacles[spotIndex % obstacles.Length] });
				}
				spotIndex++;
			}
		}
		// The tree and the rock the ax tutorial has the player cut, on the open land (Tutorial_Ax.TreeCoord, RockCoord).
		Vector2Int[] axCells = { Tutorial_Ax.TreeCoord, Tutorial_Ax.RockCoord };
		ItemList[] axObstacles = { ItemList.TREE1, ItemList.ROCK };
		for (int i = 0; i < axCells.Length; i++)
		{
			Vector2Int cell = axCells[i];
			if (!objects.Any(c => c.x == cell.x && c.y == cell.y))
			{
				objects.Add(new SaveDataModel_2.ObjectData { x = cell.x, y = cell.y, item = (int)axObstacles[i] });
			}
		}
		objects.Add(new SaveDataModel_2.ObjectData { x = 12, y = 10, item = (int)ItemList.CHICKENCOOP, animals = new long[3] });
		// The goddess statue on the third land, beside the top of the staircase (Tutorial_HowToGoddess shows it once the staircase is open).
		objects.Add(new SaveDataModel_2.ObjectData { x = 18, y = 36, item = (int)ItemList.GODDESSSTATUES });
		SaveDataModel_2.UserData user = save.m_commonData.user;
		user.items = user.items ?? new int[m_ItemList.Param.Length];
		OrderList.InnerClass order = m_OrderList.Param[0];
		ItemList[] orderItems = { order.Order_0, order.Order_1, order.Order_2 };
		int[] orderCounts = { order.OrderCount_0, order.OrderCount_1, order.OrderCount_2 };
		for (int i = 0; i < orderItems.Length; i++)
		{
			if (orderItems[i] != ItemList.NONE)
			{
				user.items[(int)orderItems[i]] += orderCounts[i];
			}
		}
	}

	//===================================================================
	// CHARACTERS
	//===================================================================
	/// <summary>The island's own cats (those not moving to the other island) walk about on free open cells.</summary>
	private void CreateFreeCat()
	{
		if (CatController.sInstance == null || CatController.sInstance.characterPrefab == null)
		{
			return;
		}
		int count = PlayerController.GetAllCatCount() - CatController.sInstance.GetMovingCatCount();
		MapController.sInstance.SetTransientPuttableCoords();
		List<Vector2Int> coords = MapController.sInstance.GetTransientPuttableCoords(true);
		string[] names = SaveDataManager.GetSaveData().GetIslandData(PlayerController.sInstance.GetMapType()).drarivanName.names;
		for (int i = 0; i < count && coords.Count > 0; i++)
		{
			int index = UnityEngine.Random.Range(0, coords.Count);
			GameObject obj = Instantiate(CatController.sInstance.characterPrefab);
			obj.transform.parent = m_Game.transform;
			Character chara = obj.GetComponent<Character>();
			if (chara == null)
			{
				continue;
			}
			chara.SetPositionByCoord(coords[index]);
			chara.SetStartState(CharacterState.Walk);
			chara.m_NName = i < names.Length ? names[i] : string.Empty;
			coords.RemoveAt(index);
		}
	}

	/// <summary>The second island's cruise ship is built at its level, and its customers come back from the save.</summary>
	private void CreateCustomer()
	{
		if (PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP && CustomerManager.sInstance != null)
		{
			// What the island's opening unlocked (the ship's coming, the order line) holds once the opening has ended.
			if (TutorialController.IsTutorialEnd("Island2_Opening1"))
			{
				CustomerManager.sInstance.IsCruiseShipUnlocked = true;
			}
			if (TutorialController.IsTutorialEnd("Island2_Opening3"))
			{
				CustomerManager.sInstance.m_IsSecondOrderLineUnlocked = true;
			}
			CruiseShipManager.sInstance.CreateCruiseShip();
			SaveDataModel_2.SecondIslandData island = SaveDataManager.GetSaveData().m_secondIslandData;
			CustomerManager.sInstance.Load(island.customerInfo ?? new CustomerInfo(), island.welcomeList ?? new List<int>());
			CustomerManager.customerData = island.orders ?? CustomerManager.customerData;
			CustomerManager.sInstance.SaveDataLoad();
		}
	}

	/// <summary>
	/// A friend's island is shown as its save holds it: MapSet and CreateFreeCat build it like the
	/// player's own, so nothing more is built for it here.
	/// </summary>
	private void CreateFriendObj()
	{
	}

	/// <summary>A friend's island loads the friend's decorations' atlases: those of the player's island are let go.</summary>
	private void _ManageFriendAtlas()
	{
		if (FriendIslandController.In())
		{
			Resources.UnloadUnusedAssets();
		}
	}

	/// <summary>
	/// A save written by an older version of the game is brought up to date: the colour variants of
	/// the decorations it had unlocked are unlocked too.
	/// </summary>
	private void VersionUpCheck()
	{
		SaveDataModel_2 save = SaveDataManager.GetSaveData();
		if (FriendIslandController.In() || save == null || save.m_commonData.version >= Property.SAVE_DATA_VERSION)
		{
			return;
		}
		PlayerController.ColorVariationDecoAddUpDate();
		save.m_commonData.version = Property.SAVE_DATA_VERSION;
	}

	private static void SetIsland2StackInfo(ref Island2StackInfo info, ObjectManager obj, Vector2Int coord, Vector3 pos, Character.DIRECTION direction, bool use)
	{
		info = new Island2StackInfo();
		info.Obj = obj;
		info.PosInt = coord;
		info.Pos = pos;
		info.Direction = direction;
		info.Use = use;
	}

	/// <summary>
	/// Gives a customer a place in the queue: with isWait a wandering customer takes the first free
	/// place; with isMoveUp a queued one moves up to a free place in front of its own. It goes
	/// there (WaitStand, which at the front place turns to WaitLine). Returns the place, or -1.
	/// </summary>
	public static int GetBlankIsland2StackInfo(Customer customer, bool isWait, bool isMoveUp = false)
	{
		if (customer == null)
		{
			return -1;
		}
		int current = customer.Island2StackInfoIndex;
		int limit = (isMoveUp && current >= 0) ? current : island2StackInfo.Length;
		if (!isWait && !isMoveUp)
		{
			return -1;
		}
		for (int i = 0; i < limit; i++)
		{
			if (island2StackInfo[i] == null || island2StackInfo[i].Use)
			{
				continue;
			}
			ReleaseIsland2StackInfo(customer);
			island2StackInfo[i].Use = true;
			customer.Island2StackInfoIndex = i;
			customer.ChangeState(CharacterState.Customer_WaitStand, island2StackInfo[i]);
			return i;
		}
		return -1;
	}

	public static void ReleaseIsland2StackInfo(Customer customer)
	{
		int index = customer.Island2StackInfoIndex;
		if (0 <= index && index < island2StackInfo.Length && island2StackInfo[index] != null)
		{
			island2StackInfo[index].Use = false;
		}
		customer.Island2StackInfoIndex = -1;
	}

	//===================================================================
	// EFFECTS
	//===================================================================
	/// <summary>An experience star rises from target; when it fades it flies to the gauge with the item's experience.</summary>
	public static void CreateExpStar(GameObject target, ItemList item)
	{
		ExperienceStar star = null;
		while (s_ExpStarPool.Count > 0 && star == null)
		{
			star = s_ExpStarPool.Pop();
		}
		if (star == null)
		{
			if (sInstance.m_ExpStarPrefab == null)
			{
				return;
			}
			star = Instantiate(sInstance.m_ExpStarPrefab).GetComponent<ExperienceStar>();
			if (star == null)
			{
				return;
			}
		}
		star.transform.parent = target.transform;
		star.transform.localPosition = Vector3.zero;
		star.m_GrowItem = (ItemListProperty)item;
		star.m_Recycle = true;
		star.gameObject.SetActive(true);
		star.Invoke("StartAlphaAnimation", 0f);
	}

	public static void RecycleExpStar(ExperienceStar star)
	{
		star.transform.parent = sInstance != null && sInstance.m_Game != null ? sInstance.m_Game.transform : null;
		star.gameObject.SetActive(false);
		s_ExpStarPool.Push(star);
	}

	/// <summary>A text (a price) rising from a spot of the island.</summary>
	public void CreateFieldText(Transform parent, string text, Color color, FieldText.IconType icon)
	{
		if (m_FieldTextPrefab == null)
		{
			return;
		}
		GameObject obj = Instantiate(m_FieldTextPrefab);
		obj.transform.parent = m_GameTextBox != null ? m_GameTextBox.transform : m_Game.transform;
		obj.GetComponent<FieldText>().SetParam(text, color, icon, parent.position);
	}

	/// <summary>A full-screen dialog has closed: the island is drawn again.</summary>
	public static void CameraFarOn()
	{
		if (sInstance != null && sInstance.m_MainCamera != null)
		{
			sInstance.m_MainCamera.enabled = true;
		}
	}

	/// <summary>A full-screen dialog covers the island: it is not drawn meanwhile.</summary>
	public static void CameraFarOff()
	{
		if (sInstance != null && sInstance.m_MainCamera != null)
		{
			sInstance.m_MainCamera.enabled = false;
		}
	}

	/// <summary>The camera zooms back to its default size, then moves to show the position.</summary>
	public void SetCameraPositionDiff(Vector3 position)
	{
		m_FromCameraPos = m_MainCamera.transform.position;
		m_ToCameraPos = new Vector3(position.x, position.y, m_FromCameraPos.z);
		m_FromCameraSize = m_MainCamera.orthographicSize;
		m_ToCameraSize = GameCamera.DEFAULT_SIZE;
		m_CameraSizeDeltaTime = 0f;
		m_CameraSizeFlag = true;
	}

	/// <summary>One step of the camera's move (Update): eased by m_CameraMoveRate over one second.</summary>
	private void CameraMove()
	{
		float t = 1f - Mathf.Pow(1f - m_CameraMoveDeltaTime, m_CameraMoveRate);
		m_MainCamera.transform.position = Vector3.Lerp(m_FromCameraPos, m_ToCameraPos, t);
	}

	private void CameraSize()
	{
		m_MainCamera.orthographicSize = Mathf.Lerp(m_FromCameraSize, m_ToCameraSize, m_CameraSizeDeltaTime);
		if (m_CameraSizeDeltaTime >= 1f)
		{
			m_FromCameraPos = m_MainCamera.transform.position;
		}
	}

	//===================================================================
	// STAR ROCKS
	//===================================================================
	/// <summary>The star rocks that stand on the island.</summary>
	private static List<RockManager> _GetStarRocks()
	{
		List<RockManager> list = new List<RockManager>();
		foreach (Transform child in _Children(sInstance.m_StarRockBox))
		{
			RockManager rock = child.GetComponent<RockManager>();
			if (rock != null && rock.m_RockType == RockManager.RockType.STAR)
			{
				list.Add(rock);
			}
		}
		return list;
	}

	/// <summary>The loaded star rocks show whether they were broken.</summary>
	private void CreateStarRock()
	{
		foreach (RockManager rock in _GetStarRocks())
		{
			rock.SettingRockStar();
		}
	}

	/// <summary>Star rocks fall on the cells (count of them), each with a present drawn from the server's table.</summary>
	public void SetUpStarRock(List<Vector2Int> coords, int count, RockstarMasterModel model)
	{
		GameObject prefab = GetItemPrefab(ItemNameCache.ToStringCache(ItemList.ROCKSTAR));
		if (prefab == null)
		{
			return;
		}
		for (int i = 0; i < count && i < coords.Count; i++)
		{
			ObjectManager obj = CreateItemObject(prefab, (int)ItemList.ROCKSTAR, coords[i], ItemNameCache.ToStringCache(ItemList.ROCKSTAR));
			if (obj == null)
			{
				continue;
			}
			obj.GetComponent<MeshCollider>().enabled = true;
			ObjectList.Add(obj);
			RockManager rock = obj.GetComponent<RockManager>();
			if (rock != null && model != null)
			{
				rock.SetItem(model, (int)(GetNowTime() / TimeSpan.TicksPerSecond) + i);
			}
		}
		AutoSave.SaveWhenNextFrame();
	}

	/// <summary>When the last star rock was broken.</summary>
	public static void SetStarRockTime(long time)
	{
		s_StarRockTime = time;
	}

	public static bool IsStarRockMax()
	{
		return _GetStarRocks().Count >= sInstance.ROCKSTAR_MAX_COUNT;
	}

	/// <summary>A star rock that has not been broken yet stands on the island.</summary>
	public static bool IsFirstStarRockExisting()
	{
		return _GetStarRocks().Any(c => !c.m_IsBroken);
	}

	//===================================================================
	// UPGRADES AND SWAPS
	//===================================================================
	/// <summary>The server's upgrade events go to the island's upgradable buildings.</summary>
	public void SetServerUpgradeEvent(List<UpgradeEventModel> models)
	{
		foreach (Transform child in _Children(UpgradeEventBox))
		{
			UpgradeEventManager manager = child.GetComponent<UpgradeEventManager>();
			if (manager != null)
			{
				manager.SetServerParam(models);
			}
		}
	}

	/// <summary>Builds the upgraded building (item) hidden beside the old one, until UpgradeObject swaps them.</summary>
	public ObjectManager ReadyUpgradeObject(ObjectManager oldObj, ItemList item)
	{
		GameObject prefab = GetItemPrefab(ItemNameCache.ToStringCache(item));
		if (prefab == null)
		{
			return null;
		}
		GameObject obj = Instantiate(prefab);
		obj.transform.name = obj.transform.name.Replace("(Clone)", string.Empty);
		obj.transform.parent = oldObj.transform.parent;
		obj.transform.localPosition = oldObj.transform.localPosition;
		obj.SetActive(false);
		ObjectManager newObj = obj.GetComponent<ObjectManager>();
		if (newObj != null)
		{
			newObj.m_Item = item;
			newObj.m_ObjectType = (int)item;
		}
		return newObj;
	}

	/// <summary>The upgraded building takes the old one's place on the map.</summary>
	public void UpgradeObject(ObjectManager oldObj, ObjectManager newObj, UpgradeEventManager manager)
	{
		if (oldObj == null || newObj == null)
		{
			return;
		}
		Vector2Int coord = oldObj.m_Coord;
		bool turned = oldObj.HasTurned;
		MapController.sInstance.SetObjectType(coord, oldObj.EdgeLength(), -1, oldObj);
		ObjectList.Remove(oldObj);
		oldObj.Destroy();
		newObj.gameObject.SetActive(true);
		SetObjectManager(newObj.gameObject, newObj.m_ObjectType, coord);
		if (turned != newObj.HasTurned)
		{
			newObj.ObjectTurn();
		}
		ObjectList.Add(newObj);
		AutoSave.SaveWhenNextFrame();
	}

	/// <summary>Builds the second island's cat shop of the bought colour, hidden, at the old one's place.</summary>
	private ObjectManager ReadySwapCatShop(ItemList item)
	{
		Transform old = GetCatShopTransforms().FirstOrDefault(c => c != null && c.GetComponent<ObjectManager>() != null);
		GameObject prefab = GetItemPrefab(ItemNameCache.ToStringCache(item));
		if (old == null || prefab == null)
		{
			return null;
		}
		GameObject obj = Instantiate(prefab);
		obj.transform.name = obj.transform.name.Replace("(Clone)", string.Empty);
		obj.transform.parent = m_CatShopBox.transform;
		obj.SetActive(false);
		return obj.GetComponent<ObjectManager>();
	}

	/// <summary>The old cat shop goes and the new colour stands in its place; the save keeps the colour.</summary>
	private void SwapCatShop(ItemList item, ObjectManager deco)
	{
		Transform old = GetCatShopTransforms().FirstOrDefault(c => c != null && c.GetComponent<ObjectManager>() != null && c.GetComponent<ObjectManager>() != deco);
		if (old == null || deco == null)
		{
			return;
		}
		ObjectManager oldObj = old.GetComponent<ObjectManager>();
		Vector2Int coord = oldObj.m_Coord;
		MapController.sInstance.SetObjectType(coord, oldObj.EdgeLength(), -1, oldObj);
		ObjectList.Remove(oldObj);
		oldObj.Destroy();
		deco.gameObject.SetActive(true);
		SetObjectManager(deco.gameObject, (int)item, coord);
		ObjectList.Add(deco);

		SaveDataModel_2 save = SaveDataManager.GetSaveData();
		if (save != null && save.m_secondIslandData != null)
		{
			CatShopInfo.KIND color = CatShopInfo.KIND.RED;
			switch (item)
			{
			case ItemList.CATSHOP2_GREEN:
				color = CatShopInfo.KIND.GREEN;
				break;
			case ItemList.CATSHOP2_BLUE:
				color = CatShopInfo.KIND.BLUE;
				break;
			case ItemList.CATSHOP2_PINK:
				color = CatShopInfo.KIND.PINK;
				break;
			}
			save.m_secondIslandData.catShopInfo.catShopColor = color;
		}
		AutoSave.SaveWhenNextFrame();
	}
}
