using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rest of TouchController: touches on the island's objects, and the moving mode.
/// A touch that begins on the UI (m_UICamera) is the UI's (a button there gets its press and release).
/// A tap on the island goes to what it
/// hits: a cat reacts (a traveler talks), a building or an animal answers its OnTap / OnTouch, a
/// decoration its TapAction, a tree or a rock is cleared with the axe or the pickaxe, a ready field,
/// flower bed or fruit gives its harvest; a drag that starts on a ready one reaps every ready one it
/// passes over (CheckTouchObj). A long press on a placed object of the player's own island lifts it
/// off its cells into the moving mode: it follows the finger cell by cell, and the assist buttons
/// (ObjectMoveAssistButtons) decide (OnPushDecideButton -> MovingModeEnd), cancel (back to its
/// cells) or put it away. Bought and reposited objects arrive in the moving mode
/// through ItemDisposition; deciding pays for a bought one (coins, event coins, or rubies through
/// the server: WebRequest.CheckRuby answers PurchaseRubyResult).
/// </summary>
public partial class TouchController : MonoBehaviour
{
	private bool m_TouchOnUI;
	private float m_TouchBeganTime;
	private Vector3 m_TouchBeganScreenPos;
	/// <summary>The object lifted by a long press (not a bought or reposited one).</summary>
	private ObjectManager m_LiftedObject;
	/// <summary>Whether the moved object was turned when it was lifted.</summary>
	private bool m_LiftedTurned;
	/// <summary>The tree or rock GoCat sends a cat to.</summary>
	private GameObject m_GoCatTarget;

	//--------------------------------------------------------状態--------------------------------------------------------
	public static bool IsMovingMode()
	{
		return sInstance != null && sInstance.m_MovingModeFlag;
	}

	public static bool GetTouchingFlag()
	{
		return sInstance != null && sInstance.m_TouchingFlag;
	}

	public static void SetMovingModeFlag(bool flag)
	{
		sInstance.m_MovingModeFlag = flag;
		if (!flag)
		{
			sInstance.m_MovingObjFlag = false;
			sInstance.m_MovingObjInfo = null;
			sInstance.m_LiftedObject = null;
			ObjectManager.m_MovingObject = null;
		}
	}

	public bool GetPurchaseFlag()
	{
		return m_PurchaseFlag;
	}

	public void SetPurchaseFlag(bool flag)
	{
		m_PurchaseFlag = flag;
	}

	public bool GetRepositFlag()
	{
		return m_RepositFlag;
	}

	public void SetRepositFlag(bool flag)
	{
		m_RepositFlag = flag;
	}

	public void SetPushDisideButton(bool flag)
	{
		m_PushDisideButtonFlag = flag;
	}

	/// <summary>The moved object (null outside the moving mode).</summary>
	public GameObject GetMovingObject()
	{
		return m_MovingModeFlag ? m_MovingObjInfo : null;
	}

	public static bool IsFacility(string itemName)
	{
		return GameController.IsExistItem(itemName) && FacilityUtil.IsFacilityItem(GameController.GetItemNameByName(itemName));
	}

	/// <summary>Decorations of a facility (ShopType PRODUCT_MAIN / PRODUCT_SUB).</summary>
	public static bool IsFacilityDeco(string itemName)
	{
		ItemListParam.InnerClass param = GameController.GetItemParam(itemName);
		return param != null && (param.ShopType == ShopType.PRODUCT_MAIN || param.ShopType == ShopType.PRODUCT_SUB);
	}

	public static bool IsEasel(ItemList item)
	{
		ItemListParam.InnerClass param = GameController.GetItemParam(item);
		return param != null && param.ShopType == ShopType.EASEL;
	}

	//--------------------------------------------------------表示--------------------------------------------------------
	/// <summary>A caution rising from a spot of the island; iconCount icons count what is missing (-1: none).</summary>
	public void CreateFieldCaution(Transform target, string text, Color color, int iconCount = -1)
	{
		if (m_FieldCautionText == null || target == null)
		{
			return;
		}
		GameObject obj = Instantiate(m_FieldCautionText);
		obj.transform.parent = GameController.sInstance.m_GameTextBox != null ? GameController.sInstance.m_GameTextBox.transform : null;
		obj.GetComponent<FieldText>().SetParam(text, color, iconCount, target.position);
	}

	/// <summary>A caution beside a UI element (offset in the UI's space).</summary>
	public void CreateUICaution(Transform target, string text, Color color, Vector3 offset)
	{
		if (m_UICautionText == null || target == null)
		{
			return;
		}
		GameObject obj = Instantiate(m_UICautionText);
		obj.transform.parent = target.parent;
		obj.GetComponent<FieldText>().SetParam(text, color, -1, target.position + offset);
	}

