/*
 * Runs the controller's per-frame work and creates placed objects from item prefabs. Update
 * throttles a queue of deferred actions to a batch every few frames while no shop or dialog panel
 * is open, then releases memory and re-checks decoration parts once the queue drains. It also
 * steps camera animations, handles quitting on Escape, shows level-ups and summons a tram when
 * another area changes. Purchases, repositioning and custom decoration parts each instantiate a
 * cached prefab, choose a parent container by item or component type, then pass through
 * SetUpObjectManager for grid placement before handing the object to the touch controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// ゲームのコマンド操作管理.
/// </summary>
public partial class GameController : MonoBehaviour
{
	void Update()
	{
		// Deferred actions are paused while either panel is open, so they never run behind a shop
		// or dialog.
		bool isPlayAble = true;
		if ((ShopDialog.sInstance != null) && (ShopDialog.sInstance.GetState() == PanelState.OPENED)) { isPlayAble = false; }
		if ((DialogBase.sInstance != null) && (DialogBase.sInstance.GetState() == PanelState.OPENED)) { isPlayAble = false; }

		if (m_lateAction.Count > 0) {
			if (isPlayAble) {
				// The countdown is in frames, not seconds, and only runs while play is allowed.
				m_lateActionTime -= 1;
				if (m_lateActionTime <= 0) {
					List<LateAction> removeActList = new List<LateAction>();
					int cnt;
					// Runs at most LATE_ACT_CNT actions from the front of the queue per batch; a
					// shorter queue simply runs all of them.
					for (cnt = 0; (cnt < LATE_ACT_CNT) && (cnt < m_lateAction.Count); cnt++) {
						m_lateAction[cnt].func(m_lateAction[cnt].argv);
						removeActList.Add(m_lateAction[cnt]);

						// argv must be a boxed Vector2Int, or this cast throws; the coordinate is
						// released from m_lateCoords once its action has run.
						if (m_lateCoords.Contains((Vector2Int)m_lateAction[cnt].argv)) {
							m_lateCoords.Remove((Vector2Int)m_lateAction[cnt].argv);
						}
					}

					// The window is taken before removal. Example: with 25 queued and LATE_ACT_CNT
					// 10, the window is 15 to 24, so a listed count of 20 forces a collection and
					// asset unload once for this batch.
					int startIndex = m_lateAction.Count - LATE_ACT_CNT;
					int endIndex = m_lateAction.Count;
					foreach (int releaseCnt in m_releaseCntList) {
						if ((startIndex <= releaseCnt) && (releaseCnt < endIndex)) {
							System.GC.Collect();
							Resources.UnloadUnusedAssets();
							break;
						}
					}
					// Removal is deferred to this loop so the indices used above stay valid while
					// the batch runs.
					foreach (LateAction act in removeActList) {
						m_lateAction.Remove(act);
					}

					// Once the queue is empty, all three decoration-part groups re-check their
					// parts and the timed memory releases begin.
					if (m_lateAction.Count <= 0) {
						m_UnderConnectDecoPart.AllDecoPartCheck();
						m_ConnectDecoPart.AllDecoPartCheck();
						m_ConnectTileDecoPart.AllDecoPartCheck();
						// Started by name, so the string must match the coroutine method below.
						StartCoroutine("UnloadResourceRoutine");
					}
					m_lateActionTime = LATE_ACT_FRAME;
				}
			}
		}

		// Runs SecondStart once, on the first frame after the flag is set, then clears it.
		if (m_SecondStartFlag) {
			SecondStart();
			m_SecondStartFlag = false;
		}

		if (m_CameraMoveFlag) {
			m_CameraMoveDeltaTime += UnityEngine.Time.deltaTime;
			// Progress is clamped to exactly 1.0, so the exact equality test below holds on the
			// final frame and CameraMove sees the end value before the reset.
			if (m_CameraMoveDeltaTime >= 1.0f) {
				m_CameraMoveDeltaTime = 1.0f;
				m_CameraMoveFlag = false;
			}
			CameraMove();
			if (m_CameraMoveDeltaTime == 1.0f) {
				m_CameraMoveDeltaTime = 0.0f;
			}
		}
		if (m_CameraSizeFlag) {
			m_CameraSizeDeltaTime += UnityEngine.Time.deltaTime;
			if (m_CameraSizeDeltaTime >= 1.0f) {
				m_CameraSizeDeltaTime = 1.0f;
				m_CameraSizeFlag = false;
			}
			CameraSize();
			if (m_CameraSizeDeltaTime == 1.0f) {
				m_CameraSizeDeltaTime = 0.0f;
				// A finished size animation chains straight into a move animation at full rate on
				// the next frame.
				m_CameraMoveRate = 1.0f;
				m_CameraMoveFlag = true;
			}
		}

		if ((m_Quit == true) && Input.GetKeyDown(KeyCode.Escape)) {
			// Quitting is refused while any dialog panel is foremost or the processing facility UI
			// is open; a pending purchase in moving mode is cancelled first.
			if ((Singleton<DialogManager>.I.ForefrontPanel == null) && (UIController.IsOpenProcessingFacilityUI() == false)) {
				if (TouchController.IsMovingMode() && (TouchController.sInstance.GetPurchaseFlag() == true)) {
					TouchController.sInstance.SetPurchaseFlag(false);
					TouchController.SetRubyRubyPurchaseFlag(false);
				}
				Native.applicationQuit();
			}
		}

		if (PlayerController.GetLvUpFlag() && IsTouchFree()) {
			UIController.OpenDialog("DialogLevelUp");
			EL_Singleton<SoundManager>.GetInstance().PlayJingle(SoundManager.JINGLE.LevelUp);
			// Returning here skips the mission update and the internal time check for this frame.
			return;
		} else {
			// 他エリアの建物の追加がされたかどうか
			if (m_isCheckSecondBuild || m_isCheckSecondCustomer) {
				// Counts frames; the checks below run once every OTHER_MAP_CHECK_TIMER frames.
				m_checkTimer++;
				if (m_checkTimer >= OTHER_MAP_CHECK_TIMER) {
					bool isResult = false;
					if (m_isCheckSecondBuild) {
						// Elapsed time since m_startTime is compared with the build timer; either
						// this or a new customer is enough to summon the tram.
						long now = GetDiffTime(m_startTime);
						if (now >= m_otherMapBuildTimer) { isResult = true; }
					}
					if (m_isCheckSecondCustomer) { if (CustomerManager.sInstance.HasNewCustomer()) { isResult = true; } }

					//トラム予約
					if (isResult) {
						TramController tram = MapController.I.GetTramObject();
						if (tram != null) {
							tram.SummonApronTram();
							// The flags are cleared only when a tram exists, so without one the
							// check repeats on the next period.
							m_isCheckSecondBuild = false;
							m_isCheckSecondCustomer = false;
						}
					}
					m_checkTimer = 0;
				}
			}
		}

		MissionController.I.Update();

		// 内部時間のチェック＆リミッタ
		SaveDataMaintenance.UpdateInternal(this);

	}

	IEnumerator UnloadResourceRoutine()
	{
		// The waits run one after another, so the times add up. Example: intervals 1 and 2 release
		// memory at 1 s and 3 s after the start.
		foreach (float t in m_releaseTimeList) {
			yield return new WaitForSeconds(t);
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
		}
	}

	public void GetMyIslandSuccess()
	{
		UIController.OpenDialog("DialogLineMatchingMenu", null);
		// Clearing the flag lets CheckLineMatching send another request.
		isGetMyIslandAccess = false;
	}

	public void GetMyIslandfailed()
	{
		Debug.Log("GetMyIslandfailedError");
		UIController.OpenOkDialogStartCoroutine(string.Empty, GameString.GetString("INVITE_MYISLAND_ERROR_TEXT1", false, true));
		// Failure also clears the flag, so a later frame of CheckLineMatching can retry.
		isGetMyIslandAccess = false;

	}

	/// <summary>
	/// Returns true when some other fishing rod, unlocked at the current fishing level, has a
	/// larger WaitTime than rod. Example: rod has WaitTime 5 and an unlocked rod has 8, giving
	/// true.
	/// </summary>
	public bool checkRod1(ItemList rod)
	{
		var ret = false;

		//釣り竿リストを取得
		ItemListParam param = sInstance.m_ItemList;
		var fishingRodParam = param.Param;
		var fishingParam = fishingRodParam.Where(c => c.ShopType == ShopType.FISHINGROD).ToList();
		// Looked up in the full item list; rod must be present there, since rodData is used
		// without a null check.
		var rodData = fishingRodParam.FirstOrDefault(c => c.ObjectName == rod);
		for (var i = 0; i < fishingParam.Count; i++) {
			FishingRodParam.Param rodParam;
			rodParam = FishingController.GetRodParam(fishingParam[i].ObjectName);
			// Rods with no rod parameters or above the current fishing level are skipped.
			if (rodParam != null && rodParam.UnlockFishingLevel <= FishingController.GetLevel()) {
				if ((rod != fishingParam[i].ObjectName) && (rodData.WaitTime < fishingParam[i].WaitTime)) {
					return true;
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Same comparison as checkRod1, but it considers rods the player has bought instead of rods
	/// unlocked by level.
	/// </summary>
	public bool checkRod2(ItemList rod)
	{
		var ret = false;
		//釣り竿リストを取得
		ItemListParam param = sInstance.m_ItemList;
		var fishingRodParam = param.Param;
		var fishingParam = fishingRodParam.Where(c => c.ShopType == ShopType.FISHINGROD).ToList();
		var rodData = fishingRodParam.FirstOrDefault(c => c.ObjectName == rod);
		for (var i = 0; i < fishingParam.Count; i++) {
			// Purchase status is looked up by the rod's enum name as a string.
			if (FishingController.GetRodBuyStatus(fishingParam[i].ObjectName.ToString())) {
				if (rod != fishingParam[i].ObjectName) {
					FishingRodParam.Param rodParam;
					rodParam = FishingController.GetRodParam(fishingParam[i].ObjectName);
					if ((rodParam != null) && (rodData.WaitTime < fishingParam[i].WaitTime)) {
						return true;
					}
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Polls once per frame, after an initial one-second delay, for as long as the token check
	/// reports a pending match.
	/// </summary>
	public IEnumerator CheckLineMatching()
	{
		yield return new WaitForSeconds(1.0f);

		// At most one island request is in flight: isGetMyIslandAccess is set before the call and
		// cleared only by the success or failure callback.
		while (LINEMatching.CheckLineMatchingToken()) {
			if (BootController.sInstance != null) {
				//貴重品ポップアップとポシャンすると重なってしまうので対策しています
				if ((BootController.sInstance.m_opening == null) && (Singleton<DialogManager>.I.ForefrontPanel == null) && (!isGetMyIslandAccess)) {
					isGetMyIslandAccess = true;
					//招待データのサーバー参照から取得する
					WebRequest.sInstance.GetMyIsland(
						(result) => {
							GetMyIslandSuccess();
						},
						() => {
							GetMyIslandfailed();
						},
					true);
					// Invite data is saved right after the request is issued, without waiting for
					// its result.
					WebRequest.sInstance.SaveFriendInviteData();
				}
			} else if ((Singleton<DialogManager>.I.ForefrontPanel == null) && (!isGetMyIslandAccess)) {
				isGetMyIslandAccess = true;
				//招待データのサーバー参照から取得する
				WebRequest.sInstance.GetMyIsland(
					(result) => {
						GetMyIslandSuccess();
					},
					() => {
						GetMyIslandfailed();
					},
				true);
				WebRequest.sInstance.SaveFriendInviteData();
			}
			yield return null;
		}
	}

	/// <summary>
	/// Caches prefabs by resource path. A failed load is not cached, so a missing name calls
	/// Resources.Load again on every request.
	/// </summary>
	public GameObject GetItemPrefab(string prefabName)
	{
		if (m_ItemPrefabs.ContainsKey(prefabName)) {
			return m_ItemPrefabs[prefabName];
		}
		GameObject prefab = Resources.Load(prefabName) as GameObject;
		if (prefab != null) {
			m_ItemPrefabs.Add(prefabName, prefab);
		}
		return prefab;
	}

	/// <summary>
	/// Returns a copy, so callers may iterate it while the cache keeps growing.
	/// </summary>
	public List<KeyValuePair<string, GameObject>> GetItemPrefabList()
	{
		List<KeyValuePair<string, GameObject>> list = new List<KeyValuePair<string, GameObject>>();
		foreach (KeyValuePair<string, GameObject> kv in m_ItemPrefabs) {
			list.Add(kv);
		}
		return list;
	}

	public ObjectManager ItemPurchase(ItemList item, bool isRubyPrice, bool hasTurned, Vector2Int initCoord)
	{
		// Fills the prefab cache with the common building and tree prefabs before any purchase.
		LoadPresetPrefabs();

		ObjectManager sMObj = null;
		// During forced placement a field purchase creates four fields, and m_FieldSoundCount
		// holds 0 to 3 while each is built; only the last one is returned.
		if ((item == ItemList.FIELD) && (ForceDispositionManager.IsEnded == false)) {
			m_FieldSoundCount = 0;
            while (m_FieldSoundCount < 4) {
				sMObj = ItemPurchaseDetail(item, isRubyPrice, hasTurned, initCoord);
				m_FieldSoundCount++;
			}
		} else {
			sMObj = ItemPurchaseDetail(item, isRubyPrice, hasTurned, initCoord);
		}

		return sMObj;
	}

	private void LoadPresetPrefabs()
	{
		// BUILDING
		GetItemPrefab(ItemNameCache.ToStringCache(ItemList.FIELD));
		GetItemPrefab(ItemNameCache.ToStringCache(ItemList.FLOWERBED));
		GetItemPrefab(ItemNameCache.ToStringCache(ItemList.CHICKENCOOP));
		GetItemPrefab(ItemNameCache.ToStringCache(ItemList.APIARY));
		GetItemPrefab(ItemNameCache.ToStringCache(ItemList.COWPASTURE));
		GetItemPrefab(ItemNameCache.ToStringCache(ItemList.PIGPEN));
		GetItemPrefab(ItemNameCache.ToStringCache(ItemList.BANANATREE));

		// Tree
		GetItemPrefab(ItemNameCache.ToStringCache(ItemList.APPLETREE));
		GetItemPrefab(ItemNameCache.ToStringCache(ItemList.CACAOTREE));
		GetItemPrefab(ItemNameCache.ToStringCache(ItemList.COCONUTTREE));
		GetItemPrefab(ItemNameCache.ToStringCache(ItemList.ALMONDTREE));
		GetItemPrefab(ItemNameCache.ToStringCache(ItemList.FIELD));
		GetItemPrefab(ItemNameCache.ToStringCache(ItemList.PEARTREE));
		GetItemPrefab(ItemNameCache.ToStringCache(ItemList.ALMONDTREE));
	}

	/// <summary>
	/// Returns null when the prefab can't be loaded; otherwise it builds, parents and places the
	/// object and hands it to the touch controller.
	/// </summary>
	private ObjectManager ItemPurchaseDetail(ItemList item, bool isRubyPrice, bool hasTurned, Vector2Int initCoord)
	{
		GameObject prefab = GetItemPrefab(ItemNameCache.ToStringCache(item));
		if (prefab == null) {
			return null;
		}
		// Param is indexed by the enum value, so it must hold one entry per ItemList value in enum
		// order.
		ShopType shopType = m_ItemList.Param[(int)item].ShopType;

		GameObject itemObject = Instantiate(prefab);
		// Strips the clone suffix so the object name matches the prefab name.
		itemObject.transform.name = itemObject.transform.name.Replace("(Clone)", string.Empty);

		// Component
		DecoPartConnect connect = itemObject.GetComponent<DecoPartConnect>();
		DecoPartTile tile = itemObject.GetComponent<DecoPartTile>();
		EventBreedManager eventBreed = itemObject.GetComponent<EventBreedManager>();
        UpgradeEventManager upgradeEvent = itemObject.GetComponent<UpgradeEventManager>();

        // 畑
        if (item == ItemList.FIELD) {
			FieldManager field = itemObject.GetComponent<FieldManager>();
			if (field != null) {
				field.m_State = FieldManager.FieldState.NONE;
				// The field ID is the child count before reparenting. Example: with 3 fields
				// already present, the new field gets ID 3.
				field.m_FieldId = m_FieldBox.transform.childCount;
				field.m_GrowItem = ItemList.NONE;
			}
			itemObject.transform.parent = m_FieldBox.transform;
		} else if (item == ItemList.FLOWERBED) {    // ラベンダーの花壇
			FlowerBedManager flowerbed = itemObject.GetComponent<FlowerBedManager>();
			if (flowerbed != null) {
				flowerbed.m_GrowState = FlowerBedManager.GrowState.NONE;
				flowerbed.m_FieldId = m_FlowerBedBox.transform.childCount;
				flowerbed.m_GrowItem = ItemList.NONE;
			}
			itemObject.transform.parent = m_FlowerBedBox.transform;
		} else if (item == ItemList.CHICKENCOOP) {  // 養鶏場
			DomesticAnimalManager dom = itemObject.GetComponent<DomesticAnimalManager>();
			if (dom != null) {
				// Animal buildings number themselves the same way from their box's child count;
				// only the chicken coop also runs FirstStartSet.
				dom.m_DomesticAnimalProperId = m_ChickenCoopBox.transform.childCount;
				dom.transform.parent = m_ChickenCoopBox.transform;
				dom.FirstStartSet();
			}
		} else if (item == ItemList.APIARY) {   // 養蜂場
			DomesticAnimalManager dom = itemObject.GetComponent<DomesticAnimalManager>();
			if (dom != null) {
				dom.m_DomesticAnimalProperId = m_ApiaryBox.transform.childCount;
				dom.transform.parent = m_ApiaryBox.transform;
			}
		} else if (item == ItemList.COWPASTURE) {   // 牧場
			DomesticAnimalManager dom = itemObject.GetComponent<DomesticAnimalManager>();
			if (dom != null) {
				dom.m_DomesticAnimalProperId = m_CowPastureBox.transform.childCount;
				dom.transform.parent = m_CowPastureBox.transform;
			}
		} else if (item == ItemList.PIGPEN) {       // 畜舎
			DomesticAnimalManager dom = itemObject.GetComponent<DomesticAnimalManager>();
			if (dom != null) {
				dom.m_DomesticAnimalProperId = m_PigPenBox.transform.childCount;
				dom.transform.parent = m_PigPenBox.transform;
			}
		}
		// Tree
		else if (ItemUtility.IsTreeItem(item)) {
			itemObject.transform.parent = m_ValuableTreeBox.transform;
		}
		else if (eventBreed != null) {
            itemObject.transform.parent = EventBreedBox.transform;
		}
        else if (upgradeEvent != null)
        {
            itemObject.transform.parent = UpgradeEventBox.transform;
        }
		else if (connect != null) {
			itemObject.transform.parent = m_ConnectDecoPart.gameObject.transform;

			// Road parts go under the lower connected group; other connected parts that are also
			// tiles go to the tile box.
			if (MapController.sInstance.IsRoadObject(item)) {
				itemObject.transform.parent = m_UnderConnectDecoPart.gameObject.transform;
			} else if (tile != null) {
				itemObject.transform.parent = m_TileBox.transform;
			}
		} else if (tile != null) {
			itemObject.transform.parent = m_TileBox.transform;
		}
		// 紹介所
		else if (ItemUtility.IsSecondIslandCatShop(item)) {
			itemObject.transform.parent = m_CatShopBox.transform;
		}else if(shopType == ShopType.PRODUCT_MAIN) {
			FacilityDecoMain facility = itemObject.GetComponent<FacilityDecoMain>();
			if(facility != null) {
				facility.PurchaseSet();
                facility.transform.parent = m_FacilityDecoBox.transform;
			}
		} else if (shopType == ShopType.PRODUCT_SUB) {
			FacilityDecoSub facility = itemObject.GetComponent<FacilityDecoSub>();
			if (facility != null) {
                facility.transform.parent = m_FacilityDecoBox.transform;
			}
		} else if (shopType == ShopType.EASEL) {
			itemObject.transform.parent = m_easelTrans;
		} else if (shopType == ShopType.BUILDING) {
			// Building components are checked in priority order, and only processing and amusement
			// facilities get PurchaseSet.
			var facility = itemObject.GetComponent<ProcessingFacilityManager>();
			var amuseFacility = itemObject.GetComponent<AmuseBuildingManager>();
			var flowerDictionary = itemObject.GetComponent<FlowerDictionary>();
			var missionBoard = itemObject.GetComponent<MissionBoard>();
			var facilityEnhancer = itemObject.GetComponent<FacilityEnhancer>();
			if (facility != null) {
				facility.PurchaseSet();
				facility.transform.parent = FacilityBox.gameObject.transform;
			} else if (amuseFacility != null) {
				amuseFacility.PurchaseSet();
				amuseFacility.transform.parent = AmuseBox.transform;
			} else if (flowerDictionary != null) {
				flowerDictionary.transform.parent = FlowerDictionaryBox.transform;
			} else if (missionBoard != null) {
				missionBoard.transform.parent = MissionBoardBox.transform;
			} else if (facilityEnhancer != null) {
				facilityEnhancer.transform.parent = FacilityEnhancerBox.transform;
			}
		}
		else {
			// Items that match no branch are placed directly under the game root.
			itemObject.transform.parent = m_Game.transform;
		}
		ObjectManager smObj = itemObject.GetComponent<ObjectManager>();
		if (smObj != null) {
			SetUpObjectManager(smObj, item, initCoord, hasTurned);
		}

		// The second argument is true here, unlike ItemReposit; the third passes on whether the
		// item was priced in rubies.
		TouchController.sInstance.ItemDisposition(itemObject, true, isRubyPrice);

		return smObj;
	}

	/// <summary>
	/// Recreates an already-owned item for placement, returning null if its prefab can't load; the
	/// touch controller is involved only when touch is true.
	/// </summary>
	public ObjectManager ItemReposit(ItemList item, bool hasTurned, Vector2Int initCoord, bool touch)
	{
		GameObject prefab = GetItemPrefab(ItemNameCache.ToStringCache(item));
		if (prefab == null) {
			return null;
		}
		ShopType shopType = m_ItemList.Param[(int)item].ShopType;

		GameObject itemObject = Instantiate(prefab);
		itemObject.transform.name = itemObject.transform.name.Replace("(Clone)", string.Empty);

		// Component
		DecoPartConnect connect = itemObject.GetComponent<DecoPartConnect>();
		DecoPartTile tile = itemObject.GetComponent<DecoPartTile>();

		// The game root is the default parent, replaced by the first matching branch below.
		itemObject.transform.parent = m_Game.transform;
		if (item == ItemList.FIELD) {
			itemObject.transform.parent = m_FieldBox.transform;
		} else if (item == ItemList.FLOWERBED) {
			itemObject.transform.parent = m_FlowerBedBox.transform;
		} else if (item == ItemList.FACILITYENHANCER) {
			itemObject.transform.parent = FacilityEnhancerBox.transform;
		}else if (TouchController.IsFacility(item.ToString())) {
            itemObject.transform.parent = FacilityBox.gameObject.transform;
		} else if (TouchController.IsFacilityDeco(item.ToString())) {
			itemObject.transform.parent = m_FacilityDecoBox.transform;
		} else if(TouchController.IsEasel(item)) {
			itemObject.transform.parent = m_easelTrans;
			// Easels also update the saved easel ID.
			SaveDataManager.UpdateEaselID(item);
		} else if (ItemUtility.IsSecondIslandCatShop(item)) {
			itemObject.transform.parent = m_CatShopBox.transform;
		}else if (shopType == ShopType.EVENTBREED) {
            itemObject.transform.parent = EventBreedBox.transform;
        }
        else if (shopType == ShopType.UPGRADEEVENT)
        {
            itemObject.transform.parent = UpgradeEventBox.transform;
        }
        // This chain stands apart from the one above, so a connected or tile component overrides
        // any parent chosen there.
        if (connect != null) {
			itemObject.transform.parent = m_ConnectDecoPart.gameObject.transform;

			if (MapController.sInstance.IsRoadObject(item)) {
				itemObject.transform.parent = m_UnderConnectDecoPart.gameObject.transform;
			} else if (tile != null) {
				itemObject.transform.parent = m_TileBox.transform;
			}
		} else if (tile != null) {
			itemObject.transform.parent = m_TileBox.transform;
		}

		var processingFacility = itemObject.GetComponent<ProcessingFacilityManager>();
		if (processingFacility != null) {
			// A relocated processing facility is reset to unbroken and restarted.
			processingFacility.m_HadBroken = false;
			processingFacility.StartSet();
		}
		var facility = itemObject.GetComponent<FacilityDecoMain>();
		if(facility != null) {
			facility.DisableFirstApply();
		}

		ObjectManager smObj = itemObject.GetComponent<ObjectManager>();
		if (smObj != null) {
			smObj.SetBuySelectFlag();
			SetUpObjectManager(smObj, item, initCoord, hasTurned);
		}

		if (touch) {
			TouchController.sInstance.ItemDisposition(itemObject, false, false);
		}

		return smObj;
	}

	/// <summary>
	/// Vector2Int.minValue acts as "no coordinate": the grid point nearest the camera is used
	/// instead.
	/// </summary>
	void SetUpObjectManager(ObjectManager objManager, ItemList item, Vector2Int initCoord, bool hasTurned)
	{
		Vector2Int coord = Vector2Int.minValue;
		if (initCoord == Vector2Int.minValue) {
			m_TouchController.CheckNearPoint(m_MainCamera.transform.position, out coord);
		} else {
			coord = initCoord;
		}

		objManager.SpriteLoad(MapController.AREA.NONE, null);
		objManager.m_Coord = coord;
		objManager.m_Item = item;
		objManager.m_ObjectType = (int)item;
		objManager.m_OldCoord = Vector2Int.minValue; ;
		// The object is turned before AddFieldList registers it.
		if (hasTurned) { objManager.ObjectTurn(); }
		AddFieldList(objManager);

		// Depth follows the map y, so lower points on the map draw in front. Example: map point
		// (3, 5) gives local position (3, 4, -5).
		objManager.transform.localPosition = new Vector3(
			MapController.sInstance.GetMapGrid(objManager.m_Coord).m_MapPoint.x,
			MapController.sInstance.GetMapGrid(objManager.m_Coord).m_MapPoint.y - 1.0f,
            MapController.sInstance.GetMapGrid(objManager.m_Coord).m_MapPoint.y - 10.0f);
	}

	/// <summary>
	/// Builds a custom decoration part, always at the grid point nearest the camera; returns null
	/// if its prefab or ObjectManager is missing.
	/// </summary>
	public ObjectManager GenerateCDP(ItemList item, List<ItemList> subObjects, List<ItemList> notEnough, bool hasTurned = false)
	{
		Vector2Int coord = Vector2Int.minValue;
		m_TouchController.CheckNearPoint(m_MainCamera.transform.position, out coord);

		GameObject itemObject = GenerateCDPMain(item, subObjects);
		if(itemObject == null) { return null; }
		ObjectManager sMObj = itemObject.GetComponent<ObjectManager>();
		if(sMObj == null) { return null; }
		sMObj.SetBuySelectFlag();
		SetUpObjectManager(sMObj, item, coord, hasTurned);
		// With no missing parts it is disposed like a reposit; otherwise with the same true, true
		// arguments as a ruby-priced purchase.
		if(notEnough.Count == 0) {
			TouchController.sInstance.ItemDisposition(itemObject, false, false);
		} else {
			TouchController.sInstance.ItemDisposition(itemObject, true, true);
		}
		return sMObj;
	}

	GameObject GenerateCDPMain(ItemList item, List<ItemList> subObjects)
	{
		GameObject prefab = GetItemPrefab(ItemNameCache.ToStringCache(item));
		if (prefab == null) { return null; }

		GameObject itemObject = Instantiate(prefab);
		itemObject.transform.name = itemObject.transform.name.Replace("(Clone)", string.Empty);
		itemObject.transform.parent = CDPBox.gameObject.transform;
		CustomDecoPartsObject cdpObj = itemObject.GetComponent<CustomDecoPartsObject>();

		GenerateCDPSub(cdpObj, item, subObjects);

		// The prefab must carry a CDPDecopartsManager, since it is used here without a null check.
		CDPDecopartsManager CDPManager = itemObject.GetComponent<CDPDecopartsManager>();
		CDPManager.OnReadySubObjects();
		return itemObject;
	}

	void GenerateCDPSub(CustomDecoPartsObject cdp, ItemList item, List<ItemList> subObjects)
	{
		// With a null list neither the base nor any sub-part is created.
		if(subObjects == null) {
			return;
		}
		// 基礎用Prefab生成
		GameObject cdpPrefab = GetItemPrefab(ItemNameCache.ToStringCache(item) + "_BASE");
		if(cdpPrefab == null) { Debug.LogError("Invalid Custom Base Prefab."); return; }
		GameObject cdpBase = Instantiate(cdpPrefab);
		cdpBase.transform.name = cdpBase.transform.name.Replace("(Clone)", string.Empty);
		cdpBase.transform.parent = cdp.gameObject.transform;
		cdpBase.transform.localPosition = Vector3.zero;

		CustomDecoPartsInfo info = CustomDecoPartsUtil.GetCustomDecoPartsInfo(item);

		// サブパーツ用Prefab生成
		for(int i = 0; i < subObjects.Count; i++) {
			GameObject subPrefab = GetItemPrefab(ItemNameCache.ToStringCache(subObjects[i]));
			// A missing sub-part prefab stops the build, keeping the parts made so far and
			// skipping OnReadySubObjects.
			if(subPrefab == null) { Debug.LogError("Invalid Custom Prefab."); return; }
			GameObject subObject = Instantiate(subPrefab);
			subObject.transform.name = subObject.transform.name.Replace("(Clone)", string.Empty);
			subObject.transform.parent = cdp.gameObject.transform;
			subObject.transform.localPosition = Vector3.zero;
			// Each sub-part is stored under its position in subObjects.
			cdp.AddSubObjects(i, new KeyValuePair<ItemList, GameObject>(subObjects[i], subObject));
		}
		CDPDecopartsManager CDPManager = cdp.GetComponent<CDPDecopartsManager>();
		if(CDPManager != null) {
			CDPManager.OnReadySubObjects();
		}
	}

	/// <summary>
	/// Swaps the sub-parts: the old parts go back into the item counts, every child is destroyed,
	/// then the new parts are built and their counts taken.
	/// </summary>
	public void RegenerateCDPSub(CustomDecoPartsObject cdp, ItemList item, List<ItemList> subObjects, bool hasTurned = false)
	{
		List<ItemList> itemList = cdp.GetSubObjectsItem();
		for(int i = 0; i < itemList.Count; i++) {
			// Each old sub-part item is returned with +1 before the parts are removed.
			PlayerController.AddItemCount(itemList[i], 1);
		}
		cdp.RemoveAllSubObjects();
		GameObject parent = cdp.gameObject;
		// Destroy takes effect at frame end, so childCount stays fixed and every existing child,
		// base included, is visited; the new parts are added after this loop.
		for(int i = 0; i < parent.transform.childCount; i++) {
			Transform child = parent.transform.GetChild(i);
			Destroy(child.gameObject);
		}
		GenerateCDPSub(cdp, item, subObjects);
		var subObjectsItem = cdp.GetSubObjectsItem();
		// Charges only the sub-parts actually created, which may be fewer than requested if a
		// prefab failed to load.
		for(int i = 0; i < subObjectsItem.Count; i++) {
			PlayerController.AddItemCount(subObjectsItem[i], -1);
		}
		ObjectManager sMObj = cdp.GetComponent<ObjectManager>();
		if(sMObj != null) {
			sMObj.UpdateSpriteInfos();
			// New children are built unturned, so a turned object turns its children again.
			if(sMObj.HasTurned == true) {
				sMObj.TurnChilds();
			}
		}
	}

	void DestoryCDPSub(CustomDecoPartsObject cdp)
	{

	}
}
