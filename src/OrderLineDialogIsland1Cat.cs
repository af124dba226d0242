/*
 * Drives one waiting-cat row in the order line list: it either shows the cat's order (items,
 * money, exp, special gifts, cat looks) or a countdown until the cat comes back. SetOrderLineMenu
 * fills the order view, while SetOrderLineWait and SetOrderLineMove switch the row to its timer
 * view through ShowTimerUI. ButtonReleased handles taps on the row: opening the shop order dialog,
 * sending the cat away, paying rubies to skip the wait, or toggling selection. Order data is read
 * from the global order table by m_OrderId, so SetOrderLineMenu must run before the money, exp and
 * Need* helpers give meaningful results.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class OrderLineDialogIsland1Cat : OrderLineDialogBase
{
	/// <summary>
	/// Inspector-assigned text and arrow objects for the money and exp readouts.
	/// </summary>
	[System.Serializable]
	public class UIParts
	{
		public TextMeshHelper m_Money;
		
		public TextMeshHelper m_Exp;
		
		public GameObject m_MoneyUpArrow;
		
		public UIParts()
		{
		}
	}
	
	public OrderLineDialogIsland1Cat.UIParts m_UI;
	
	/// <summary>
	/// Title and paper tints used instead of the normal colors when any ordered item is a fish
	/// item.
	/// </summary>
	private Color FISH_TITLE_COLOR = new Color(0.353f, 0.678f, 1f);
	
	private Color FISH_PAPER_COLOR = new Color(0.631f, 0.929f, 0.988f);
	
	/// <summary>
	/// Label tint for special-gift slots whose item belongs to the event currency checked in the
	/// static SetOrderLineMenuSpecialItem.
	/// </summary>
	private static Color EVENT_SHOP_LABEL_COLOR = new Color(1f, 0.5882353f, 0.28235295f, 1f);
	
	/// <summary>
	/// Reads the global order table on every access; it is indexed directly by order id.
	/// </summary>
	private OrderList.InnerClass[] m_Param
	{
		get
		{
			return GameController.sInstance.m_OrderList.Param;
		}
	}
	
	/// <summary>
	/// Picks one font size for both money and exp from the longer of the two strings: 5 or fewer
	/// chars gives 9, 6 to 7 gives 8, more gives 7. For example "12,345" (6 chars) against "80"
	/// gives 8.
	/// </summary>
	private int GetCharacterSize(string moneyText, string expText)
	{
		int longestLength = Mathf.Max(moneyText.Length, expText.Length);
		if (longestLength > 5)
		{
			if (longestLength <= 7)
			{
				return 8;
			}
			return 7;
		}
		else
		{
			return 9;
		}
	}
	
	/// <summary>
	/// Same banding as GetCharacterSize but one step smaller, for the bonus text alone: 5 or fewer
	/// chars gives 8, 6 to 7 gives 7, more gives 6.
	/// </summary>
	private int GetBonusCharacterSize(string bonusText)
	{
		int length = bonusText.Length;
		if (length > 5)
		{
			if (length <= 7)
			{
				return 7;
			}
			return 6;
		}
		else
		{
			return 8;
		}
	}
	
	/// <summary>
	/// Runs every frame; whenever the visible cat animation has stopped, it restarts the WAIT loop
	/// and refreshes each option sprite's animation so they stay in step with the body.
	/// </summary>
	protected void Update()
	{
		base.Update();
		if (this.m_CatAnimation.gameObject.activeSelf && !this.m_CatAnimation.IsPlaying())
		{
			string animationName = this.GetAnimationName(OrderIsland1Character.AnimationType.WAIT);
			// GetAnimationName returns an empty string for any map type other than the first or
			// second map, so this branch logs and skips playing.
			if (string.IsNullOrEmpty(animationName))
			{
				Debug.LogError("animationName is null. type=WAIT");
				return;
			}
			this.m_CatAnimation.Play(animationName);
			foreach (Transform option in this.m_CatOptionList)
			{
				option.GetComponent<CatOptionAnimationManager>().SetAnimation();
			}
		}
	}
	
	/// <summary>
	/// When the row is re-enabled, the money readout is rebuilt so the enhance bonus blink
	/// restarts. It does nothing for order id 0 or when there is no bonus, since the plain money
	/// text needs no refresh.
	/// </summary>
	protected void OnEnable()
	{
		if (this.m_OrderId == 0 || ShopLineManager.sInstance.GetEnhanceBonusMoney(this.m_OrderId) == 0)
		{
			return;
		}
		string moneyText = Util.Number2StringComma(ShopLineManager.sInstance.GetOrderMoney(this.m_OrderId));
		string bonusText = Util.Number2StringComma(ShopLineManager.sInstance.GetEnhanceBonusMoney(this.m_OrderId));
		string expText = Util.Number2StringComma(this.m_Param[this.m_OrderId].ExperiencePoint);
		this.SetUpMoney(moneyText, bonusText, expText);
	}
	
	/// <summary>
	/// The OK button and a tap on the row itself share one path: pay to skip while waiting,
	/// otherwise open the shop order dialog for this cat unless the cat is moving.
	/// </summary>
	public void ButtonReleased(ButtonManager iButton)
	{
		if (iButton.GetComponent<OrderLineDialogIsland1Cat>() != null || iButton.name == "ButtonOK")
		{
			if (ShopOrderDialog.sInstance != null)
			{
				ShopOrderDialog.sInstance.m_NormalOrderAddMoney.ResetAnimation();
			}
			if (this.m_IsCountingTime)
			{
				// The wait left is the negated difference from the revisit time; it is converted
				// into the ruby cost of skipping and the skip-time caution dialog is opened with
				// this object as its target.
				UIController.OpenUseRubyDialog(GameController.getShortageRubyCount(-1L * GameController.GetDiffTime(this.m_RevisitTime)), base.gameObject, CautionDetailType.SKIPTIME, 0, 1);
			}
			else if (!this.m_MovingFlag)
			{
				// If the shop order dialog already shows this cat, closing the line dialog is
				// enough to return to it.
				if (this.m_Island1CharaManager.transform.name == UIController.GetDialog<ShopOrderDialog>("DialogShopOrder").m_SelectCatName)
				{
					UIController.CloseDialog("DialogOrderLine", null);
				}
				else
				{
					UIController.sInstance.CloseShopLineDialogNonAnimation();
					// When the island 2 shop order dialog is open, it is made foremost and closed
					// first, and the shop order dialog for this cat opens only in its close
					// callback; otherwise the dialog stack is cleared and the dialog opens at
					// once.
					if (Singleton<DialogManager>.I.HasOpenedDialog(UIController._GetDialog("DialogShopOrderIsland2").GetComponent<ShopOrderIsland2Dialog>()))
					{
						Singleton<DialogManager>.I.ForefrontPanel = UIController._GetDialog("DialogShopOrderIsland2").GetComponent<ShopOrderIsland2Dialog>();
						UIController._GetDialog("DialogShopOrderIsland2").GetComponent<ShopOrderIsland2Dialog>().CloseDialog(delegate
						{
							UIController.OpenShopOrderDialog((OrderIsland1CharaManager)this.m_Island1CharaManager);
						});
					}
					else
					{
						Singleton<DialogManager>.GetInstance().ClearStack();
						UIController.OpenShopOrderDialog((OrderIsland1CharaManager)this.m_Island1CharaManager);
					}
				}
			}
		}
		else if (iButton.name == "ButtonByeBye")
		{
			// Sending the cat away: tutorial hooks run, the line manager removes the cat, and the
			// line dialog closes.
			TutorialController.CatByebye();
			ShopLineManager.sInstance.ByeBye(this.m_Island1CharaManager);
			UIController.CloseDialog("DialogOrderLine", delegate
			{
				ShopOrderDialog dialog = UIController.GetDialog<ShopOrderDialog>("DialogShopOrder");
				// After the line dialog closes, the shop order dialog is closed too if it showed
				// this cat or had already added the order money.
				if (this.m_Island1CharaManager.transform.name == dialog.m_SelectCatName || (ShopOrderDialog.sInstance != null && ShopOrderDialog.sInstance.m_NormalOrderAddMoney.m_HasMoneyAlreadyAdded))
				{
					UIController.CloseDialog("DialogShopOrder", null);
				}
			});
			TutorialController.OnCancelOrder(this.m_Island1CharaManager);
			if (GameController.sInstance.m_OrderList.IsFishingOrder(this.m_Island1CharaManager.m_OrderId))
			{
				Tutorial_FishingOrderComplete.OnFinishFishingOrder();
			}
		}
		else if (iButton.name == "ShortageButton")
		{
			if (this.m_IsCountingTime)
			{
				UIController.OpenUseRubyDialog(GameController.getShortageRubyCount(-1L * GameController.GetDiffTime(this.m_RevisitTime)), base.gameObject, CautionDetailType.SKIPTIME, 0, 1);
			}
		}
		else if (iButton.name == "SelectCheckBox")
		{
			this.m_selectFlag = !this.m_selectFlag;
			this.m_selectCheckIcon.SetActive(this.m_selectFlag);
		}
	}
	
	/// <summary>
	/// Only acts while the row is counting; it sets the revisit time to now both on this row and in
	/// the shared wait-time list slot at m_WaitId, which ends the wait.
	/// </summary>
	public void SkipTime()
	{
		if (!this.m_IsCountingTime)
		{
			return;
		}
		this.m_RevisitTime = GameController.GetNowTime();
		ShopLineManager.sInstance.m_CatWaitTimeList[this.m_WaitId] = GameController.GetNowTime();
	}
	
	/// <summary>
	/// For a skip-all, counts the rows in the line dialog's scroll list that are counting down with
	/// a positive maximum wait; a single skip counts 1. The count goes into the skip-time action
	/// log.
	/// </summary>
	public override void SendSkipTimeActionLog(bool isSkipAll, string useRuby)
	{
		int count = 0;
		if (isSkipAll)
		{
			Transform scrollObj = UIController.GetDialog<OrderLineDialog>("DialogOrderLine").transform.FindChild("StartPoint/ScrollObj");
			if (scrollObj != null)
			{
				foreach (UnityEngine.Object @object in scrollObj)
				{
					Transform rowTransform = (Transform)@object;
					OrderLineDialogBase row = rowTransform.GetComponent<OrderLineDialogBase>();
					if (row != null)
					{
						if (row.m_IsCountingTime && row.m_RevisitMaxTime > 0L)
						{
							count++;
						}
					}
				}
			}
		}
		else
		{
			count = 1;
		}
		WebRequest.sInstance.sendSkiptimeActionLog(UseRubyType.skiptime_visitor.ToString(), string.Empty, string.Empty, count, useRuby);
	}
	
	/// <summary>
	/// Resets the row to its order view for the given cat. It rebuilds the item and count lists
	/// from the three order slots, skipping ItemList.NONE, then walks the direct children by name
	/// to show, hide and fill each part.
	/// </summary>
	public override void SetOrderLineMenu(OrderIsland1CatManager order)
	{
		this.m_Island1CharaManager = order;
		this.m_OrderId = this.m_Island1CharaManager.m_OrderId;
		this.m_MovingFlag = false;
		this.m_IsCountingTime = false;
		this.m_OrderItem.Clear();
		this.m_OrderItemCount.Clear();
		if (this.m_Param[this.m_OrderId].Order_0 != ItemList.NONE)
		{
			this.m_OrderItem.Add(this.m_Param[this.m_OrderId].Order_0);
			this.m_OrderItemCount.Add((int)this.m_Param[this.m_OrderId].OrderCount_0);
		}
		if (this.m_Param[this.m_OrderId].Order_1 != ItemList.NONE)
		{
			this.m_OrderItem.Add(this.m_Param[this.m_OrderId].Order_1);
			this.m_OrderItemCount.Add((int)this.m_Param[this.m_OrderId].OrderCount_1);
		}
		if (this.m_Param[this.m_OrderId].Order_2 != ItemList.NONE)
		{
			this.m_OrderItem.Add(this.m_Param[this.m_OrderId].Order_2);
			this.m_OrderItemCount.Add((int)this.m_Param[this.m_OrderId].OrderCount_2);
		}
		OrderIsland1CatManager catManager = order.GetComponent<OrderIsland1CatManager>();
		string moneyText = Util.Number2StringComma(ShopLineManager.sInstance.GetOrderMoney(this.m_OrderId));
		string bonusText = Util.Number2StringComma(ShopLineManager.sInstance.GetEnhanceBonusMoney(this.m_OrderId));
		string expText = Util.Number2StringComma(this.m_Param[this.m_OrderId].ExperiencePoint);
		// An order is a fish order if any of its three slots resolves to a fish-shop item; this
		// choice tints the paper and the title.
		bool isFishOrder = this.IsFishOrder(this.m_Param[this.m_OrderId].Order_0) || this.IsFishOrder(this.m_Param[this.m_OrderId].Order_1) || this.IsFishOrder(this.m_Param[this.m_OrderId].Order_2);
		this.SetUpBackgroundColor(isFishOrder);
		foreach (UnityEngine.Object @object in base.transform)
		{
			Transform child = (Transform)@object;
			string childName = child.name;
			if (childName != null)
			{
				TextMeshHelper textMeshHelper;
				switch (childName)
				{
				case "ButtonByeBye":
				case "ButtonOK":
				case "Lines":
					child.gameObject.SetActive(true);
					break;
				case "Money":
					child.gameObject.SetActive(true);
					this.SetUpMoney(moneyText, bonusText, expText);
					break;
				case "Exp":
					child.gameObject.SetActive(true);
					this.SetUpExp(moneyText, bonusText, expText);
					break;
				// Item_0 is always filled, while Item_1 and Item_2 are shown only when the
				// compacted item list is long enough. An order with slots 0 and 2 set fills Item_0
				// and Item_1 and hides Item_2.
				case "Item_0":
					this.SetUpItem(child, 0);
					break;
				case "Item_1":
					if (1 < this.m_OrderItem.Count)
					{
						this.SetUpItem(child, 1);
					}
					else
					{
						child.gameObject.SetActive(false);
					}
					break;
				case "Item_2":
					if (2 < this.m_OrderItem.Count)
					{
						this.SetUpItem(child, 2);
					}
					else
					{
						child.gameObject.SetActive(false);
					}
					break;
				case "Timer":
					child.gameObject.SetActive(false);
					break;
				case "Title":
					child.gameObject.SetActive(true);
					textMeshHelper = child.GetComponent<TextMeshHelper>();
					if (isFishOrder)
					{
						textMeshHelper.Color = this.FISH_TITLE_COLOR;
					}
					else
					{
						textMeshHelper.Color = this.NORMAL_TITLE_COLOR;
					}
					textMeshHelper.SetTextByKeyString("NORMAL_MEMO_TITLE", true, string.Empty);
					break;
				case "SpecialItems":
					this.SetOrderLineMenuSpecialItem();
					break;
				case "CatParent":
					child.gameObject.SetActive(true);
					// The cat sprite takes the order's look color; option sprites are then shown
					// only if listed in the cat's look, with MABUTA tinted like the body and
					// FLOWER_BASE in the flower color.
					this.m_CatAnimation.GetComponent<exSprite>().color = order.m_CatLooks.m_Color;
					Transform optionList = this.m_CatAnimation.transform.FindChild("Option");
					// When HideCynolorOption returns true it has already hidden every option, so
					// the per-option pass is skipped.
					if (!this.HideCynolorOption(order, optionList))
					{
						foreach (UnityEngine.Object object2 in optionList)
						{
							Transform option = (Transform)object2;
							if (order.m_CatLooks.m_OptionList.Contains(option.name))
							{
								option.gameObject.SetActive(true);
								if (option.name == "MABUTA")
								{
									option.GetComponent<exSprite>().color = order.m_CatLooks.m_Color;
								}
								else if (option.name == "FLOWER_BASE")
								{
									option.GetComponent<exSprite>().color = order.m_CatLooks.m_FlowerColor;
								}
							}
							else
							{
								option.gameObject.SetActive(false);
							}
						}
					}
					break;
				}
			}
		}
	}
	
	private void SetUpBackgroundColor(bool isFishOrder)
	{
		exSpriteBorder paper = base.transform.GetComponent<exSpriteBorder>();
		if (isFishOrder)
		{
			paper.color = this.FISH_PAPER_COLOR;
		}
		else
		{
			paper.color = this.NORMAL_PAPER_COLOR;
		}
	}
	
	/// <summary>
	/// Exp is shown in the increase color only when the exp bonus event is on, the player has
	/// reached its level threshold, and the bonus covers every item or this order id.
	/// </summary>
	private void SetUpExp(string moneyText, string bonusText, string expText)
	{
		this.m_UI.m_Exp.gameObject.SetActive(true);
		this.m_UI.m_Exp.SetColor(ColorTable.ORDER.NORMAL_EXP);
		if (EventController.IS_ORDER_REWARD_EXP_BONUS_ENABLE && EventController.ORDER_REWARD_EXP_BONUS_ENABLE_LEVEL <= PlayerController.GetLevel() && (EventController.IS_ORDER_REWARD_EXP_BONUS_ALL_ITEM || EventController.IsOrderRewardExpBonusEvent(this.m_OrderId)))
		{
			this.m_UI.m_Exp.SetColor(ColorTable.ORDER.INCREASE_EXP);
		}
		this.m_UI.m_Exp.OutlineColor = this.NORMAL_OUTLINE_COLOR;
		this.m_UI.m_Exp.SetCharacterSize(this.GetCharacterSize(moneyText, expText));
		this.m_UI.m_Exp.SetText(Util.Number2StringComma(this.m_Param[this.m_OrderId].ExperiencePoint));
	}
	
	/// <summary>
	/// With a nonzero bonus the money label blinks between the base amount and "(＋bonus)", each
	/// with its own color and size; without one it shows the amount statically. A coin event
	/// changes the base money color in both cases.
	/// </summary>
	private void SetUpMoney(string moneyText, string bonusText, string expText)
	{
		// The bonus is judged from its formatted text, so only a bonus formatted exactly as "0"
		// counts as none.
		bool hasBonus = bonusText != "0";
		bool isCoinEvent = EventController.IsCoinEventEnable(this.m_OrderId);
		if (hasBonus)
		{
			List<TextMeshHelper.BlinkParam> list = new List<TextMeshHelper.BlinkParam>();
			list.Add(new TextMeshHelper.BlinkParam(moneyText, (!isCoinEvent) ? ColorTable.ORDER.BONUS_MONEY : ColorTable.ORDER.INCREASE_MONEY, this.GetCharacterSize(moneyText, expText)));
			list.Add(new TextMeshHelper.BlinkParam("(＋" + bonusText + ")", ColorTable.ORDER.BONUS_MONEY, this.GetBonusCharacterSize(bonusText)));
			this.m_UI.m_Money.StartBlink(list);
		}
		else
		{
			this.m_UI.m_Money.SetColor((!isCoinEvent) ? ColorTable.ORDER.NORMAL_MONEY : ColorTable.ORDER.INCREASE_MONEY);
			this.m_UI.m_Money.SetCharacterSize(this.GetCharacterSize(moneyText, expText));
			this.m_UI.m_Money.SetText(moneyText);
		}
		this.m_UI.m_Money.OutlineColor = this.NORMAL_OUTLINE_COLOR;
		// The up arrow is visible exactly when the bonus blink is running.
		this.m_UI.m_MoneyUpArrow.SetActive(hasBonus);
	}
	
	/// <summary>
	/// Switches the row into countdown mode: it stores the wait slot id and revisit times used by
	/// SkipTime and the ruby cost, and shows the skip button and the timer view.
	/// </summary>
	public override void SetOrderLineWait(int id, long revisitTime, long maxRevisitTime)
	{
		this.m_WaitId = id;
		this.m_RevisitTime = revisitTime;
		this.m_RevisitMaxTime = maxRevisitTime;
		this.m_IsCountingTime = true;
		this.m_MovingFlag = false;
		this.m_ShortageButton.SetActive(true);
		this.ShowTimerUI();
	}
	
	/// <summary>
	/// Shown while the cat walks over: counting stops, the skip button is hidden, and the meter is
	/// drawn full with the moving text.
	/// </summary>
	public override void SetOrderLineMove()
	{
		this.m_IsCountingTime = false;
		this.m_MovingFlag = true;
		this.m_ShortageButton.SetActive(false);
		this.ShowTimerUI();
		this.m_TimerMeter.scale = Vector2.one;
		this.m_TimerTextMesh.SetText(GameString.GetString("ORDERLINEMOVE", false, true));
	}
	
	/// <summary>
	/// Fills the special gift slots from the cat's gift list. Slot index i advances only when a
	/// slot is consumed, while giftIndex also advances past Xmas 2015 items when that event is off.
	/// With gifts [xmas item, A] and the event off, slot 0 shows A and slot 1 is hidden.
	/// </summary>
	private void SetOrderLineMenuSpecialItem()
	{
		this.m_UIParts.SpecialBase.gameObject.SetActive(true);
		ItemListParam sItemList = GameController.sInstance.m_ItemList;
		int giftIndex = 0;
		for (int i = 0; i < this.m_UIParts.SpecialItems.Count; )
		{
			Transform slot = this.m_UIParts.SpecialItems[i];
			if (giftIndex < this.m_Island1CharaManager.m_SpecialItemList.Count && ItemGetCountEventUtil.IsXmas2015Item(this.m_Island1CharaManager.m_SpecialItemList[giftIndex].ItemId) && !ItemGetCountEventUtil.IsXmas2015EventEnable())
			{
				giftIndex++;
			}
			else
			{
				// Slots beyond the gift list, and gifts with ItemId -1, are hidden but still
				// consume a slot.
				if (this.m_Island1CharaManager.m_SpecialItemList.Count <= giftIndex || this.m_Island1CharaManager.m_SpecialItemList[giftIndex].ItemId == -1)
				{
					slot.gameObject.SetActive(false);
				}
				else
				{
					slot.gameObject.SetActive(true);
					OrderShopModel.SpecialPresent specialPresent = this.m_Island1CharaManager.m_SpecialItemList[giftIndex];
					ItemList objectName = sItemList.Param[specialPresent.ItemId].ObjectName;
					Transform itemTransform = slot.FindChild("Item");
					ItemIconSprite itemIcon = itemTransform.GetComponent<ItemIconSprite>();
					if (!specialPresent.HideIcon)
					{
						ItemListParam.InnerClass itemParam = GameController.GetItemParam(objectName);
						// A puzzle piece the player already holds enough of (at least divCnt) is
						// shown as the exchange piece instead.
						if (itemParam != null && itemParam.ShopType == ShopType.PUZZLE_PIECE)
						{
							PuzzleParam puzzleParam = GameController.sInstance.GetPuzzleParam();
							foreach (PuzzleParam.Param param in puzzleParam.Params)
							{
								if (param.pieceID == objectName && PlayerController.GetItemCount(objectName) >= param.divCnt)
								{
									objectName = ItemList.PUZZLE_EXCHANGE_PIECE;
									break;
								}
							}
						}
						itemIcon.SetSprite(objectName, new Vector2(60f, 60f));
					}
					else
					{
						itemIcon.SetImage("PresentBoxRed", new Vector2(50f, 50f));
					}
					if (objectName != ItemList.HALLOWEENCANDY)
					{
						itemIcon.SetOffset(Vector2.zero);
					}
					else
					{
						itemIcon.SetOffset(new Vector2(0f, -2f));
					}
					slot.FindChild("Item_Coin").gameObject.SetActive(false);
					int eventId = GameController.sInstance.m_ItemList.Param[(int)objectName].EventId;
					// Event items get their label from the static overload; other slots are tinted
					// blue for the first slot and red for the rest.
					if (0 < eventId)
					{
						OrderLineDialogIsland1Cat.SetOrderLineMenuSpecialItem(objectName, slot);
					}
					else if (i == 0)
					{
						slot.GetComponent<exSprite>().color = this.DEFAULT_SHOP_LABEL_COLOR_BLUE;
					}
					else
					{
						slot.GetComponent<exSprite>().color = this.DEFAULT_SHOP_LABEL_COLOR_RED;
					}
				}
				giftIndex++;
				i++;
			}
		}
	}
	
	/// <summary>
	/// Resolves the enum value by its name string; an item that cannot be found counts as not fish.
	/// </summary>
	private bool IsFishOrder(ItemList item)
	{
		ItemListParam.InnerClass innerClass;
		return GameController.TryGetItemByName(item.ToString(), out innerClass) && innerClass.ShopType == ShopType.FISH;
	}
	
	/// <summary>
	/// Skips the wait of every active sibling row of this type under the same parent; SkipTime
	/// itself ignores rows that are not counting.
	/// </summary>
	public override void SkipTimeAll()
	{
		foreach (UnityEngine.Object @object in base.transform.parent)
		{
			Transform child = (Transform)@object;
			OrderLineDialogIsland1Cat row = child.GetComponent<OrderLineDialogIsland1Cat>();
			if (row != null)
			{
				if (child.gameObject.activeSelf)
				{
					row.SkipTime();
				}
			}
		}
	}
	
	/// <summary>
	/// Forces the normal paper color and shows only Lines, MemoTitle and Timer, hiding every other
	/// direct child.
	/// </summary>
	protected override void ShowTimerUI()
	{
		this.SetUpBackgroundColor(false);
		foreach (UnityEngine.Object @object in base.transform)
		{
			Transform child = (Transform)@object;
			switch (child.name)
			{
			case "Lines":
			case "MemoTitle":
			case "Timer":
				child.gameObject.SetActive(true);
				break;
			default:
				child.gameObject.SetActive(false);
				break;
			}
		}
	}
	
	/// <summary>
	/// True when the cat manager marks a fish order or any of the three order slots holds a fish
	/// item.
	/// </summary>
	public bool IsNeedFishItem()
	{
		if (this.Island1CharaManager.m_IsFishOrder)
		{
			return true;
		}
		ItemList item = this.m_Param[this.m_OrderId].Order_0;
		if (ItemFunction.IsFishItem(item))
		{
			return true;
		}
		item = this.m_Param[this.m_OrderId].Order_1;
		if (ItemFunction.IsFishItem(item))
		{
			return true;
		}
		item = this.m_Param[this.m_OrderId].Order_2;
		return ItemFunction.IsFishItem(item);
	}
	
	/// <summary>
	/// Unlike the fish and flower checks, this looks only at the three order slots, with no manager
	/// flag.
	/// </summary>
	public bool IsNeedFruitItem()
	{
		ItemList item = this.m_Param[this.m_OrderId].Order_0;
		if (ItemFunction.IsFruitItem(item))
		{
			return true;
		}
		item = this.m_Param[this.m_OrderId].Order_1;
		if (ItemFunction.IsFruitItem(item))
		{
			return true;
		}
		item = this.m_Param[this.m_OrderId].Order_2;
		return ItemFunction.IsFruitItem(item);
	}
	
	/// <summary>
	/// An item counts as a flower need if it is from the flower shop or is a key in the florist
	/// goods material table.
	/// </summary>
	public bool IsNeedFlowerItem()
	{
		if (this.Island1CharaManager.m_IsFlowerOrder)
		{
			return true;
		}
		List<ItemList> orderItems = new List<ItemList>();
		orderItems.Add(this.m_Param[this.m_OrderId].Order_0);
		orderItems.Add(this.m_Param[this.m_OrderId].Order_1);
		orderItems.Add(this.m_Param[this.m_OrderId].Order_2);
		foreach (ItemList item in orderItems)
		{
			if (ItemFunction.CheckShopType(item, ShopType.FLOWER) || FlowerBedSettingsBase.FLORIST_GOODS_MATERIAL.ContainsKey(item))
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Always stops the cat animation, which lets Update restart the WAIT loop. Returns true only
	/// for an event order while event customers are shown; then it hides every option and sets the
	/// cat's look color to white on the manager itself, so later reads of that look see white.
	/// </summary>
	private bool HideCynolorOption(OrderIsland1CatManager cat_manager, Transform optionList)
	{
		this.m_CatAnimation.Stop();
		if (cat_manager.m_OrderEventType == EventArgument.EEventType.EET_None)
		{
			return false;
		}
		if (!EventFunction.m_ShowEventCustomer)
		{
			return false;
		}
		foreach (UnityEngine.Object @object in optionList)
		{
			Transform option = (Transform)@object;
			option.gameObject.SetActive(false);
		}
		if (cat_manager.m_CatLooks != null)
		{
			cat_manager.m_CatLooks.m_Color = Color.white;
			this.m_CatAnimation.GetComponent<exSprite>().color = cat_manager.m_CatLooks.m_Color;
		}
		return true;
	}
	
	/// <summary>
	/// The first map asks the cat's character instance, the second map uses the static lookup; any
	/// other map gives an empty string.
	/// </summary>
	private string GetAnimationName(OrderIsland1Character.AnimationType animat_type)
	{
		string result = string.Empty;
		if (PlayerController.sInstance.GetMapType() == MAP_TYPE.FIRST_MAP)
		{
			result = this.m_Island1CharaManager.m_Character.GetAnimationName(animat_type, true);
		}
		else if (PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP)
		{
			result = OrderIsland1Character.GetAnimationName(this.m_Island1CharaManager, animat_type, true);
		}
		return result;
	}
	
	/// <summary>
	/// Shows the slot and its renderer, then checks the item's event id as an event type. For that
	/// event currency it applies the event label color and icon scale, and hides the slot again
	/// when that coin event is not running.
	/// </summary>
	public static void SetOrderLineMenuSpecialItem(ItemList specialItem, Transform itemBase)
	{
		Transform itemTransform = itemBase.FindChild("Item");
		ItemIconSprite itemIcon = itemTransform.GetComponent<ItemIconSprite>();
		itemBase.gameObject.SetActive(true);
		itemBase.gameObject.GetComponent<Renderer>().enabled = true;
		int eventId = GameController.sInstance.m_ItemList.Param[(int)specialItem].EventId;
		EventArgument.EEventType eeventType = (EventArgument.EEventType)eventId;
		if (CynolorEventCurrency.IsJalrizoCoin(eeventType))
		{
			itemBase.GetComponent<exSprite>().color = OrderLineDialogIsland1Cat.EVENT_SHOP_LABEL_COLOR;
			itemIcon.SetScale(new Vector2(57f, 57f));
			if (!EventController.IsJalrizoCoinEventEnable())
			{
				itemBase.gameObject.SetActive(false);
				itemTransform.gameObject.SetActive(true);
			}
		}
	}
}