	public void CloseObjectMoveAssist()
	{
		if (UIController.sInstance != null)
		{
			UIController.CloseObjectMoveAssistButtons();
		}
		if (m_ObjectMoveAssist != null)
		{
			m_ObjectMoveAssist.gameObject.SetActive(false);
		}
	}

	//--------------------------------------------------------配置--------------------------------------------------------
	/// <summary>
	/// The cell nearest to a point (the camera's centre, for instance), kept inside the grid, and
	/// where an object stands on it.
	/// </summary>
	public Vector3 CheckNearPoint(Vector3 position, out Vector2Int coord)
	{
		MapController map = MapController.sInstance;
		MapController.MapRect rect = map.GetCurMapSize();
		coord = map.Position2NearCoord(position);
		coord = new Vector2Int(Mathf.Clamp(coord.x, rect.minColumn, rect.maxColumn - 1), Mathf.Clamp(coord.y, rect.minRow, rect.maxRow - 1));
		Vector3 point = map.GetMapGrid(coord).m_MapPoint;
		return new Vector3(point.x, point.y - 1f, point.y);
	}

	/// <summary>
	/// A bought (isPurchase) or reposited object comes onto the island in the moving mode, to be
	/// put where the player decides. isRubyPrice: it is paid for with rubies.
	/// </summary>
	public void ItemDisposition(GameObject obj, bool isPurchase, bool isRubyPrice)
	{
		ObjectManager objManager = obj.GetComponent<ObjectManager>();
		if (objManager == null)
		{
			return;
		}
		m_PurchaseFlag = isPurchase;
		m_RubyPurchaseFlag = isPurchase && isRubyPrice;
		m_RepositFlag = !isPurchase;
		m_LiftedObject = null;
		objManager.m_Coord = _FreeCoordNear(objManager);
		_StartMovingMode(objManager);
		if (ObjectMoveAssistButtons.sInstance != null)
		{
			ObjectMoveAssistButtons.sInstance.PurchasePattern(objManager);
		}
	}

	/// <summary>The free cell nearest to the object's cell, ring by ring, where it may be put (its own cell if none is).</summary>
	private Vector2Int _FreeCoordNear(ObjectManager objManager)
	{
		MapController map = MapController.sInstance;
		MapController.MapRect rect = map.GetCurMapSize();
		int reach = Mathf.Max(rect.maxColumn - rect.minColumn, rect.maxRow - rect.minRow);
		for (int r = 0; r <= reach; r++)
		{
			for (int dx = -r; dx <= r; dx++)
			{
				for (int dy = -r; dy <= r; dy++)
				{
					Vector2Int coord = new Vector2Int(objManager.m_Coord.x + dx, objManager.m_Coord.y + dy);
					if (Mathf.Max(Mathf.Abs(dx), Mathf.Abs(dy)) == r && map.IsSpaced(coord, objManager.EdgeLength(), objManager))
					{
						return coord;
					}
				}
			}
		}
		return objManager.m_Coord;
	}

	private void _StartMovingMode(ObjectManager objManager)
	{
		m_MovingModeFlag = true;
		m_MovingObjFlag = false;
		m_MovingObjInfo = objManager.gameObject;
		ObjectManager.m_MovingObject = objManager;
		ColliderChange(objManager, true);
		_MoveTo(objManager, objManager.m_Coord);
		if (ObjectMoveAssistButtons.sInstance != null)
		{
			ObjectMoveAssistButtons.sInstance.TargetObject = objManager;
		}
		TutorialController.OnOpenObjectMoveAssist(objManager.gameObject);
	}

	/// <summary>Stands the moved object on a cell (not yet on the map) and tells whether it may be put there.</summary>
	private void _MoveTo(ObjectManager objManager, Vector2Int coord)
	{
		MapController map = MapController.sInstance;
		if (map.GetMapGrid(coord) == null)
		{
			return;
		}
		objManager.m_Coord = coord;
		Vector3 point = map.GetMapGrid(coord).m_MapPoint;
		objManager.transform.localPosition = new Vector3(point.x, point.y - 1f, point.y + OFFSET_OF_ZORDER_FOR_MOVING_HITOBJECT);
		m_CanPutFlag = map.IsSpaced(coord, objManager.EdgeLength(), objManager);
		if (m_ObjectMoveAssist != null)
		{
			m_ObjectMoveAssist.gameObject.SetActive(true);
			m_ObjectMoveAssist.transform.position = objManager.transform.position;
		}
		if (UIController.sInstance != null)
		{
			UIController.MoveObjectMoveAssistButtons(objManager.transform.position);
		}
	}

