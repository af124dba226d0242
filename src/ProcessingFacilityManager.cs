using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A processing facility on the island (bakery, florist, bait factory ...), on the object named
/// after its item. The player orders goods in its popup (ProcessingFacilityUI): SetItem takes the
/// materials and queues the item (up to the facility's reservable count), the first queued item is
/// made over its making time (the item's WaitTime, or NewWaitTime in its NewFacilityId facility,
/// divided by the item's timeCoefficient), then waits at the facility until the player takes it.
/// A cat works at the facility while it makes goods (CharacterState_Facility reads the points below).
/// A bought facility is built for m_BuildTime seconds, then stands wrapped until it is tapped open;
/// an open facility counts as built (FacilityBuildController).
///
/// Seam with the island's tap handling (TouchController): a tap on the facility calls OnTap(), which
/// unwraps a finished building, gives the player the first finished item, or else opens the popup.
/// </summary>
public class ProcessingFacilityManager : MonoBehaviour
{
	private const long TICKS_PER_SECOND = 10000000L;

	/// <summary>Where and how long a working cat sits before and after its work (m_IsSitEnable).</summary>
	[Serializable]
	public class SitSettings
	{
		public Transform m_SitDownDirection;
		public Transform m_SitDirection;
		public float m_SitDownTime = 0.5f;
		public float m_SitWaitTime = 1f;
	}

	private enum STATE
	{
		OPEN,
		BUILDING,
		WRAPPING,
	}

	//	The facility.
	public int m_ProcessingFacilityId;
	public ItemList m_ProcessingFacilityItemList = ItemList.NONE;
	public bool m_HadBroken = false;
	[SerializeField]
	private float m_BuildTime = 0f;

	//	Where the working cat goes (facility-local points; CharacterState_Facility).
	public Vector3 GoCatTarget;
	public Vector3[] ExtendGoPath;
	public Transform m_WorkPoint;
	public Transform m_RunStartPoint;
	public Transform m_RunFinishPoint;
	public Transform[] m_RunMiddlePoint;
	public Vector3 m_NewWorkPoint;
	public bool m_jump;
	public Character.DIRECTION m_jumpDirection;
	public Character.DIRECTION m_workingDirection;
	public CharaAnime[] m_workAnimes = new CharaAnime[0];
	public CharaAnime m_PreWorkAnime = CharaAnime.Invalid;
	public bool m_IsSitEnable;
	public SitSettings m_SitSettings = new SitSettings();

	//	Looks.
	[SerializeField]
	private GameObject m_DoorOpened;
	[SerializeField]
	private GameObject m_DoorClosed;
	[SerializeField]
	private GameObject m_BuildingObject;
	[SerializeField]
	private GameObject m_WrappingObject;
	[SerializeField]
	private GameObject m_EnhanceEffect;
	[SerializeField]
	private exSprite[] m_CompletionItem = new exSprite[0];
	/// <summary>The spots where the shop's customers line up (GetBlankWaitLine).</summary>
	[SerializeField]
	private Vector3[] m_WaitLinePoints = new Vector3[0];

	//	Production.
	[HideInInspector]
	public List<ItemList> m_ItemMenuList = new List<ItemList>();
	/// <summary>The making time (seconds) of each queued item.</summary>
	[HideInInspector]
	public List<long> m_WaitTimeList = new List<long>();
	/// <summary>The making time of the item being made, and the seconds it has been made for.</summary>
	[HideInInspector]
	public long m_WaitTime = 0;
	[HideInInspector]
	public long m_DeltaTime = 0;
	/// <summary>When the item being made was begun (GameController.GetNowTime); 0 while idle.</summary>
	[HideInInspector]
	public long m_CookingStartTime = 0;

	private List<FacilityWaitItem> m_WaitItemList = new List<FacilityWaitItem>();
	private List<FacilityCompItem> m_CompletionItemList = new List<FacilityCompItem>();
	private STATE m_State = STATE.OPEN;
	private long m_BuildStartTime = 0;
	private bool m_ShortTimeFlag = false;
	private bool m_ShortTimeAllFlag = false;
	private FacilityCharaManager m_CharaManager;

	public bool IsBuilding
	{
		get { return m_State == STATE.BUILDING; }
	}

	public bool IsOpening
	{
		get { return m_State == STATE.OPEN; }
	}

