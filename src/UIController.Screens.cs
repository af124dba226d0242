/*
 * Each dialog opener fetches its dialog by name with _PrepareDialog, returns silently if that
 * gives null, and hands the dialog its data. It then opens the dialog under the same name with
 * _OpenDialog, so every dialog's setup happens before it opens. The island screen helpers rewrite
 * the money, ruby, cat coin, level, experience and cat count texts from PlayerController. Most of
 * these helpers are static and reach the scene's controller through sInstance. The display setters
 * return early when sInstance is null, but several other helpers use it without a check. Popups
 * are tracked in m_Popups, and the grow meter tracks its one current target in m_GrowMeterTarget.
 * Both are shared by the close and visibility queries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rest of UIController (UIController.cs holds the dialog machinery and the common dialogs):
/// opening each dialog of its own with its data, and the island screen's displays, effects and
/// popups.
/// </summary>
public partial class UIController
{
	#region Dialogs of their own

	public static void OpenNetworkNoConnection(Action callback)
	{
		// This dialog uses GetDialog rather than _PrepareDialog, so there is no null exit here.
		NetworkNoConnectionDialog dialog = GetDialog<NetworkNoConnectionDialog>("DialogNetworkNoConnection");
		dialog.SetCallback(callback);
		SetNetworkConnectPanel(false);
		// Every call passes its callback on and hides the connect panel. The dialog only starts
		// opening if it isn't opening already, so repeated failures don't restart its animation.
		if (!dialog.IsOpening())
		{
			dialog.StartOpenDialog(false);
		}
	}

	/// <summary>Shows a page of the game's web site (path on the web host) in the web view dialog.</summary>
	public static void OpenWebView(string path)
	{
		WebViewDialog dialog = _PrepareDialog<WebViewDialog>("DialogWebView");
		if (dialog == null)
		{
			// Without a prepared dialog there is nothing to give the path to, so nothing opens.
			return;
		}
		dialog.SetURL(path);
		_OpenDialog("DialogWebView", false);
	}

	public void OpenNewsDialog()
	{
		NewsDialog dialog = _PrepareDialog<NewsDialog>("DialogNews");
		if (dialog == null)
		{
			return;
		}
		dialog.SetURL(NEWS_PATH);
		_OpenDialog("DialogNews", false);
	}

	public void OpenEventNewsDialog(string path = null, bool forceLoad = false)
	{
		EventNewsDialog dialog = _PrepareDialog<EventNewsDialog>("DialogEventNews");
		if (dialog == null)
		{
			return;
		}
		// A null path falls back to EVENT_NEWS_PATH, so callers with no page of their own get the
		// default event page.
		dialog.SetURL(path != null ? path : EVENT_NEWS_PATH);
		dialog.SetForceLoad(forceLoad);
		_OpenDialog("DialogEventNews", false);
	}

	/// <summary>Tells the player what is missing (money, premium currency, items, room).</summary>
	public static void OpenCautionDialog(CautionDialog.CautionType type, Dictionary<string, int> param, Action onClose = null, Func<GameObject> getCallbackObject = null)
	{
		CautionDialog dialog = _PrepareDialog<CautionDialog>("DialogCaution");
		if (dialog == null)
		{
			return;
		}
		dialog.SetUp(type, param, onClose, getCallbackObject);
		_OpenDialog("DialogCaution", false);
	}

	public static void OpenShotageEventCurrencyCaution(int eventId, int diff)
	{
		Dictionary<string, int> param = new Dictionary<string, int>();
		param.Add("EventId", eventId);
		// diff is negated: a diff of -30 records 30 as LostEventCurrency.
		param.Add("LostEventCurrency", -diff);
		OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_EVENT_CURRENCY, param);
	}

	/// <summary>
	/// Asks to spend premium currency: rubyCount of it, for type (skip time / extend / buy coins
	/// (value coins)). On success the callback object is told (UseRubyDialog.UseRubyResult).
	/// </summary>
	public static void OpenUseRubyDialog(long rubyCount, GameObject callbackObject, CautionDetailType type, int value = 0, int count = 1)
	{
		UseRubyDialog dialog = _PrepareDialog<UseRubyDialog>("DialogUseRuby");
		if (dialog == null)
		{
			return;
		}
		// The count is cast from long to int to match the dialog's SetUp. value and count default
		// to 0 and 1.
		dialog.SetUp((int)rubyCount, callbackObject, type, value, count);
		_OpenDialog("DialogUseRuby", false);
	}

	public static void OpenCatEmptyDialog()
	{
		OpenCommonTextDialog(GameString.GetString("CAT_EMPTY", false, true));
	}

	public static void OpenGetItemDialog(ItemList item, string text, Action onClose = null)
	{
		OpenCommonTextDialog(text, onClose);
	}

	public static void OpenGetTreasure(ItemList item, string text, Action onClose = null)
	{
		OpenCommonTextDialog(text, onClose);
	}

	public static void OpenDialogFacilityDecoLevelUp(ItemList facilityDecoId, int prevLevel, int nowLevel, Action onClosed = null)
	{
		// prevLevel and nowLevel fill the format string's first and second placeholders, in that
		// order.
		OpenCommonTextDialog(string.Format(GameString.GetString("FACILITY_DECO_LEVELUP", false, true), prevLevel, nowLevel), onClosed);
	}

	public static void OpenMissionAcceptDialog(MissionAcceptDialog.AcceptType type, MissionModel mission, Action afterAct)
	{
		MissionAcceptDialog dialog = _PrepareDialog<MissionAcceptDialog>("DialogMissionAccept");
		if (dialog == null)
		{
			return;
		}
		dialog.SetUp(type, mission, afterAct);
		_OpenDialog("DialogMissionAccept", false);
	}

	public static void OpenMissionLevelUpDialog(int level, string text)
	{
		MissionLevelUpDialog dialog = _PrepareDialog<MissionLevelUpDialog>("DialogMissionLevelUp");
		if (dialog == null)
		{
			return;
		}
		dialog.SetUI(level, text);
		_OpenDialog("DialogMissionLevelUp", false);
	}

	public static void OpenFishingAchieveAcceptDialog(FishingAchieveAcceptDialog.AcceptType type, Action onFinish = null)
	{
		FishingAchieveAcceptDialog dialog = _PrepareDialog<FishingAchieveAcceptDialog>("DialogFishingAchieveAccept");
		if (dialog == null)
		{
			return;
		}
		dialog.SetUp(type, onFinish);
		_OpenDialog("DialogFishingAchieveAccept", false);
	}

	public static void OpenMapChangeDialog(Action<bool> action)
	{
		MapChangeDialog dialog = _PrepareDialog<MapChangeDialog>("DialogMapChange");
		if (dialog == null)
		{
			return;
		}
		dialog.Setup(action);
		_OpenDialog("DialogMapChange", false);
	}

	public static void OpenSuccessionBuyDialog(ItemList item, Action onComplete, Action onCancel)
	{
		SuccessionBuyDialog dialog = _PrepareDialog<SuccessionBuyDialog>("DialogSuccessionBuy");
		if (dialog == null)
		{
			return;
		}
		dialog.SetUI(item, onComplete, onCancel);
		_OpenDialog("DialogSuccessionBuy", false);
	}

	public static void OpenExchange(ExchangeDataModel data, Action<ExchangeDialog.CloseStatus> onClose, bool isPlayBgm = true)
	{
		ExchangeDialog dialog = _PrepareDialog<ExchangeDialog>("DialogExchange");
		if (dialog == null)
		{
			return;
		}
		dialog.Initialize(data, onClose, isPlayBgm);
		_OpenDialog("DialogExchange", false);
	}

	public static void OpenMyTravelerDialog(Character chara, Action onComplete)
	{
		MyTravelerDialog dialog = _PrepareDialog<MyTravelerDialog>("DialogMyTraveler");
		if (dialog == null)
		{
			return;
		}
		dialog.Initialize(chara, onComplete);
		_OpenDialog("DialogMyTraveler", false);
	}

	public static void OpenOtherTravelerDialog(Character chara, Action onComplete)
	{
		OtherTravelerDialog dialog = _PrepareDialog<OtherTravelerDialog>("DialogOtherTraveler");
		if (dialog == null)
		{
			return;
		}
		dialog.Initialize(chara, onComplete);
		_OpenDialog("DialogOtherTraveler", false);
	}

	public static void OpenRockStarItemDialog(RockManager rockStar)
	{
		RockStarItemDialog dialog = _PrepareDialog<RockStarItemDialog>("DialogRockStarItem");
		if (dialog == null)
		{
			return;
		}
		dialog.SetItemInfo(rockStar);
		_OpenDialog("DialogRockStarItem", false);
	}

	public static void OpenDialogFishDictionaryDetail(ItemList fish, bool isEvent = false)
	{
		FishDictionaryDetailDialog dialog = _PrepareDialog<FishDictionaryDetailDialog>("DialogFishDictionaryDetail");
		if (dialog == null)
		{
			return;
		}
		// Its Setup starts the page's routine (the goals' request), which runs only on an active dialog.
		dialog.gameObject.SetActive(true);
		dialog.Setup(fish, isEvent);
		_OpenDialog("DialogFishDictionaryDetail", false);
	}

	public static void OpenDialogFlowerDictionaryDetail(FlowerDictionaryDetailDialog.Data data)
	{
		FlowerDictionaryDetailDialog dialog = _PrepareDialog<FlowerDictionaryDetailDialog>("DialogFlowerDictionaryDetail");
		if (dialog == null)
		{
			return;
		}
		dialog.SetUp(data);
		_OpenDialog("DialogFlowerDictionaryDetail", false);
	}

	public static void OpenFacilityEnhanceDetailDialog(FacilityEnhanceDataModel data)
	{
		FacilityEnhanceDetailDialog dialog = _PrepareDialog<FacilityEnhanceDetailDialog>("DialogFacilityEnhanceDetail");
		if (dialog == null)
		{
			return;
		}
		dialog.SetUp(data);
		_OpenDialog("DialogFacilityEnhanceDetail", false);
	}

	public static void OpenConnectMethodLINE()
	{
		// Opened by name alone: this dialog takes no data, so there is no prepare step.
		_OpenDialog("DialogConnectMethodLINE", false);
	}

	public static void OpenConnectMethodMeowing()
	{
		_OpenDialog("DialogConnectMethodMeowing", false);
	}

	/// <summary>Extending a building (explorer cave, fishing hut, tram, fishery harbour, travel base): its time and price.</summary>
	public static void OpenExplorerExtendDialog(ExtendBuildingObject extend)
	{
		// All five buildings share one dialog and differ only in the title string key passed
		// along.
		_OpenExtendBuildingDialog(extend, "EXTEND_EXPLORER");
	}

	public static void OpenFishingExtendDialog(ExtendBuildingObject extend)
	{
		_OpenExtendBuildingDialog(extend, "EXTEND_FISHING");
	}

	public static void OpenTramExtendDialog(ExtendBuildingObject extend)
	{
		_OpenExtendBuildingDialog(extend, "EXTEND_TRAM");
	}

	public static void OpenFisheryExtendDialog(ExtendBuildingObject extend)
	{
		_OpenExtendBuildingDialog(extend, "EXTEND_FISHERY");
	}

	public static void OpenTravelerExtendDialog(ExtendBuildingObject extend)
	{
		_OpenExtendBuildingDialog(extend, "EXTEND_TRAVELER");
	}

	private static void _OpenExtendBuildingDialog(ExtendBuildingObject extend, string key)
	{
		ExtendBuildingDialog dialog = _PrepareDialog<ExtendBuildingDialog>("DialogExtendBuilding");
		if (dialog == null)
		{
			return;
		}
		dialog.SetObject(GameString.GetString(key, false, true), extend);
		_OpenDialog("DialogExtendBuilding", false);
	}

	/// <summary>Asks whether to extend the field for its price; yes starts the extension. Not before its level; under way, the ruby skip.</summary>
	public static void OpenExtendFieldDialog(ExtendFieldManager field)
	{
		// Below the level the field opens at (999: never), it is only told.
		if (PlayerController.GetLevel() < field.GetUnlockLevel())
		{
			// Example: player level 10 and unlock level 15 shows a message built with 15. The
			// method stops before any price or extension check.
			OpenOkDialogStartCoroutine(string.Empty, string.Format(GameString.GetString("EXTEND_FIELD_LEVEL", false, true), field.GetUnlockLevel()), null);
			return;
		}
		// Under way, it offers to finish now for rubies (the field's SkipTime).
		if (field.m_IsExtending)
		{
			OpenUseRubyDialog(GameController.getShortageRubyCount(field.GetDiffTime()), field.gameObject, CautionDetailType.SKIPTIME);
			return;
		}
		// The price is read once, when the dialog opens, and the lambda captures it. The money
		// check runs only when the action fires, so money spent while the dialog is up still
		// counts.
		int price = field.GetPrice();
		string message = string.Format(GameString.GetString("EXTEND_FIELD", false, true), Util.Number2StringComma(price));
		OpenYesNoDialog2(message, null, null, () =>
		{
			if (PlayerController.GetMoney() < price)
			{
				Dictionary<string, int> param = new Dictionary<string, int>();
				// Example: price 5000 and money 3200 gives LostMoney 1800, and no extension is
				// requested.
				param.Add("LostMoney", (int)(price - PlayerController.GetMoney()));
				OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_MONEY, param);
				return;
			}
			// Only reached when money is at least the captured price.
			field.RequestStartExtend();
		}, null);
	}

	public static void OpenPreviewIslandDecoDialog(int index, IslandDecoShopList.InnerClass param, Action onSuccess, Action onFailed)
	{
		PreviewIslandDeco dialog = _PrepareDialog<PreviewIslandDeco>("DialogPreviewIslandDeco");
		if (dialog == null)
		{
			return;
		}
		dialog.SetUp(index, param, onSuccess, onFailed);
		_OpenDialog("DialogPreviewIslandDeco", false);
	}

	public void OpenFisheryBoatBrokenDialog()
	{
		DialogFisheryBoatBroken dialog = _PrepareDialog<DialogFisheryBoatBroken>("DialogFisheryBoatBroken");
		if (dialog == null)
		{
			return;
		}
		dialog.SetUp();
		_OpenDialog("DialogFisheryBoatBroken", false);
	}

	#endregion

	#region Shop and order dialogs

	public static void OpenShopOrderDialog(OrderIsland1CharaManager cat)
	{
		ShopOrderDialog dialog = _PrepareDialog<ShopOrderDialog>("DialogShopOrder");
		if (dialog == null)
		{
			return;
		}
		// The line serves the cat whose order is open (its rewards, its leaving).
		ShopLineManager.sInstance.m_SelectCat = cat;
		// The order is chosen by the cat's m_OrderId before the dialog is given the same cat.
		ShopLineManager.sInstance.SelectOrder(cat.m_OrderId);
		dialog.SetOrder(cat);
		_OpenDialog("DialogShopOrder", false);
	}

	public static void OpenShopOrderDialog(OrderShopModel.CustomerData cat)
	{
		// Customers of the CustomerData type go to the second island's order dialog and never
		// touch ShopLineManager's selection.
		ShopOrderIsland2Dialog dialog = _PrepareDialog<ShopOrderIsland2Dialog>("DialogShopOrderIsland2");
		if (dialog == null)
		{
			return;
		}
		dialog.SetOrder(cat);
		_OpenDialog("DialogShopOrderIsland2", false);
	}

	public ShopOrderDialog GetShopOrderDialog()
	{
		return GetDialog<ShopOrderDialog>("DialogShopOrder");
	}

	public ShopOrderIsland2Dialog GetShopOrderIsland2Dialog()
	{
		return GetDialog<ShopOrderIsland2Dialog>("DialogShopOrderIsland2");
	}

	public static void UpdateOrderLineList()
	{
		OrderLineDialog dialog = GetDialog<OrderLineDialog>("DialogOrderLine");
		// The list is refreshed only while its dialog is opening. GetDialog's result is used
		// unchecked.
		if (dialog.IsOpening())
		{
			dialog.UpdateOrderLine();
		}
	}

	public void CloseShopLineDialogNonAnimation()
	{
		// Closing without animation happens only if the order line is open, so calling this with
		// it closed does nothing.
		if (IsDialogOpened("DialogOrderLine"))
		{
			CloseDialogNonAnimation("DialogOrderLine");
		}
	}

	/// <summary>Closes dialogName, then opens the shop (showing value, an item or category, if given).</summary>
	public void OpenShopDialogAfterClose(string dialogName, bool nonAnimation = false, string value = "")
	{
		// The shop is opened from the close callback, so it appears only after dialogName has
		// closed. nonAnimation affects only that closing. The default empty value is still passed
		// to SetSelectValue.
		_CloseDialog(dialogName, () =>
		{
			ShopDialog shop = _PrepareDialog<ShopDialog>("DialogSHOP");
			if (shop == null)
			{
				return;
			}
			shop.SetSelectValue(value);
			_OpenDialog("DialogSHOP", false);
		}, nonAnimation);
	}

	public void OpenAccessoryShopDialogAfterClose(string dialogName)
	{
		// Same order as above: the accessory shop opens through AmuseBuildingManager once
		// dialogName has closed, with animation.
		_CloseDialog(dialogName, () => AmuseBuildingManager.OpenShop(AmuseBuildingManager.SHOP_DIALOG_NAME), false);
	}

	public static void OpenShopAkindoCDPDialog(ItemList item, CustomDecoPartsObject cdp)
	{
		ShopAkindoCDPDialog dialog = _PrepareDialog<ShopAkindoCDPDialog>("DialogSHOPAkindoCDP");
		if (dialog == null)
		{
			return;
		}
		dialog.SetUI(item, cdp);
		_OpenDialog("DialogSHOPAkindoCDP", false);
	}

	public static void CloseShopAkindoCDPDialog()
	{
		CloseDialog("DialogSHOPAkindoCDP");
	}

	public static void CloseShopAkindoDialog()
	{
		CloseDialog("DialogSHOPAkindo");
	}

	#endregion

	#region Island screen

	public void EnableDefaultUIView()
	{
		if (m_DefaultUI != null)
		{
			m_DefaultUI.SetActive(true);
		}
		// The texts are refreshed even when m_DefaultUI is missing. false skips the coin shake and
		// sound.
		SetMoney(false);
		SetRuby(false);
		SetCatCoin(false);
		SetLevel();
		SetCatCount();
		UpdateDisplayExp();
	}

	public void DisableDefaultUIView()
	{
		if (m_DefaultUI != null)
		{
			m_DefaultUI.SetActive(false);
		}
	}

	/// <summary>Puts the island screen's displays back to their places (after fishing or an event).</summary>
	public void SetUpDefaultUIPosition()
	{
		if (m_FishingUI != null)
		{
			m_FishingUI.SetActive(false);
		}
		if (m_DefaultUI != null)
		{
			m_DefaultUI.SetActive(true);
		}
	}

	/// <summary>
	/// This uses sInstance directly, so the controller must exist. isFishing alone decides whether
	/// the fishing UI shows.
	/// </summary>
	public static void SetFishingUI(bool isFishing, bool isImmediate)
	{
		if (sInstance.m_FishingUI != null)
		{
			sInstance.m_FishingUI.SetActive(isFishing);
		}
	}

	/// <summary>The server's settings of the exchange button (null: no exchange now).</summary>
	public void SetUIButtonSettings(Drarivan.Models.UIButtonModel model)
	{
		// Does nothing when no ExchangeButtonManager exists yet.
		if (ExchangeButtonManager.sInstance != null)
		{
			ExchangeButtonManager.sInstance.SetUIButtonModel(model);
		}
	}

	public void SetOrderLineButtonEventEnable(bool isEnable)
	{
		if (m_OrderLineEventIcon != null)
		{
			m_OrderLineEventIcon.SetActive(isEnable);
		}
	}

	public void DisableEventCurrencyUI()
	{
		if (m_EventCurrencyUI != null)
		{
			m_EventCurrencyUI.SetActive(false);
		}
	}

	public void UpdateActiveShareIcon()
	{
		if (m_ShareIcon != null)
		{
			// The share icon follows the saved SNS preference each time this is called.
			m_ShareIcon.SetActive(PrefsAccessor.GetUseSNS());
		}
	}

	/// <summary>On a friend's island: the like button shows, with whether the player has liked it already.</summary>
	public void SetAlreadyLike(bool isAlreadyLike)
	{
		// The button is shown on every call. Only the mark depends on isAlreadyLike.
		m_LikeButton.SetActive(true);
		m_AlreadyLikeMark.SetActive(isAlreadyLike);
	}

	/// <summary>
	/// The island screen's buttons (their ButtonManager calls back this object): the shop, the line of
	/// waiting cats (unless a tutorial locks it), the present box (its list fetched first) and, on a
	/// friend's island, the like.
	/// </summary>
	public void ButtonReleased(ButtonManager iButton)
	{
		GameObject button = iButton.gameObject;
		// The pressed object is compared with each known button in turn.
		if (button == m_ShopIcon)
		{
			OpenDialog("DialogSHOP");
		}
		else if (button == m_OrderLineButton && !TutorialController.IsOrderLineButtonLock)
		{
			OpenDialog("DialogOrderLine");
		}
		else if (button == m_PresentIcon)
		{
			// The present box opens only after its list is fetched successfully. The result itself
			// is not used here, and a failure opens the network error dialog instead.
			WebRequest.sInstance.GetPresentList(result => OpenDialog("DialogPresentBox"), () => OpenNetworkErrorDialog());
		}
		else if (button == m_LikeButton)
		{
			// Once the like count is sent for the friend's user id, the mark switches to liked.
			// SetAlreadyLike also keeps the button shown.
			WebRequest.sInstance.AddLikeCount(FriendIslandController.GetFriendUserId(), () => SetAlreadyLike(true));
		}
		else
		{
			_IslandButtonReleased(button);
		}
	}

	/// <summary>On a friend's island: whether its owner is a friend already (the friend button shows it).</summary>
	public void SetAlreadyFriend(bool isAlreadyFriend)
	{
		m_AlreadyFriendMark.SetActive(isAlreadyFriend);
	}

	public static void SetMoney(bool sound)
	{
		if (sInstance == null)
		{
			return;
		}
		// The value is grouped with commas by Util.Number2StringComma. With sound set, the coin
		// icon shakes and CoinEnter plays.
		sInstance.m_MoneyText.SetText(Util.Number2StringComma(PlayerController.GetDummyMoney()));
		if (sound)
		{
			_PlayCoinShake(sInstance.m_CoinIcon, SoundManager.SE.CoinEnter);
		}
	}

	public static void SetRuby(bool sound)
	{
		if (sInstance == null)
		{
			return;
		}
		sInstance.m_RubyText.SetText(Util.Number2StringComma(PlayerController.GetRuby()));
		if (sound)
		{
			_PlayCoinShake(sInstance.m_RubyIcon, SoundManager.SE.RubyEnter);
		}
	}

	public static void SetCatCoin(bool sound)
	{
		if (sInstance == null)
		{
			return;
		}
		sInstance.m_CatCoinText.SetText(Util.Number2StringComma(PlayerController.GetDisplayCatCoin()));
		if (sound)
		{
			_PlayCoinShake(sInstance.m_CatCoinIcon, SoundManager.SE.CoinEnter);
		}
	}

	private static void _PlayCoinShake(Animation icon, SoundManager.SE se)
	{
		// The icon's Animation must hold a CoinShake clip. The sound is skipped when no
		// SoundManager instance exists.
		icon.Play("CoinShake");
		SoundManager soundManager = EL_Singleton<SoundManager>.GetInstance();
		if (soundManager != null)
		{
			soundManager.Play(se, -1);
		}
	}

	public static void SetLevel()
	{
		if (sInstance == null)
		{
			return;
		}
		sInstance.m_LevelText.SetText(PlayerController.GetDummyLevel().ToString());
	}

	public static void UpdateDisplayExp()
	{
		if (sInstance == null)
		{
			return;
		}
		// Shown as current/next, for example 40/100.
		sInstance.m_ExperienceText.SetText(PlayerController.GetDummyExperience() + "/" + PlayerController.GetDummyNextLevelExperience());
	}

	/// <summary>Working cats / all cats.</summary>
	public static void SetCatCount()
	{
		if (sInstance == null)
		{
			return;
		}
		// Example: 3 working cats out of 8 shows "3/8".
		sInstance.m_CatCountText.SetText(PlayerController.GetWarkingCatCount() + "/" + PlayerController.GetAllCatCount());
	}

	public static void SetEventCurrency(int eventId)
	{
		if (sInstance == null)
		{
			return;
		}
		sInstance.m_EventCurrencyText.SetText(Util.Number2StringComma(EventController.GetEventCurrency(eventId)));
	}

	public static void SetPresentIconVisibility(bool isVisible)
	{
		if (sInstance != null && sInstance.m_PresentIcon != null)
		{
			sInstance.m_PresentIcon.SetActive(isVisible);
		}
	}

	/// <summary>Shows count (new items) on the shop button.</summary>
	public static void ShopBadgeOn(string count, BadgeType type)
	{
		sInstance.m_ShopBadge.SetActive(true);
		sInstance.m_ShopBadgeText.SetText(count);
	}

	public static void ShopBadgeOn(int count, BadgeType type)
	{
		// The int overload only converts the count to text.
		ShopBadgeOn(count.ToString(), type);
	}

	public static void ShopPKidsBadgeOn()
	{
		sInstance.m_PKidsBadge.SetActive(true);
	}

	/// <summary>An item count as the displays show it: up to 999.</summary>
	public static string GetItemCountText(int count)
	{
		// Example: 1200 shows as "999". Negative counts pass through unchanged.
		return Mathf.Min(count, 999).ToString();
	}

	public void OnLevelUp()
	{
		SetLevel();
		UpdateDisplayExp();
	}

	/// <summary>Counts text up from "from" to "to" in steps, after delay: onStart when it starts, onComplete at the end.</summary>
	public void StartCountUpText(TextMeshHelper text, int steps, int from, int to, Action onComplete, Action onStart, float delay)
	{
		StartCoroutine(_CountUpText(text, steps, from, to, onComplete, onStart, delay));
	}

	private IEnumerator _CountUpText(TextMeshHelper text, int steps, int from, int to, Action onComplete, Action onStart, float delay)
	{
		// The start value shows at once, before the delay and before onStart.
		text.SetText(Util.Number2StringComma(from));
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		if (onStart != null)
		{
			onStart();
		}
		// One step per frame. Integer division sets each step: from 0 to 10 in 4 steps shows 2, 5,
		// 7, 10, and the last step always lands exactly on to. With steps 0 the loop is skipped,
		// the text stays at from, and onComplete still runs.
		for (int i = 1; i <= steps; i++)
		{
			text.SetText(Util.Number2StringComma(from + (to - from) * i / steps));
			yield return null;
		}
		if (onComplete != null)
		{
			onComplete();
		}
	}

	public void NamePlateActiveOn(Character chara, Vector3 position, int flags)
	{
		NamePlate.SetActive(true);
		NamePlate.transform.position = position;
		m_NamePlateText.SetText(chara.m_NName);
		m_NamePlateChara = chara;
		// Only bit 0x01 of flags is read: it shows the name button. The character is kept in
		// m_NamePlateChara for later use.
		m_NamePlateNameButton.SetActive((flags & 0x01) != 0);
	}

	#endregion

	#region Effects

	public void ShowClackerParticle(Action onFinish = null)
	{
		if (m_ClackerParticle != null)
		{
			m_ClackerParticle.SetActive(true);
		}
		// onFinish runs right after the particle is activated, not when it ends. The particle
		// stays on until HideClackerParticle.
		if (onFinish != null)
		{
			onFinish();
		}
	}

	public void HideClackerParticle()
	{
		if (m_ClackerParticle != null)
		{
			m_ClackerParticle.SetActive(false);
		}
	}

	/// <summary>Plays a particle prefab on target (at offset), destroyed after lifeTime seconds.</summary>
	public static GameObject InstantiateParticle(GameObject prefab, Transform target, Vector3 offset, float lifeTime)
	{
		GameObject particle = Instantiate(prefab);
		// Parenting to target first means the offset below is applied relative to target.
		particle.transform.parent = target;
		particle.transform.localPosition = offset;
		// Destruction is scheduled, so the returned object disappears lifeTime seconds later.
		// Callers must not keep using it past that.
		Destroy(particle, lifeTime);
		return particle;
	}

	/// <summary>Whether a particle effect of the UI still plays.</summary>
	public static bool IsParticleEmitting()
	{
		// Only the clacker particle is checked, and it counts as playing until it is deactivated.
		return sInstance != null && sInstance.m_ClackerParticle != null && sInstance.m_ClackerParticle.activeSelf;
	}

	#endregion

	#region Popups

	public void RegisterPopup(MonoBehaviour popup)
	{
		// Registering the same popup again is ignored, so each one is closed at most once per
		// AllPopUpClose.
		if (!m_Popups.Contains(popup))
		{
			m_Popups.Add(popup);
		}
	}

	public static bool IsPopupOpened()
	{
		// Destroyed popups compare equal to null in Unity and are pruned first. An open grow meter
		// also counts as an open popup.
		sInstance.m_Popups.RemoveAll(p => p == null);
		return sInstance.m_Popups.Exists(p => p.gameObject.activeSelf) || sInstance.m_GrowMeter.activeSelf;
	}

	/// <summary>Closes the popups over the island (bean popups, grow meter, event popups).</summary>
	public static void AllPopUpClose()
	{
		sInstance.m_Popups.RemoveAll(p => p == null);
		foreach (MonoBehaviour popup in sInstance.m_Popups)
		{
			// Inactive popups are skipped. The known popup types close through their own Close,
			// and anything else is simply deactivated.
			if (!popup.gameObject.activeSelf)
			{
				continue;
			}
			if (popup is BeanPopupBase)
			{
				((BeanPopupBase)popup).Close();
			}
			else if (popup is Popup)
			{
				((Popup)popup).Close();
			}
			else
			{
				popup.gameObject.SetActive(false);
			}
		}
		// The grow meter is always turned off, even when no popup was open.
		_GrowMeterOff();
	}

	private static void _GrowMeterOff()
	{
		// The as cast gives null for targets of other types. Those are not told, but the meter is
		// still hidden and its target is cleared.
		GrowMeterObjBase target = sInstance.m_GrowMeterTarget as GrowMeterObjBase;
		if (target != null)
		{
			target.OnDisp(false);
		}
		sInstance.m_GrowMeter.SetActive(false);
		sInstance.m_GrowMeterTarget = null;
	}

	/// <summary>Shows the grow meter (time left) of target at the UI position pos.</summary>
	public static void GrowMeterActiveOn(MonoBehaviour target, Vector3 pos)
	{
		// The previous target is turned off first, so only one target shows its meter at a time.
		_GrowMeterOff();
		sInstance.m_GrowMeterTarget = target;
		if (target is GrowMeterObjBase)
		{
			((GrowMeterObjBase)target).OnDisp(true);
		}
		sInstance.m_GrowMeter.transform.position = pos;
		sInstance.m_GrowMeter.SetActive(true);
	}

	public static void EventBreedPopUpOpen(Vector3 pos, GameObject hitObj)
	{
		// If hitObj has no EventBreedManager, GetComponent gives null, and the meter still shows
		// with no target told.
		GrowMeterActiveOn(hitObj.GetComponent<EventBreedManager>(), pos);
	}

	public static void UpgradeEventPopUpOpen(Vector3 pos, GameObject hitObj)
	{
		GrowMeterActiveOn(hitObj.GetComponent<UpgradeEventManager>(), pos);
	}

	public static bool IsOpenProcessingFacilityUI()
	{
		ProcessingFacilityUI ui = FindObjectOfType<ProcessingFacilityUI>();
		// Returns false when no ProcessingFacilityUI is found.
		return ui != null && ui.gameObject.activeSelf;
	}

	/// <summary>Closes the shutter (the item list of a facility); with immediate, at once.</summary>
	public static void CloseShutter(bool immediate)
	{
		ShutterNormalManager shutter = FindObjectOfType<ShutterNormalManager>();
		if (shutter != null)
		{
			// Only the first shutter found is hidden, and immediate makes no difference to how.
			shutter.gameObject.SetActive(false);
		}
	}

	public static void CloseFacility()
	{
		ProcessingFacilityUI ui = FindObjectOfType<ProcessingFacilityUI>();
		if (ui != null && ui.gameObject.activeSelf)
		{
			// The shutter closes only when an active facility UI was actually closed.
			ui.gameObject.SetActive(false);
			CloseShutter(true);
		}
	}

	/// <summary>Places the buttons that turn, confirm or cancel a moved object beside it (world position).</summary>
	public static void MoveObjectMoveAssistButtons(Vector3 worldPosition)
	{
		GameObject buttons = sInstance.m_ObjectMoveAssistButtons;
		// The point goes from world to screen through the game camera, then back to world through
		// the UI camera, so the buttons sit beside the object on screen.
		Vector3 screen = GameCamera.Get().WorldToScreenPoint(worldPosition);
		Vector3 pos = sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0f));
		// The buttons keep their own z, so only their on-screen x and y change.
		buttons.transform.position = new Vector3(pos.x, pos.y, buttons.transform.position.z);
		buttons.SetActive(true);
	}

	public static void CloseObjectMoveAssistButtons()
	{
		sInstance.m_ObjectMoveAssistButtons.SetActive(false);
	}

	#endregion
}
