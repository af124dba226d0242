/*
 * Drives the shop order dialog for one visiting character. SetOrder fills the memo with the
 * requested item rows, the special presents and the money and experience reward, and shows only
 * the matching visitor model. While the dialog is open, Opened runs every frame: it counts down a
 * short start delay, restarts idle animations and, once SetClearAnimation has set
 * m_ClearDelayFlag, closes the dialog after m_ClearDelayTime seconds. AddItemCount shows per-row
 * delivery progress, and FinishClose destroys spawned objects and resets counters and the order
 * list button. Animations are found by the naming rule object name + "_" + type + "Animation" in
 * the recursive UIAnimation.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopOrderDialog : DialogBase
{
	/// <summary>
	/// Assigned in StartOpen so that other code can reach the open dialog.
	/// </summary>
	public static ShopOrderDialog sInstance;

	/// <summary>
	/// Every sprite here is tinted with the visitor's m_CatLooks colour in SetOrder, for every
	/// visitor type, because the tint runs before the type branch.
	/// </summary>
	public exSprite[] m_CatBodySprite;

	/// <summary>
	/// Switched between the normal and happy face by SetVisitorCatFace, which picks the CatE sprite
	/// variants when m_CuteEyeFlag is set.
	/// </summary>
	public exSprite m_CatEye;
	
	public exSprite m_GachapinLeftEye;

	public exSprite m_GachapinRightEye;

	public exSprite m_MukkuLeftEye;

	public exSprite m_MukkuRightEye;

	public exSprite m_OrderItemSprite;

	/// <summary>
	/// Row arrays here are indexed by order row 0 to 3, the same index as m_NeedItemCount, and
	/// SetOrder moves the visible rows depending on how many are filled.
	/// </summary>
	public Transform[] m_OrderSpriteBase;

	public TextMeshHelper[] m_OrderCountFont;

	/// <summary>
	/// Partial progress counter for each row; AddItemCount shows it only while the delivered count
	/// is still below the row's need.
	/// </summary>
	public Transform[] m_OrderAddCounter;

	public Transform m_VisitorCat;

	public Transform m_ClerkCat;

	public Transform m_VisitorFunassyi;

	public Transform m_VisitorGachapin;

	public Transform m_VisitorMukku;

	/// <summary>
	/// SetOrder sets its height from the number of filled rows and whether there are two or more
	/// presents.
	/// </summary>
	public exSpriteBorder m_OrderMemoBorder;

	public Transform m_UnderLine;

	[SerializeField]
	private MemoUI m_MemoUI;

	/// <summary>
	/// Shown by AddItemCount once a row's delivered count reaches its need.
	/// </summary>
	public GameObject[] m_ItemCheckMark;

	public TextMeshHelper m_ClearMoneyAnimationFont;

	public TextMeshHelper m_ClearMoneyCampaignAnimationFont;

	/// <summary>
	/// Applied to the experience count only while the experience bonus campaign conditions in
	/// SetMemoIncentiveCount all hold.
	/// </summary>
	private readonly Color EXP_CAMPAIGN_COLOR = new Color(1f, 0.26666668f, 0.44705883f, 1f);

    /// <summary>
    /// Label colour for the first special present slot; the other slots use
    /// DEFAULT_SHOP_LABEL_COLOR_RED.
    /// </summary>
    private readonly Color DEFAULT_SHOP_LABEL_COLOR_BLUE = new Color(0.3019608f, 0.76862746f, 1f, 1f);

    private readonly Color DEFAULT_SHOP_LABEL_COLOR_RED = new Color(1f, 0.38431373f, 0.57254905f, 1f);

    /// <summary>
    /// Used for any present whose item has an EventId above 0, in place of the blue and red default
    /// labels.
    /// </summary>
    private readonly Color EVENT_SHOP_LABEL_COLOR = new Color(0.3019608f, 0.76862746f, 1f, 1f);

	/// <summary>
	/// Size of the base money text; the bonus part uses BONUS_TEXT_SIZE.
	/// </summary>
	private readonly int MONEY_TEXT_SIZE = 12;

	private readonly int BONUS_TEXT_SIZE = 11;

	/// <summary>
	/// Seconds Opened waits after a clear before it closes the dialog. ClearAnimation and
	/// ClearCampaignAnimation overwrite it from their delay argument.
	/// </summary>
	private float m_ClearDelayTime = 4f;

	/// <summary>
	/// True when the cat's option list contains CUTEEYE; set in SetCatLooks and read again by
	/// SetVisitorCatFace.
	/// </summary>
	private bool m_CuteEyeFlag;

	/// <summary>
	/// Transform name of the visitor, set in SetOrder and emptied on every close path.
	/// </summary>
	public string m_SelectCatName;

	public TextMeshHelper m_MemoTitle;

	public exSprite[] m_ShopItemSprite;

	public exSprite[] m_SoldOutItemSprite;

	/// <summary>
	/// One OrderUserItem per row, given the row's item and need count by SetOrderItemSprite.
	/// </summary>
	public OrderUserItem[] m_ShopItemCount;

	/// <summary>
	/// FinishClose destroys these objects and then clears the list; SetOrder only clears the list.
	/// </summary>
	public List<GameObject> m_UseItemObjList;

	/// <summary>
	/// Its children are destroyed both in StartOpen and in FinishClose, so no basket contents carry
	/// over between orders.
	/// </summary>
	public Transform m_KagoCollider;

	public Animation m_KagoAnimation;

	/// <summary>
	/// Set at the end of SetOrder; Opened clears it after 1.5 seconds.
	/// </summary>
	public bool m_StartDelayFlag;

	/// <summary>
	/// While true, Opened counts toward m_ClearDelayTime and AddItemCount ignores progress updates.
	/// CloseDialog, TouchShopOrderButton and FinishClose clear it.
	/// </summary>
	public bool m_ClearDelayFlag;

	public bool m_ByeByeDelayFlag;

	/// <summary>
	/// One timer shared by both delay phases. The start phase sets it back to 0 at 1.5 s, and the
	/// clear phase leaves it for FinishClose to reset.
	/// </summary>
	private float m_DelayTimer;

	/// <summary>
	/// While it has any children, OrderListIconCheck dims and disables the order list button;
	/// FinishClose destroys those children.
	/// </summary>
	public Transform m_BagPrefab;

	public GameObject m_SpecialItemInfo;

	public OrderAddMoney m_NormalOrderAddMoney;

	public GameObject[] m_GetSpecialItemCounts;

	public GameObject[] m_SpecialItemIcon;

	public Transform m_OrderListButton;
	
	/// <summary>
	/// Source of the voice, customer type and special item list used after SetOrder. The
	/// IsOrderChara checks and several tap handlers read it without a null check.
	/// </summary>
	private OrderIsland1CharaManager m_LastSetOrderCat;

	public int m_LastSetOrderId;

	[SerializeField]
	private GameObject m_eventHat;

	private int[] m_ItemCount = new int[4];

	/// <summary>
	/// Filled by SetOrderItemSprite. A value of 0 makes AddItemCount hide both the counter and the
	/// check mark for that row.
	/// </summary>
	private int[] m_NeedItemCount = new int[4];
	
	/// <summary>
	/// Holds the same list object as the visitor's m_SpecialItemList.
	/// </summary>
	private List<OrderShopModel.SpecialPresent> m_SpecialItemList = new List<OrderShopModel.SpecialPresent>();

	/// <summary>
	/// Sprites waiting for a dynamic atlas load. Their renderers stay off until FixedUpdate sees
	/// the load complete.
	/// </summary>
	private List<exSprite> m_LoadSprite = new List<exSprite>();
	
	/// <summary>
	/// Destroyed in FinishClose, after any uncredited money they carry has been added as dummy
	/// money.
	/// </summary>
	public List<GameObject> m_SpecialItems = new List<GameObject>();

	/// <summary>
	/// True only until the first event body sprite is set in SetCynolorCatLooks.
	/// </summary>
	private bool m_IsFirstSetBody = true;

	public Transform m_VisitorCynolorEvent;
	public exSprite m_CynolorEventCatEye;

	/// <summary>
	/// UIAnimation joins an object name with one of these names to form a clip name; for example,
	/// ClerkCat with tap gives "ClerkCat_tapAnimation".
	/// </summary>
	public enum AnimationType
	{
		start,
		clear,
		tap,
		usual,
		clearCampaign,
		stop
	}
	
	/// <summary>
	/// Read through the GameController singleton on every access.
	/// </summary>
	private OrderList m_OrderList
	{
		get
		{
			return GameController.sInstance.m_OrderList;
		}
	}

	protected override void StartOpen()
	{
		sInstance = this;
		this.m_OrderListButton = UIController.sInstance.m_OrderLineButton.transform;
		Transform orderListButton = this.m_OrderListButton;
		// Keeps the button's x and y and puts its z 5 units below the dialog's local z.
		// FinishClose restores its position from ScreenPlacement.
		orderListButton.localPosition = new Vector3(orderListButton.localPosition.x, orderListButton.localPosition.y, base.transform.localPosition.z - 5f);
		this.m_MemoTitle.SetTextByKeyString("NORMAL_MEMO_TITLE", true, string.Empty);
		// Removes anything left in the basket before the dialog appears.
		foreach (Transform child in this.m_KagoCollider)
		{
			UnityEngine.Object.Destroy(child.gameObject);
		}
		this.m_NormalOrderAddMoney.ResetAnimation();
	}
	
	protected override void Open()
	{
	}
	
	protected override void FinishOpen()
	{
		TutorialController.OnOrderShopFinishOpen(this.m_LastSetOrderCat);
		// Resetting this lets Opened run UsualAnimationCheck again.
		this.m_NormalOrderAddMoney.m_HasMoneyAlreadyAdded = false;
		GameController.CameraFarOff();
	}
	
	protected override void Opened()
	{
		base.CheckTouch();
		if (this.m_StartDelayFlag)
		{
			this.m_DelayTimer += Time.deltaTime;
			// The start phase lasts 1.5 seconds after SetOrder.
			if (this.m_DelayTimer >= 1.5f)
			{
				this.m_DelayTimer = 0f;
				this.m_StartDelayFlag = false;
			}
		}
		if (this.m_ClearDelayFlag)
		{
			this.m_DelayTimer += Time.deltaTime;
			// When the wait ends, the order field is cleared and the dialog is closed, the same
			// path CloseDialog takes but without adding the money counter.
			if (this.m_DelayTimer >= this.m_ClearDelayTime)
			{
				this.m_SelectCatName = string.Empty;
				ShopLineManager.sInstance.ClearOrderFieldAction();
				UIController.CloseDialog(base.name, null);
			}
		}
		else if (!this.m_NormalOrderAddMoney.m_HasMoneyAlreadyAdded)
		{
			// Idle animations restart only when no clear is pending and the money has not yet been
			// added.
			this.UsualAnimationCheck();
		}
		// Runs every frame so the button follows the bag's child count.
		this.OrderListIconCheck();
	}

	protected override void StartClose()
	{
		GameController.CameraFarOn();
		// Emptying the list stops FixedUpdate from enabling these sprites after the dialog starts
		// closing.
		this.m_LoadSprite.Clear();
	}
	
	protected override void Close()
	{
	}
	
	protected override void FinishClose()
	{
		// Also rewinds the clear and clearCampaign clips to time 0, so the next clear starts from
		// the beginning.
		this.StopClearAnimation();
		foreach (GameObject usedItem in this.m_UseItemObjList)
		{
			UnityEngine.Object.Destroy(usedItem);
		}
		foreach (Transform child in this.m_KagoCollider)
		{
			UnityEngine.Object.Destroy(child.gameObject);
		}
		// Resets every shop item slot, including rows that were hidden.
		for (int i = 0; i < this.m_ShopItemSprite.Length; i++)
		{
			this.m_ShopItemSprite[i].GetComponent<OrderUserItem>().ResetItemParam();
		}
		ShopLineManager.sInstance.ResetItemCount();
		this.m_UseItemObjList.Clear();
		this.m_DelayTimer = 0f;
		this.m_StartDelayFlag = false;
		this.m_ClearDelayFlag = false;
		this.m_SelectCatName = string.Empty;
		this.m_OrderListButton.position = this.m_OrderListButton.GetComponent<ScreenPlacement>().m_DefaultPosition;
		foreach (GameObject specialItem in this.m_SpecialItems)
		{
			// Only presents with a money count above 0 whose flag is still false are credited; the
			// flag is set before AddDummyMoney, so each present is credited only once.
			if(specialItem != null && specialItem.GetComponent<UISpecialItemManager>().m_MoneyCount > 0 && !specialItem.GetComponent<UISpecialItemManager>().m_AddDummyMoneyFlag) {
				specialItem.GetComponent<UISpecialItemManager>().m_AddDummyMoneyFlag = true;
				PlayerController.AddDummyMoney(specialItem.GetComponent<UISpecialItemManager>().m_MoneyCount, true);
			}
			UnityEngine.Object.Destroy(specialItem);
		}
		this.m_OrderListButton.GetComponent<exSprite>().color = Color.white;
		this.m_OrderListButton.FindChild("Icon").GetComponent<exSprite>().color = Color.white;
		this.m_OrderListButton.GetComponent<BoxCollider>().enabled = true;
		// Puts the face of whichever visitor is active back to Normal.
		this.SetCynolorCatFace();
		base.gameObject.SetActive(false);
		// Emptying the bag here lets OrderListIconCheck restore the button on the next open.
		Transform bagPrefab = this.m_BagPrefab;
		foreach (Transform child2 in bagPrefab)
		{
			UnityEngine.Object.Destroy(child2.gameObject);
		}
		this.m_NormalOrderAddMoney.ResetAnimation();
		TutorialController.OnCloseShopOrderDialog();
	}
	
	private void ResetDialog()
	{
	}
	
	/// <summary>
	/// Pressing the special item collider shows the info popup, and ButtonReleased hides it again,
	/// so the popup stays up only while the collider is held.
	/// </summary>
	public void ButtonPressed(ButtonManager iButton)
	{
		string buttonName = iButton.name;
		if (buttonName != null && buttonName == "SpecialItemCollider")
		{
			this.m_SpecialItemInfo.SetActive(true);
			this.m_SpecialItemInfo.GetComponent<Animation>().Play("PopSpecialPresentInformation");
		}
	}
	
	/// <summary>
	/// When a clear is still pending, this does what the timer would have done, adding the money
	/// counter as well, and then drops the flag so the work is not repeated.
	/// </summary>
	public void CloseDialog(System.Action onFinish = null)
	{
		if (this.m_ClearDelayFlag)
		{
			this.m_NormalOrderAddMoney.AddMoneyCounter();
			ShopLineManager.sInstance.ClearOrderFieldAction();
			this.m_ClearDelayFlag = false;
		}
		this.m_SelectCatName = string.Empty;
		UIController.CloseDialog(base.name, onFinish);
		this.m_SpecialItemInfo.SetActive(false);
	}
	
	public override void ButtonReleased(ButtonManager iButton)
	{
		// The event visitor's tap is handled first; its button name matches none of the cases
		// below.
		this.CynolorButtonReleased(iButton);
		string buttonName = iButton.name;
		if (buttonName != null)
		{
			if (buttonName == "SpecialItemCollider")
			{
				this.m_SpecialItemInfo.SetActive(false);
				return;
			}
			if (buttonName == "CloseButton")
			{
				// Closing is blocked while the order tutorial is playing.
				if (!TutorialController.PlayingOrderTutorial())
				{
					this.CloseDialog(null);
				}
				return;
			}
			if (buttonName == "Casher")
			{
				iButton.GetComponent<Animation>().Play("Casher_tapAnimation");
				SoundManager.SE sendId = SoundManager.SE.Casher;
				EL_Singleton<SoundManager>.GetInstance().Play(sendId, -1);
				return;
			}
			if (buttonName == "KagoCollider")
			{
				this.m_KagoAnimation.Play("Kago_tapAnimation");
				SoundManager.SE sendId2 = SoundManager.SE.BasketTap;
				EL_Singleton<SoundManager>.GetInstance().Play(sendId2, -1);
				return;
			}
			if (buttonName == "ClerkCat")
			{
				this.UIAnimation(ShopOrderDialog.AnimationType.tap.ToString(), iButton.transform, true);
				SoundManager.SE sendId3 = SoundManager.SE.CatVoice4;
				EL_Singleton<SoundManager>.GetInstance().Play(sendId3, -1);
				return;
			}
			if (buttonName == "Cat")
			{
				this.UIAnimation(ShopOrderDialog.AnimationType.tap.ToString(), iButton.transform, true);
				// The voice comes from the character set by the last SetOrder.
				EL_Singleton<SoundManager>.GetInstance().Play(this.m_LastSetOrderCat.m_VoidId, -1);
				return;
			}
			if (buttonName == "Funassyi")
			{
				this.UIAnimation(ShopOrderDialog.AnimationType.tap.ToString(), iButton.transform, true);
				SoundManager.SE sendId4 = FunassyiSettings.I.GetSEOpenOrderDialog();
				EL_Singleton<SoundManager>.GetInstance().Play(sendId4, -1);
				return;
			}
			if (buttonName == "Gachapin")
			{
				this.UIAnimation(ShopOrderDialog.AnimationType.tap.ToString(), iButton.transform, true);
				SoundManager.SE sendId5 = GachapinSettings.I.GetTapSEInOrderDialog();
				EL_Singleton<SoundManager>.GetInstance().Play(sendId5, -1);
				return;
			}
			if (buttonName == "Mukku")
			{
				this.UIAnimation(ShopOrderDialog.AnimationType.tap.ToString(), iButton.transform, true);
				SoundManager.SE sendId6 = MukkuSettings.I.GetTapSEInOrderDialog();
				EL_Singleton<SoundManager>.GetInstance().Play(sendId6, -1);
				return;
			}
			if (buttonName == "HurtButton")
			{
				UIController.OpenDialog("DialogShopLevel", null);
				return;
			}
		}
	}
	
	public OrderIsland1CharaManager GetOrderCat()
	{
		return this.m_LastSetOrderCat;
	}
	
	/// <summary>
	/// Each of these checks tests for a component on the character set by SetOrder, so SetOrder
	/// must have run first.
	/// </summary>
	public bool IsOrderCharaFunassyi()
	{
		return this.m_LastSetOrderCat.GetComponent<OrderShopFunassyiManager>() != null;
	}

	public bool IsOrderCharaGachapin()
	{
		return this.m_LastSetOrderCat.GetComponent<OrderShopGachapinManager>() != null;
	}

	public bool IsOrderCharaMukku()
	{
		return this.m_LastSetOrderCat.GetComponent<OrderShopMukkuManager>() != null;
	}
	
	protected override void Update()
	{
		base.Update();
		// Turns the event hat on or off to match the unlock state, changing it only when the two
		// differ.
		if (m_eventHat != null)
		{
			if (!FunctionController.I.IsFunctionUnlocked(FunctionType.SECOND_ANNIVERSARY) && m_eventHat.activeSelf == true)
				m_eventHat.SetActive(false);
			else if (FunctionController.I.IsFunctionUnlocked(FunctionType.SECOND_ANNIVERSARY) && m_eventHat.activeSelf == false)
				m_eventHat.SetActive(true);
		}
	}

	private void FixedUpdate()
	{
		for (int i = 0; i < this.m_LoadSprite.Count; i++)
		{
			if (this.m_LoadSprite[i].IsLoadComplete())
			{
				DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(this.m_LoadSprite[i]);
				this.m_LoadSprite[i].GetComponent<Renderer>().enabled = true;
				// Removing an entry shifts the later ones down one index, so i is decremented to
				// check the same index again.
				this.m_LoadSprite.Remove(this.m_LoadSprite[i]);
				i--;
			}
		}
	}

	public void SetOrder(OrderIsland1CharaManager cat)
	{
		this.m_LastSetOrderCat = cat;
		// The order id chooses the OrderList row that supplies the item rows, the experience and
		// the bonus money.
		this.m_LastSetOrderId = cat.m_OrderId;
		Tutorial_ExtendsOrder.SetOrder(cat);
		this.m_SelectCatName = cat.transform.name;
		for (int i = 0; i < this.m_ShopItemSprite.Length; i++)
		{
			this.m_ShopItemSprite[i].GetComponent<OrderUserItem>().ResetItemParam();
		}
		ShopLineManager.sInstance.ResetItemCount();
		this.m_UseItemObjList.Clear();
		// Tinting runs for every visitor type; SetCatLooks then overrides the MABUTA colour
		// separately.
		foreach (exSprite exSprite in this.m_CatBodySprite)
		{
			exSprite.color = cat.m_CatLooks.m_Color;
		}
		// The first matching manager component decides the visitor model; a character with none of
		// them gets SetCatLooks, which may in turn pick the event visitor.
		if (cat.gameObject.GetComponent<OrderShopFunassyiManager>() != null)
		{
			this.SetFunassyiLooks(cat);
		}
		else if (cat.gameObject.GetComponent<OrderShopGachapinManager>() != null)
		{
			this.SetGachapinLooks(cat);
		}
		else if (cat.gameObject.GetComponent<OrderShopMukkuManager>() != null) 
		{
			this.SetMukkuLooks(cat);
		}
		else
		{
			this.SetCatLooks(cat);
		}
		this.m_SpecialItemList = cat.m_SpecialItemList;
		int orderId = cat.m_OrderId;
		int filledRows = 0;
		// Each SetOrderItemSprite adds 1 when its slot has an item, so filledRows is the number of filled
		// order rows, 0 to 3. Slot 3 is always given NONE, so it is always hidden here.
		filledRows += ((!this.SetOrderItemSprite(0, this.m_OrderList.Param[orderId].Order_0, this.m_OrderList.Param[orderId].OrderCount_0)) ? 0 : 1);
		filledRows += ((!this.SetOrderItemSprite(1, this.m_OrderList.Param[orderId].Order_1, this.m_OrderList.Param[orderId].OrderCount_1)) ? 0 : 1);
		filledRows += ((!this.SetOrderItemSprite(2, this.m_OrderList.Param[orderId].Order_2, this.m_OrderList.Param[orderId].OrderCount_2)) ? 0 : 1);
		filledRows += ((!this.SetOrderItemSprite(3, ItemList.NONE, 0)) ? 0 : 1);
		// Counts every entry whose ItemId is not -1, including items that
		// SetOrderSpecialItemSprite may later skip.
		int presentCount = 0;
		foreach (OrderShopModel.SpecialPresent specialPresent in cat.m_SpecialItemList)
		{
			if (specialPresent.ItemId != -1)
			{
				presentCount++;
			}
		}
		// Example: with two filled rows, rows 0 and 1 sit at y -130 and -230, the underline sits
		// at -300, and the border is 300 high, or 340 with two or more presents.
		switch (filledRows)
		{
		case 1:
			this.m_OrderSpriteBase[0].localPosition = new Vector3(-100f, -180f, -2f);
			this.m_UnderLine.localPosition = new Vector3(0f, -300f, -0.1f);
			this.m_OrderMemoBorder.height = ((presentCount < 2) ? 300f : 340f);
			break;
		case 2:
			this.m_OrderSpriteBase[0].localPosition = new Vector3(-100f, -130f, -2f);
			this.m_OrderSpriteBase[1].localPosition = new Vector3(-100f, -230f, -2f);
			this.m_UnderLine.localPosition = new Vector3(0f, -300f, -0.1f);
			this.m_OrderMemoBorder.height = ((presentCount < 2) ? 300f : 340f);
			break;
		case 3:
			this.m_OrderSpriteBase[0].localPosition = new Vector3(-100f, -130f, -2f);
			this.m_OrderSpriteBase[1].localPosition = new Vector3(-100f, -210f, -2f);
			this.m_OrderSpriteBase[2].localPosition = new Vector3(-100f, -290f, -2f);
			this.m_UnderLine.localPosition = new Vector3(0f, -375f, -0.1f);
			this.m_OrderMemoBorder.height = ((presentCount < 2) ? 350f : 390f);
			break;
		case 4:
			this.m_OrderSpriteBase[0].localPosition = new Vector3(-100f, -110f, -2f);
			this.m_OrderSpriteBase[1].localPosition = new Vector3(-100f, -180f, -2f);
			this.m_OrderSpriteBase[2].localPosition = new Vector3(-100f, -250f, -2f);
			this.m_OrderSpriteBase[3].localPosition = new Vector3(-100f, -320f, -2f);
			this.m_UnderLine.localPosition = new Vector3(0f, -375f, -0.1f);
			this.m_OrderMemoBorder.height = ((presentCount < 2) ? 350f : 390f);
			break;
		}
		for (int j = 0; j < this.m_ItemCount.Length; j++)
		{
			this.m_ItemCount[j] = 0;
		}
		this.SetMemoIncentiveCount(orderId, cat);
		// Emptied before new present sprites are queued, so only this order's icons wait for
		// FixedUpdate.
		this.m_LoadSprite.Clear();
		this.SetOrderSpecialItemSprite(cat);
		// Plays every start clip found under the dialog; the dialog root itself is not animated
		// because parentanimation is false.
		this.UIAnimation(ShopOrderDialog.AnimationType.start.ToString(), base.transform, false);
		this.m_StartDelayFlag = true;
	}
	
	private void SetOrderSpecialItemSprite(OrderIsland1CharaManager cat)
	{
		int listIndex = 0;
		int slotIndex = 0;
		// listIndex walks the special item list and slotIndex walks the icon slots. A hidden Xmas 2015 item
		// while that event is off advances only listIndex, so the next item moves up into the same slot
		// without leaving a gap.
		while (slotIndex < this.m_SpecialItemIcon.Length)
		{
			if (listIndex < cat.m_SpecialItemList.Count && ItemGetCountEventUtil.IsXmas2015Item(cat.m_SpecialItemList[listIndex].ItemId) && !ItemGetCountEventUtil.IsXmas2015EventEnable())
			{
				listIndex++;
			}
			else
			{
				// Once the list runs out, or an entry has ItemId -1, or certain-get mode is on,
				// the slot's icon is hidden; listIndex and slotIndex still advance together in that branch.
				if (listIndex < cat.m_SpecialItemList.Count && !OrderIsland1CharaManager.m_CertainlyGetSpecialItem && cat.m_SpecialItemList[listIndex].ItemId != -1)
				{
					OrderShopModel.SpecialPresent specialPresent = cat.m_SpecialItemList[listIndex];
					// Turns the present's item id into an ItemList through the item table; the
					// puzzle check below may replace it.
					ItemList itemList = GameController.sInstance.m_ItemList.Param[specialPresent.ItemId].ObjectName;
					this.m_SpecialItemIcon[slotIndex].gameObject.SetActive(true);
					Transform itemTransform = this.m_SpecialItemIcon[slotIndex].transform.FindChild("Item");
					Transform coinTransform = this.m_SpecialItemIcon[slotIndex].transform.FindChild("Item_Coin");
					coinTransform.gameObject.SetActive(false);
					ItemIconSprite itemIcon = itemTransform.GetComponent<ItemIconSprite>();
					exSprite itemSprite = itemTransform.GetComponent<exSprite>();
					if (!specialPresent.HideIcon)
					{
						ItemListParam.InnerClass itemParam = GameController.GetItemParam(itemList);
						// A puzzle piece the player already holds at least divCnt of is shown as
						// the exchange piece instead.
						if (itemParam != null && itemParam.ShopType == ShopType.PUZZLE_PIECE)
						{
							PuzzleParam puzzleParam = GameController.sInstance.GetPuzzleParam();
							foreach (PuzzleParam.Param param in puzzleParam.Params)
							{
								if (param.pieceID == itemList && PlayerController.GetItemCount(itemList) >= param.divCnt)
								{
									itemList = ItemList.PUZZLE_EXCHANGE_PIECE;
									break;
								}
							}
						}
						itemIcon.SetSprite(itemList, null);
						itemSprite.CancelLoad();
						if (itemSprite != null)
						{
							SpriteUtility.SetItemSprite3(itemSprite, itemList, ItemMaterialType.Default);
						}
					}
					else
					{
						// Hidden presents show the red present box instead of the item.
						itemIcon.SetImage("PresentBoxRed", null);
						itemSprite.CancelLoad();
						if (itemSprite != null)
						{
							SpriteUtility.SetSpriteFromName(itemSprite, "PresentBoxRed", ItemMaterialType.Default);
						}
					}
					if (itemSprite != null)
					{
						// The renderer stays off until FixedUpdate sees the load complete;
						// Contains keeps the sprite from being queued twice.
						itemSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.HIGH);
						itemSprite.GetComponent<Renderer>().enabled = false;
						if (!this.m_LoadSprite.Contains(itemSprite))
						{
							this.m_LoadSprite.Add(itemSprite);
						}
					}
					// Looked up by the possibly replaced itemList, so an exchange piece uses its
					// own EventId.
					ItemListParam.InnerClass innerClass = GameController.sInstance.m_ItemList.Param[(int)itemList];
					int eventId = innerClass.EventId;
					// Event items and flower seeds always show their count; other items show it
					// only above 1, so a count of 1 hides the badge.
					if (eventId > 0)
					{
						this.m_SpecialItemIcon[slotIndex].GetComponent<exSprite>().color = EVENT_SHOP_LABEL_COLOR;
						itemIcon.SetScale(new Vector2(57f, 57f));
						this.m_GetSpecialItemCounts[slotIndex].SetActive(true);
						this.m_GetSpecialItemCounts[slotIndex].transform.FindChild("Count").GetComponent<TextMeshHelper>().SetText(Util.Number2StringComma(specialPresent.ItemCount));
					}
					else if (FlowerBedSettingsUtil.I.FlowerSeedList.Contains(itemList))
					{
						this.m_GetSpecialItemCounts[slotIndex].SetActive(true);
						this.m_GetSpecialItemCounts[slotIndex].transform.FindChild("Count").GetComponent<TextMeshHelper>().SetText(Util.Number2StringComma(specialPresent.ItemCount));
					}
					else
					{
						if (specialPresent.ItemCount > 1)
						{
							this.m_GetSpecialItemCounts[slotIndex].SetActive(true);
							this.m_GetSpecialItemCounts[slotIndex].transform.FindChild("Count").GetComponent<TextMeshHelper>().SetText(Util.Number2StringComma(specialPresent.ItemCount));
						}
						else
						{
							this.m_GetSpecialItemCounts[slotIndex].SetActive(false);
						}
						// Only items that are neither event items nor seeds get the default
						// labels: blue for slot 0, red for the others.
						this.m_SpecialItemIcon[slotIndex].GetComponent<exSprite>().color = ((slotIndex != 0) ? DEFAULT_SHOP_LABEL_COLOR_RED : DEFAULT_SHOP_LABEL_COLOR_BLUE);
					}
					itemTransform.gameObject.SetActive(true);
					// The info popup is refilled for every visible slot: Item_0 takes the first
					// slot's present, and Item_1 ends with the last visible slot's present.
					foreach (Transform infoChild in this.m_SpecialItemInfo.transform)
					{
						string childName = infoChild.name;
						if (childName != null)
						{
							if (childName == "Hurt")
							{
								// Shows the next shop level, one above the current level.
								infoChild.FindChild("Count").GetComponent<TextMeshHelper>().SetText(Util.Number2StringComma(ShopLevelController.GetShopLevel() + 1));
								continue;
							}
							if (childName == "Item_0" && slotIndex == 0)
							{
								// Exactly one entry in the list centres Item_0 at x 60; otherwise
								// it sits at x -30 next to Item_1 at x 140.
								infoChild.localPosition = ((this.m_SpecialItemList.Count != 1) ? new Vector3(-30f, 0f, -1f) : new Vector3(60f, 0f, -1f));
								infoChild.gameObject.SetActive(true);
								infoChild.FindChild("ItemIcon").GetComponent<ItemIconSprite>().SetSprite(itemList, null);
								infoChild.FindChild("ItemCount").GetComponent<TextMeshHelper>().SetText(Util.Number2StringComma(specialPresent.ItemCount));
								continue;
							}
							if (childName == "Item_1")
							{
								if (this.m_SpecialItemList.Count >= 2)
								{
									infoChild.localPosition = new Vector3(140f, 0f, -1f);
									infoChild.gameObject.SetActive(true);
									infoChild.FindChild("ItemIcon").GetComponent<ItemIconSprite>().SetSprite(itemList, null);
									infoChild.FindChild("ItemCount").GetComponent<TextMeshHelper>().SetText(Util.Number2StringComma(specialPresent.ItemCount));
								}
								else
								{
									infoChild.gameObject.SetActive(false);
								}
								continue;
							}
							if (childName == "Title")
							{
								infoChild.GetComponent<TextMeshHelper>().SetTextByKeyString("SPECIAL_PRESENT_BONUS", true, string.Empty);
								continue;
							}
						}
					}
				}
				else
				{
					this.m_SpecialItemIcon[slotIndex].gameObject.SetActive(false);
				}
				listIndex++;
				slotIndex++;
			}
		}
	}
	
	private void SetMemoIncentiveCount(int orderId, OrderIsland1CharaManager cat)
	{
		// The money shown comes from ShopLineManager, while the experience comes from the order
		// table row.
		int orderMoney = ShopLineManager.sInstance.GetOrderMoney();
		int enhanceBonusMoney = ShopLineManager.sInstance.GetEnhanceBonusMoney(orderId);
		int experiencePoint = this.m_OrderList.Param[orderId].ExperiencePoint;
		this.m_MemoUI.m_MoneyUpArrow.SetActive(enhanceBonusMoney != 0);
		bool isCoinEvent = EventController.IsCoinEventEnable(cat.m_OrderId);
		// With no bonus the plain amount is shown, in the coin event colour when a coin event is
		// on.
		if (enhanceBonusMoney == 0)
		{
			this.m_MemoUI.m_MoneyCount.SetColor(isCoinEvent ? ColorTable.ORDER.INCREASE_MONEY : Color.black);
			this.m_MemoUI.m_MoneyCount.SetText(Util.Number2StringComma(orderMoney));
			this.m_MemoUI.m_MoneyCount.SetCharacterSize(this.MONEY_TEXT_SIZE);
		}
		else
		{
			List<TextMeshHelper.BlinkParam> list = new List<TextMeshHelper.BlinkParam>();
			// The two segments given to StartBlink are the base amount and the bonus as "(＋N)" in
			// the smaller size; for example, 1200 and 300 give 1200 and (＋300).
			list.Add(new TextMeshHelper.BlinkParam(Util.Number2StringComma(orderMoney), (!isCoinEvent) ? ColorTable.ORDER.BONUS_MONEY : ColorTable.ORDER.INCREASE_MONEY, this.MONEY_TEXT_SIZE));
			list.Add(new TextMeshHelper.BlinkParam("(＋" + Util.Number2StringComma(enhanceBonusMoney) + ")", ColorTable.ORDER.BONUS_MONEY, this.BONUS_TEXT_SIZE));
			this.m_MemoUI.m_MoneyCount.StartBlink(list);
		}
		this.m_MemoUI.m_ExpCount.SetText(Util.Number2StringComma(experiencePoint));
		this.m_MemoUI.m_ExpCount.Color = Color.black;
		this.m_MemoUI.m_ExpCount.SetColor(Color.black);
		// The campaign colour needs all three conditions: the bonus is enabled, the player level
		// reaches the threshold, and the bonus applies to all items or to this order.
		if (EventController.IS_ORDER_REWARD_EXP_BONUS_ENABLE && EventController.ORDER_REWARD_EXP_BONUS_ENABLE_LEVEL <= PlayerController.GetLevel() && (EventController.IS_ORDER_REWARD_EXP_BONUS_ALL_ITEM || EventController.IsOrderRewardExpBonusEvent(cat.m_OrderId)))
		{
			this.m_MemoUI.m_ExpCount.SetColor(this.EXP_CAMPAIGN_COLOR);
		}
		// Both clear fonts go back to size 16 and show the base money, without the bonus.
		this.m_ClearMoneyAnimationFont.m_TextMesh.characterSize = 16f;
		this.m_ClearMoneyAnimationFont.SetText(Util.Number2StringComma(orderMoney));
		this.m_ClearMoneyCampaignAnimationFont.m_TextMesh.characterSize = 16f;
		this.m_ClearMoneyCampaignAnimationFont.SetText(Util.Number2StringComma(orderMoney));
	}
	
	private void SetCatLooks(OrderIsland1CharaManager cat)
	{
		// An event visitor takes precedence; when SetCynolorCatLooks returns true the plain cat
		// stays hidden.
		if (this.SetCynolorCatLooks(cat)) return;
		this.ResetVisitorLooks();
		this.m_VisitorCat.gameObject.SetActive(true);
		foreach (Transform part in this.m_VisitorCat)
		{
			// Each option child is shown only if its name appears in the cat's option list.
			if (part.name == "Options")
			{
				foreach (Transform option in part)
				{
					if (cat.m_CatLooks.m_OptionList.Contains(option.name))
					{
						option.gameObject.SetActive(true);
						// MABUTA follows the body colour and FLOWER_BASE follows the flower
						// colour; other shown options keep their own colour.
						if (option.name == "MABUTA")
						{
							option.GetComponent<exSprite>().color = cat.m_CatLooks.m_Color;
						}
						else if (option.name == "FLOWER_BASE")
						{
							option.GetComponent<exSprite>().color = cat.m_CatLooks.m_FlowerColor;
						}
					}
					else
					{
						option.gameObject.SetActive(false);
					}
				}
			}
			else if (part.name == "Head")
			{
				foreach (Transform headPart in part)
				{
					if (headPart.name == "Eye")
					{
						// This flag also drives the later happy and normal faces in
						// SetVisitorCatFace.
						this.m_CuteEyeFlag = cat.m_CatLooks.m_OptionList.Contains("CUTEEYE");
						exSprite eyeSprite = headPart.GetComponent<exSprite>();
						int indexByName = (!this.m_CuteEyeFlag) ? eyeSprite.atlas.GetIndexByName("order_catFaceNormal") : eyeSprite.atlas.GetIndexByName("order_catFaceNormalCatE");
						eyeSprite.SetSprite(eyeSprite.atlas, indexByName, false);
						break;
					}
				}
			}
		}
	}
	
	public void SetFunassyiLooks(OrderIsland1CharaManager funassyi)
	{
		// Hides every visitor model, then shows only this one.
		this.ResetVisitorLooks();
		this.m_VisitorFunassyi.gameObject.SetActive(true);
	}
	
	public void SetGachapinLooks(OrderIsland1CharaManager gachapin)
	{
		this.ResetVisitorLooks();
		this.m_VisitorGachapin.gameObject.SetActive(true);
	}
	
	public void SetMukkuLooks(OrderIsland1CharaManager mukku)
	{
		this.ResetVisitorLooks();
		this.m_VisitorMukku.gameObject.SetActive(true);
	}
	
	private void ResetVisitorLooks()
	{
		this.ResetEventVisitorLooks();
	}

	/// <summary>
	/// Recursively plays the clip named object name + "_" + type + "Animation" on each active
	/// descendant that has it. The parent itself is included only when parentanimation is true, and
	/// the recursive calls pass false.
	/// </summary>
	private void UIAnimation(string type, Transform parent, bool parentanimation = false)
	{
		if (parentanimation && parent.GetComponent<Animation>() != null)
		{
			string parentAnimName = parent.name + "_" + type + "Animation";
			if (parentAnimName != null && parent.GetComponent<Animation>()[parentAnimName] != null && parent.gameObject.activeSelf)
			{
				parent.GetComponent<Animation>().Play(parentAnimName);
			}
		}
		foreach (Transform child in parent)
		{
			if (child.GetComponent<Animation>() != null)
			{
				string childAnimName = child.name + "_" + type + "Animation";
				if (childAnimName != null && child.GetComponent<Animation>()[childAnimName] != null && child.gameObject.activeSelf)
				{
					child.GetComponent<Animation>().Play(childAnimName);
				}
				else if (type == ShopOrderDialog.AnimationType.stop.ToString())
				{
					child.GetComponent<Animation>().Stop();
					if (child.GetComponent<Animation>()[child.name + "_clearAnimation"] != null)
					{
						child.GetComponent<Animation>()[child.name + "_clearAnimation"].time = 0f;
					}
					else if (child.GetComponent<Animation>()[child.name + "_clearCampaignAnimation"] != null)
					{
						child.GetComponent<Animation>()[child.name + "_clearCampaignAnimation"].time = 0f;
					}
				}
			}
			// The recursion descends into every child, whether or not that child has an Animation.
			this.UIAnimation(type, child, false);
		}
	}
	
	private bool SetOrderItemSprite(int orderNum, ItemList item, int needCount)
	{
		// The need is stored before the NONE check, so an empty row keeps the count it was passed;
		// SetOrder passes 0.
		this.m_NeedItemCount[orderNum] = needCount;
		this.m_OrderAddCounter[orderNum].gameObject.SetActive(false);
		this.m_ItemCheckMark[orderNum].gameObject.SetActive(false);
		if (item != ItemList.NONE)
		{
			this.m_OrderSpriteBase[orderNum].gameObject.SetActive(true);
			this.m_OrderSpriteBase[orderNum].GetComponent<ItemIconSprite>().SetSprite(item, null);
			this.m_OrderCountFont[orderNum].SetText(needCount.ToString());
			this.m_OrderAddCounter[orderNum].gameObject.SetActive(false);
			// Both markers are hidden first, so a reused row starts with no progress shown.
			this.m_ShopItemCount[orderNum].SetItemParam(item, needCount, orderNum);
			this.m_ShopItemSprite[orderNum].GetComponent<ItemIconSprite>().SetSprite(item, null);
			this.m_ShopItemSprite[orderNum].transform.parent.gameObject.SetActive(true);
			this.m_SoldOutItemSprite[orderNum].GetComponent<ItemIconSprite>().SetSprite(item, null);
			return true;
		}
		this.m_OrderSpriteBase[orderNum].gameObject.SetActive(false);
		this.m_ShopItemSprite[orderNum].transform.parent.gameObject.SetActive(false);
		return false;
	}
	
	public void SetClearAnimation(EventArgument.ECustomerType CustomerType, float delay = 4f, int orderId = 1)
	{
		// The face changes first; then coin event orders always use the campaign clear, and the
		// others choose by visitor type.
		this.SetJalrizoCatFace(CustomerType, delay, orderId);
		if (EventController.IsCoinEventEnable(orderId))
		{
			this.ClearCampaignAnimation(delay, orderId);
		}
		else
		{
			this.SetJalrizoClearAnimat(CustomerType, delay, orderId);
		}
		// Setting this starts Opened's countdown toward closing the dialog.
		this.m_ClearDelayFlag = true;
	}

	private void ClearAnimation(float delay, int orderId)
	{
		this.UIAnimation(ShopOrderDialog.AnimationType.clear.ToString(), base.transform, false);
		this.m_ClearDelayTime = delay;
	}

	private void ClearCampaignAnimation(float delay, int orderId)
	{
		this.UIAnimation(ShopOrderDialog.AnimationType.clearCampaign.ToString(), base.transform, false);
		// With more than one special item the wait is the given delay; otherwise 1.5 s is added,
		// so the default 4 becomes 5.5.
		if (this.m_LastSetOrderCat.m_SpecialItemList.Count > 1)
		{
			this.m_ClearDelayTime = delay;
		}
		else
		{
			this.m_ClearDelayTime = delay + 1.5f;
		}
	}
	
	public void StopClearAnimation()
	{
		this.UIAnimation(ShopOrderDialog.AnimationType.stop.ToString(), base.transform, false);
	}
	
	public void SetVisitorCatFace(string type)
	{
		int faceIndex = 0;
		string text = type;
		// Any type other than "clear", including "Normal", gives the normal face.
		if (text != null && text == "clear")
		{
			faceIndex = this.m_CatEye.atlas.GetIndexByName((!this.m_CuteEyeFlag) ? "order_catFaceHappy" : "order_catFaceHappyCatE");
		}
		else
		{
			faceIndex = this.m_CatEye.atlas.GetIndexByName((!this.m_CuteEyeFlag) ? "order_catFaceNormal" : "order_catFaceNormalCatE");
		}
		this.m_CatEye.SetSprite(this.m_CatEye.atlas, faceIndex, false);
	}

	public void SetGachapinFace(string type)
	{
		// Only "clear" and "Normal" change the eyes; any other string leaves them as they are.
		// Both eyes use the left eye's atlas.
		exAtlas atlas = this.m_GachapinLeftEye.atlas;
		string text = type;
		if (text != null)
		{
			if (text == "clear")
			{
				this.m_GachapinLeftEye.SetSprite(this.m_GachapinLeftEye.atlas, atlas.GetIndexByName("order_gachapin_eyeleft_smile"), false);
				this.m_GachapinRightEye.SetSprite(this.m_GachapinLeftEye.atlas, atlas.GetIndexByName("order_gachapin_eyeright_smile"), false);
				return;
			}
			if (text == "Normal")
			{
				this.m_GachapinLeftEye.SetSprite(this.m_GachapinLeftEye.atlas, atlas.GetIndexByName("order_gachapin_eyeleft"), false);
				this.m_GachapinRightEye.SetSprite(this.m_GachapinLeftEye.atlas, atlas.GetIndexByName("order_gachapin_eyeright"), false);
			}
		}
	}

	public void SetMukkuFace(string type)
	{
		exAtlas atlas = this.m_MukkuLeftEye.atlas;
		string text = type;
		if (text != null)
		{
			if (text == "clear")
			{
				this.m_MukkuLeftEye.SetSprite(this.m_MukkuLeftEye.atlas, atlas.GetIndexByName("order_mukku_eyeleft_smile"), false);
				this.m_MukkuRightEye.SetSprite(this.m_MukkuLeftEye.atlas, atlas.GetIndexByName("order_mukku_eyeright_smile"), false);
				return;
			}
			if (text == "Normal")
			{
				this.m_MukkuLeftEye.SetSprite(this.m_MukkuLeftEye.atlas, atlas.GetIndexByName("order_mukku_eyeleft"), false);
				this.m_MukkuRightEye.SetSprite(this.m_MukkuLeftEye.atlas, atlas.GetIndexByName("order_mukku_eyeright"), false);
			}
		}
	}
	
	public void AddItemCount(int orderNum, int count)
	{
        // Example: with a need of 3, a count of 2 shows the counter with 2 and hides the check; a
        // count of 3 or more shows the check and hides the counter. Updates are ignored while a
        // clear is pending.
        if (!this.m_ClearDelayFlag)
        {
            if (this.m_NeedItemCount[orderNum] != 0)
            {
                if (this.m_NeedItemCount[orderNum] > count)
                {
                    this.m_ItemCheckMark[orderNum].gameObject.SetActive(false);
                    this.m_OrderAddCounter[orderNum].gameObject.SetActive(true);
                    this.m_OrderAddCounter[orderNum].FindChild("Count").GetComponent<TextMeshHelper>().SetText(Util.Number2StringComma(count));
                }
                else
                {
                    this.m_ItemCheckMark[orderNum].gameObject.SetActive(true);
                    this.m_OrderAddCounter[orderNum].gameObject.SetActive(false);
                }
            }
            else
            {
                this.m_ItemCheckMark[orderNum].gameObject.SetActive(false);
                this.m_OrderAddCounter[orderNum].gameObject.SetActive(false);
            }
        }
	}
	
	public void UsualAnimationCheck()
	{
		// The event visitor is checked first. Each root restarts its usual clip only when its
		// Animation is not already playing.
		this.JalrizoUsualAnimationCheck();
		if (!this.m_VisitorCat.GetComponent<Animation>().isPlaying)
		{
			this.UIAnimation(ShopOrderDialog.AnimationType.usual.ToString(), this.m_VisitorCat, true);
		}
		if (!this.m_VisitorFunassyi.GetComponent<Animation>().isPlaying)
		{
			this.UIAnimation(ShopOrderDialog.AnimationType.usual.ToString(), this.m_VisitorFunassyi, true);
		}
		if (!this.m_VisitorGachapin.GetComponent<Animation>().isPlaying)
		{
			this.UIAnimation(ShopOrderDialog.AnimationType.usual.ToString(), this.m_VisitorGachapin, true);
		}
		if (!this.m_VisitorMukku.GetComponent<Animation>().isPlaying)
		{
			this.UIAnimation(ShopOrderDialog.AnimationType.usual.ToString(), this.m_VisitorMukku, true);
		}
		if (!this.m_ClerkCat.GetComponent<Animation>().isPlaying)
		{
			this.UIAnimation(ShopOrderDialog.AnimationType.usual.ToString(), this.m_ClerkCat, true);
		}
	}
	
	public void OrderListIconCheck()
	{
		// While the bag holds anything, the button is drawn at half alpha and its collider is
		// turned off.
		if (this.m_BagPrefab.childCount > 0)
		{
			this.m_OrderListButton.GetComponent<exSprite>().color = new Color(1f, 1f, 1f, 0.5f);
			this.m_OrderListButton.FindChild("Icon").GetComponent<exSprite>().color = new Color(1f, 1f, 1f, 0.5f);
			this.m_OrderListButton.GetComponent<BoxCollider>().enabled = false;
		}
		else
		{
			this.m_OrderListButton.GetComponent<exSprite>().color = Color.white;
			this.m_OrderListButton.FindChild("Icon").GetComponent<exSprite>().color = Color.white;
			this.m_OrderListButton.GetComponent<BoxCollider>().enabled = true;
		}
	}
	
	public void TouchShopOrderButton()
	{
		// Lets a tap skip the clear wait, doing the same work as CloseDialog's pending-clear
		// branch.
		if (this.m_ClearDelayFlag)
		{
			this.m_NormalOrderAddMoney.AddMoneyCounter();
			ShopLineManager.sInstance.ClearOrderFieldAction();
			this.m_ClearDelayFlag = false;
		}
	}
	
	public override bool IsMoneyEnable()
	{
		return false;
	}
	
	private void ResetEventVisitorLooks()
	{
		// Hides all five visitor roots before one of them is shown again.
		this.m_VisitorCat.gameObject.SetActive(false);
		this.m_VisitorFunassyi.gameObject.SetActive(false);
		this.m_VisitorGachapin.gameObject.SetActive(false);
		this.m_VisitorMukku.gameObject.SetActive(false);
		this.m_VisitorCynolorEvent.gameObject.SetActive(false);
	}

	private bool SetCynolorCatLooks(OrderIsland1CharaManager cat)
	{
		// Returns false when the order has no event type or event customers are not shown, so
		// SetCatLooks goes on with the plain cat.
		if (cat.m_OrderEventType == EventArgument.EEventType.EET_None) return false;
		if (EventFunction.m_ShowEventCustomer == false) return false;
		
		this.ResetVisitorLooks();
		this.m_VisitorCynolorEvent.gameObject.SetActive(true);
		
		exSprite bodySprite = this.m_VisitorCynolorEvent.GetComponent<exSprite>();
		if (bodySprite != null)
		{
			string bodySpriteName = EventArgument.CustomerPartString.GetName(cat.m_CustomerType, EventArgument.ECustomerPartType.ECPT_FullBody);
			int indexByName = bodySprite.atlas.GetIndexByName(bodySpriteName);
			if (this.m_IsFirstSetBody)
			{
				this.m_IsFirstSetBody = false;
				
				// On the first call a different index, 0 or 1, is set before the real one, so the
				// real sprite is always applied as a change from another index.
				int dummySpriteName = (indexByName != 0) ? (0) : (1);
				bodySprite.SetSprite(bodySprite.atlas, dummySpriteName, false);
			}
			bodySprite.SetSprite(bodySprite.atlas, indexByName, false);
		}

		foreach (Transform part in this.m_VisitorCynolorEvent)
		{
			if (part.name == "Options")
			{
				foreach (Transform option in part)
				{
					// Event visitors show none of their option sprites.
					option.gameObject.SetActive(false);
				}
			}
			else if (part.name == "Head")
			{
				foreach (Transform headPart in part)
				{
					if (headPart.name == "Eye")
					{
						exSprite eyeSprite = headPart.GetComponent<exSprite>();
						string eyeSpriteName = EventArgument.CustomerPartString.GetName(cat.m_CustomerType, EventArgument.ECustomerPartType.ECPT_NormalEye);
						int indexByName = eyeSprite.atlas.GetIndexByName(eyeSpriteName);
						
						eyeSprite.SetSprite(eyeSprite.atlas, indexByName, false);
						break;
					}
				}
			}
		}

		return true;
	}

	public void SetCynolorVisitorCatFace(EventArgument.ECustomerType CustomerType, string type)
	{
		string eyeSpriteName = "";
		// Any type other than "Normal" or "clear" logs an error and sets sprite index 0.
		int spriteIndex = 0;
		string text = type;
		if (text != null && text == "Normal")
		{
			eyeSpriteName = EventArgument.CustomerPartString.GetName(CustomerType, EventArgument.ECustomerPartType.ECPT_NormalEye);
			spriteIndex = this.m_CynolorEventCatEye.atlas.GetIndexByName(eyeSpriteName);
		}
		else if (text != null && text == "clear")
		{
			eyeSpriteName = EventArgument.CustomerPartString.GetName(CustomerType, EventArgument.ECustomerPartType.ECPT_HappyEye);
			spriteIndex = this.m_CynolorEventCatEye.atlas.GetIndexByName(eyeSpriteName);
		}
		else
		{
			Debug.LogError("undefined, type = " + type);
		}
		this.m_CynolorEventCatEye.SetSprite(this.m_CynolorEventCatEye.atlas, spriteIndex, false);
	}

	private void SetCynolorCatFace()
	{
		// Resets the face of the first active visitor in this order; Funassyi has no face to
		// reset.
		if (this.m_VisitorCat.gameObject.activeSelf)
		{
			this.SetVisitorCatFace("Normal");
		}
		else if (this.m_VisitorCynolorEvent.gameObject.activeSelf)
		{
			this.SetCynolorVisitorCatFace(this.m_LastSetOrderCat.m_CustomerType, "Normal");
		}
		else if (this.m_VisitorGachapin.gameObject.activeSelf)
		{
			this.SetGachapinFace("Normal");
		}
		else if (this.m_VisitorMukku.gameObject.activeSelf) 
		{
			this.SetMukkuFace ("Normal");
		}
	}

	private void CynolorButtonReleased(ButtonManager iButton)
	{
		string buttonName = iButton.name;
		if (buttonName != null)
		{
			if (buttonName == "CynolorEventCat")
			{
				this.UIAnimation(ShopOrderDialog.AnimationType.tap.ToString(), iButton.transform, true);
				SoundManager.SE sendId = this.m_LastSetOrderCat.m_VoidId;
				EL_Singleton<SoundManager>.GetInstance().Play(sendId, -1);
				return;
			}
		}
	}

	public void SetJalrizoCatFace(EventArgument.ECustomerType CustomerType, float delay, int orderId)
	{
		// Gives the active visitor its happy face, checking visitors in the same order as
		// SetCynolorCatFace.
		if (this.m_VisitorCat.gameObject.activeSelf)
		{
			this.SetVisitorCatFace("clear");
		}
		else if (this.m_VisitorCynolorEvent.gameObject.activeSelf)
		{
			this.SetCynolorVisitorCatFace(CustomerType, "clear");
		}
		else if (this.m_VisitorGachapin.gameObject.activeSelf)
		{
			this.SetGachapinFace("clear");
		}
		else if (this.m_VisitorMukku.gameObject.activeSelf) 
		{
			this.SetMukkuFace ("clear");
		}
	}

	public void SetJalrizoClearAnimat(EventArgument.ECustomerType CustomerType, float delay, int orderId)
	{
		// The plain cat and the event visitor use the clear clip; the others use the campaign clip
		// and its longer wait when there is at most one present. With no visitor active only an
		// error is logged and m_ClearDelayTime keeps its old value.
		if (this.m_VisitorCat.gameObject.activeSelf)
		{
			this.ClearAnimation(delay, orderId);
		}
		else if (this.m_VisitorCynolorEvent.gameObject.activeSelf)
		{
			this.ClearAnimation(delay, orderId);
		}
		else if (this.m_VisitorFunassyi.gameObject.activeSelf)
		{
			this.ClearCampaignAnimation(delay, orderId);
		}
		else if (this.m_VisitorGachapin.gameObject.activeSelf)
		{
			this.ClearCampaignAnimation(delay, orderId);
		}
		else if (this.m_VisitorMukku.gameObject.activeSelf) 
		{
			this.ClearCampaignAnimation(delay, orderId);
		}
		else
		{
			Debug.LogError("Invalid visitor.");
		}
	}

	private void JalrizoUsualAnimationCheck()
	{
		// Called at the start of UsualAnimationCheck, so the event visitor's idle clip is
		// restarted alongside the others.
		if (!this.m_VisitorCynolorEvent.GetComponent<Animation>().isPlaying)
		{
			this.UIAnimation(ShopOrderDialog.AnimationType.usual.ToString(), this.m_VisitorCynolorEvent, true);
		}
	}

	/// <summary>
	/// Serialized so that the memo's money text, experience text and up arrow can be assigned as
	/// one group.
	/// </summary>
	[System.Serializable]
	public class MemoUI
	{
		public TextMeshHelper m_MoneyCount;

		public TextMeshHelper m_ExpCount;

		public GameObject m_MoneyUpArrow;
	}
}