	/// <summary>Something is queued, so a cat works here.</summary>
	public bool IsCreating
	{
		get { return m_State == STATE.OPEN && m_WaitItemList.Count > 0; }
	}

	public bool HasCompletedItem
	{
		get { return m_CompletionItemList.Count > 0; }
	}

	/// <summary>The facility may go into the box: nothing queued and nothing left to take.</summary>
	public bool CanStorage
	{
		get { return !IsCreating && !HasCompletedItem; }
	}

	public bool canEnhance
	{
		get { return FacilityEnhanceUtil.GetAllAbilitiesCount(m_ProcessingFacilityItemList) > 0; }
	}

	/// <summary>The facility has a door that the working cat opens and closes.</summary>
	public bool IsOpeningDoor
	{
		get { return m_DoorOpened != null && m_DoorClosed != null; }
	}

	void Awake()
	{
		if (m_ProcessingFacilityItemList == ItemList.NONE)
		{
			m_ProcessingFacilityItemList = FacilityUtil.FacilityId2ItemList((FACILITY_ID)m_ProcessingFacilityId);
		}
		m_CharaManager = GetComponentInChildren<FacilityCharaManager>(true);
	}

	void Start()
	{
		SetItemMenu();
		UpdateLooks();
		if (m_State == STATE.OPEN)
		{
			FacilityBuildController.sInstance.Add(m_ProcessingFacilityItemList);
		}
	}

	void Update()
	{
		if (m_State == STATE.BUILDING)
		{
			if (GameController.GetDiffTime(m_BuildStartTime) >= m_BuildTime)
			{
				m_State = STATE.WRAPPING;
				UpdateLooks();
			}
			return;
		}
		if (m_WaitItemList.Count == 0)
		{
			return;
		}

		if (m_ShortTimeAllFlag)
		{
			m_ShortTimeAllFlag = false;
			m_ShortTimeFlag = false;
			while (m_WaitItemList.Count > 0)
			{
				CompleteItem(GameController.GetNowTime());
			}
			return;
		}
		if (m_ShortTimeFlag)
		{
			m_ShortTimeFlag = false;
			// The item being made counts as made now.
			m_CookingStartTime = GameController.GetNowTime() - m_WaitTime * TICKS_PER_SECOND;
		}

		m_DeltaTime = GameController.GetDiffTime(m_CookingStartTime);
		if (m_DeltaTime < 0)
		{
			m_CookingStartTime = GameController.GetNowTime();
			m_DeltaTime = 0;
		}
		// Each item that was due while the game was away is made in turn; the time left over goes on
		// to the next one.
		while (m_WaitItemList.Count > 0 && m_DeltaTime >= m_WaitTime)
		{
			long over = m_DeltaTime - m_WaitTime;
			CompleteItem(GameController.GetNowTime() - over * TICKS_PER_SECOND);
			m_DeltaTime = (m_WaitItemList.Count > 0) ? over : 0;
		}
	}

	/// <summary>
	/// The goods the facility makes, by unlock level and then by object id.
	/// </summary>
	private void SetItemMenu()
	{
		m_ItemMenuList = new List<ItemList>();
		ItemListParam.InnerClass[] param = GameController.sInstance.m_ItemList.Param;
		for (int i = 0; i < param.Length; i++)
		{
			if (param[i].ItemList != ItemList.NONE && (param[i].FacilityId == m_ProcessingFacilityId || param[i].NewFacilityId == m_ProcessingFacilityId))
			{
				m_ItemMenuList.Add(param[i].ItemList);
			}
		}
		m_ItemMenuList.Sort((x, y) =>
		{
			if (param[(int)x].UnLockLevel == param[(int)y].UnLockLevel)
			{
				return param[(int)x].ObjectId - param[(int)y].ObjectId;
			}
			return param[(int)x].UnLockLevel - param[(int)y].UnLockLevel;
		});
	}

	public List<FacilityWaitItem> GetWaitItemList()
	{
		return m_WaitItemList;
	}