	/// <summary>A long press lifts a placed object off the map into the moving mode.</summary>
	private void _LiftObject(ObjectManager objManager)
	{
		m_PurchaseFlag = false;
		m_RubyPurchaseFlag = false;
		m_RepositFlag = false;
		m_LiftedObject = objManager;
		m_LiftedTurned = objManager.HasTurned;
		objManager.m_OldCoord = objManager.m_Coord;
		MapController.sInstance.SetObjectType(objManager.m_Coord, objManager.EdgeLength(), -1, objManager);
		_StartMovingMode(objManager);
		if (ObjectMoveAssistButtons.sInstance != null)
		{
			ObjectMoveAssistButtons.sInstance.MovePattern(objManager);
		}
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple);
	}

	/// <summary>A lifted object goes back where it stood, as it was.</summary>
	public void ReturnOldPosithin(ObjectManager objManager)
	{
		if (objManager == null)
		{
			return;
		}
		if (objManager.HasTurned != m_LiftedTurned)
		{
			objManager.ObjectTurn();
		}
		ColliderChange(objManager, false);
		objManager.SetOnMap(objManager.m_OldCoord);
		m_LiftedObject = null;
		SetMovingModeFlag(false);
		CloseObjectMoveAssist();
	}

	/// <summary>
	/// Ends the moving mode: with isCancel the object goes back (a lifted one) or away (a bought
	/// or reposited one); else it is put on its cell when that is free, and a bought one is paid
	/// for first (a ruby purchase waits for the server: PurchaseRubyResult calls this again).
	/// </summary>
	public void MovingModeEnd(bool isCancel)
	{
		if (!m_MovingModeFlag || m_MovingObjInfo == null)
		{
			SetMovingModeFlag(false);
			return;
		}
		ObjectManager objManager = m_MovingObjInfo.GetComponent<ObjectManager>();
		if (isCancel)
		{
			if (m_LiftedObject != null)
			{
				ReturnOldPosithin(objManager);
			}
			else
			{
				Destroy(m_MovingObjInfo);
				SetMovingModeFlag(false);
				CloseObjectMoveAssist();
			}
			m_PurchaseFlag = false;
			m_RepositFlag = false;
			m_RubyPurchaseFlag = false;
			return;
		}
		if (!MapController.sInstance.IsSpaced(objManager.m_Coord, objManager.EdgeLength(), objManager))
		{
			CreateFieldCaution(m_MovingObjInfo.transform, GameString.GetString("FIELDCAUTION6", false, true), Color.black);
			m_PushDisideButtonFlag = false;
			return;
		}

		ItemList item = objManager.m_Item;
		bool bought = m_PurchaseFlag || m_RubyPurchaseOKFlag;
		if (m_PurchaseFlag)
		{
			int eventId = GameController.GetEventId(item);
			if (GameController.GetEventCurrencyPrice(item) > 0)
			{
				bool isBuyingSuccess = true;
				BuyItemByEventCurrency(objManager, eventId, ref isBuyingSuccess);
				if (!isBuyingSuccess)
				{
					SetMovingModeFlag(false);
					m_PurchaseFlag = false;
					return;
				}
			}
			else if (m_RubyPurchaseFlag && !m_RubyPurchaseOKFlag)
			{
				if (!m_RubyPurchaseTransmitting)
				{
					m_RubyPurchaseTransmitting = true;
					WebRequest.sInstance.CheckRuby(UseRubyType.shopitem_decoparts.ToString(), GameController.GetRubyPrice(item).ToString(), item);
				}
				return;
			}
			else if (!m_RubyPurchaseFlag)
			{
				int coin = GameController.GetCoinPrice(item);
				if (!PlayerController.HasMoney(-coin))
				{
					Dictionary<string, int> tempDic = new Dictionary<string, int>();
					tempDic.Add("LostMoney", Mathf.Abs((int)PlayerController.GetMoney() - coin));
					UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_MONEY, tempDic);
					m_PushDisideButtonFlag = false;
					return;
				}
				PlayerController.AddMoney(-coin, true, "Purchase");
				PlayerController.AddDummyMoney(-coin, true);
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Casher);
				CreateParticle(m_MovingObjInfo);
			}
		}
		else if (m_RepositFlag)
		{
			PlayerController.RemoveBoxItemList(item);
		}

		// 配置
		ColliderChange(objManager, false);
		HashSet<Vector2Int> turned = PlayerController.GetTurnObjectMapId();
		if (m_LiftedObject != null)
		{
			turned.Remove(objManager.m_OldCoord);
		}
		objManager.SetOnMap(objManager.m_Coord);
		objManager.m_OldCoord = objManager.m_Coord;
		if (objManager.HasTurned)
		{
			turned.Add(objManager.m_Coord);
		}
		else
		{
			turned.Remove(objManager.m_Coord);
		}
		if (!GameController.sInstance.ObjectList.Contains(objManager))
		{
			GameController.sInstance.ObjectList.Add(objManager);
		}

		bool reposited = m_RepositFlag;
		m_PurchaseFlag = false;
		m_RepositFlag = false;
		m_RubyPurchaseFlag = false;
		SetMovingModeFlag(false);
		CloseObjectMoveAssist();
		if (ObjectMoveAssistButtons.sInstance != null)
		{
			ObjectMoveAssistButtons.sInstance.TargetObject = null;
		}
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple);
		GameController.sInstance.m_ConnectDecoPart.AllDecoPartCheck();
		GameController.sInstance.m_ConnectTileDecoPart.AllDecoPartCheck();
		GameController.sInstance.m_UnderConnectDecoPart.AllDecoPartCheck();
		AutoSave.SaveWhenNextFrame(bought);
		TutorialController.OnAssistButtonDecide(objManager);
		// One taken out of the box (the tutorial's present) is put out as a bought one is.
		if (bought || reposited)
		{
			TutorialController.OnPurchaseObject(objManager);
		}

		// 連続配置
		if (ShopDialog.sInstance != null && ShopDialog.sInstance.SuccessionInfo.Count > 0)
		{
			if (bought)
			{
				StartCoroutine(_SuccessionBuy(objManager));
			}
			else if (reposited)
			{
				StartCoroutine(_SuccessionReposit(objManager));
			}
		}
	}

	/// <summary>After the decide button: the button may be pushed again once the object is put (or the purchase failed).</summary>
	public void PushDecideButton()
	{
		if (!m_MovingModeFlag)
		{
			m_PushDisideButtonFlag = false;
		}
	}

	/// <summary>
	/// A free cat goes to a job: "TREEDESTROY" chops the tree last tapped, "ROCK" breaks the rock
	/// last tapped (no cat needed), any other name is a facility's, where the cat works. The
	/// tutorial is told.
	/// </summary>
	public void GoCat(string type)
	{
		GameObject target = m_GoCatTarget;
		m_GoCatTarget = null;
		if (type == "TREEDESTROY")
		{
			ObstacleTreeManager tree = target != null ? target.GetComponent<ObstacleTreeManager>() : null;
			Character[] cats = tree != null ? CatController.GetNearFreeCat(tree.transform.localPosition, 1) : new Character[0];
			if (cats.Length == 0)
			{
				return;
			}
			ObjectManager objManager = tree.GetComponent<ObjectManager>();
			bool big = objManager != null && objManager.EdgeLength() > 1;
			cats[0].ChangeState(big ? CharacterState.TreeBigDestroy : CharacterState.TreeDestroy, tree.gameObject);
		}
		else if (type == "ROCK")
		{
			RockManager rock = target != null ? target.GetComponent<RockManager>() : null;
			if (rock == null)
			{
				return;
			}
			rock.SetDestroy();
			rock.DestroyReserve();
			rock.DestroyStart();
		}
		else
		{
			Transform facility = GameController.GetFacilityTransform(type);
			if (facility == null || CatController.IsAlreadyWorking(facility.gameObject))
			{
				return;
			}
			Character[] cats = CatController.GetNearFreeCat(facility.localPosition, 1);
			if (cats.Length == 0)
			{
				return;
			}
			cats[0].ChangeState(CharacterState.Facility, facility.gameObject);
		}
		TutorialController.OnGoCat(type);
	}

	/// <summary>A tree or a rock of the island is cleared with the axe or the pickaxe chosen in its popup, which it uses up.</summary>
	private bool _TapObstacle(GameObject hitObj)
	{
		ObstacleTreeManager tree = hitObj.GetComponent<ObstacleTreeManager>();
		RockManager rock = hitObj.GetComponent<RockManager>();
		// A broken star rock's collider is off: its present (a part of it) is what is tapped.
		RockManager star = hitObj.GetComponentInParent<RockManager>();
		if (star != null && star.m_RockType == RockManager.RockType.STAR)
		{
			if (star.m_IsBroken)
			{
				star.GetRockStarItem();
				return true;
			}
		}
		ItemList tool = tree != null ? ItemList.AX : ItemList.PICKAX;
		int count = tree != null ? tree.m_NecessaryAxCount : (rock != null ? rock.m_NecessaryPickAxCount : 0);
		if (tree == null && rock == null)
		{
			return false;
		}
		ObjectManager objManager = hitObj.GetComponent<ObjectManager>();
		MapGridController grid = objManager != null ? MapController.sInstance.GetMapGrid(objManager.m_Coord) : null;
		if (grid == null || grid.m_ObjectType == MapControllerConstant.DESTROYING_OBJECT)
		{
			return true;
		}
		// The tool is used from the object's popup.
		m_ItemPopup.Open(tree != null ? Tutorial.PopupType.AX : Tutorial.PopupType.PICKAXE, hitObj, new List<ItemList> { tool }, item => _UseTool(hitObj, tool, count, tree != null ? "TREEDESTROY" : "ROCK"));
		return true;
	}

	/// <summary>The axe or pickaxe chosen in the popup: count of them are used up and a cat goes (goCat); false when too few are held.</summary>
	private bool _UseTool(GameObject hitObj, ItemList tool, int count, string goCat)
	{
		if (PlayerController.GetItemCount(tool) < count)
		{
			CreateFieldCaution(hitObj.transform, GameString.GetString(ItemNameCache.ToStringCache(tool), false, true), Color.black, count);
			return false;
		}
		// A tree is felled by a free cat: with none (all asleep or at work) the axe is kept and the popup stays.
		if (goCat == "TREEDESTROY" && CatController.GetNearFreeCat(hitObj.transform.localPosition, 1).Length == 0)
		{
			return false;
		}
		PlayerController.AddItemCount(tool, -count);
		m_GoCatTarget = hitObj;
		GoCat(goCat);
		return true;
	}

	//--------------------------------------------------------タッチ--------------------------------------------------------
	/// <summary>The touch of this frame (one finger or the mouse).</summary>
	private bool _GetTouch(out TouchPhase phase, out Vector3 position)
	{
		if (Input.touchCount == 1)
		{
			Touch touch = Input.GetTouch(0);
			phase = touch.phase;
			position = touch.position;
			return true;
		}
		position = Input.mousePosition;
		phase = TouchPhase.Stationary;
		if (Input.GetMouseButtonDown(0))
		{
			phase = TouchPhase.Began;
			return true;
		}
		if (Input.GetMouseButtonUp(0))
		{
			phase = TouchPhase.Ended;
			return true;
		}
		if (Input.GetMouseButton(0))
		{
			phase = position != m_MoveTouchNowsPos ? TouchPhase.Moved : TouchPhase.Stationary;
			return true;
		}
		return false;
	}

	private GameObject _RaycastIsland(Vector3 screenPos, out RaycastHit hit)
	{
		Ray ray = m_GameCamera.ScreenPointToRay(screenPos);
		if (Physics.Raycast(ray, out hit))
		{
			return hit.transform.gameObject;
		}
		return null;
	}

	/// <summary>
	/// A touch that begins on the UI belongs to the UI: the island lets it be. A button of the island's
	/// screen gets the touch's press, moves and release (where it was pressed), as a dialog's buttons get
	/// theirs from the dialog (DialogBase.CheckTouch).
	/// </summary>
	private void CheckMoveUIObj()
	{
		TouchPhase phase;
		Vector3 position;
		if (!_GetTouch(out phase, out position))
		{
			m_UITouchFlag = false;
			return;
		}
		if (phase == TouchPhase.Began)
		{
			RaycastHit hit;
			m_TouchOnUI = false;
			m_HitUI = null;
			// A reaping touch whose end came while a dialog held the touches (the first flower's) reaps no more.
			m_MoveUIFlag = false;
			if (m_UICamera != null && Physics.Raycast(m_UICamera.ScreenPointToRay(position), out hit) && hit.transform.gameObject.layer == m_UICamera.gameObject.layer)
			{
				m_TouchOnUI = true;
				m_HitUI = hit.transform.gameObject;
				ButtonManager pressed = _GetIslandUIButton();
				if (pressed != null)
				{
					pressed.OnTouchBeginCallBack();
				}
			}
		}
		m_UITouchFlag = m_TouchOnUI;
		ButtonManager button = _GetIslandUIButton();
		if (phase == TouchPhase.Moved && button != null)
		{
			button.OnTouchMoveCallBack();
		}
		if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled)
		{
			RaycastHit hit;
			if (phase == TouchPhase.Ended && button != null && Physics.Raycast(m_UICamera.ScreenPointToRay(position), out hit) && hit.transform.gameObject == m_HitUI)
			{
				button.OnTouchEndCallBack();
			}
			m_TouchOnUI = false;
			m_HitUI = null;
			m_MoveUIFlag = false;
		}
	}

	/// <summary>The button the UI touch began on, if it is the island screen's (a dialog and the chat take their own touches).</summary>
	private ButtonManager _GetIslandUIButton()
	{
		if (m_HitUI == null || m_HitUI.GetComponentInParent<DialogBase>() != null || m_HitUI.GetComponentInParent<JalrizoChatDialog>() != null)
		{
			return null;
		}
		return m_HitUI.GetComponent<ButtonManager>();
	}

	private void CheckMoveGameObj()
	{
		_CheckIslandTouch(true, true);
	}

	private void CheckMoveGameObjInFriendIsland()
	{
		_CheckIslandTouch(false, true);
	}

	/// <summary>While fishing only the cats answer a tap; any other tap goes to the water (a stroke at the fighting fish, or the bait).</summary>
	private void CheckMoveGameObjInFishing()
	{
		_CheckIslandTouch(false, false);
	}

	/// <summary>
	/// One frame of a touch on the island: it begins on what it hits; a long press on a placed
	/// object lifts it (canMove); moved, it drags the lifted object or reaps; ended without moving,
	/// it is a tap on what it hit (objects only with canTapObject).
	/// </summary>
	private void _CheckIslandTouch(bool canMove, bool canTapObject)
	{
		TouchPhase phase;
		Vector3 position;
		if (!_GetTouch(out phase, out position))
		{
			m_TouchingFlag = false;
			m_ObjTouchFlag = false;
			return;
		}
		RaycastHit hit;
		switch (phase)
		{
		case TouchPhase.Began:
			m_TouchingFlag = true;
			m_IsMoved = false;
			m_TouchBeganTime = Time.time;
			m_TouchBeganScreenPos = position;
			m_MoveTouchBeganPos = position;
			m_MoveTouchNowsPos = position;
			m_HitObj = _RaycastIsland(position, out hit);
			m_ObjTouchFlag = m_MovingModeFlag && m_HitObj != null && m_HitObj == m_MovingObjInfo;
			Character chara = m_HitObj != null ? m_HitObj.GetComponent<Character>() : null;
			if (chara != null)
			{
				TouchPhaseBeginCharacter(chara, hit);
			}
			if (canTapObject && !m_MovingModeFlag && m_HitObj != null && _IsReady(m_HitObj))
			{
				m_MoveUIFlag = true;
			}
			break;

		case TouchPhase.Moved:
		case TouchPhase.Stationary:
			if ((position - m_TouchBeganScreenPos).sqrMagnitude > 100f)
			{
				m_IsMoved = true;
			}
			m_MoveTouchNowsPos = position;
			if (m_MovingModeFlag && m_ObjTouchFlag && m_MovingObjInfo != null)
			{
				m_MovingObjFlag = true;
				Vector3 world = m_GameCamera.ScreenToWorldPoint(position);
				_MoveTo(m_MovingObjInfo.GetComponent<ObjectManager>(), MapController.sInstance.Position2NearCoord(world - m_GameController.m_Game.transform.position));
			}
			else if (canMove && !m_MovingModeFlag && !m_IsMoved && m_HitObj != null && Time.time - m_TouchBeganTime >= START_LIFTUP_TIME_SEC)
			{
				ObjectManager objManager = m_HitObj.GetComponent<ObjectManager>();
				if (objManager != null && _IsMovable(objManager))
				{
					_LiftObject(objManager);
					m_ObjTouchFlag = true;
				}
			}
			break;

		case TouchPhase.Ended:
		case TouchPhase.Canceled:
			if (phase == TouchPhase.Ended && !m_IsMoved && !m_MovingObjFlag && m_HitObj != null && !m_MovingModeFlag)
			{
				_Tap(m_HitObj, position, canTapObject);
			}
			else if (phase == TouchPhase.Ended && !m_IsMoved && !canTapObject && FishingPoint.IsActive)
			{
				FishingController.sInstance.m_FishingPoint.OnTapWater();
			}
			m_MovingObjFlag = false;
			m_ObjTouchFlag = false;
			m_TouchingFlag = false;
			m_MoveUIFlag = false;
			m_OldHitObj = m_HitObj;
			m_HitObj = null;
			break;
		}
	}

	/// <summary>A placed object of the player's own island that can be moved (not rocks, trees or fixed scenery).</summary>
	private bool _IsMovable(ObjectManager objManager)
	{
		if (FriendIslandController.In() || !objManager.IsFixed())
		{
			return false;
		}
		ItemListParam.InnerClass param = GameController.GetItemParam(objManager.m_Item);
		if (param == null || param.ShopType == ShopType.NONE || param.ShopType == ShopType.TREE)
		{
			return false;
		}
		return objManager.GetComponent<RockManager>() == null && objManager.GetComponent<ObstacleTreeManager>() == null;
	}

	/// <summary>A field, flower bed, animal or fruit (of a grown tree) whose harvest is ready.</summary>
	private static bool _IsReady(GameObject obj)
	{
		FieldManager field = obj.GetComponent<FieldManager>();
		if (field != null)
		{
			return field.m_State == FieldManager.FieldState.Finish;
		}
		FruitManager fruit = obj.GetComponent<FruitManager>();
		if (fruit != null)
		{
			return fruit.gameObject.activeSelf && fruit.transform.parent.GetComponent<TreeManager>().m_State == TreeManager.TreeState.FINISH;
		}
		FlowerBedManager bed = obj.GetComponent<FlowerBedManager>();
		return bed != null && bed.m_GrowState == FlowerBedManager.GrowState.Bloom;
	}

	/// <summary>While a reaping drag goes on, every ready field or flower bed under the finger gives its harvest.</summary>
	private void CheckTouchObj()
	{
		TouchPhase phase;
		Vector3 position;
		if (!_GetTouch(out phase, out position))
		{
			return;
		}
		RaycastHit hit;
		GameObject obj = _RaycastIsland(position, out hit);
		if (obj != null && _IsReady(obj))
		{
			_Harvest(obj);
		}
	}

	private void _Harvest(GameObject obj)
	{
		FruitManager fruit = obj.GetComponent<FruitManager>();
		if (fruit != null)
		{
			fruit.FruitCut();
			fruit.transform.parent.GetComponent<TreeManager>().CheckFruit();
			return;
		}
		FieldManager field = obj.GetComponent<FieldManager>();
		if (field != null && field.m_State == FieldManager.FieldState.Finish)
		{
			field.Harvest();
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple);
			return;
		}
		FlowerBedManager bed = obj.GetComponent<FlowerBedManager>();
		if (bed != null && bed.m_GrowState == FlowerBedManager.GrowState.Bloom)
		{
			bed.Harvest();
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple);
		}
	}

	/// <summary>A tap on the island: what was hit answers it.</summary>
	private void _Tap(GameObject hitObj, Vector3 screenPos, bool canTapObject)
	{
		Character chara = hitObj.GetComponent<Character>();
		if (chara != null)
		{
			if (!SpeechTraveler(chara))
			{
				Vector3 platePos = m_UICamera != null ? m_UICamera.ScreenToWorldPoint(screenPos) : screenPos;
				// The name plate stands in front of the UI (z -50), as ShowCharacterNamePlate places it.
				TapReactionWhenCharacter(hitObj, true, new Vector3(platePos.x, platePos.y, -50f));
			}
			return;
		}
		OrderIsland1Character orderCat = hitObj.GetComponent<OrderIsland1Character>();
		if (orderCat != null && orderCat.m_CharaState == OrderIsland1Character.State.WAITSHOP)
		{
			UIController.OpenShopOrderDialog(orderCat.m_CatManager);
			TutorialController.OnTapOrderChara();
			return;
		}
		if (!canTapObject)
		{
			if (FishingPoint.IsActive)
			{
				FishingController.sInstance.m_FishingPoint.OnTapWater();
			}
			return;
		}
		UIController.AllPopUpClose();
		if (_IsReady(hitObj))
		{
			_Harvest(hitObj);
			return;
		}
		if (_TapToSow(hitObj))
		{
			return;
		}
		if (_TapObstacle(hitObj))
		{
			return;
		}
		Vector3 uiPos = m_UICamera != null ? m_UICamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0f)) : Vector3.zero;
		// A facility deco's finished items are taken by a tap.
		FacilityDecoMain facilityDeco = hitObj.GetComponent<FacilityDecoMain>();
		if (facilityDeco != null && facilityDeco.OnTap())
		{
			return;
		}
		ProcessingFacilityManager facility = hitObj.GetComponent<ProcessingFacilityManager>();
		if (facility != null)
		{
			facility.OnTap();
			return;
		}
		// A pen (or one of its animals): its animals' items are taken, else its ANIMAL popup opens.
		DomesticAnimalManager pen = hitObj.GetComponentInParent<DomesticAnimalManager>();
		if (pen != null)
		{
			AnimalPopup.OnTapPen(pen);
			return;
		}
		AmuseBuildingManager amuse = hitObj.GetComponent<AmuseBuildingManager>();
		if (amuse != null)
		{
			amuse.OnTap();
			return;
		}
		if (hitObj.GetComponent<MissionBoard>() != null)
		{
			UIController.OpenDialog("DialogMission");
			return;
		}
		if (hitObj.GetComponent<FlowerDictionary>() != null)
		{
			UIController.OpenDialog("DialogFlowerDictionary");
			return;
		}
		FacilityEnhancer enhancer = hitObj.GetComponent<FacilityEnhancer>();
		if (enhancer != null)
		{
			enhancer.OnTap();
			return;
		}
		UpgradeEventManager upgrade = hitObj.GetComponent<UpgradeEventManager>();
		if (upgrade != null)
		{
			upgrade.OnTouch(hitObj, uiPos, uiPos);
			return;
		}
		EventBreedManager breed = hitObj.GetComponent<EventBreedManager>();
		if (breed != null)
		{
			breed.OnTouch(hitObj, uiPos, uiPos);
			return;
		}
		ExtendFieldManager extend = hitObj.GetComponentInChildren<ExtendFieldManager>();
		if (extend != null)
		{
			extend.SetExtendParam();
			TutorialController.OnTapExtendField(extend);
			return;
		}
		// The second island's extension area (one of its blocks): its extension offered, or its time left.
		ExtendAreaObject area = hitObj.GetComponentInParent<ExtendAreaObject>();
		if (area != null)
		{
			ExtendAreaManager.GetInstance().OnTapArea(area);
			Tutorial_Island2Start5.OnTapExtendArea(area.GetID());
			return;
		}
		BrokenExplorerCave cave = hitObj.GetComponent<BrokenExplorerCave>();
		if (cave != null)
		{
			cave.OnTap();
			return;
		}
		if (ExplorerController.sInstance != null && ExplorerController.sInstance.IsHouse(hitObj))
		{
			ExplorerController.sInstance.OnTapHouse();
			return;
		}
		BrokenFishingObject fishing = hitObj.GetComponent<BrokenFishingObject>();
		if (fishing != null)
		{
			fishing.OnTap();
			return;
		}
		// The broken harbour (shown once the fishing place is repaired and the fishery released): its repair under way
		// shows its grow meter, else its repair is offered, as the fishing place's.
		ExtendBuildingObject harbour = hitObj.GetComponent<ExtendBuildingObject>();
		if (harbour != null && harbour.BuildingType == ExtendBuildingObject.ExtendBuildingType.FISHERY)
		{
			if (harbour.IsExtending())
			{
				Vector3 pos = UICamera.Get().ScreenToWorldPoint(GameCamera.Get().WorldToScreenPoint(harbour.transform.position));
				UIController.GrowMeterActiveOn(harbour, new Vector3(pos.x - 100f, pos.y - 20f, -50f));
			}
			else
			{
				UIController.OpenFisheryExtendDialog(harbour);
			}
			return;
		}
		if (hitObj.name == "RodBox" && hitObj.transform.parent != null && hitObj.transform.parent.GetComponent<FishingPoint>() != null)
		{
			UIController.OpenDialog(FishingRodDialog.DIALOG_NAME);
			return;
		}
		FishingPoint fishingPoint = hitObj.GetComponent<FishingPoint>();
		if (fishingPoint != null)
		{
			fishingPoint.OnTap();
			return;
		}
		RockStarGenerator goddess = hitObj.GetComponent<RockStarGenerator>();
		if (goddess != null)
		{
			goddess.OnTap();
			return;
		}
		TravelerBasePoint travelerBase = hitObj.GetComponent<TravelerBasePoint>();
		if (travelerBase != null)
		{
			travelerBase.OnTap();
			return;
		}
		// The harbour's boat: its routes for a trip, its catch when it is back, or its broken state.
		if (hitObj.GetComponent<FisheryBoat>() != null && FisheryManager.sInstance != null)
		{
			FisheryManager.sInstance.OnTapBoat();
			return;
		}
		MoleAnimationManager mole = hitObj.GetComponent<MoleAnimationManager>();
		if (mole != null)
		{
			mole.OnTouch();
			return;
		}
		CrabAnimationManager crab = hitObj.GetComponent<CrabAnimationManager>();
		if (crab != null)
		{
			crab.OnTouch();
			return;
		}
		ButterflyAnimationManager butterfly = hitObj.GetComponent<ButterflyAnimationManager>();
		if (butterfly != null)
		{
			butterfly.OnTouch();
			return;
		}
		HideSeekEventObjectManager hidden = hitObj.GetComponent<HideSeekEventObjectManager>();
		if (hidden != null)
		{
			hidden.OnTouch();
			return;
		}
		if (_TapIslandPart(hitObj))
		{
			return;
		}
		DecopartsManager deco = hitObj.GetComponent<DecopartsManager>();
		if (deco != null)
		{
			deco.TapAction();
		}
	}

	/// <summary>
	/// The island's own parts that answer a tap: the ship (to friends' islands), the fishing campaign's signboard
	/// (its news), the fish book at the fishing place (the event's book while its event runs), the tram and the second
	/// island's customer book.
	/// </summary>
	private bool _TapIslandPart(GameObject hitObj)
	{
		ShipController ship = hitObj.GetComponentInParent<ShipController>();
		if (ship != null)
		{
			ship.OnPushShip();
			return true;
		}
		if (SignboardController.sInstance != null && hitObj == SignboardController.sInstance.m_Collider)
		{
			SignboardController.sInstance.TapAction();
			return true;
		}
		if (hitObj.GetComponent<FishDictionaryObject>() != null)
		{
			UIController.OpenDialog(EventFishDictionarySettings.I.IsEventEnable() ? "DialogEventFishDictionary" : "DialogFishDictionary");
			return true;
		}
		TramController tram = hitObj.GetComponentInParent<TramController>();
		if (tram != null)
		{
			tram.OnTap();
			return true;
		}
		if (hitObj.GetComponentInParent<CustomerBookGameObject>() != null)
		{
			UIController.OpenDialog("DialogCustomerBook");
			return true;
		}
		return false;
	}
}