	public bool IsCreatingItem(ItemList item)
	{
		foreach (FacilityWaitItem waitItem in m_WaitItemList)
		{
			if (waitItem.item == item)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Takes the item's materials and queues it; false (nothing taken) when the queue is full, the
	/// facility is not open or a material is short.
	/// </summary>
	public bool SetItem(int itemId)
	{
		ItemList item = (ItemList)itemId;
		if (m_State != STATE.OPEN || GetFacilityReservableCount() <= m_WaitItemList.Count)
		{
			return false;
		}
		Dictionary<ItemList, int> materials = GetMaterials(item);
		if (!PlayerController.IsItemSufficient(materials))
		{
			return false;
		}
		foreach (KeyValuePair<ItemList, int> material in materials)
		{
			PlayerController.AddItemCount(material.Key, -material.Value);
		}

		float coefficient = (UnityEngine.Random.value < FacilityEnhanceUtil.GetAbilityValue((FACILITY_ID)m_ProcessingFacilityId, FacilityEnhanceUtil.ABILITY.SPEEDUP)) ? 2f : 1f;
		m_WaitItemList.Add(new FacilityWaitItem(item, coefficient));
		m_WaitTimeList.Add(GetMakingTime(item, coefficient));
		if (m_WaitItemList.Count == 1)
		{
			m_CookingStartTime = GameController.GetNowTime();
			m_WaitTime = m_WaitTimeList[0];
			m_DeltaTime = 0;
		}
		// An open popup of this facility shows the new reservation.
		if (ProcessingFacilityUI.isActive() && ProcessingFacilityUI.sInstance.m_FacilityManager == this)
		{
			ProcessingFacilityUI.sInstance.SetReserveSpace(m_WaitItemList, false);
		}
		return true;
	}

	/// <summary>
	/// What making the item takes: a florist's goods take the flowers drawn for them
	/// (FlowerBedSettingsUtil), other goods their Material_0..4.
	/// </summary>
	private Dictionary<ItemList, int> GetMaterials(ItemList item)
	{
		ItemListParam.InnerClass param = GameController.sInstance.m_ItemList.Param[(int)item];
		Dictionary<ItemList, int> materials = new Dictionary<ItemList, int>();
		if (param.AnyThingShopType == ShopType.FLOWER)
		{
			foreach (KeyValuePair<ItemList, int> material in FlowerBedSettingsUtil.I.LoadLotFloristGoods(item))
			{
				if (material.Key != ItemList.NONE)
				{
					materials.Add(material.Key, material.Value);
				}
			}
			return materials;
		}
		ItemList[] items = { param.Material_0, param.Material_1, param.Material_2, param.Material_3, param.Material_4 };
		int[] counts = { param.MaterialCount_0, param.MaterialCount_1, param.MaterialCount_2, param.MaterialCount_3, param.MaterialCount_4 };
		for (int i = 0; i < items.Length; i++)
		{
			if (items[i] != ItemList.NONE)
			{
				int count;
				materials.TryGetValue(items[i], out count);
				materials[items[i]] = count + counts[i];
			}
		}
		return materials;
	}

	private long GetMakingTime(ItemList item, float coefficient)
	{
		ItemListParam.InnerClass param = GameController.sInstance.m_ItemList.Param[(int)item];
		float time = (param.NewFacilityId == m_ProcessingFacilityId) ? param.NewWaitTime : param.WaitTime;
		return (long)Mathf.Ceil(time / coefficient);
	}

	/// <summary>
	/// The item being made is done (at the time given, from which the next one starts).
	/// </summary>
	private void CompleteItem(long nextStartTime)
	{
		m_CompletionItemList.Add(new FacilityCompItem(m_WaitItemList[0].item, false));
		m_WaitItemList.RemoveAt(0);
		m_WaitTimeList.RemoveAt(0);
		if (m_WaitItemList.Count > 0)
		{
			m_CookingStartTime = nextStartTime;
			m_WaitTime = m_WaitTimeList[0];
		}
		else
		{
			m_CookingStartTime = 0;
			m_WaitTime = 0;
			m_DeltaTime = 0;
		}
		SetCompletionItemIcon();

		// An open popup of this facility shows the shorter queue.
		if (ProcessingFacilityUI.isActive() && ProcessingFacilityUI.sInstance.m_FacilityManager == this)
		{
			ProcessingFacilityUI.sInstance.SetReserveSpace(m_WaitItemList, true);
		}
	}

	/// <summary>
	/// What the save keeps of the production (GameController.SaveAll): the queued items with their
	/// speed, the made ones not yet taken, and when the first queued one was begun.
	/// </summary>
	public void GetQueueSaveData(SaveDataModel_2.ObjectData data)
	{
		data.queue = m_WaitItemList.ConvertAll(w => (int)w.item).ToArray();
		data.queueRate = m_WaitItemList.ConvertAll(w => w.timeCoefficient).ToArray();
		data.made = m_CompletionItemList.ConvertAll(c => (int)c.item).ToArray();
		data.plantTime = m_CookingStartTime;
	}

	/// <summary>The production comes back from the save (before Start); Update makes what fell due meanwhile.</summary>
	public void SetQueueSaveData(SaveDataModel_2.ObjectData data)
	{
		for (int i = 0; data.queue != null && i < data.queue.Length; i++)
		{
			float rate = (data.queueRate != null && i < data.queueRate.Length) ? data.queueRate[i] : 1f;
			m_WaitItemList.Add(new FacilityWaitItem((ItemList)data.queue[i], rate));
			m_WaitTimeList.Add(GetMakingTime((ItemList)data.queue[i], rate));
		}
		for (int i = 0; data.made != null && i < data.made.Length; i++)
		{
			m_CompletionItemList.Add(new FacilityCompItem((ItemList)data.made[i], false));
		}
		m_CookingStartTime = m_WaitItemList.Count > 0 ? data.plantTime : 0;
		m_WaitTime = m_WaitTimeList.Count > 0 ? m_WaitTimeList[0] : 0;
		SetCompletionItemIcon();
	}

	private void SetCompletionItemIcon()
	{
		for (int i = 0; i < m_CompletionItem.Length; i++)
		{
			bool show = i < m_CompletionItemList.Count;
			m_CompletionItem[i].gameObject.SetActive(show);
			if (show)
			{
				SpriteUtility.SetItemSprite3(m_CompletionItem[i], m_CompletionItemList[i].isRareItem ? ItemList.FACILITYENHANCERAREITEM : m_CompletionItemList[i].item, ItemMaterialType.Default);
			}
		}
	}

	/// <summary>
	/// A tap on the facility: a wrapped one opens, else the player takes the first finished item
	/// (its FacilityItemCount, at least one, and its experience), else the popup opens.
	/// </summary>
	public void OnTap()
	{
		if (m_State == STATE.BUILDING)
		{
			return;
		}
		if (m_State == STATE.WRAPPING)
		{
			m_State = STATE.OPEN;
			UpdateLooks();
			FacilityBuildController.sInstance.Add(m_ProcessingFacilityItemList);
			TutorialController.OnBuildCompletion(Tutorial.BuildingType.FACILITY);
			return;
		}
		if (HasCompletedItem)
		{
			ItemList item = m_CompletionItemList[0].item;
			ItemListParam.InnerClass param = GameController.sInstance.m_ItemList.Param[(int)item];
			if (PlayerController.AddItemCount(item, Mathf.Max(1, param.FacilityItemCount)))
			{
				m_CompletionItemList.RemoveAt(0);
				SetCompletionItemIcon();
				PlayerController.AddExperience(param.ExperiencePoint);
			}
			return;
		}
		if (IsBaitFactory())
		{
			Tutorial_FishingCreateBait.OnTapBaitFactory();
			Tutorial_FishingLostBait.OnTapBaitFactory();
		}
		ProcessingFacilityUI ui = ProcessingFacilityUI.sInstance;
		if (ui != null)
		{
			ui.OpenUI(this);
			TutorialController.OnPopUpOpen(Tutorial.PopupType.FACILITY, name);
		}
	}

	/// <summary>
	/// The facility was bought: it is built first.
	/// </summary>
	public void PurchaseSet()
	{
		m_State = STATE.BUILDING;
		m_BuildStartTime = GameController.GetNowTime();
		UpdateLooks();
	}

	/// <summary>
	/// The facility was placed again from the box: it stands open and empty.
	/// </summary>
	public void StartSet()
	{
		m_State = STATE.OPEN;
		m_WaitItemList.Clear();
		m_WaitTimeList.Clear();
		m_CompletionItemList.Clear();
		m_CookingStartTime = 0;
		m_WaitTime = 0;
		m_DeltaTime = 0;
		UpdateLooks();
	}

	public bool IsWrapping()
	{
		return m_State == STATE.WRAPPING;
	}

	private void UpdateLooks()
	{
		if (m_BuildingObject != null)
		{
			m_BuildingObject.SetActive(m_State == STATE.BUILDING);
		}
		if (m_WrappingObject != null)
		{
			m_WrappingObject.SetActive(m_State == STATE.WRAPPING);
		}
		CloseDoor();
		SetCompletionItemIcon();
	}

	public bool IsBaitFactory()
	{
		return m_ProcessingFacilityId == (int)FACILITY_ID.FISHBAITFACTORY;
	}

	public int GetFacilityReservableCount()
	{
		return PlayerController.GetFacilityReservableCount(m_ProcessingFacilityId);
	}

	/// <summary>
	/// One more queue slot (bought with premium currency).
	/// </summary>
	public void AddFacilityCount()
	{
		PlayerController.AddFacilityCount(m_ProcessingFacilityId);
	}

	public void SendAddFacilityCountActionLog(string useRuby)
	{
		WebRequest.sInstance.sendAddFacillityCountActionLog(ItemNameCache.ToStringCache(m_ProcessingFacilityItemList), GetFacilityReservableCount(), useRuby);
	}

	/// <summary>The item being made is finished at once (next frame).</summary>
	public void SetShortTimeFlag()
	{
		m_ShortTimeFlag = true;
	}

	/// <summary>Every queued item is finished at once (next frame).</summary>
	public void SetShortTimeAllFlag()
	{
		m_ShortTimeAllFlag = true;
	}

	public void SendSkipTimeActionLog(bool isSkipAll, string useRuby, UseRubyType useRubyType)
	{
		ItemList item = (m_WaitItemList.Count > 0) ? m_WaitItemList[0].item : ItemList.NONE;
		int count = isSkipAll ? m_WaitItemList.Count : 1;
		WebRequest.sInstance.sendSkiptimeActionLog(useRubyType.ToString(), ItemNameCache.ToStringCache(item), ItemNameCache.ToStringCache(m_ProcessingFacilityItemList), count, useRuby);
	}

	/// <summary>
	/// The first free spot of the customers' line other than except, or -1 when there is none.
	/// </summary>
	public int GetBlankWaitLine(int except)
	{
		for (int i = 0; i < m_WaitLinePoints.Length; i++)
		{
			if (i != except)
			{
				return i;
			}
		}
		return -1;
	}

	public void OpenDoor()
	{
		if (IsOpeningDoor)
		{
			m_DoorOpened.SetActive(true);
			m_DoorClosed.SetActive(false);
		}
	}

	public void CloseDoor()
	{
		if (IsOpeningDoor)
		{
			m_DoorOpened.SetActive(false);
			m_DoorClosed.SetActive(true);
		}
	}

	/// <summary>The cat has begun its work: the facility's machine moves.</summary>
	public void StartWorking()
	{
		if (m_CharaManager != null)
		{
			m_CharaManager.AllMaterialActiveOnOff(true);
			m_CharaManager.PlayAnimation(m_ProcessingFacilityId);
		}
	}

	/// <summary>The work is over and the cat leaves.</summary>
	public void FinishWorkingCat()
	{
		if (m_CharaManager != null)
		{
			m_CharaManager.AllMaterialActiveOnOff(false);
		}
	}

	/// <summary>
	/// The facility was turned over: the cat's points that are plain offsets turn with it (the
	/// child points turn with the object).
	/// </summary>
	public void ObjectTurn()
	{
		GoCatTarget.x = -GoCatTarget.x;
		m_NewWorkPoint.x = -m_NewWorkPoint.x;
		if (ExtendGoPath != null)
		{
			for (int i = 0; i < ExtendGoPath.Length; i++)
			{
				ExtendGoPath[i].x = -ExtendGoPath[i].x;
			}
		}
	}

	public void LevelUpAbility(FacilityEnhanceUtil.ABILITY ability)
	{
		Dictionary<string, FacilityCommonModel.FacilityEnhanceSaveDataModel> enhance = SaveDataManager.GetSaveData().m_commonData.facilityCommonData.enhance;
		string id = m_ProcessingFacilityId.ToString();
		string lv = ((int)ability).ToString();
		if (!enhance.ContainsKey(id))
		{
			enhance.Add(id, new FacilityCommonModel.FacilityEnhanceSaveDataModel());
		}
		int level;
		enhance[id].lv.TryGetValue(lv, out level);
		enhance[id].lv[lv] = level + 1;
	}

	public void StartEnhanceLevelUpEffect()
	{
		if (m_EnhanceEffect != null)
		{
			GameObject effect = Instantiate(m_EnhanceEffect);
			effect.transform.parent = transform;
			effect.transform.localPosition = new Vector3(0f, 0f, -1f);
		}
	}
}
