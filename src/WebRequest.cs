/*
 * Talks to the game server for nearly every online feature: accounts, premium-currency checks and
 * spending, backups, presents, friends and friend islands, events, missions, travelers and action
 * logs. Most methods build a form from a flat array of alternating field names and values, send it
 * through Singleton<HTTPRequest2>.I.RequestAPI, and branch on the reply's GetErrorCode(), either
 * opening an error dialog or passing the reply to the caller's callback. The traveler, mail and
 * exchange methods instead use request objects from Drarivan.Models.Apis and check error.hasError.
 * Several methods write m_VisibleConnectingPanel before sending and set it back to true in their
 * callbacks. Coroutines hold back dialogs (no-connection, login bonus, news) until no touch is
 * active, input is allowed and no panel is in front. Awake stores the instance in sInstance and
 * hooks the log handler that reports exceptions to the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Drarivan;
using Drarivan.Models;
using Drarivan.Models.Apis.Responses;
using Drarivan.Networking;
using UnityEngine;

public class WebRequest : MonoBehaviour
{
	/// <summary>
	/// PlayerPrefs key under which ShowNewsForDaily stores the day of the year on which news was
	/// last opened.
	/// </summary>
	public const string LAST_SHOW_NEWS_DATE = "LastShowNewsDate";
	/// <summary>
	/// Set in Awake. The static log handler and several callbacks reach the component through it,
	/// so it must exist before they run.
	/// </summary>
	public static WebRequest sInstance;
	/// <summary>
	/// Filled from NetworkNative.getUniqueDeviceId() by both account-creation methods and sent as
	/// field "d".
	/// </summary>
	private string deviceId = string.Empty;
	/// <summary>
	/// Becomes true when /user/create either succeeds with a positive user id or reports the
	/// account as already registered. Nothing in this class sets it back to false.
	/// </summary>
	public bool m_CreateFlag;
	/// <summary>
	/// CheckRuby sets this to true on every call, before its network check.
	/// </summary>
	public static bool m_CheckingRubyFlag;
	private string Request = "Request";
	private List<string> errorMessages = new List<string>();
	/// <summary>
	/// Methods write this before a request and their callbacks reset it to true. Some copy the
	/// current active state of UIController's connect panel, some force true, and a few force false
	/// (GetServerTime, GetAdvancedStatus, CheckAdvancedAccount, sendReport). No code in this class
	/// reads it.
	/// </summary>
	public bool m_VisibleConnectingPanel = true;

	/// <summary>
	/// PlayerPrefs key for the cached required island asset list. GetIsland2MustAssetList writes
	/// it, and the prefs fallback needs it to be non-empty.
	/// </summary>
	private readonly string ISLAND2_MUST_DATA_LIST = "islandMustData";
	/// <summary>
	/// PlayerPrefs key for the cached opening asset list. The cache fallback only uses it when
	/// opening assets are requested.
	/// </summary>
	private readonly string ISLAND2_OPENING_DATA_LIST = "islandOpeningData";
	/// <summary>
	/// Base name of the dynamic asset cache key. Both uses prefix it with HTTP.Unity_Version and a
	/// slash, so a cache written under a different Unity_Version value is not read back.
	/// </summary>
	private readonly string ISLAND2_DYNAMIC_DATA_LIST = "islandDynamicData";

	/// <summary>
	/// The result code of a successful reply, by the name the location search compares with.
	/// </summary>
	public static class ESuccessKind
	{
		public const ErrorCode SUCCEED_API = ErrorCode.NON_ERROR;
	}

	/// <summary>
	/// Removes the handler before adding it so that running Awake again does not register SendLog
	/// twice and send every exception twice.
	/// </summary>
	private void Awake()
	{
		sInstance = this;
		Application.logMessageReceived -= SendLog;
		Application.logMessageReceived += SendLog;
	}

	private void Start()
	{
	}

	/// <summary>
	/// Starts the user-data request and the present-list request back to back. Neither waits for
	/// the other, so their replies may arrive in either order.
	/// </summary>
	public void WebRequestStart()
	{
		this.GetUserDataAndUpdatePurchase();
		this.GetPresentList();
	}

	/// <summary>
	/// Fetches /user/my without a failure callback and without sound. GetUserData itself updates
	/// the premium currency before SuccessAction receives the reply.
	/// </summary>
	public void GetUserDataAndUpdatePurchase()
	{
		this.GetUserData(delegate(UserMyModel result)
		{
			this.SuccessAction(result);
		}, null, false);
	}

	private void SuccessAction(UserMyModel result)
	{
		if (result == null || result.my == null || GameController.sInstance == null)
		{
			return;
		}
	}

	/// <summary>
	/// Convenience overload that passes an empty type string through to the dialog coroutine.
	/// </summary>
	public bool IsNetwork()
	{
		return this.IsNetwork(string.Empty);
	}

	/// <summary>
	/// Uses Unity's reachability flag, which reports only whether a network route exists and not
	/// whether the server answers. When unreachable it starts the no-connection dialog coroutine
	/// and returns false, so callers only need to stop their own work.
	/// </summary>
	public bool IsNetwork(string type)
	{
		bool isReachable = Application.internetReachability != NetworkReachability.NotReachable;
		if (!isReachable)
		{
			base.StartCoroutine(this.SetErrorDialog(type));
		}
		return isReachable;
	}

	public void ShowNoNetworkDialog()
	{
		base.StartCoroutine(this.SetErrorDialog(string.Empty));
	}

	/// <summary>
	/// Waits frame by frame until it is acceptable to show the no-connection dialog. With no panel
	/// in front it opens at once. With a panel in front it waits until that panel is OPENED,
	/// FINISH_CLOSE or the enum's default value, so the dialog is not stacked on a panel still in
	/// transition. Both exits open the dialog with LoadBootScene as its callback and tell
	/// TouchController that a currency purchase failed. The type argument is not used inside.
	/// </summary>
	private IEnumerator SetErrorDialog(string type)
	{
		for (;;)
		{
			// Yielding any plain value from a Unity coroutine suspends it until the next frame, so
			// the panel state is polled once per frame.
			yield return 10;
			if (Singleton<DialogManager>.I.ForefrontPanel == null)
			{
				UIController.OpenNetworkNoConnection(new Action(this.LoadBootScene));
				if (TouchController.sInstance != null)
				{
					TouchController.sInstance.PurchaseRubyFailure();
				}
				yield break;
			}
			PanelState state = Singleton<DialogManager>.I.ForefrontPanel.GetState();
			// Any other state, such as a panel mid-opening or mid-closing, keeps the loop polling.
			if (state == PanelState.OPENED || state == PanelState.FINISH_CLOSE || state == default(PanelState))
			{
				break;
			}
		}
		UIController.OpenNetworkNoConnection(new Action(this.LoadBootScene));
		if (TouchController.sInstance != null)
		{
			TouchController.sInstance.PurchaseRubyFailure();
		}
		yield break;
	}

	/// <summary>
	/// Performs a hard restart into the "boot" scene. It saves game state unless the current scene
	/// is already index 0, stops this component's coroutines, immediately destroys every active
	/// GameObject (including this component's own when active), unloads unused assets and loads
	/// "boot".
	/// </summary>
	public void LoadBootScene()
	{
		if (Application.loadedLevel != 0)
		{
			GameController.SaveAll();
		}
		// Coroutines are stopped before the destroy loop, so no pending dialog coroutine of this
		// component resumes into a scene being torn down.
		base.StopAllCoroutines();
		GameObject[] sceneObjects = UnityEngine.Object.FindObjectsOfType<GameObject>();
		foreach (GameObject sceneObject in sceneObjects)
		{
			UnityEngine.Object.DestroyImmediate(sceneObject);
		}
		Resources.UnloadUnusedAssets();
		Application.LoadLevel("boot");
	}

	/// <summary>
	/// Hides the connecting indicator flag while asking for server time. On success it stores the
	/// server time and user id, and a userState of 3 triggers the no-connection dialog. A server
	/// error or a transport failure opens the network error dialog.
	/// </summary>
	public void GetServerTime()
	{
		this.m_VisibleConnectingPanel = false;
		// The "agreement" field is sent as the string "1". The same field and value appear in the
		// user-creation requests.
		Singleton<HTTPRequest2>.I.RequestAPI<ServerTimeModel>("/advanced/getservertime", HTTP.MakePostParams2(new string[]
		{
			"agreement",
			1.ToString()
		}), new APISuccess<ServerTimeModel>(delegate(ServerTimeModel result)
		{
			this.m_VisibleConnectingPanel = true;
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				UIController.OpenNetworkErrorDialog(result.error, null);
			}
			else
			{
				ServerStatusController.SetServerTime(result.serverTime);
				PlayerController.SetUserId(result.userId);
				if (result.userState == 3)
				{
					this.ShowNoNetworkDialog();
				}
			}
		}), delegate
		{
			UIController.OpenNetworkErrorDialog(null, null);
		}, null, true);
	}

	/// <summary>
	/// Registers a new account with the device id and the install-referrer attributes. A reply of
	/// NON_ERROR with a positive id stores the id, records the registration event, marks creation
	/// in prefs, sets m_CreateFlag and publishes the install. ERR_USER_ALREADY_REGISTRY only sets
	/// m_CreateFlag, so the caller treats an existing account as created.
	/// </summary>
	public void CreateUserData()
	{
		this.m_VisibleConnectingPanel = true;
		this.deviceId = NetworkNative.getUniqueDeviceId();
		UserFromAttributeData installReferrer = Native.GetInstallReferrer();
		string affiliate = string.Empty;
		string referrerParam = string.Empty;
		string referrerCode = string.Empty;
		// Each referrer field falls back to an empty string so that every posted value is a
		// non-null string, even when there is no referrer or the field is missing.
		if (installReferrer != null)
		{
			affiliate = ((installReferrer.fromAffiliate != null) ? installReferrer.fromAffiliate : string.Empty);
			referrerCode = ((installReferrer.fromCode != null) ? installReferrer.fromCode : string.Empty);
			referrerParam = ((installReferrer.fromParam != null) ? installReferrer.fromParam : string.Empty);
		}
		Singleton<HTTPRequest2>.I.RequestAPI<UserMyModel>("/user/create", HTTP.MakePostParams2(new string[]
		{
			"agreement",
			1.ToString(),
			"d",
			this.deviceId,
			"a",
			affiliate,
			"c",
			referrerCode,
			"p",
			referrerParam
		}), new APISuccess<UserMyModel>(delegate(UserMyModel result)
		{
			switch (result.GetErrorCode())
			{
			case ErrorCode.NON_ERROR:
				// A NON_ERROR reply without a user model or with an id of 0 or less does nothing
				// at all, and m_CreateFlag stays unchanged.
				if (result.my != null && result.my.id > 0)
				{
					PlayerController.SetUserId(result.my.id);
					WebRequest.SendRegistToAdjust();
					PrefsAccessor.SetUserCreateSccess(true);
					this.m_CreateFlag = true;
					Native.PublishInstallToFacebook();
				}
				break;
			case ErrorCode.ERR_USER_ALREADY_REGISTRY:
				this.m_CreateFlag = true;
				break;
			default:
				UIController.OpenNetworkErrorDialog(result.error, null);
				break;
			}
		}), delegate
		{
			UIController.OpenNetworkErrorDialog(null, null);
		}, null, true);
	}

	/// <summary>
	/// Sends a registration event through the SDK's static trackEvent with a fixed event token. It
	/// is called only after a successful account creation.
	/// </summary>
	private static void SendRegistToAdjust()
	{
		com.adjust.sdk.AdjustEvent adjustEvent = new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_TOKEN");
		com.adjust.sdk.Adjust.trackEvent(adjustEvent);
	}

	/// <summary>
	/// Sends the same /user/create request as CreateUserData but with different side effects. It
	/// leaves m_VisibleConnectingPanel alone, never touches m_CreateFlag or the creation pref,
	/// sends no registration event, and also applies the returned currency balance. It passes no
	/// failure callback, so a transport failure gets no handling here, and an already-registered
	/// reply is silently ignored.
	/// </summary>
	public void CreateUserDataSub()
	{
		this.deviceId = NetworkNative.getUniqueDeviceId();
		UserFromAttributeData installReferrer = Native.GetInstallReferrer();
		string affiliate = string.Empty;
		string referrerParam = string.Empty;
		string referrerCode = string.Empty;
		if (installReferrer != null)
		{
			affiliate = ((installReferrer.fromAffiliate != null) ? installReferrer.fromAffiliate : string.Empty);
			referrerCode = ((installReferrer.fromCode != null) ? installReferrer.fromCode : string.Empty);
			referrerParam = ((installReferrer.fromParam != null) ? installReferrer.fromParam : string.Empty);
		}
		Singleton<HTTPRequest2>.I.RequestAPI<UserMyModel>("/user/create", HTTP.MakePostParams2(new string[]
		{
			"agreement",
			1.ToString(),
			"d",
			this.deviceId,
			"a",
			affiliate,
			"c",
			referrerCode,
			"p",
			referrerParam
		}), new APISuccess<UserMyModel>(delegate(UserMyModel result)
		{
			switch (result.GetErrorCode())
			{
			case ErrorCode.NON_ERROR:
				if (result.my != null && result.my.id > 0)
				{
					PlayerController.UpdateRuby(result.my.gold, false);
					PlayerController.SetUserId(result.my.id);
					Native.PublishInstallToFacebook();
				}
				break;
			case ErrorCode.ERR_USER_ALREADY_REGISTRY:
				break;
			default:
				UIController.OpenNetworkErrorDialog(result.error, null);
				break;
			}
		}), null, null, true);
	}

	/// <summary>
	/// Uploads level, experience and money from PlayerController.sInstance. It does nothing while
	/// FriendIslandController.In() returns true, so values are never uploaded in that state. The
	/// reply content is ignored, and both outcomes only reset the panel flag.
	/// </summary>
	public void SaveUserParamater()
	{
		if (FriendIslandController.In())
		{
			return;
		}
		// Copying the connect panel's current active state means this background save keeps
		// whatever visibility the panel already has instead of forcing it on.
		this.m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Singleton<HTTPRequest2>.I.RequestAPI<UserMyModel>("/save/param", HTTP.MakePostParams2(new string[]
		{
			"lv",
			PlayerController.sInstance.m_Level.ToString(),
			"exp",
			PlayerController.sInstance.m_Experience.ToString(),
			"money",
			PlayerController.sInstance.m_Money.ToString()
		}), new APISuccess<UserMyModel>(delegate(UserMyModel result)
		{
			this.m_VisibleConnectingPanel = true;
		}), delegate
		{
			this.m_VisibleConnectingPanel = true;
		}, null, true);
	}

	/// <summary>
	/// Sends a full backup. A null jsonData or hash is logged and nothing is sent. isAdvancedBackup
	/// is sent as its decimal text, for example 1 as "1". The reply content is not examined. Both
	/// outcomes only reset the panel flag, and a failure also writes an error log.
	/// </summary>
	public void SaveBackup(string jsonData, string hash, int isAdvancedBackup)
	{
		if (jsonData == null || hash == null)
		{
			UnityEngine.Debug.LogError("SaveBackup: any parameter is null. hash=" + hash + ", jsonData=" + jsonData);
			return;
		}
		Singleton<HTTPRequest2>.I.RequestAPI<BackupModel>("/save/backup", HTTP.MakePostParams2(new string[]
		{
			"data",
			jsonData,
			"s",
			hash,
			"isEnableOnlyAdvanced",
			isAdvancedBackup.ToString()
		}), new APISuccess<BackupModel>(delegate(BackupModel result)
		{
			this.m_VisibleConnectingPanel = true;
		}), delegate
		{
			UnityEngine.Debug.LogError("SaveBackup. Request Error");
			this.m_VisibleConnectingPanel = true;
		}, null, true);
	}

	/// <summary>
	/// Sends a backup split into common data and up to two island blobs. An empty common string or
	/// a null island list, or any part that fails CheckSaveDataBeforeSendBackup, stops the call
	/// before a request is made, so the server does not receive data that does not parse. island_2
	/// may be empty and is still posted as given.
	/// </summary>
	public void SaveBackupPartial(string _cmmData, BackupIslandList _islandData, int _isAdvancedBackup)
	{
		if (string.IsNullOrEmpty(_cmmData) || _islandData == null)
		{
			UnityEngine.Debug.LogError("Backup Data Error...");
			return;
		}
		if (!this.CheckSaveDataBeforeSendBackup(ref _cmmData, ref _islandData))
		{
			return;
		}
		byte[] bytes = Encoding.UTF8.GetBytes(_cmmData);
		int length = _cmmData.Length;
		Dictionary<string, string> parm = HTTP.MakePostParams2(new string[]
		{
			"common",
			_cmmData,
			"island1",
			_islandData.island_1,
			"island2",
			_islandData.island_2,
			"isEnableOnlyAdvanced",
			_isAdvancedBackup.ToString()
		});
		Singleton<HTTPRequest2>.I.RequestAPI<BackupModel>("/save/backupdivided", parm, new APISuccess<BackupModel>(delegate(BackupModel result)
		{
			this.m_VisibleConnectingPanel = true;
		}), delegate
		{
			UnityEngine.Debug.LogError("SaveBackup. Request Error");
			this.m_VisibleConnectingPanel = true;
		}, null, true);
	}

	/// <summary>
	/// Asks the server whether the player can pay amount of premium currency for a purchase of the
	/// given type. On NON_ERROR it notifies the screen that started the purchase, which one
	/// depending on type, then reports true, schedules a save, tracks a page view and calls
	/// UpdateServerRuby, which sends the actual /gold/use request. So a purchase takes two
	/// requests: check, then use. A lack-of-currency reply shows the shortage caution, and other
	/// server errors show the error dialog. Both report false through onFinish. type must be a
	/// UseRubyType member name, because it is parsed with Enum.Parse.
	/// </summary>
	public void CheckRuby(string type, string amount, ItemList itemName = ItemList.NONE, bool skipAll = false, Action<bool> onFinish = null)
	{
		this.m_VisibleConnectingPanel = true;
		WebRequest.m_CheckingRubyFlag = true;
		// When offline, IsNetwork has already started the no-connection dialog. The code after
		// this block then only resets the double-touch guard and tells the accessory dialog that
		// the check failed.
		if (this.IsNetwork("Ruby"))
		{
			// The item parameters are looked up before the request and captured by the callbacks,
			// which use their ShopType to leave item packs out of TouchController's purchase
			// result and failure calls.
			ItemListParam.InnerClass itemParam = GameController.GetItemParam(itemName);
			string itemKey = string.Empty;
			// With ItemList.NONE the itemName field is posted as an empty string.
			if (itemName != ItemList.NONE)
			{
				itemKey = ItemFunction.GetShoppingBonusKey(itemName);
			}
			Singleton<HTTPRequest2>.I.RequestAPI<CheckRubyModel>("/gold/check", HTTP.MakePostParams2(new string[]
			{
				"type",
				type,
				"amount",
				amount,
				"itemName",
				itemKey
			}), new APISuccess<CheckRubyModel>(delegate(CheckRubyModel result)
			{
				ErrorCode errorCode = result.GetErrorCode();
				switch (errorCode)
				{
				case ErrorCode.NON_ERROR:
					// A decoparts or animalbox type whose reply still reports IsError() skips this
					// branch. Because it matches none of the later type tests, it ends in the
					// UseRubyDialog branch.
					if ((this.ComvertUseRubyType(type) == UseRubyType.shopitem_decoparts || this.ComvertUseRubyType(type) == UseRubyType.extend_animalbox) && !result.IsError())
					{
						if (itemParam.ShopType != ShopType.ITEMPACK)
						{
							TouchController.sInstance.PurchaseRubyResult();
						}
					}
					else if (this.ComvertUseRubyType(type) == UseRubyType.buy_animal || this.ComvertUseRubyType(type) == UseRubyType.buy_fishingrod)
					{
						UIController.GetDialog<ShopDialog>("DialogSHOP").UseRubyResult(itemName);
					}
					else if (this.ComvertUseRubyType(type) == UseRubyType.buy_accessory)
					{
						AccessorySpeechDialog component = UIController._GetDialog("DialogAccessorySpeech").GetComponent<AccessorySpeechDialog>();
						if (component != null)
						{
							component.OnSuccessCheckRuby();
						}
						else
						{
							Debug.LogError("DialogAccessorySpeech not found.");
						}
					}
					else
					{
						// This branch covers every type not handled above, which includes the
						// time-skip and facility purchases: it logs both actions and passes
						// skipAll to the dialog's result handler.
						UIController.GetDialog<UseRubyDialog>("DialogUseRuby").SendSkipTImeActionLog(skipAll, amount);
						UIController.GetDialog<UseRubyDialog>("DialogUseRuby").SendAddFacilityCountActionLog(amount);
						UIController.GetDialog<UseRubyDialog>("DialogUseRuby").UseRubyResult(skipAll);
					}
					if (onFinish != null)
					{
						onFinish(true);
					}
					// The save runs on the next frame, after the dialogs above have applied the
					// purchase to local state.
					AutoSave.SaveWhenNextFrame(true);
					if (itemName != ItemList.NONE)
					{
						Native.TrackPageView("/USERUBY/" + itemName.ToString());
					}
					// The check alone does not spend the currency. This follow-up /gold/use
					// request does, and its reply sets the new balance.
					this.UpdateServerRuby(type, amount, itemName);
					break;
				case ErrorCode.ERR_GOLD_LACK_GOLD:
				{
					Dictionary<string, int> param = new Dictionary<string, int>();
					// The shortfall shown to the player is the needed amount minus the balance.
					// For example, 50 needed with 30 held shows 20.
					param.Add("LostRuby", result.useRubyCount - result.my.gold);
					UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_RUBY, param, null, null);
					UIController.GetDialog<UseRubyDialog>("DialogUseRuby").ResetDoubleTouch();
					if (this.ComvertUseRubyType(type) == UseRubyType.shopitem_decoparts || this.ComvertUseRubyType(type) == UseRubyType.extend_animalbox)
					{
						if (itemParam.ShopType != ShopType.ITEMPACK)
						{
							TouchController.sInstance.PurchaseRubyFailure();
						}
					}
					else if (this.ComvertUseRubyType(type) == UseRubyType.buy_accessory)
					{
						AccessorySpeechDialog component2 = UIController._GetDialog("DialogAccessorySpeech").GetComponent<AccessorySpeechDialog>();
						if (component2 != null)
						{
							component2.OnFailedCheckRuby();
						}
						else
						{
							Debug.LogError("DialogAccessorySpeech not found.");
						}
					}
					if (onFinish != null)
					{
						onFinish(false);
					}
					break;
				}
				default:
				{
					// UpdateRuby receives -1 and no sound on an unexpected server error, before
					// the error dialog opens.
					PlayerController.UpdateRuby(-1, false);
					UIController.OpenNetworkErrorDialog(result.error, null);
					UIController.GetDialog<UseRubyDialog>("DialogUseRuby").ResetDoubleTouch();
					// Unlike the shortage branch, only shopitem_decoparts, not extend_animalbox,
					// triggers the purchase-failure call here and in the transport-failure handler
					// below.
					if (this.ComvertUseRubyType(type) == UseRubyType.shopitem_decoparts)
					{
						if (itemParam.ShopType != ShopType.ITEMPACK)
						{
							TouchController.sInstance.PurchaseRubyFailure();
						}
					}
					else if (this.ComvertUseRubyType(type) == UseRubyType.buy_accessory)
					{
						AccessorySpeechDialog component3 = UIController._GetDialog("DialogAccessorySpeech").GetComponent<AccessorySpeechDialog>();
						if (component3 != null)
						{
							component3.OnFailedCheckRuby();
						}
						else
						{
							Debug.LogError("DialogAccessorySpeech not found.");
						}
					}
					if (onFinish != null)
					{
						onFinish(false);
					}
					break;
				}
				}
			}), delegate
			{
				UIController.OpenNetworkErrorDialog(null, null);
				UIController.GetDialog<UseRubyDialog>("DialogUseRuby").ResetDoubleTouch();
				if (this.ComvertUseRubyType(type) == UseRubyType.shopitem_decoparts)
				{
					if (itemParam.ShopType != ShopType.ITEMPACK)
					{
						TouchController.sInstance.PurchaseRubyFailure();
					}
				}
				else if (this.ComvertUseRubyType(type) == UseRubyType.buy_accessory)
				{
					AccessorySpeechDialog component4 = UIController._GetDialog("DialogAccessorySpeech").GetComponent<AccessorySpeechDialog>();
					if (component4 != null)
					{
						component4.OnFailedCheckRuby();
					}
					else
					{
						Debug.LogError("DialogAccessorySpeech not found.");
					}
				}
				if (onFinish != null)
				{
					onFinish(false);
				}
			}, null, true);
			return;
		}
		UIController.GetDialog<UseRubyDialog>("DialogUseRuby").ResetDoubleTouch();
		if (this.ComvertUseRubyType(type) == UseRubyType.buy_accessory)
		{
			AccessorySpeechDialog component5 = UIController._GetDialog("DialogAccessorySpeech").GetComponent<AccessorySpeechDialog>();
			if (component5 != null)
			{
				component5.OnFailedCheckRuby();
			}
			else
			{
				Debug.LogError("DialogAccessorySpeech not found.");
			}
		}
	}

	/// <summary>
	/// Parses the type name into UseRubyType. Enum.Parse throws ArgumentException for a name that
	/// is not a member and also accepts a numeric string. Each call parses again, so CheckRuby
	/// parses the same string several times per reply.
	/// </summary>
	private UseRubyType ComvertUseRubyType(string type)
	{
		return (UseRubyType)((int)Enum.Parse(typeof(UseRubyType), type));
	}

	/// <summary>
	/// Spends the currency on the server. A missing bonus key for a real item is posted as
	/// "unknown", so the item field is never empty for an item purchase. On NON_ERROR the balance
	/// comes from result.useRuby.my.gold and is applied with sound. Every outcome resets the
	/// UseRubyDialog double-touch guard.
	/// </summary>
	public void UpdateServerRuby(string type, string amount, ItemList itemName = ItemList.NONE)
	{
		string itemKey = string.Empty;
		if (itemName != ItemList.NONE)
		{
			itemKey = ItemFunction.GetShoppingBonusKey(itemName);
			if (itemKey == null)
			{
				itemKey = "unknown";
			}
		}
		this.m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Singleton<HTTPRequest2>.I.RequestAPI<UseRubyModel>("/gold/use", HTTP.MakePostParams2(new string[]
		{
			"type",
			type,
			"amount",
			amount,
			"itemname",
			itemKey
		}), new APISuccess<UseRubyModel>(delegate(UseRubyModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				PlayerController.UpdateRuby(result.useRuby.my.gold, true);
			}
			UIController.GetDialog<UseRubyDialog>("DialogUseRuby").ResetDoubleTouch();
		}), delegate
		{
			UIController.GetDialog<UseRubyDialog>("DialogUseRuby").ResetDoubleTouch();
		}, null, true);
	}

	/// <summary>
	/// Spends currency in one request with no item field and no prior check. A decoparts type with
	/// a clean reply reports the purchase result to TouchController, and any other successful type
	/// goes to UseRubyDialog with skipAll false. It does nothing when offline apart from the
	/// no-connection dialog that IsNetwork starts.
	/// </summary>
	public void UseRuby(string type, string amount)
	{
		this.m_VisibleConnectingPanel = true;
		if (this.IsNetwork("Ruby"))
		{
			Singleton<HTTPRequest2>.I.RequestAPI<UseRubyModel>("/gold/use", HTTP.MakePostParams2(new string[]
			{
				"type",
				type,
				"amount",
				amount
			}), new APISuccess<UseRubyModel>(delegate(UseRubyModel result)
			{
				ErrorCode errorCode = result.GetErrorCode();
				switch (errorCode)
				{
				case ErrorCode.NON_ERROR:
					if (((UseRubyType)((int)Enum.Parse(typeof(UseRubyType), type))) == UseRubyType.shopitem_decoparts && !result.IsError())
					{
						TouchController.sInstance.PurchaseRubyResult();
					}
					else
					{
						UIController.GetDialog<UseRubyDialog>("DialogUseRuby").UseRubyResult(false);
					}
					AutoSave.SaveWhenNextFrame(true);
					break;
				case ErrorCode.ERR_GOLD_LACK_GOLD:
				{
					Dictionary<string, int> param = new Dictionary<string, int>();
					// The shortfall here is read from the nested useRuby model. For example, a
					// cost of 12 and a balance of 5 gives a LostRuby of 7.
					param.Add("LostRuby", result.useRuby.useRubyCount - result.useRuby.my.gold);
					UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_RUBY, param, null, null);
					break;
				}
				default:
					PlayerController.UpdateRuby(-1, false);
					UIController.OpenNetworkErrorDialog(result.error, null);
					break;
				}
				// Runs after every server reply, whichever case matched, so the purchase button
				// can be pressed again. A transport failure does not reach this line.
				UIController.GetDialog<UseRubyDialog>("DialogUseRuby").ResetDoubleTouch();
			}), delegate
			{
				UIController.OpenNetworkErrorDialog(null, null);
			}, null, true);
		}
	}

	/// <summary>
	/// Loads the player's account. On success it applies the returned currency balance, then calls
	/// successAct and marks the YoumeIMController login state Success. On a server error it shows
	/// the error dialog, calls failedAct and marks the login state Fail. A transport failure calls
	/// failedAct but leaves the login state untouched. Both callbacks may be null.
	/// </summary>
	public void GetUserData(Action<UserMyModel> successAct, Action failedAct, bool sound = false)
	{
		this.m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Singleton<HTTPRequest2>.I.RequestAPI<UserMyModel>("/user/my", new APISuccess<UserMyModel>(delegate(UserMyModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				UIController.OpenNetworkErrorDialog(result.error, null);
				if (failedAct != null)
				{
					failedAct();
				}
				YoumeIMController.I.DrarivanLoginState = ProcessState.Fail;
			}
			else
			{
				if (!Property.release)
				{
					Debug.Log("result.my.gold:" + result.my.gold);
				}
				PlayerController.UpdateRuby(result.my.gold, sound);
				if (successAct != null)
				{
					successAct(result);
				}
				YoumeIMController.I.DrarivanLoginState = ProcessState.Success;
			}
			this.m_VisibleConnectingPanel = true;
		}), delegate
		{
			this.m_VisibleConnectingPanel = true;
			if (failedAct != null)
			{
				failedAct();
			}
		}, null, true);
	}

	/// <summary>
	/// Fetches user settings. successAct is called without a null check, so it must be supplied. A
	/// server error only shows the dialog. failedAct is handed straight to the transport layer as
	/// the failure callback and is not called for server errors.
	/// </summary>
	public void GetUserSetting(Action<UserSettingModel> successAct, Action failedAct)
	{
		this.m_VisibleConnectingPanel = true;
		Singleton<HTTPRequest2>.I.RequestAPI<UserSettingModel>("/usersetting/my", new APISuccess<UserSettingModel>(delegate(UserSettingModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				UIController.OpenNetworkErrorDialog(result.error, null);
			}
			else
			{
				Debug.Log("result:" + result);
				successAct(result);
			}
		}), failedAct, null, true);
	}

	/// <summary>
	/// Same pattern as GetUserSetting, for the user's age record. successAct must be non-null, and
	/// failedAct runs only on transport failure.
	/// </summary>
	public void GetUserAge(Action<UserAgeMyModel> successAct, Action failedAct)
	{
		this.m_VisibleConnectingPanel = true;
		Singleton<HTTPRequest2>.I.RequestAPI<UserAgeMyModel>("/userage/my", new APISuccess<UserAgeMyModel>(delegate(UserAgeMyModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				UIController.OpenNetworkErrorDialog(result.error, null);
			}
			else
			{
				Debug.Log("result:" + result);
				successAct(result);
			}
		}), failedAct, null, true);
	}

	/// <summary>
	/// Requests that the purchase limit be lifted. Unlike the neighbouring getters, a server error
	/// also calls failedAct, so both callbacks must be non-null.
	/// </summary>
	public void UnlockPurchaseLimit(Action successAct, Action failedAct)
	{
		this.m_VisibleConnectingPanel = true;
		Singleton<HTTPRequest2>.I.RequestAPI<EmptyModel>("/userage/unlocklimit", new APISuccess<EmptyModel>(delegate(EmptyModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				UIController.OpenNetworkErrorDialog(result.error, null);
				failedAct();
			}
			else
			{
				successAct();
			}
		}), failedAct, null, true);
	}

	/// <summary>
	/// Passes the reply to successAct without checking its error code, so the caller must inspect
	/// it. Both callbacks are called without null checks.
	/// </summary>
	public void GetRockstarParam(Action<RockstarMasterModel> successAct, Action failedAct)
	{
		this.m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Singleton<HTTPRequest2>.I.RequestAPI<RockstarMasterModel>("/rockstar/getparameter", new APISuccess<RockstarMasterModel>(delegate(RockstarMasterModel result)
		{
			successAct(result);
			this.m_VisibleConnectingPanel = true;
		}), delegate
		{
			failedAct();
			this.m_VisibleConnectingPanel = true;
		}, null, true);
	}

	/// <summary>
	/// Requests the item for the rock with this id. Server errors show the dialog without calling
	/// failedAct, and failedAct is only the transport-failure callback.
	/// </summary>
	public void GetRockstarItem(int rockId, Action<RockstarGetItemModel> successAct, Action failedAct)
	{
		Debug.Log("WebRequest:GetRockstarItem:" + rockId.ToString());
		this.m_VisibleConnectingPanel = true;
		Singleton<HTTPRequest2>.I.RequestAPI<RockstarGetItemModel>("/rockstar/getitem", HTTP.MakePostParams2(new string[]
		{
			"rock",
			rockId.ToString()
		}), new APISuccess<RockstarGetItemModel>(delegate(RockstarGetItemModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				UIController.OpenNetworkErrorDialog(result.error, null);
			}
			else
			{
				Debug.Log("result:" + result);
				successAct(result);
			}
		}), failedAct, null, true);
	}

	/// <summary>
	/// Requests the item for the given type on the friend island currently shown, by posting that
	/// friend's user id. A server error shows a dialog only. A transport failure shows a dialog and
	/// then calls failedAct when it is supplied.
	/// </summary>
	public void GetCatfoodItem(string _typeStr, Action<CatfoodGetItemModel> successAct, Action failedAct)
	{
		this.m_VisibleConnectingPanel = true;
		Singleton<HTTPRequest2>.I.RequestAPI<CatfoodGetItemModel>("/catfood/getitem", HTTP.MakePostParams2(new string[]
		{
			"type",
			_typeStr,
			"targetUser",
			FriendIslandController.GetFriendUserId().ToString()
		}), new APISuccess<CatfoodGetItemModel>(delegate(CatfoodGetItemModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				UIController.OpenNetworkErrorDialog(result.error, null);
			}
			else
			{
				Debug.Log("itemtype:" + result.type);
				Debug.Log("count:" + result.count);
				successAct(result);
			}
		}), delegate
		{
			UIController.OpenNetworkErrorDialog(null, null);
			if (failedAct != null)
			{
				failedAct();
			}
		}, null, true);
	}

	/// <summary>
	/// Same flow as GetCatfoodItem, also posting the player's own island level from
	/// FriendIslandController.
	/// </summary>
	public void GetFlowerSeedItem(Action<FlowerSeedGetItemModel> successAct, Action failedAct)
	{
		this.m_VisibleConnectingPanel = true;
		Singleton<HTTPRequest2>.I.RequestAPI<FlowerSeedGetItemModel>("/flower/getitem", HTTP.MakePostParams2(new string[]
		{
			"targetUser",
			FriendIslandController.GetFriendUserId().ToString(),
			"userLevel",
			FriendIslandController.GetLevelFromMyIsland().ToString()
		}), new APISuccess<FlowerSeedGetItemModel>(delegate(FlowerSeedGetItemModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				UIController.OpenNetworkErrorDialog(result.error, null);
			}
			else
			{
				Debug.Log("itemtype:" + result.type);
				Debug.Log("count:" + result.count);
				successAct(result);
			}
		}), delegate
		{
			UIController.OpenNetworkErrorDialog(null, null);
			if (failedAct != null)
			{
				failedAct();
			}
		}, null, true);
	}

	/// <summary>
	/// Reports a flower's achievement states. At least two entries are required; only the first two
	/// are posted, and a shorter list calls onFailed without sending anything. When the server
	/// reports accepted rewards (acceptCount above 0) the present list is reloaded before onSuccess
	/// runs. Both callbacks are called without null checks.
	/// </summary>
	public void setFlowerAchievement(int flowerId, List<int> achieveState, Action<FlowerAchieveServerModel> onSuccess, Action onFailed)
	{
		if (achieveState.Count >= 2)
		{
			Singleton<HTTPRequest2>.I.RequestAPI<FlowerAchieveServerModel>("/flower/getachieve", HTTP.MakePostParams2(new string[]
			{
				"flowerId",
				flowerId.ToString(),
				"achieve1",
				achieveState[0].ToString(),
				"achieve2",
				achieveState[1].ToString()
			}), new APISuccess<FlowerAchieveServerModel>(delegate(FlowerAchieveServerModel result)
			{
				ErrorCode errorCode = result.GetErrorCode();
				if (errorCode != ErrorCode.NON_ERROR)
				{
					onFailed();
				}
				else
				{
					if (result.acceptCount > 0)
					{
						this.GetPresentList(null, null);
					}
					onSuccess(result);
				}
			}), delegate
			{
				onFailed();
			}, null, true);
		}
		else
		{
			onFailed();
		}
	}

	/// <summary>
	/// Same flow as GetCatfoodItem, for the event item endpoint, posting only the friend's user id.
	/// </summary>
	public void GetFunassyiItem(Action<FunassyiGetItemModel> successAct, Action failedAct)
	{
		this.m_VisibleConnectingPanel = true;
		Singleton<HTTPRequest2>.I.RequestAPI<FunassyiGetItemModel>("/event/getfunassyiitem", HTTP.MakePostParams2(new string[]
		{
			"targetUser",
			FriendIslandController.GetFriendUserId().ToString()
		}), new APISuccess<FunassyiGetItemModel>(delegate(FunassyiGetItemModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				UIController.OpenNetworkErrorDialog(result.error, null);
			}
			else
			{
				Debug.Log("itemtype:" + result.type);
				Debug.Log("count:" + result.count);
				successAct(result);
			}
		}), delegate
		{
			UIController.OpenNetworkErrorDialog(null, null);
			if (failedAct != null)
			{
				failedAct();
			}
		}, null, true);
	}

	/// <summary>
	/// Fetches the required asset list for the second island and keeps a copy in PlayerPrefs for
	/// offline use. On a clean reply the required list is cached, and with isLoadOpening the
	/// opening list is cached under its own key and then appended to the returned list. On an error
	/// reply or a transport failure the cached lists are returned instead, and _onFailed runs only
	/// if the cache cannot satisfy the request.
	/// </summary>
	public void GetIsland2MustAssetList(bool isLoadOpening, Action<Island2MustAssetModel> _onSucceed, Action _onFailed)
	{
		Singleton<HTTPRequest2>.I.RequestAPI<Island2MustAssetModel>("/asset/init-island", new APISuccess<Island2MustAssetModel>(delegate(Island2MustAssetModel userAssetList)
		{
			if (!userAssetList.IsError())
			{
				Island2MustAssetModel mustAssets = new Island2MustAssetModel();
				// The new model shares the reply's list object, since List is a reference type.
				// The AddRange below therefore also grows the reply's own assetList.
				mustAssets.assetList = userAssetList.assetList;
				// Serialized before the opening items are appended, so the cached required list
				// never contains opening entries, and the fallback can add them again without
				// duplicates.
				string mustJson = Drarivan.JSONSerializer.Serialize<Island2MustAssetModel>(mustAssets);
				PlayerPrefs.SetString(this.ISLAND2_MUST_DATA_LIST, mustJson);
				if (isLoadOpening)
				{
					Island2MustAssetModel openingAssets = new Island2MustAssetModel();
					openingAssets.openingList = userAssetList.openingList;
					string openingJson = Drarivan.JSONSerializer.Serialize<Island2MustAssetModel>(openingAssets);
					PlayerPrefs.SetString(this.ISLAND2_OPENING_DATA_LIST, openingJson);
					mustAssets.assetList.AddRange(userAssetList.openingList);
				}
				_onSucceed(mustAssets);
			}
			else
			{
				Island2MustAssetModel cachedAssets = this.LoadIsland2MustDataFromPrefs(isLoadOpening);
				if (cachedAssets != null)
				{
					_onSucceed(cachedAssets);
				}
				else
				{
					_onFailed();
				}
			}
		}), delegate
		{
			Island2MustAssetModel cachedAssets = this.LoadIsland2MustDataFromPrefs(isLoadOpening);
			if (cachedAssets != null)
			{
				_onSucceed(cachedAssets);
			}
			else
			{
				_onFailed();
			}
		}, null, false);
	}

	/// <summary>
	/// Rebuilds the combined list from the two PlayerPrefs entries. PlayerPrefs.GetString returns
	/// an empty string for a missing key, which counts as no cache. When opening data is requested
	/// but its entry is empty, the whole result becomes null, so a partial list is never returned.
	/// </summary>
	private Island2MustAssetModel LoadIsland2MustDataFromPrefs(bool _isOpening)
	{
		string mustJson = PlayerPrefs.GetString(this.ISLAND2_MUST_DATA_LIST);
		if (!string.IsNullOrEmpty(mustJson))
		{
			Island2MustAssetModel mustAssets = Drarivan.JSONSerializer.Deserialize<Island2MustAssetModel>(mustJson);
			if (_isOpening)
			{
				string openingJson = PlayerPrefs.GetString(this.ISLAND2_OPENING_DATA_LIST);
				if (!string.IsNullOrEmpty(openingJson))
				{
					Island2MustAssetModel openingAssets = Drarivan.JSONSerializer.Deserialize<Island2MustAssetModel>(openingJson);
					mustAssets.assetList.AddRange(openingAssets.openingList);
				}
				else
				{
					mustAssets = null;
				}
			}
			return mustAssets;
		}
		return null;
	}

	/// <summary>
	/// Fetches the dynamic asset list for the second island. A clean reply is passed on first and
	/// then cached under the version-prefixed key. An error reply or a transport failure falls back
	/// to that cache, and _onFailed runs only if no cache exists.
	/// </summary>
	public void GetIsland2DynamicAssetList(Action<Island2DynamicAssetModel> _onSucceed, Action _onFailed)
	{
		Singleton<HTTPRequest2>.I.RequestAPI<Island2DynamicAssetModel>("/asset/island", new APISuccess<Island2DynamicAssetModel>(delegate(Island2DynamicAssetModel userAssetList)
		{
			if (!userAssetList.IsError())
			{
				Island2DynamicAssetModel island2DynamicAssetModel = new Island2DynamicAssetModel();
				island2DynamicAssetModel.assetList = userAssetList.assetList;
				_onSucceed(island2DynamicAssetModel);
				// Only the bare asset list is serialized, and the loader below deserializes it
				// back into a List of AssetBundleModel.
				PlayerPrefs.SetString(HTTP.Unity_Version + "/" + this.ISLAND2_DYNAMIC_DATA_LIST, JSONSerializer.Serialize(island2DynamicAssetModel.assetList));
			}
			else
			{
				Island2DynamicAssetModel island2DynamicAssetModel2 = this.LoadIsland2DynamicDataFromPrefs();
				if (island2DynamicAssetModel2 != null)
				{
					_onSucceed(island2DynamicAssetModel2);
				}
				else
				{
					_onFailed();
				}
			}
		}), delegate
		{
			Island2DynamicAssetModel island2DynamicAssetModel = this.LoadIsland2DynamicDataFromPrefs();
			if (island2DynamicAssetModel != null)
			{
				_onSucceed(island2DynamicAssetModel);
			}
			else
			{
				_onFailed();
			}
		}, null, false);
	}

	/// <summary>
	/// Returns null when nothing is cached under the current version-prefixed key. Otherwise it
	/// wraps the cached list in a new model.
	/// </summary>
	private Island2DynamicAssetModel LoadIsland2DynamicDataFromPrefs()
	{
		string @string = PlayerPrefs.GetString(HTTP.Unity_Version + "/" + this.ISLAND2_DYNAMIC_DATA_LIST);
		if (!string.IsNullOrEmpty(@string))
		{
			Island2DynamicAssetModel island2DynamicAssetModel = new Island2DynamicAssetModel();
			island2DynamicAssetModel.assetList = JSONSerializer.Deserialize<List<AssetBundleModel>>(@string);
			return island2DynamicAssetModel;
		}
		return null;
	}

	/// <summary>
	/// Claims the reward for achievement id. A reply that reports not deposited but already
	/// deposited is only logged and still goes to successAct, so the caller must check those two
	/// flags itself.
	/// </summary>
	public void DepositAchievemntReward(int id, Action<DepositAchievementModel> successAct, Action failedAct)
	{
		this.m_VisibleConnectingPanel = true;
		Singleton<HTTPRequest2>.I.RequestAPI<DepositAchievementModel>("/achievement/deposit", HTTP.MakePostParams2(new string[]
		{
			"id",
			id.ToString()
		}), new APISuccess<DepositAchievementModel>(delegate(DepositAchievementModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				UIController.OpenNetworkErrorDialog(result.error, null);
				if (failedAct != null)
				{
					failedAct();
				}
			}
			else
			{
				if (!result.isDeposit && result.alreadyDeposit)
				{
					Debug.Log("already deposit!");
				}
				successAct(result);
			}
		}), delegate
		{
			UIController.OpenNetworkErrorDialog(null, null);
			if (failedAct != null)
			{
				failedAct();
			}
		}, null, true);
	}

	/// <summary>
	/// Posts the birthday as year-month-01 with no zero padding. For example, 1990 and 4 become
	/// "1990-4-01". An invalid-birth reply shows a localized OK dialog instead of the network error
	/// dialog. Neither error reply calls failedAct, which runs only on transport failure.
	/// </summary>
	public void UpdateUserAge(int birthYear, int birthMonth, Action<UserAgeUpdateBirthdayModel> successAct, Action failedAct)
	{
		this.m_VisibleConnectingPanel = true;
		Singleton<HTTPRequest2>.I.RequestAPI<UserAgeUpdateBirthdayModel>("/userage/updatebirthday", HTTP.MakePostParams2(new string[]
		{
			"birthday",
			birthYear + "-" + birthMonth + "-01"
		}), new APISuccess<UserAgeUpdateBirthdayModel>(delegate(UserAgeUpdateBirthdayModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				successAct(result);
			}
			else if (errorCode != ErrorCode.ERR_USERAGE_INVALID_BIRTH)
			{
				UIController.OpenNetworkErrorDialog(result.error, null);
			}
			else
			{
				UIController.OpenOkDialogStartCoroutine(null, GameString.GetString("TUTORIAL_AGE_ERROR", false, true), null, null, false, false);
			}
		}), failedAct, null, true);
	}

	/// <summary>
	/// Fetches the list of purchasable items. When offline it sends nothing and calls neither
	/// callback; only the no-connection dialog opens.
	/// </summary>
	public void GetPurchaseItemList(Action<PurchaseItemListModel> successAct, Action failedAct)
	{
		this.m_VisibleConnectingPanel = true;
		if (this.IsNetwork("Ruby"))
		{
			Singleton<HTTPRequest2>.I.RequestAPI<PurchaseItemListModel>("/gold/purchaseitemlist", new APISuccess<PurchaseItemListModel>(delegate(PurchaseItemListModel result)
			{
				ErrorCode errorCode = result.GetErrorCode();
				if (errorCode != ErrorCode.NON_ERROR)
				{
					UIController.OpenNetworkErrorDialog(result.error, null);
				}
				else
				{
					Debug.Log("result:" + result);
					successAct(result);
				}
			}), failedAct, null, true);
		}
	}

	/// <summary>
	/// Sends the log text only when the user id's last two decimal digits are 02. For example, id
	/// 1502 gives 1502 % 100 = 2 and is sent, while 1503 gives 3 and returns.
	/// </summary>
	public void sendLogData(string logData)
	{
		int userId = PlayerController.GetUserId();
		if (userId % 100 != 2)
		{
			return;
		}
		this.m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/log/save", HTTP.MakePostParams2(new string[]
		{
			"logData",
			logData
		}), new APISuccess<LogModel>(delegate(LogModel result)
		{
			this.m_VisibleConnectingPanel = true;
		}), delegate
		{
			this.m_VisibleConnectingPanel = true;
		}, null, true);
	}

	/// <summary>
	/// Grants amount of premium currency. oneTimeLimit is posted as "1" when true and "0" when
	/// false. A clean reply applies the new balance with sound. No failure callback is passed, so a
	/// transport failure gets no handling here.
	/// </summary>
	public void AddRuby(string amount, bool oneTimeLimit)
	{
		string value = (!oneTimeLimit) ? "0" : "1";
		this.m_VisibleConnectingPanel = true;
		Singleton<HTTPRequest2>.I.RequestAPI<UserMyModel>("/gold/add", HTTP.MakePostParams2(new string[]
		{
			"amount",
			amount,
			"oneTimeLimit",
			value
		}), new APISuccess<UserMyModel>(delegate(UserMyModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				UIController.OpenNetworkErrorDialog(result.error, null);
			}
			else
			{
				PlayerController.UpdateRuby(result.my.gold, true);
			}
		}), null, null, true);
	}

	/// <summary>
	/// Asks for the login bonus. It is skipped while FriendIslandController.In() returns true.
	/// StopTutorialByNews is raised before the request so that tutorials wait while a bonus or news
	/// dialog may appear; each branch below either clears the flags or hands that job to the news
	/// coroutine. A reply with isAdd shows the bonus dialog through a coroutine. Otherwise the news
	/// coroutine runs and StopTutorial is cleared.
	/// </summary>
	public void StartLoginBonus(string debug, bool isResume)
	{
		if (FriendIslandController.In())
		{
			return;
		}
		TutorialLine.StopTutorialByNews = true;
		if (UIController.sInstance != null)
		{
			this.m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		}
		else
		{
			// Without a UIController there is no connect panel to copy, so the flag is forced to
			// false.
			this.m_VisibleConnectingPanel = false;
		}
		Singleton<HTTPRequest2>.I.RequestAPI<LoginBonusModel>("/loginBonus/list", HTTP.MakePostParams2(new string[]
		{
			"debug",
			debug
		}), new APISuccess<LoginBonusModel>(delegate(LoginBonusModel result)
		{
			if (result.isAdd)
			{
				ErrorCode errorCode = result.GetErrorCode();
				if (errorCode != ErrorCode.NON_ERROR)
				{
					TutorialLine.StopTutorial = false;
					TutorialLine.StopTutorialByNews = false;
					UIController.OpenNetworkErrorDialog(result.error, null);
				}
				else
				{
					base.StartCoroutine(this.OpenLogInBonus(result));
				}
			}
			else
			{
				base.StartCoroutine(this.OpenNewsDialog(result.latestNewsId));
				TutorialLine.StopTutorial = false;
			}
			this.m_VisibleConnectingPanel = true;
		}), delegate
		{
			// On first launch a transport failure leads to the no-connection dialog and a boot
			// reload. When resuming, the tutorial flags are just cleared so play continues.
			if (!isResume)
			{
				base.StartCoroutine(this.OpenNetworkNoConnection("LoginBonus"));
			}
			else
			{
				TutorialLine.StopTutorial = false;
				TutorialLine.StopTutorialByNews = false;
			}
			this.m_VisibleConnectingPanel = true;
		}, null, true);
	}

	/// <summary>
	/// Reloads the present box. It does nothing while FriendIslandController.In() returns true or
	/// when no UIController exists. The ids the player already accepted are posted as a
	/// comma-separated list. A server error or a transport failure hides the present icon.
	/// </summary>
	public void GetPresentList(Action<PresentListModel> successAct = null, Action failedAct = null)
	{
		if (FriendIslandController.In())
		{
			return;
		}
		if (UIController.sInstance == null)
		{
			return;
		}
		this.m_VisibleConnectingPanel = true;
		string acceptedIds = string.Empty;
		// Builds "id," for each id and then trims the trailing commas. For example, ids 5 and 12
		// give "5,12,", which becomes "5,12". No ids gives an empty string.
		foreach (long presentId in PlayerController.GetPresentIds())
		{
			acceptedIds = acceptedIds + presentId + ",";
		}
		acceptedIds = acceptedIds.TrimEnd(new char[]
		{
			','
		});
		Singleton<HTTPRequest2>.I.RequestAPI<PresentListModel>("/present/list", HTTP.MakePostParams2(new string[]
		{
			"acceptedIds",
			acceptedIds
		}), new APISuccess<PresentListModel>(delegate(PresentListModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				UIController.OpenNetworkErrorDialog(result.error, null);
				UIController.SetPresentIconVisibility(false);
			}
			else
			{
				// Both the present data and the summary info are pushed into the box dialog before
				// successAct runs, so the caller sees the dialog already up to date.
				UIController.GetDialog<PresentBoxDialog>("DialogPresentBox").SetPresentData(result, false);
				UIController.GetDialog<PresentBoxDialog>("DialogPresentBox").SetPresentInfo(result);
				if (successAct != null)
				{
					successAct(result);
				}
			}
			this.m_VisibleConnectingPanel = true;
		}), delegate
		{
			if (failedAct != null)
			{
				failedAct();
			}
			this.m_VisibleConnectingPanel = true;
			UIController.SetPresentIconVisibility(false);
		}, null, true);
	}

	/// <summary>
	/// Accepts the presents whose ids are in the given string. successAct must be non-null and
	/// receives the updated present list.
	/// </summary>
	public void AcceptPresent(string ids, Action<PresentListModel> successAct)
	{
		this.m_VisibleConnectingPanel = true;
		Singleton<HTTPRequest2>.I.RequestAPI<PresentListModel>("/present/accept", HTTP.MakePostParams2(new string[]
		{
			"ids",
			ids
		}), new APISuccess<PresentListModel>(delegate(PresentListModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				UIController.OpenNetworkErrorDialog(result.error, null);
			}
			else
			{
				successAct(result);
			}
		}), delegate
		{
			UIController.OpenNetworkErrorDialog(null, null);
		}, null, true);
	}

	/// <summary>
	/// Redeems a serial code for a campaign. When the reply carries a message, an OK dialog shows
	/// it with failureAct as its callback, and successAct runs at once without waiting for that
	/// dialog. A transport failure calls failureAct directly. Both callbacks must be non-null.
	/// </summary>
	public void InputSerialCode(int campaignId, string serialCode, Action successAct, Action failureAct)
	{
		this.m_VisibleConnectingPanel = true;
		Debug.Log("campaignId:" + campaignId + " serialCode:" + serialCode);
		Singleton<HTTPRequest2>.I.RequestAPI<PresentListModel>("/serial/input", HTTP.MakePostParams2(new string[]
		{
			"id",
			campaignId.ToString(),
			"code",
			serialCode.ToString()
		}), new APISuccess<PresentListModel>(delegate(PresentListModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				UIController.OpenNetworkErrorDialog(result.error, null);
			}
			else
			{
				if (result.message != null)
				{
					UIController.OpenOkDialogStartCoroutine(string.Empty, result.message, failureAct, null, true, false);
				}
				successAct();
			}
		}), delegate
		{
			UIController.OpenNetworkErrorDialog(null, null);
			failureAct();
		}, null, true);
	}

	/// <summary>
	/// Sends a quick friend approval for the target user with the given friend type. Only a clean
	/// reply reaches successAct.
	/// </summary>
	public void FriendQuickPermit(int targetUserId, int friendType, Action<FriendQuickPermitModel> successAct)
	{
		this.m_VisibleConnectingPanel = true;
		Singleton<HTTPRequest2>.I.RequestAPI<FriendQuickPermitModel>("/friend/quickpermit", HTTP.MakePostParams2(new string[]
		{
			"targetUserId",
			targetUserId.ToString(),
			"friendType",
			friendType.ToString()
		}), new APISuccess<FriendQuickPermitModel>(delegate(FriendQuickPermitModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				UIController.OpenNetworkErrorDialog(result.error, null);
			}
			else
			{
				successAct(result);
			}
		}), delegate
		{
			UIController.OpenNetworkErrorDialog(null, null);
		}, null, true);
	}

	/// <summary>
	/// Registers the player's position and hash for friend search. onSuccess runs for every server
	/// reply, clean or not, so it must inspect the error code and the success flag. It is not
	/// called on transport failure.
	/// </summary>
	public void createGeoHash(double lat, double lon, string hash, Action<GeoCreateFriendModel> onSuccess = null)
	{
		this.m_VisibleConnectingPanel = true;
		Singleton<HTTPRequest2>.I.RequestAPI<GeoCreateFriendModel>("/geo/createfriend", HTTP.MakePostParams2(new string[]
		{
			"lat",
			lat.ToString(),
			"lon",
			lon.ToString(),
			"hash",
			hash
		}), new APISuccess<GeoCreateFriendModel>(delegate(GeoCreateFriendModel result)
		{
			if (result.GetErrorCode() == ErrorCode.NON_ERROR)
			{
				if (result.success)
				{
					Debug.Log("(success)/geo/createfriend");
				}
				else
				{
					Debug.Log("createGeoHash faild");
				}
			}
			else
			{
				UIController.OpenNetworkErrorDialog(result.error, null);
			}
			if (onSuccess != null)
			{
				onSuccess(result);
			}
		}), delegate
		{
			UIController.OpenNetworkErrorDialog(null, null);
		}, null, true);
	}

	/// <summary>
	/// Searches for nearby users by position and hash. onSuccess runs for every server reply,
	/// including error replies; each found user is only logged here, with Unity rich-text colour
	/// tags.
	/// </summary>
	public void searchGeoHash(double lat, double lon, string hash, Action<GeoSearchFriendModel> onSuccess = null)
	{
		this.m_VisibleConnectingPanel = true;
		Singleton<HTTPRequest2>.I.RequestAPI<GeoSearchFriendModel>("/geo/searchfriend", HTTP.MakePostParams2(new string[]
		{
			"lat",
			lat.ToString(),
			"lon",
			lon.ToString(),
			"hash",
			hash
		}), new APISuccess<GeoSearchFriendModel>(delegate(GeoSearchFriendModel result)
		{
			if (result.GetErrorCode() == ErrorCode.NON_ERROR)
			{
				if (result.userList != null)
				{
					foreach (FriendListInfoModel friendListInfoModel in result.userList)
					{
						Debug.Log(string.Concat(new object[]
						{
							"<Color=#00ffff>userId:",
							friendListInfoModel.friendDetail.userId,
							" name:",
							friendListInfoModel.friendDetail.name,
							" level:",
							friendListInfoModel.friendDetail.lv,
							"</Color>"
						}));
					}
				}
				else
				{
					Debug.Log("user not found!");
				}
			}
			else
			{
				UIController.OpenNetworkErrorDialog(result.error, null);
			}
			if (onSuccess != null)
			{
				onSuccess(result);
			}
		}), delegate
		{
			UIController.OpenNetworkErrorDialog(null, null);
		}, null, true);
	}

	/// <summary>
	/// Removes a friend. A server error calls failedAct without a null check. A transport failure
	/// shows a dialog but does not call failedAct.
	/// </summary>
	public void FriendRemove(int targetUserId, Action<FriendRemoveModel> successAct, Action failedAct)
	{
		this.m_VisibleConnectingPanel = true;
		Singleton<HTTPRequest2>.I.RequestAPI<FriendRemoveModel>("/friend/remove", HTTP.MakePostParams2(new string[]
		{
			"targetUserId",
			targetUserId.ToString()
		}), new APISuccess<FriendRemoveModel>(delegate(FriendRemoveModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				UIController.OpenNetworkErrorDialog(result.error, null);
				failedAct();
			}
			else
			{
				successAct(result);
			}
		}), delegate
		{
			UIController.OpenNetworkErrorDialog(null, null);
		}, null, true);
	}

	/// <summary>
	/// Follows a user. On a server error errorFailedAct runs before the error dialog opens. A clean
	/// reply that carries a message shows it in an OK dialog, and successAct is not called in that
	/// case.
	/// </summary>
	public void FriendFollow(int targetUserId, Action<FriendFollowModel> successAct, Action<FriendFollowModel> errorFailedAct = null, Action failedAct = null)
	{
		this.m_VisibleConnectingPanel = true;
		Singleton<HTTPRequest2>.I.RequestAPI<FriendFollowModel>("/friend/follow", HTTP.MakePostParams2(new string[]
		{
			"targetUserId",
			targetUserId.ToString()
		}), new APISuccess<FriendFollowModel>(delegate(FriendFollowModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				if (errorFailedAct != null)
				{
					errorFailedAct(result);
				}
				UIController.OpenNetworkErrorDialog(result.error, null);
			}
			else if (result.message != null)
			{
				UIController.OpenOkDialogStartCoroutine(string.Empty, result.message, null, null, true, false);
			}
			else
			{
				successAct(result);
			}
		}), delegate
		{
			if (failedAct != null)
			{
				failedAct();
			}
			UIController.OpenNetworkErrorDialog(null, null);
		}, null, true);
	}

	/// <summary>
	/// Unfollows a user. It is the same as FriendFollow except that a clean reply always goes to
	/// successAct.
	/// </summary>
	public void FriendUnfollow(int targetUserId, Action<FriendUnfollowModel> successAct, Action<FriendUnfollowModel> errorFailedAct = null, Action failedAct = null)
	{
		this.m_VisibleConnectingPanel = true;
		Singleton<HTTPRequest2>.I.RequestAPI<FriendUnfollowModel>("/friend/unfollow", HTTP.MakePostParams2(new string[]
		{
			"targetUserId",
			targetUserId.ToString()
		}), new APISuccess<FriendUnfollowModel>(delegate(FriendUnfollowModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				if (errorFailedAct != null)
				{
					errorFailedAct(result);
				}
				UIController.OpenNetworkErrorDialog(result.error, null);
			}
			else
			{
				successAct(result);
			}
		}), delegate
		{
			if (failedAct != null)
			{
				failedAct();
			}
			UIController.OpenNetworkErrorDialog(null, null);
		}, null, true);
	}

	/// <summary>
	/// Uses the force-follow endpoint, with the same callbacks as FriendUnfollow. There is no
	/// message check.
	/// </summary>
	public void FriendForceFollow(int targetUserId, Action<FriendFollowModel> successAct, Action<FriendFollowModel> errorFailedAct = null, Action failedAct = null)
	{
		this.m_VisibleConnectingPanel = true;
		Singleton<HTTPRequest2>.I.RequestAPI<FriendFollowModel>("/friend/forcefollow", HTTP.MakePostParams2(new string[]
		{
			"targetUserId",
			targetUserId.ToString()
		}), new APISuccess<FriendFollowModel>(delegate(FriendFollowModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				if (errorFailedAct != null)
				{
					errorFailedAct(result);
				}
				UIController.OpenNetworkErrorDialog(result.error, null);
			}
			else
			{
				successAct(result);
			}
		}), delegate
		{
			if (failedAct != null)
			{
				failedAct();
			}
			UIController.OpenNetworkErrorDialog(null, null);
		}, null, true);
	}

	/// <summary>
	/// Fetches the followed users. The default levels of -1 are posted as "-1". successAct may be
	/// null here, unlike in most getters.
	/// </summary>
	public void GetFriendFollowList(Action<FriendFollowListModel> successAct, Action failedAct, int shopLevel = -1, int extendFieldLevel = -1)
	{
		this.m_VisibleConnectingPanel = true;
		Singleton<HTTPRequest2>.I.RequestAPI<FriendFollowListModel>("/friend/followlist", HTTP.MakePostParams2(new string[]
		{
			"shopLevel",
			shopLevel.ToString(),
			"extendFieldLevel",
			extendFieldLevel.ToString()
		}), new APISuccess<FriendFollowListModel>(delegate(FriendFollowListModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				UIController.OpenNetworkErrorDialog(result.error, null);
				if (failedAct != null)
				{
					failedAct();
				}
			}
			else if (successAct != null)
			{
				successAct(result);
			}
		}), delegate
		{
			UIController.OpenNetworkErrorDialog(null, null);
			if (failedAct != null)
			{
				failedAct();
			}
		}, null, true);
	}

	/// <summary>
	/// Pages through followers with offset and limit. For example, offset 20 and limit 10 post "20"
	/// and "10". successAct must be non-null.
	/// </summary>
	public void GetFriendFollowerList(int offset, int limit, Action<FriendFollowerListModel> successAct, Action failedAct)
	{
		this.m_VisibleConnectingPanel = true;
		Singleton<HTTPRequest2>.I.RequestAPI<FriendFollowerListModel>("/friend/followerlist", HTTP.MakePostParams2(new string[]
		{
			"offset",
			offset.ToString(),
			"limit",
			limit.ToString()
		}), new APISuccess<FriendFollowerListModel>(delegate(FriendFollowerListModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				UIController.OpenNetworkErrorDialog(result.error, null);
				if (failedAct != null)
				{
					failedAct();
				}
			}
			else
			{
				successAct(result);
			}
		}), delegate
		{
			UIController.OpenNetworkErrorDialog(null, null);
			if (failedAct != null)
			{
				failedAct();
			}
		}, null, true);
	}

	/// <summary>
	/// Fetches up to limit recommended users. successAct must be non-null, and failedAct is
	/// optional.
	/// </summary>
	public void GetRecommendUserList(int limit, Action<RecommendUserListModel> successAct, Action failedAct)
	{
		this.m_VisibleConnectingPanel = true;
		Singleton<HTTPRequest2>.I.RequestAPI<RecommendUserListModel>("/recommenduser/list", HTTP.MakePostParams2(new string[]
		{
			"limit",
			limit.ToString()
		}), new APISuccess<RecommendUserListModel>(delegate(RecommendUserListModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				UIController.OpenNetworkErrorDialog(result.error, null);
				if (failedAct != null)
				{
					failedAct();
				}
			}
			else
			{
				successAct(result);
			}
		}), delegate
		{
			UIController.OpenNetworkErrorDialog(null, null);
			if (failedAct != null)
			{
				failedAct();
			}
		}, null, true);
	}

	/// <summary>
	/// Calls the debug error-cookie endpoint and ignores every outcome.
	/// </summary>
	public void ErrorCookie()
	{
		Singleton<HTTPRequest2>.I.RequestAPI<UserMyModel>("/debug/errorcookie", new APISuccess<UserMyModel>(delegate(UserMyModel result)
		{
		}), delegate
		{
		}, null, true);
	}

	/// <summary>
	/// Checks the advanced account status with the flag held false during the request. isOpen false
	/// suppresses the error dialog on a server error and makes a transport failure a no-op. Every
	/// server reply then hides the connect panel. onSuccessd is optional.
	/// </summary>
	public void GetAdvancedStatus(Action<AdvancedModel> onSuccessd, bool isOpen = true)
	{
		this.m_VisibleConnectingPanel = false;
		Singleton<HTTPRequest2>.I.RequestAPI<AdvancedModel>("/advanced/checkstatus", new APISuccess<AdvancedModel>(delegate(AdvancedModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				if (isOpen)
				{
					UIController.OpenNetworkErrorDialog(result.error, null);
				}
				this.m_VisibleConnectingPanel = true;
			}
			else
			{
				this.m_VisibleConnectingPanel = true;
				if (onSuccessd != null)
				{
					onSuccessd(result);
				}
			}
			UIController.SetNetworkConnectPanel(false);
		}), delegate
		{
			if (isOpen)
			{
				UIController.OpenNetworkErrorDialog(null, null);
				UnityEngine.Debug.LogError("SaveBackup. Request Error");
				this.m_VisibleConnectingPanel = true;
				UIController.SetNetworkConnectPanel(false);
			}
		}, null, true);
	}

	/// <summary>
	/// Checks the recommended status of the advanced account. On a server error
	/// m_VisibleConnectingPanel stays false, because only the success and transport-failure paths
	/// set it back to true.
	/// </summary>
	public void CheckAdvancedAccount(Action<RegisterModel> successd)
	{
		this.m_VisibleConnectingPanel = false;
		Singleton<HTTPRequest2>.I.RequestAPI<RegisterModel>("/advanced/checkrecommendstatus", new APISuccess<RegisterModel>(delegate(RegisterModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				UIController.OpenNetworkErrorDialog(result.error, null);
			}
			else
			{
				this.m_VisibleConnectingPanel = true;
				if (successd != null)
				{
					successd(result);
				}
			}
		}), delegate
		{
			UnityEngine.Debug.LogError("SaveBackup. Request Error");
			this.m_VisibleConnectingPanel = true;
		}, null, true);
	}

	/// <summary>
	/// Changes the password with the current password, the new one and its confirmation. A clean
	/// reply starts a localized success OK dialog as a coroutine on this component.
	/// </summary>
	public void ChangeAdvancedPassWord(string oldpassword, string newpassword, string renewpassword)
	{
		Singleton<HTTPRequest2>.I.RequestAPI<AdvancedModel>("/advanced/changepassword", HTTP.MakePostParams2(new string[]
		{
			"currentPassword",
			oldpassword,
			"newPassword",
			newpassword,
			"newPasswordConfirm",
			renewpassword
		}), new APISuccess<AdvancedModel>(delegate(AdvancedModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				UIController.OpenNetworkErrorDialog(result.error, null);
			}
			else
			{
				base.StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("ADVANCED_PASSWORD_CHANGE_SUCCESS", false, true), null, null, false, false));
			}
		}), delegate
		{
			UnityEngine.Debug.LogError("SaveBackup. Request Error");
			UIController.OpenNetworkErrorDialog(null, null);
		}, null, true);
	}

	/// <summary>
	/// Same as ChangeAdvancedPassWord but for the other account endpoint, which also takes a
	/// username.
	/// </summary>
	public void ChangeJalriZoPassWord(string username, string oldpassword, string newpassword, string renewpassword)
	{
		Singleton<HTTPRequest2>.I.RequestAPI<AdvancedModel>("/advanced/changejalrizopassword", HTTP.MakePostParams2(new string[]
		{
			"username",
			username,
			"currentPassword",
			oldpassword,
			"newPassword",
			newpassword,
			"newPasswordConfirm",
			renewpassword
		}), new APISuccess<AdvancedModel>(delegate(AdvancedModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				UIController.OpenNetworkErrorDialog(result.error, null);
			}
			else
			{
				base.StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("ADVANCED_PASSWORD_CHANGE_SUCCESS", false, true), null, null, false, false));
			}
		}), delegate
		{
			UnityEngine.Debug.LogError("SaveBackup. Request Error");
			UIController.OpenNetworkErrorDialog(null, null);
		}, null, true);
	}

	/// <summary>
	/// Posts invite data linking this device to a partner user. It needs both stored prefs strings
	/// to be non-empty. The partner token is decrypted with Encryption.DecryptRJ256, and any
	/// exception from that or from reading the user id is logged and stops the call before a
	/// request, so no half-built invite is sent.
	/// </summary>
	public void SaveFriendInviteData()
	{
		string lineToken = PlayerPrefs.GetString("lt", string.Empty);
		string platform = PlayerPrefs.GetString("pf", string.Empty);
		if (string.IsNullOrEmpty(lineToken) || string.IsNullOrEmpty(platform))
		{
			Debug.Log("SaveFriendInviteData: token or platform is null");
			return;
		}
		string partnerToken = LINEMatching.GetPartnerLineToken();
		string friendId = "0";
		string myUserId = "0";
		try
		{
			friendId = Encryption.DecryptRJ256(partnerToken);
			myUserId = PlayerController.GetUserId().ToString();
		}
		catch (Exception ex)
		{
			Debug.LogError("SaveFriendInviteData: " + ex.Message);
			return;
		}
		Singleton<HTTPRequest2>.I.RequestAPI<FriendInviteDataModel>("/friendisland/invitedata", HTTP.MakePostParams2(new string[]
		{
			"userDeviceId",
			NetworkNative.getUniqueDeviceId(),
			"friendId",
			friendId,
			"myUserId",
			myUserId,
			"platform",
			platform
		}), new APISuccess<FriendInviteDataModel>(delegate(FriendInviteDataModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				UIController.OpenNetworkErrorDialog(result.error, null);
			}
		}), delegate
		{
			UIController.OpenNetworkErrorDialog(null, null);
		}, null, true);
	}

	/// <summary>
	/// Loads the player's own friend island. With isBackground, error dialogs are suppressed, and
	/// because onFailed is only ever the dialog's callback, it never runs in that mode. onSuccess
	/// is called without a null check.
	/// </summary>
	public void GetMyIsland(Action<FriendMyIslandModel> onSuccess, Action onFailed, bool isBackground = false)
	{
		Singleton<HTTPRequest2>.I.RequestAPI<FriendMyIslandModel>("/friendisland/myisland", new APISuccess<FriendMyIslandModel>(delegate(FriendMyIslandModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				if (!isBackground)
				{
					UIController.OpenNetworkErrorDialog(result.error, onFailed);
				}
			}
			else
			{
				Debug.Log("success");
				onSuccess(result);
			}
		}), delegate
		{
			if (!isBackground)
			{
				UIController.OpenNetworkErrorDialog(null, onFailed);
			}
		}, null, true);
	}

	/// <summary>
	/// Registers the island name along with the shop and field levels. A clean reply with success
	/// stores myIsland, runs the success coroutine and reloads presents; a clean reply without
	/// success shows a generic error. An already-registered reply shows the server error first and
	/// applies the returned island only after that dialog closes.
	/// </summary>
	public void SetIslandName(string name, string shopLevel, string extendFieldLevel)
	{
		Singleton<HTTPRequest2>.I.RequestAPI<FriendIslandCreateModel>("/friendisland/create", HTTP.MakePostParams2(new string[]
		{
			"name",
			name,
			"shopLevel",
			shopLevel,
			"extendFieldLevel",
			extendFieldLevel
		}), new APISuccess<FriendIslandCreateModel>(delegate(FriendIslandCreateModel result)
		{
			switch (result.GetErrorCode())
			{
			case ErrorCode.NON_ERROR:
				if (result.success)
				{
					PlayerController.sInstance.m_MyIslandInfo = result.myIsland;
					base.StartCoroutine(UpdateIslandNameDialog.OnSuccessUpdateIslandName());
					sInstance.GetPresentList(null, null);
				}
				else
				{
					UIController.OpenNetworkErrorDialog(null, null);
				}
				break;
			case ErrorCode.ERR_FRIENDISLAND_ALREADY_REGISTERED:
				UIController.OpenNetworkErrorDialog(result.error, delegate
				{
					PlayerController.sInstance.m_MyIslandInfo = result.myIsland;
					base.StartCoroutine(UpdateIslandNameDialog.OnSuccessUpdateIslandName());
				});
				break;
			default:
				UIController.OpenNetworkErrorDialog(result.error, null);
				break;
			}
		}), delegate
		{
			UIController.OpenNetworkErrorDialog(null, null);
		}, null, true);
	}

	/// <summary>
	/// Sets the island decoration type. A clean reply runs the success coroutine and applies the
	/// new balance when present. A lack-of-currency reply shows the shortfall as rubyCount minus
	/// balance; for example, 10 and 4 show 6. Other server errors run the failure coroutine after
	/// the dialog closes. The mission counter is bumped after every server reply, whatever its
	/// code. The time parameter is not used.
	/// </summary>
	public void SetIslandDeco(int decoType, string time, int rubyCount)
	{
		Singleton<HTTPRequest2>.I.RequestAPI<FriendSetIslandDecoModel>("/friendisland/setislanddeco", HTTP.MakePostParams2(new string[]
		{
			"islandDecoType",
			decoType.ToString()
		}), new APISuccess<FriendSetIslandDecoModel>(delegate(FriendSetIslandDecoModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			switch (errorCode)
			{
			case ErrorCode.NON_ERROR:
				base.StartCoroutine(PreviewIslandDeco.OnSuccessSetIslandDeco());
				if (result.my != null)
				{
					PlayerController.UpdateRuby(result.my.gold, true);
				}
				break;
			case ErrorCode.ERR_FRIENDISLAND_LACK_GOLD:
			{
				Dictionary<string, int> param = new Dictionary<string, int>();
				param.Add("LostRuby", rubyCount - result.my.gold);
				UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_RUBY, param, null, null);
				UIController.GetDialog<UseRubyDialog>("DialogUseRuby").ResetDoubleTouch();
				break;
			}
			default:
				UIController.OpenNetworkErrorDialog(result.error, delegate
				{
					base.StartCoroutine(PreviewIslandDeco.OnFailedSetIslandDeco());
				});
				break;
			}
			MissionController.I.AddCount(MissionType.FIREWORKS, 1, decoType);
		}), delegate
		{
			UIController.OpenNetworkErrorDialog(null, null);
		}, null, true);
	}

	/// <summary>
	/// Renames the island and runs the same success coroutine as SetIslandName on a clean reply.
	/// </summary>
	public void ChangeIslandName(string name)
	{
		Singleton<HTTPRequest2>.I.RequestAPI<FriendChangeNameModel>("/friendisland/changename", HTTP.MakePostParams2(new string[]
		{
			"name",
			name
		}), new APISuccess<FriendChangeNameModel>(delegate(FriendChangeNameModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				UIController.OpenNetworkErrorDialog(result.error, null);
			}
			else
			{
				base.StartCoroutine(UpdateIslandNameDialog.OnSuccessUpdateIslandName());
			}
		}), delegate
		{
			UIController.OpenNetworkErrorDialog(null, null);
		}, null, true);
	}

	/// <summary>
	/// Adds a like to a friend's island. A clean reply stores the updated friend details before
	/// onSuccess. An already-liked reply shows a localized caution next to the like button, with a
	/// fixed colour and offset, instead of an error dialog.
	/// </summary>
	public void AddLikeCount(int friendUserId, Action onSuccess = null)
	{
		Singleton<HTTPRequest2>.I.RequestAPI<FriendAddLikeCountModel>("/friendisland/addlike", HTTP.MakePostParams2(new string[]
		{
			"friendUserId",
			friendUserId.ToString()
		}), new APISuccess<FriendAddLikeCountModel>(delegate(FriendAddLikeCountModel result)
		{
			switch (result.GetErrorCode())
			{
			case ErrorCode.NON_ERROR:
				FriendIslandController.SetFriendIslandDetail(result.friendIsland.friendDetail);
				if (onSuccess != null)
				{
					onSuccess();
				}
				break;
			case ErrorCode.ERR_FRIENDISLAND_ALREADY_LIKE:
				TouchController.sInstance.CreateUICaution(UIController.sInstance.m_LikeButton.transform, GameString.GetString("LIKE_LIMIT_DRARIVAN_TEXT", false, true), new Color(0.11f, 0.32f, 0.36f, 1f), new Vector3(-70f, 50f, 0f));
				break;
			default:
				UIController.OpenNetworkErrorDialog(result.error, null);
				break;
			}
		}), delegate
		{
			UIController.OpenNetworkErrorDialog(null, null);
		}, null, true);
	}

	/// <summary>
	/// Loads a friend island's information. Errors show a dialog whose callback is onFailed, so
	/// onFailed runs only after the player closes it. onSuccess is not null-checked.
	/// </summary>
	public void GetFriendIslandData(int friendUserId, Action<FriendIslandFromUserIdModel> onSuccess, Action onFailed)
	{
		Singleton<HTTPRequest2>.I.RequestAPI<FriendIslandFromUserIdModel>("/friendisland/getfriendislandinformation", HTTP.MakePostParams2(new string[]
		{
			"friendUserId",
			friendUserId.ToString()
		}), new APISuccess<FriendIslandFromUserIdModel>(delegate(FriendIslandFromUserIdModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				UIController.OpenNetworkErrorDialog(result.error, onFailed);
			}
			else
			{
				Debug.Log("success");
				onSuccess(result);
			}
		}), delegate
		{
			UIController.OpenNetworkErrorDialog(null, onFailed);
		}, null, true);
	}

	/// <summary>
	/// Downloads a user's island save and installs it as the local save. The reply's saveData must
	/// deserialize to a SaveDataModel before it is written. It is written to both the main and the
	/// backup keys, the first-active flag is set and PlayerPrefs is flushed. Any exception is
	/// swallowed and reported as a failure with the server's error list. A transport failure passes
	/// null to onFailure.
	/// </summary>
	public void LoadIslandDataOld(string userId, Action onSuccess, Action<List<string>> onFailure)
	{
		Singleton<HTTPRequest2>.I.RequestAPI<FriendIslandGetIslandModel>("/friendisland/getisland", HTTP.MakePostParams2(new string[]
		{
			"id",
			userId
		}), new APISuccess<FriendIslandGetIslandModel>(delegate(FriendIslandGetIslandModel result)
		{
			bool isSaved = false;
			if (result.GetErrorCode() == ErrorCode.NON_ERROR)
			{
				try
				{
					SaveDataModel saveDataModel = Drarivan.JSONSerializer.Deserialize<SaveDataModel>(result.saveData);
					if (saveDataModel == null)
					{
						throw new Exception("Savedata Parse Error!");
					}
					PlayerPrefs.SetString("savedata", result.saveData);
					PlayerPrefs.SetString("savedata_backup", result.saveData);
					PrefsAccessor.SetFirstActive(true);
					PlayerPrefs.Save();
					isSaved = true;
				}
				catch (Exception)
				{
				}
			}
			if (isSaved)
			{
				if (onSuccess != null)
				{
					onSuccess();
				}
			}
			else if (onFailure != null)
			{
				onFailure(result.error);
			}
		}), delegate
		{
			onFailure(null);
		}, null, true);
	}

	/// <summary>
	/// An empty id returns without calling either callback. Replies go to _onSuccess without an
	/// error-code check, so the caller must inspect them.
	/// </summary>
	public void LoadFriendIslandDataPartial(string _userId, Action<FriendIslandPartialModel> _onSuccess, Action _onFailure)
	{
		if (string.IsNullOrEmpty(_userId))
		{
			return;
		}
		Singleton<HTTPRequest2>.I.RequestAPI<FriendIslandPartialModel>("/friendisland/getfriendislanddivided", HTTP.MakePostParams2(new string[]
		{
			"id",
			_userId
		}), new APISuccess<FriendIslandPartialModel>(delegate(FriendIslandPartialModel result)
		{
			if (_onSuccess != null)
			{
				_onSuccess(result);
			}
		}), delegate
		{
			if (_onFailure != null)
			{
				_onFailure();
			}
		}, null, true);
	}

	/// <summary>
	/// Same as LoadFriendIslandDataPartial but for the whole-island endpoint and model.
	/// </summary>
	public void LoadFriendIslandData(string _userId, Action<FriendIslandGetIslandModel> _onSuccess, Action _onFailure)
	{
		if (string.IsNullOrEmpty(_userId))
		{
			return;
		}
		Singleton<HTTPRequest2>.I.RequestAPI<FriendIslandGetIslandModel>("/friendisland/getfriendisland", HTTP.MakePostParams2(new string[]
		{
			"id",
			_userId
		}), new APISuccess<FriendIslandGetIslandModel>(delegate(FriendIslandGetIslandModel result)
		{
			if (_onSuccess != null)
			{
				_onSuccess(result);
			}
		}), delegate
		{
			if (_onFailure != null)
			{
				_onFailure();
			}
		}, null, true);
	}

	/// <summary>
	/// Reports a customer's book rank. The rank is sent one higher than its enum value; for
	/// example, a value of 2 is posted as "3". Accepted rewards reload the present list before
	/// onSuccess. Both callbacks are required.
	/// </summary>
	public void SetCustomerAchievement(Customer.CUSTOMER_ID customerId, CustomerCatBookSetting.RANK rank, Action<CustomerAchievementModel> onSuccess, Action onFailed)
	{
		int serverRank = (int)rank + 1;
		Singleton<HTTPRequest2>.I.RequestAPI<CustomerAchievementModel>("/customer/getachieve", HTTP.MakePostParams2(new string[]
		{
			"customerId",
			((int)customerId).ToString(),
			"rank",
			serverRank.ToString()
		}), new APISuccess<CustomerAchievementModel>(delegate(CustomerAchievementModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				onFailed();
			}
			else
			{
				if (result.acceptCount > 0)
				{
					this.GetPresentList(null, null);
				}
				onSuccess(result);
			}
		}), delegate
		{
			onFailed();
		}, null, true);
	}

	/// <summary>
	/// Reports a fish's three achievement states from its record. It reloads presents when any
	/// reward was accepted and requires both callbacks.
	/// </summary>
	public void setFishingAchievement(int fishId, FishingModel.FishRecord record, Action<FishingAchievementModel> onSuccess, Action onFailed)
	{
		Singleton<HTTPRequest2>.I.RequestAPI<FishingAchievementModel>("/fishing/getachieve", HTTP.MakePostParams2(new string[]
		{
			"fishId",
			fishId.ToString(),
			"achieve1",
			record.achieve1_state.ToString(),
			"achieve2",
			record.achieve2_state.ToString(),
			"achieve3",
			record.achieve3_state.ToString()
		}), new APISuccess<FishingAchievementModel>(delegate(FishingAchievementModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				onFailed();
			}
			else
			{
				if (result.acceptCount > 0)
				{
					this.GetPresentList(null, null);
				}
				onSuccess(result);
			}
		}), delegate
		{
			onFailed();
		}, null, true);
	}

	/// <summary>
	/// Posts fishing event progress. On any failure onFailed runs first, then the given dialog is
	/// closed and the error dialog opens only after it has closed. On success, onSuccess runs, the
	/// event version is checked, and if the server counts more presents than stored locally the
	/// present list is reloaded and the local count raised. For example, local 2 and server 3
	/// reload and store 3.
	/// </summary>
	public void setFishingEventParameters(DialogBase dialog, int versionId, int length, int count, Action<FishingEventModel> onSuccess, Action onFailed)
	{
		Singleton<HTTPRequest2>.I.RequestAPI<FishingEventModel>("/fishing/seteventparam", HTTP.MakePostParams2(new string[]
		{
			"version",
			versionId.ToString(),
			"length",
			length.ToString(),
			"count",
			count.ToString()
		}), new APISuccess<FishingEventModel>(delegate(FishingEventModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				onFailed();
				UIController.CloseDialog(dialog.name, delegate
				{
					UIController.OpenNetworkErrorDialog(result.error, null);
				});
			}
			else
			{
				if (onSuccess != null)
				{
					onSuccess(result);
				}
				FishingController.CheckFishingEventNumber(result.versionId);
				int getPresentNum = FishingController.GetGetPresentNum();
				if (getPresentNum < result.alreadyGotPresentNum)
				{
					sInstance.GetPresentList(null, null);
					FishingController.UpdateGetPresentNum(result.alreadyGotPresentNum);
				}
			}
		}), delegate
		{
			onFailed();
			UIController.CloseDialog(dialog.name, delegate
			{
				UIController.OpenNetworkErrorDialog(null, null);
			});
		}, null, true);
	}

	/// <summary>
	/// Same flow as setFishingEventParameters for the flower point event. The local present count
	/// lives in FlowerPointEventController's save data.
	/// </summary>
	public void setFlowerPointEventParameters(DialogBase dialog, string key, int point, int count, Action<FlowerPointEventRecvModel> onSuccess, Action onFailed)
	{
		Singleton<HTTPRequest2>.I.RequestAPI<FlowerPointEventRecvModel>("/flower/seteventparam", HTTP.MakePostParams2(new string[]
		{
			"key",
			key,
			"point",
			point.ToString(),
			"count",
			count.ToString()
		}), new APISuccess<FlowerPointEventRecvModel>(delegate(FlowerPointEventRecvModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				onFailed();
				UIController.CloseDialog(dialog.name, delegate
				{
					UIController.OpenNetworkErrorDialog(result.error, null);
				});
			}
			else
			{
				if (onSuccess != null)
				{
					onSuccess(result);
				}
				if (FlowerPointEventController.I.m_SaveData.presentNum < result.alreadyGotPresentNum)
				{
					sInstance.GetPresentList(null, null);
					FlowerPointEventController.I.m_SaveData.presentNum = result.alreadyGotPresentNum;
				}
			}
		}), delegate
		{
			onFailed();
			UIController.CloseDialog(dialog.name, delegate
			{
				UIController.OpenNetworkErrorDialog(null, null);
			});
		}, null, true);
	}

	/// <summary>
	/// Same flow as setFlowerPointEventParameters for the explorer point event and its controller.
	/// </summary>
	public void setExplorerPointEventParameters(DialogBase dialog, string key, int point, int count, Action<ExplorerPointEventRecvModel> onSuccess, Action onFailed)
	{
		Singleton<HTTPRequest2>.I.RequestAPI<ExplorerPointEventRecvModel>("/explorer/seteventparam", HTTP.MakePostParams2(new string[]
		{
			"key",
			key,
			"point",
			point.ToString(),
			"count",
			count.ToString()
		}), new APISuccess<ExplorerPointEventRecvModel>(delegate(ExplorerPointEventRecvModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				onFailed();
				UIController.CloseDialog(dialog.name, delegate
				{
					UIController.OpenNetworkErrorDialog(result.error, null);
				});
			}
			else
			{
				if (onSuccess != null)
				{
					onSuccess(result);
				}
				if (ExplorerPointEventController.I.m_SaveData.presentNum < result.alreadyGotPresentNum)
				{
					sInstance.GetPresentList(null, null);
					ExplorerPointEventController.I.m_SaveData.presentNum = result.alreadyGotPresentNum;
				}
			}
		}), delegate
		{
			onFailed();
			UIController.CloseDialog(dialog.name, delegate
			{
				UIController.OpenNetworkErrorDialog(null, null);
			});
		}, null, true);
	}

	/// <summary>
	/// Posts order-count event progress as JSON. The present reload runs once for each counted
	/// event with presents, so two such events send two reloads. It only happens when onSuccess is
	/// non-null, because the loop sits inside that branch. A transport failure calls onFailed
	/// without a null check.
	/// </summary>
	public void setOrderCountEventParameters(string jsonData, Action<OrderCountEventRecvModel> onSuccess, Action onFailed)
	{
		Singleton<HTTPRequest2>.I.RequestAPI<OrderCountEventRecvModel>("/ordercountevent/seteventparam", HTTP.MakePostParams2(new string[]
		{
			"json",
			jsonData
		}), new APISuccess<OrderCountEventRecvModel>(delegate(OrderCountEventRecvModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				if (onFailed != null)
				{
					onFailed();
				}
			}
			else if (onSuccess != null)
			{
				onSuccess(result);
				foreach (OrderCountEventRecvModel.CountedEventRecvModel countedEvent in result.countedEventList)
				{
					if (countedEvent.alreadyGotPresentNum > 0)
					{
						sInstance.GetPresentList(null, null);
					}
				}
			}
		}), delegate
		{
			onFailed();
			UIController.OpenNetworkErrorDialog(null, null);
		}, null, true);
	}

	/// <summary>
	/// Uploads an event's fish dictionary save together with the player's user id. Both callbacks
	/// are optional.
	/// </summary>
	public void setEventFishDictionaryData(string eventName, string saveData, Action<EventFishDictionaryRecvModel> onSuccess, Action onFailed)
	{
		Singleton<HTTPRequest2>.I.RequestAPI<EventFishDictionaryRecvModel>("/fishing/setsavedata", HTTP.MakePostParams2(new string[]
		{
			"eventName",
			eventName,
			"saveData",
			saveData,
			"uid",
			PlayerController.GetUserId().ToString()
		}), new APISuccess<EventFishDictionaryRecvModel>(delegate(EventFishDictionaryRecvModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				if (onFailed != null)
				{
					onFailed();
				}
			}
			else if (onSuccess != null)
			{
				onSuccess(result);
			}
		}), delegate
		{
			if (onFailed != null)
			{
				onFailed();
			}
		}, null, true);
	}

	/// <summary>
	/// Event-specific version of setFishingAchievement with the event name added. Both callbacks
	/// are required.
	/// </summary>
	public void setEventFishingAchievement(string eventName, int fishId, FishingModel.FishRecord record, Action<FishingAchievementModel> onSuccess, Action onFailed)
	{
		Singleton<HTTPRequest2>.I.RequestAPI<FishingAchievementModel>("/fishing/geteventachieve", HTTP.MakePostParams2(new string[]
		{
			"eventName",
			eventName,
			"fishId",
			fishId.ToString(),
			"achieve1",
			record.achieve1_state.ToString(),
			"achieve2",
			record.achieve2_state.ToString(),
			"achieve3",
			record.achieve3_state.ToString()
		}), new APISuccess<FishingAchievementModel>(delegate(FishingAchievementModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				onFailed();
			}
			else
			{
				if (result.acceptCount > 0)
				{
					this.GetPresentList(null, null);
				}
				onSuccess(result);
			}
		}), delegate
		{
			onFailed();
		}, null, true);
	}

	/// <summary>
	/// Posts item-count event progress. For each received entry, new presents trigger a present
	/// reload, and an achieved entry enables the board action and shows the balloon. This loop runs
	/// only when onSuccess is non-null. A transport failure calls onFailed without a null check.
	/// </summary>
	public void SetItemGetCountEventParameters(string jsonData, Action<ItemGetCountEventRecvModel> onSuccess, Action onFailed)
	{
		Singleton<HTTPRequest2>.I.RequestAPI<ItemGetCountEventRecvModel>("/itemgetcountevent/seteventparam", HTTP.MakePostParams2(new string[]
		{
			"json",
			jsonData,
			"userId",
			PlayerController.GetUserId().ToString()
		}), new APISuccess<ItemGetCountEventRecvModel>(delegate(ItemGetCountEventRecvModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				if (onFailed != null)
				{
					onFailed();
				}
			}
			else if (onSuccess != null)
			{
				onSuccess(result);
				foreach (ItemGetCountEventRecvModel.RecvDetailModel recvDetailModel in result.recevedList)
				{
					if (0 < recvDetailModel.newPresentCount)
					{
						sInstance.GetPresentList(null, null);
					}
					if (recvDetailModel.hasAchieved)
					{
						EventObjectsController.I.EnableBoardAction();
						EventObjectsController.I.ShowBalloon();
					}
				}
			}
		}), delegate
		{
			onFailed();
		}, null, true);
	}

	/// <summary>
	/// Adds score event points posted as JSON with the event id and user id. Server-error handling
	/// is optional, but a transport failure calls onFailed unchecked.
	/// </summary>
	public void ScoreEventSendPoint(int scoreEventId, string jsonData, Action<ScoreEventAddPointRecvModel> onSuccess, Action onFailed)
	{
		Singleton<HTTPRequest2>.I.RequestAPI<ScoreEventAddPointRecvModel>("/scoreevent/addpoint", HTTP.MakePostParams2(new string[]
		{
			"scoreEventId",
			scoreEventId.ToString(),
			"json",
			jsonData,
			"userId",
			PlayerController.GetUserId().ToString()
		}), new APISuccess<ScoreEventAddPointRecvModel>(delegate(ScoreEventAddPointRecvModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				if (onFailed != null)
				{
					onFailed();
				}
			}
			else if (onSuccess != null)
			{
				onSuccess(result);
			}
		}), delegate
		{
			onFailed();
		}, null, true);
	}

	/// <summary>
	/// Asks whether the event character has evolved. Both callbacks are optional on every path.
	/// </summary>
	public void RascalHasEvolved(Action<RascalHasEvolvedRecvModel> onSuccess, Action onFailed)
	{
		Singleton<HTTPRequest2>.I.RequestAPI<RascalHasEvolvedRecvModel>("/rascalevent/hasevolved", new APISuccess<RascalHasEvolvedRecvModel>(delegate(RascalHasEvolvedRecvModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				if (onFailed != null)
				{
					onFailed();
				}
			}
			else if (onSuccess != null)
			{
				onSuccess(result);
			}
		}), delegate
		{
			if (onFailed != null)
			{
				onFailed();
			}
		}, null, true);
	}

	/// <summary>
	/// Same as RascalHasEvolved for the decoration evolve event, keyed by score event id.
	/// </summary>
	public void DecoHasEvolved(int scoreEventId, Action<DecoHasEvolvedRecvModel> onSuccess, Action onFailed)
	{
		Singleton<HTTPRequest2>.I.RequestAPI<DecoHasEvolvedRecvModel>("/evolveevent/hasevolved", HTTP.MakePostParams2(new string[]
		{
			"scoreEventId",
			scoreEventId.ToString()
		}), new APISuccess<DecoHasEvolvedRecvModel>(delegate(DecoHasEvolvedRecvModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				if (onFailed != null)
				{
					onFailed();
				}
			}
			else if (onSuccess != null)
			{
				onSuccess(result);
			}
		}), delegate
		{
			if (onFailed != null)
			{
				onFailed();
			}
		}, null, true);
	}

	/// <summary>
	/// Claims the SNS deposit reward. The already-deposit and out-of-term codes both go to
	/// alreadyDepositAct, which must be non-null. successAct must be non-null as well.
	/// </summary>
	public void TwitterDeposit(Action<TwitterDepositModel> successAct, Action alreadyDepositAct, Action failedAct = null)
	{
		this.m_VisibleConnectingPanel = true;
		Singleton<HTTPRequest2>.I.RequestAPI<TwitterDepositModel>("/sns/twitterdeposit", new APISuccess<TwitterDepositModel>(delegate(TwitterDepositModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			switch (errorCode)
			{
			case ErrorCode.ERR_SNS_TWITTER_ALREADY_DEPOSIT:
				alreadyDepositAct();
				break;
			case ErrorCode.ERR_SNS_TWITTER_OUT_OF_TERM:
				alreadyDepositAct();
				break;
			// NON_ERROR also reaches this default branch, which is where the success callback is
			// chosen.
			default:
				// failedAct is optional and runs only when supplied.
				if (errorCode != ErrorCode.NON_ERROR)
				{
					if (failedAct != null)
					{
						failedAct();
					}
				}
				else
				{
					successAct(result);
				}
				break;
			}
		}), delegate
		{
			if (failedAct != null)
			{
				failedAct();
			}
		}, null, true);
	}

	/// <summary>
	/// Fetches the function note. A server error calls onFailed before logging, and onFailed is not
	/// null-checked on either failure path.
	/// </summary>
	public void GetFunctionNote(Action<FunctionNoteRecvModel> onSuccess, Action onFailed)
	{
		Singleton<HTTPRequest2>.I.RequestAPI<FunctionNoteRecvModel>("/function/getfunctionnote", new APISuccess<FunctionNoteRecvModel>(delegate(FunctionNoteRecvModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				onFailed();
				UnityEngine.Debug.Log("@@@ WebRequest Failed. " + result.error);
			}
			else if (onSuccess != null)
			{
				onSuccess(result);
			}
		}), delegate
		{
			onFailed();
			UnityEngine.Debug.Log("@@@ WebRequest Failed");
		}, null, true);
	}

	/// <summary>
	/// Same pattern as GetFunctionNote for the tutorial-skip note.
	/// </summary>
	public void GetTutorialSkipNote(Action<TutorialSkipNoteRecvModel> onSuccess, Action onFailed)
	{
		Singleton<HTTPRequest2>.I.RequestAPI<TutorialSkipNoteRecvModel>("/tutorialskip/getskipnote", new APISuccess<TutorialSkipNoteRecvModel>(delegate(TutorialSkipNoteRecvModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				onFailed();
				UnityEngine.Debug.Log("@@@ WebRequest Failed. " + result.error);
			}
			else if (onSuccess != null)
			{
				onSuccess(result);
			}
		}), delegate
		{
			onFailed();
			UnityEngine.Debug.Log("@@@ WebRequest Failed");
		}, null, true);
	}

	/// <summary>
	/// Waits one frame at a time until no touch is in progress, touch input is allowed, no panel is
	/// in front, the boot scene has finished and FriendIslandController.In() is false. Only then
	/// does it give the bonus model to the dialog, reload presents, open the dialog and apply any
	/// returned balance.
	/// </summary>
	public IEnumerator OpenLogInBonus(LoginBonusModel result)
	{
		while (!(!TouchController.GetTouchingFlag() && TouchController.m_TouchableFlag && Singleton<DialogManager>.I.ForefrontPanel == null && BootController.QuitBootScene && !FriendIslandController.In()))
		{
			yield return null;
		}
		UIController.GetDialog<LoginBonusDialog>("DialogLoginBonus").m_LoginBonusModel = result;
		sInstance.GetPresentList(null, null);
		UIController.OpenDialog("DialogLoginBonus", null);
		if (result.my != null)
		{
			PlayerController.UpdateRuby(result.my.gold, true);
		}
	}

	/// <summary>
	/// Hides the present icon at once, then waits for the same idle conditions as OpenLogInBonus,
	/// minus the friend-island test, before opening the no-connection dialog whose button reloads
	/// the boot scene. The type argument is not used inside.
	/// </summary>
	public IEnumerator OpenNetworkNoConnection(string type)
	{
		UIController.SetPresentIconVisibility(false);
		for (;;)
		{
			if (!TouchController.GetTouchingFlag() && TouchController.m_TouchableFlag && Singleton<DialogManager>.I.ForefrontPanel == null && BootController.QuitBootScene)
			{
				UIController.OpenNetworkNoConnection(new Action(this.LoadBootScene));
				break;
			}
			yield return null;
		}
		yield break;
	}

	/// <summary>
	/// Entry point for callers outside this class that want the news coroutine to run on this
	/// component.
	/// </summary>
	public void OpenNewsDialogCoroutine(int newsId)
	{
		base.StartCoroutine(this.OpenNewsDialog(newsId));
	}

	/// <summary>
	/// Waits for an idle screen, then shows news. An id newer than the stored one opens the news
	/// dialog for players above level 1; for example, stored 10 and newsId 12 store 12 and open it.
	/// Otherwise the once-a-day check runs, and if it shows nothing the StopTutorialByNews flag
	/// raised by StartLoginBonus is cleared.
	/// </summary>
	public IEnumerator OpenNewsDialog(int newsId)
	{
		for (;;)
		{
			if (!FriendIslandController.In() && !TouchController.GetTouchingFlag() && TouchController.m_TouchableFlag && Singleton<DialogManager>.I.ForefrontPanel == null && BootController.QuitBootScene && !FriendIslandController.In())
			{
				if (newsId > PlayerController.GetLatestNewsId() && PlayerController.GetLevel() > 1)
				{
					PlayerController.SetLatestNewsId(newsId);
					UIController.sInstance.OpenNewsDialog();
				}
				else if (!this.ShowNewsForDaily(newsId))
				{
					TutorialLine.StopTutorialByNews = false;
				}
				yield break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Sends the count of every flower seed, including zeros, but only once the "SearchSeed"
	/// tutorial has ended.
	/// </summary>
	public void SendSeedCounts()
	{
		if (TutorialController.IsTutorialEnd("SearchSeed"))
		{
			List<Pair<ItemList, int>> seedCounts = new List<Pair<ItemList, int>>();
			foreach (ItemList item in FlowerBedSettingsUtil.I.FlowerSeedList)
			{
				seedCounts.Add(new Pair<ItemList, int>(item, PlayerController.GetItemCount(item)));
			}
			sInstance.SendSeedCountsActionLog(seedCounts);
		}
	}

	/// <summary>
	/// Reports an event currency's state. The reply is ignored, and both outcomes only reset the
	/// panel flag.
	/// </summary>
	public void SendEventCurrencyStatus(int eventId, int itemId, int count, int totalCount)
	{
		this.m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Singleton<HTTPRequest2>.I.RequestAPI<EventCurrencyStatusModel>("/event/eventcurrencystatus", HTTP.MakePostParams2(new string[]
		{
			"eventId",
			eventId.ToString(),
			"itemId",
			itemId.ToString(),
			"count",
			count.ToString(),
			"totalCount",
			totalCount.ToString()
		}), new APISuccess<EventCurrencyStatusModel>(delegate(EventCurrencyStatusModel result)
		{
			this.m_VisibleConnectingPanel = true;
		}), delegate
		{
			this.m_VisibleConnectingPanel = true;
		}, null, true);
	}

	/// <summary>
	/// Posts an exception report with the indicator flag held false. SendLog is its only caller in
	/// this class.
	/// </summary>
	public void sendReport(string _data)
	{
		this.m_VisibleConnectingPanel = false;
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/report/drarivan", HTTP.MakePostParams2(new string[]
		{
			"data",
			_data
		}), new APISuccess<LogModel>(delegate(LogModel LogModel)
		{
			this.m_VisibleConnectingPanel = true;
		}), delegate
		{
			this.m_VisibleConnectingPanel = true;
		}, null, true);
	}

	/// <summary>
	/// Sends every save entry with the error message. Each pair is appended with KeyValuePair's own
	/// text form, "[key, value]", with no separator. If gathering throws, the data field is sent as
	/// "jsonerror" and the message field carries the exception text instead.
	/// </summary>
	public void sendBackupErrorLog(string message)
	{
		try
		{
			string allSaveData = string.Empty;
			foreach (KeyValuePair<string, string> keyValuePair in SaveDataManager.GetAllSaveData())
			{
				allSaveData += keyValuePair;
			}
			Singleton<HTTPRequest2>.I.RequestAPI<EmptyModel>("/save/errorbackuplog", HTTP.MakePostParams2(new string[]
			{
				"data",
				allSaveData,
				"msg",
				message
			}), new APISuccess<EmptyModel>(delegate(EmptyModel result)
			{
			}), delegate
			{
			}, null, true);
		}
		catch (Exception ex)
		{
			UnityEngine.Debug.LogError(ex.ToString());
			Singleton<HTTPRequest2>.I.RequestAPI<EmptyModel>("/save/errorbackuplog", HTTP.MakePostParams2(new string[]
			{
				"data",
				"jsonerror",
				"msg",
				ex.ToString()
			}), new APISuccess<EmptyModel>(delegate(EmptyModel result)
			{
			}), delegate
			{
			}, null, true);
		}
	}

	/// <summary>
	/// Logs the current player level. Only a successful post calls FunctionController's
	/// OnSaveDataLoaded, which a transport failure skips.
	/// </summary>
	public void sendUserLevelUpActionLog()
	{
		int level = PlayerController.GetLevel();
		this.m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/userlevelup", HTTP.MakePostParams2(new string[]
		{
			"level",
			level.ToString()
		}), new APISuccess<LogModel>(delegate(LogModel result)
		{
			this.m_VisibleConnectingPanel = true;
			FunctionController.I.OnSaveDataLoaded();
		}), delegate
		{
			this.m_VisibleConnectingPanel = true;
		}, null, true);
	}

	/// <summary>
	/// Logs money gained with its source type. eventType defaults to the string "none".
	/// </summary>
	public void sendGetMoneyActionLog(int money, string getMoneyType, string eventType = "none")
	{
		this.m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/getmoney", HTTP.MakePostParams2(new string[]
		{
			"money",
			money.ToString(),
			"getMoneyType",
			getMoneyType,
			"eventType",
			eventType
		}), new APISuccess<LogModel>(delegate(LogModel result)
		{
			this.m_VisibleConnectingPanel = true;
		}), delegate
		{
			this.m_VisibleConnectingPanel = true;
		}, null, true);
	}

	/// <summary>
	/// Logs money spent with its use type.
	/// </summary>
	public void sendUseMoneyActionLog(int money, string useMoneyType)
	{
		this.m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/usemoney", HTTP.MakePostParams2(new string[]
		{
			"money",
			money.ToString(),
			"useMoneyType",
			useMoneyType
		}), new APISuccess<LogModel>(delegate(LogModel result)
		{
			this.m_VisibleConnectingPanel = true;
		}), delegate
		{
			this.m_VisibleConnectingPanel = true;
		}, null, true);
	}

	/// <summary>
	/// Logs a launch from a push notification. The reply is ignored and the panel flag is left
	/// untouched.
	/// </summary>
	public void sendPushStartActionLog()
	{
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/pushstart", new APISuccess<LogModel>(delegate(LogModel result)
		{
		}), delegate
		{
		}, null, true);
	}

	/// <summary>
	/// Logs the session length when the app goes to the background.
	/// </summary>
	public void sendGoBackgroundActionLog(int sessionTime)
	{
		this.m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/gobackground", HTTP.MakePostParams2(new string[]
		{
			"sessionTime",
			sessionTime.ToString()
		}), new APISuccess<LogModel>(delegate(LogModel result)
		{
			this.m_VisibleConnectingPanel = true;
		}), delegate
		{
			this.m_VisibleConnectingPanel = true;
		}, null, true);
	}

	/// <summary>
	/// Logs a visit to another user's island and the fireworks type shown there.
	/// </summary>
	public void sendViewFriendIslandActionLog(int targetUserId, int fireworksType)
	{
		this.m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/viewfriendisland", HTTP.MakePostParams2(new string[]
		{
			"targetUserId",
			targetUserId.ToString(),
			"fireworksType",
			fireworksType.ToString()
		}), new APISuccess<LogModel>(delegate(LogModel result)
		{
			this.m_VisibleConnectingPanel = true;
		}), delegate
		{
			this.m_VisibleConnectingPanel = true;
		}, null, true);
	}

	/// <summary>
	/// Logs the item and count deposited at the rock.
	/// </summary>
	public void sendRockStarActionLog(int itemId, int count)
	{
		this.m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/rockstardeposit", HTTP.MakePostParams2(new string[]
		{
			"itemId",
			itemId.ToString(),
			"count",
			count.ToString()
		}), new APISuccess<LogModel>(delegate(LogModel result)
		{
			this.m_VisibleConnectingPanel = true;
		}), delegate
		{
			this.m_VisibleConnectingPanel = true;
		}, null, true);
	}

	/// <summary>
	/// Logs a time-skip purchase. count is turned into text here, while useRuby is already text
	/// from the caller.
	/// </summary>
	public void sendSkiptimeActionLog(string itemType, string itemName, string facility, int count, string useRuby)
	{
		this.m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/skiptimeitem", HTTP.MakePostParams2(new string[]
		{
			"type",
			itemType,
			"itemName",
			itemName,
			"facility",
			facility,
			"count",
			count.ToString(),
			"useRuby",
			useRuby
		}), new APISuccess<LogModel>(delegate(LogModel result)
		{
			this.m_VisibleConnectingPanel = true;
		}), delegate
		{
			this.m_VisibleConnectingPanel = true;
		}, null, true);
	}

	/// <summary>
	/// Logs a facility count increase and the currency spent on it.
	/// </summary>
	public void sendAddFacillityCountActionLog(string facility, int facilityCount, string useRuby)
	{
		this.m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/addfacilitycount", HTTP.MakePostParams2(new string[]
		{
			"facility",
			facility,
			"facilityCount",
			facilityCount.ToString(),
			"useRuby",
			useRuby
		}), new APISuccess<LogModel>(delegate(LogModel result)
		{
			this.m_VisibleConnectingPanel = true;
		}), delegate
		{
			this.m_VisibleConnectingPanel = true;
		}, null, true);
	}

	/// <summary>
	/// Logs one fishing round. The win flag is sent as "1" or "0", together with tackle names, play
	/// time and fishing level.
	/// </summary>
	public void sendPlayFishingActionLog(bool isWin, string fishName, string rodName, string lureName, long playTime, int fishingLevel)
	{
		this.m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/playfishing", HTTP.MakePostParams2(new string[]
		{
			"result",
			(!isWin) ? "0" : "1",
			"fish",
			fishName,
			"rod",
			rodName,
			"lure",
			lureName,
			"playTime",
			playTime.ToString(),
			"fishingLevel",
			fishingLevel.ToString()
		}), new APISuccess<LogModel>(delegate(LogModel result)
		{
			this.m_VisibleConnectingPanel = true;
		}), delegate
		{
			this.m_VisibleConnectingPanel = true;
		}, null, true);
	}

	/// <summary>
	/// Logs a new fishing level.
	/// </summary>
	public void sendFishingLevelUpActionLog(int level)
	{
		this.m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/fishinglevelup", HTTP.MakePostParams2(new string[]
		{
			"level",
			level.ToString()
		}), new APISuccess<LogModel>(delegate(LogModel result)
		{
			this.m_VisibleConnectingPanel = true;
		}), delegate
		{
			this.m_VisibleConnectingPanel = true;
		}, null, true);
	}

	/// <summary>
	/// Logs event currency gained. The type is sent as its enum member name, "NONE" by default.
	/// </summary>
	public void sendGetEventCurrencyActionLog(int eventId, int count, EventCurrencyType type = EventCurrencyType.NONE)
	{
		this.m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/geteventcurrency", HTTP.MakePostParams2(new string[]
		{
			"eventId",
			eventId.ToString(),
			"count",
			count.ToString(),
			"type",
			type.ToString()
		}), new APISuccess<LogModel>(delegate(LogModel result)
		{
			this.m_VisibleConnectingPanel = true;
		}), delegate
		{
			this.m_VisibleConnectingPanel = true;
		}, null, true);
	}

	/// <summary>
	/// Logs event currency spent with the item, the count and the remaining total.
	/// </summary>
	public void sendUseEventCurrencyActionLog(int eventId, int itemId, int count, int totalCount)
	{
		this.m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/useeventcurrency", HTTP.MakePostParams2(new string[]
		{
			"eventId",
			eventId.ToString(),
			"itemId",
			itemId.ToString(),
			"count",
			count.ToString(),
			"totalCount",
			totalCount.ToString()
		}), new APISuccess<LogModel>(delegate(LogModel result)
		{
			this.m_VisibleConnectingPanel = true;
		}), delegate
		{
			this.m_VisibleConnectingPanel = true;
		}, null, true);
	}

	/// <summary>
	/// Logs items obtained by tapping a butterfly.
	/// </summary>
	public void sendTapButterflyActionLog(int itemId, int count)
	{
		this.m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/tapbutterfly", HTTP.MakePostParams2(new string[]
		{
			"itemId",
			itemId.ToString(),
			"count",
			count.ToString()
		}), new APISuccess<LogModel>(delegate(LogModel result)
		{
			this.m_VisibleConnectingPanel = true;
		}), delegate
		{
			this.m_VisibleConnectingPanel = true;
		}, null, true);
	}

	/// <summary>
	/// Logs items obtained by tapping a mole.
	/// </summary>
	public void sendTapMoleActionLog(int itemId, int count)
	{
		this.m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/tapmole", HTTP.MakePostParams2(new string[]
		{
			"itemId",
			itemId.ToString(),
			"count",
			count.ToString()
		}), new APISuccess<LogModel>(delegate(LogModel result)
		{
			this.m_VisibleConnectingPanel = true;
		}), delegate
		{
			this.m_VisibleConnectingPanel = true;
		}, null, true);
	}

	/// <summary>
	/// Posts the obtained items as comma-separated (id,count) pairs using each item's numeric enum
	/// value. For example, items 3×2 and 7×1 give "(3,2),(7,1)". An empty list gives an empty
	/// string.
	/// </summary>
	public void sendTapBigMoleActionLog(List<Pair<ItemList, int>> getItems, int tapCount)
	{
		StringBuilder stringBuilder = new StringBuilder();
		for (int i = 0; i < getItems.Count; i++)
		{
			stringBuilder.Append("(").Append((int)getItems[i].Key).Append(",").Append(getItems[i].Value).Append(")");
			if (i != getItems.Count - 1)
			{
				stringBuilder.Append(",");
			}
		}
		this.m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/tapbigmole", HTTP.MakePostParams2(new string[]
		{
			"getItems",
			stringBuilder.ToString(),
			"tapCount",
			tapCount.ToString()
		}), new APISuccess<LogModel>(delegate(LogModel result)
		{
			this.m_VisibleConnectingPanel = true;
		}), delegate
		{
			this.m_VisibleConnectingPanel = true;
		}, null, true);
	}

	/// <summary>
	/// Logs items obtained by tapping a crab.
	/// </summary>
	public void sendTapCrabActionLog(int itemId, int count)
	{
		this.m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/tapcrab", HTTP.MakePostParams2(new string[]
		{
			"itemId",
			itemId.ToString(),
			"count",
			count.ToString()
		}), new APISuccess<LogModel>(delegate(LogModel result)
		{
			this.m_VisibleConnectingPanel = true;
		}), delegate
		{
			this.m_VisibleConnectingPanel = true;
		}, null, true);
	}

	/// <summary>
	/// Same encoding as sendTapBigMoleActionLog for the big crab.
	/// </summary>
	public void sendTapBigCrabActionLog(List<Pair<ItemList, int>> getItems, int tapCount)
	{
		StringBuilder stringBuilder = new StringBuilder();
		for (int i = 0; i < getItems.Count; i++)
		{
			stringBuilder.Append("(").Append((int)getItems[i].Key).Append(",").Append(getItems[i].Value).Append(")");
			if (i != getItems.Count - 1)
			{
				stringBuilder.Append(",");
			}
		}
		this.m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/tapbigcrab", HTTP.MakePostParams2(new string[]
		{
			"getItems",
			stringBuilder.ToString(),
			"tapCount",
			tapCount.ToString()
		}), new APISuccess<LogModel>(delegate(LogModel result)
		{
			this.m_VisibleConnectingPanel = true;
		}), delegate
		{
			this.m_VisibleConnectingPanel = true;
		}, null, true);
	}

	/// <summary>
	/// Same (id,count) encoding for items earned from orders, without a tap count.
	/// </summary>
	public void sendGetItemByOrderActionLog(List<Pair<ItemList, int>> getItems)
	{
		StringBuilder stringBuilder = new StringBuilder();
		for (int i = 0; i < getItems.Count; i++)
		{
			stringBuilder.Append("(").Append((int)getItems[i].Key).Append(",").Append(getItems[i].Value).Append(")");
			if (i != getItems.Count - 1)
			{
				stringBuilder.Append(",");
			}
		}
		this.m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/getitembyorder", HTTP.MakePostParams2(new string[]
		{
			"getItems",
			stringBuilder.ToString()
		}), new APISuccess<LogModel>(delegate(LogModel result)
		{
			this.m_VisibleConnectingPanel = true;
		}), delegate
		{
			this.m_VisibleConnectingPanel = true;
		}, null, true);
	}

	/// <summary>
	/// Encodes each seed as (id,count) like the tap logs, so an empty seed list posts an empty
	/// string.
	/// </summary>
	public void SendSeedCountsActionLog(List<Pair<ItemList, int>> seeds)
	{
		StringBuilder stringBuilder = new StringBuilder();
		for (int i = 0; i < seeds.Count; i++)
		{
			stringBuilder.Append("(").Append((int)seeds[i].Key).Append(",").Append(seeds[i].Value).Append(")");
			if (i != seeds.Count - 1)
			{
				stringBuilder.Append(",");
			}
		}
		this.m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/seedcounts", HTTP.MakePostParams2(new string[]
		{
			"seedCounts",
			stringBuilder.ToString()
		}), new APISuccess<LogModel>(delegate(LogModel result)
		{
			this.m_VisibleConnectingPanel = true;
		}), delegate
		{
			this.m_VisibleConnectingPanel = true;
		}, null, true);
	}

	/// <summary>
	/// Encodes items as (name,count) pairs using enum member names, not numbers, in the
	/// dictionary's key order. For example, two items give "(A,3),(B,1)" for members named A and B.
	/// No panel flag is set before this request, but both outcomes set it to true.
	/// </summary>
	public void sendExplorerActionLog(Dictionary<ItemList, int> getItems, ItemList useItem, int amount, int rubyCount)
	{
		ItemList[] itemKeys = new ItemList[getItems.Keys.Count];
		getItems.Keys.CopyTo(itemKeys, 0);
		string itemsText = string.Empty;
		for (int i = 0; i < itemKeys.Count<ItemList>(); i++)
		{
			itemsText = string.Concat(new string[]
			{
				itemsText,
				"(",
				itemKeys[i].ToString(),
				",",
				getItems[itemKeys[i]].ToString(),
				")"
			});
			if (i != itemKeys.Count<ItemList>() - 1)
			{
				itemsText += ",";
			}
		}
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/playexploring", HTTP.MakePostParams2(new string[]
		{
			"getItems",
			itemsText,
			"useTool",
			useItem.ToString(),
			"toolAmount",
			amount.ToString(),
			"rubyCount",
			rubyCount.ToString()
		}), new APISuccess<LogModel>(delegate(LogModel result)
		{
			this.m_VisibleConnectingPanel = true;
		}), delegate
		{
			this.m_VisibleConnectingPanel = true;
		}, null, true);
	}

	/// <summary>
	/// Same name-based (name,count) encoding as sendExplorerActionLog, sent with the points earned.
	/// </summary>
	public void sendExplorerPointEventActionLog(Dictionary<ItemList, int> getItems, int point)
	{
		ItemList[] itemKeys = new ItemList[getItems.Keys.Count];
		getItems.Keys.CopyTo(itemKeys, 0);
		string itemsText = string.Empty;
		for (int i = 0; i < itemKeys.Count<ItemList>(); i++)
		{
			itemsText = string.Concat(new string[]
			{
				itemsText,
				"(",
				itemKeys[i].ToString(),
				",",
				getItems[itemKeys[i]].ToString(),
				")"
			});
			if (i != itemKeys.Count<ItemList>() - 1)
			{
				itemsText += ",";
			}
		}
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/explorerpointevent", HTTP.MakePostParams2(new string[]
		{
			"point",
			point.ToString(),
			"getItems",
			itemsText
		}), new APISuccess<LogModel>(delegate(LogModel result)
		{
			this.m_VisibleConnectingPanel = true;
		}), delegate
		{
			this.m_VisibleConnectingPanel = true;
		}, null, true);
	}

	/// <summary>
	/// Same name-based item encoding, sent with the fishing level and the boat and route enum
	/// names.
	/// </summary>
	public void sendFisheryActionLog(int fishingLevel, ItemList useBoat, ItemList useRoute, Dictionary<ItemList, int> getItems)
	{
		ItemList[] itemKeys = new ItemList[getItems.Keys.Count];
		getItems.Keys.CopyTo(itemKeys, 0);
		string itemsText = string.Empty;
		for (int i = 0; i < itemKeys.Count<ItemList>(); i++)
		{
			itemsText = string.Concat(new string[]
			{
				itemsText,
				"(",
				itemKeys[i].ToString(),
				",",
				getItems[itemKeys[i]].ToString(),
				")"
			});
			if (i != itemKeys.Count<ItemList>() - 1)
			{
				itemsText += ",";
			}
		}
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/playfishery", HTTP.MakePostParams2(new string[]
		{
			"fishingLevel",
			fishingLevel.ToString(),
			"useBoat",
			useBoat.ToString(),
			"useRoute",
			useRoute.ToString(),
			"getItems",
			itemsText
		}), new APISuccess<LogModel>(delegate(LogModel result)
		{
			this.m_VisibleConnectingPanel = true;
		}), delegate
		{
			this.m_VisibleConnectingPanel = true;
		}, null, true);
	}

	/// <summary>
	/// Logs coins gained with their type.
	/// </summary>
	public void sendGetCatCoinActionLog(int coin, string type)
	{
		this.m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/getcatcoin", HTTP.MakePostParams2(new string[]
		{
			"coin",
			coin.ToString(),
			"type",
			type
		}), new APISuccess<LogModel>(delegate(LogModel result)
		{
			this.m_VisibleConnectingPanel = true;
		}), delegate
		{
			this.m_VisibleConnectingPanel = true;
		}, null, true);
	}

	/// <summary>
	/// Logs coins spent with their type.
	/// </summary>
	public void sendUseCatCoinActionLog(int coin, string type)
	{
		this.m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/usecatcoin", HTTP.MakePostParams2(new string[]
		{
			"coin",
			coin.ToString(),
			"type",
			type
		}), new APISuccess<LogModel>(delegate(LogModel result)
		{
			this.m_VisibleConnectingPanel = true;
		}), delegate
		{
			this.m_VisibleConnectingPanel = true;
		}, null, true);
	}

	/// <summary>
	/// Logs a move from one island id to another.
	/// </summary>
	public void sendMoveIslandActionLog(int inIslandId, int toIslandId)
	{
		this.m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/moveisland", HTTP.MakePostParams2(new string[]
		{
			"in",
			inIslandId.ToString(),
			"to",
			toIslandId.ToString()
		}), new APISuccess<LogModel>(delegate(LogModel result)
		{
			this.m_VisibleConnectingPanel = true;
		}), delegate
		{
			this.m_VisibleConnectingPanel = true;
		}, null, true);
	}

	/// <summary>
	/// Logs an island load, and then reloads the user data whatever the outcome, so the currency
	/// balance is refreshed after every island switch.
	/// </summary>
	public void sendLoadIslandActionLog(int islandId)
	{
		this.m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/loadisland", HTTP.MakePostParams2(new string[]
		{
			"id",
			islandId.ToString()
		}), new APISuccess<LogModel>(delegate(LogModel result)
		{
			this.m_VisibleConnectingPanel = true;
			sInstance.GetUserData(null, null, false);
		}), delegate
		{
			this.m_VisibleConnectingPanel = true;
			sInstance.GetUserData(null, null, false);
		}, null, true);
	}

	/// <summary>
	/// Posts a free-form action log by name and JSON payload. Both outcomes set the panel flag to
	/// true, although it is not changed before sending.
	/// </summary>
	public void sendActionLog(string api, string dataJson)
	{
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/save", HTTP.MakePostParams2(new string[]
		{
			"name",
			api,
			"data",
			dataJson
		}), new APISuccess<LogModel>(delegate(LogModel result)
		{
			this.m_VisibleConnectingPanel = true;
		}), delegate
		{
			this.m_VisibleConnectingPanel = true;
		}, null, true);
	}

	/// <summary>
	/// Loads the mission list for the current level once the MISSION function is unlocked; when
	/// locked, it returns without calling _callback. The reply is applied without an error-code
	/// check. A transport failure falls back to the static mission state, and _callback still runs.
	/// </summary>
	public void getMissionList(Action _callback = null)
	{
		if (!FunctionController.I.IsFunctionUnlocked(FunctionType.MISSION))
		{
			return;
		}
		Singleton<HTTPRequest2>.I.RequestAPI<MissionReceiveModel>("/mission/index", HTTP.MakePostParams2(new string[]
		{
			"level",
			PlayerController.sInstance.m_Level.ToString()
		}), new APISuccess<MissionReceiveModel>(delegate(MissionReceiveModel result)
		{
			MissionController.I.SetServerParam(result);
			if (_callback != null)
			{
				_callback();
			}
		}), delegate
		{
			MissionController.I.UpdateStaticMissionState();
			if (_callback != null)
			{
				_callback();
			}
		}, null, true);
	}

	/// <summary>
	/// Loads completed missions when MISSION is unlocked. A server error passes its error list to
	/// _error, and a transport failure passes null. Both callbacks are optional.
	/// </summary>
	public void getCompletedMissionList(Action<MissionCompleteRecvModel> _callback = null, Action<List<string>> _error = null)
	{
		if (!FunctionController.I.IsFunctionUnlocked(FunctionType.MISSION))
		{
			return;
		}
		Singleton<HTTPRequest2>.I.RequestAPI<MissionCompleteRecvModel>("/mission/archived", new APISuccess<MissionCompleteRecvModel>(delegate(MissionCompleteRecvModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				if (_error != null)
				{
					_error(result.error);
				}
			}
			else if (_callback != null)
			{
				_callback(result);
			}
		}), delegate
		{
			if (_error != null)
			{
				_error(null);
			}
		}, null, true);
	}

	/// <summary>
	/// Claims a mission reward. The category picks both the endpoint and the name of the id field.
	/// An unknown category throws before any request is sent.
	/// </summary>
	public void getMissionReward(MissionModel model, Action _callback = null)
	{
		if (!FunctionController.I.IsFunctionUnlocked(FunctionType.MISSION))
		{
			return;
		}
		string api = string.Empty;
		string idKey = string.Empty;
		switch (model.category)
		{
		case MissionModel.Category.DEFAULT:
			api = "/user-mission/complete";
			idKey = "missionId";
			break;
		case MissionModel.Category.DAILY:
			api = "/user-daily-mission/complete";
			idKey = "dailyMissionId";
			break;
		case MissionModel.Category.EVENT:
			api = "/user-event-mission/complete";
			idKey = "eventMissionId";
			break;
		default:
			throw new Exception("Unknown Category.");
		}
		Singleton<HTTPRequest2>.I.RequestAPI<MissionReceiveModel>(api, HTTP.MakePostParams2(new string[]
		{
			"level",
			PlayerController.sInstance.m_Level.ToString(),
			idKey,
			model.mid.ToString(),
			"count",
			model.count.ToString()
		}), new APISuccess<MissionReceiveModel>(delegate(MissionReceiveModel result)
		{
			// A null reply is logged and ignored, so neither the accept dialog nor _callback runs.
			if (result == null)
			{
				Debug.LogError("result is null.");
				return;
			}
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				// When the returned title id is above the local mission level, the accept dialog's
				// close plays the jingle and then opens the level-up dialog. Otherwise it is a
				// plain accept.
				if (result.title.id > MissionController.I.GetLevel())
				{
					UIController.OpenMissionAcceptDialog(MissionAcceptDialog.AcceptType.Accept, model, delegate
					{
						EL_Singleton<SoundManager>.GetInstance().PlayJingle(SoundManager.JINGLE.FishGet);
						UIController.OpenMissionLevelUpDialog(result.title.id, result.title.text);
					});
				}
				else
				{
					UIController.OpenMissionAcceptDialog(MissionAcceptDialog.AcceptType.Accept, model, null);
				}
				// Server parameters are applied after the dialog is requested and before
				// _callback, and the present list reload always follows a clean reply.
				MissionController.I.SetServerParam(result);
				if (_callback != null)
				{
					_callback();
				}
				sInstance.GetPresentList(null, null);
			}
			else
			{
				// A server error is only logged: no dialog, no callback.
				Debug.Log("@@@ WebRequest Failed. " + result.error);
			}
		}), delegate
		{
			UIController.OpenMissionAcceptDialog(MissionAcceptDialog.AcceptType.NetworkError, model, null);
		}, null, true);
	}

	/// <summary>
	/// Sends mission progress for the given models, each reduced to id, category and count and
	/// serialized as a JSON list. The whole call is skipped while MISSION is locked. Errors are
	/// only logged.
	/// </summary>
	public void sendMissionLog(IEnumerable<MissionModel> models, Action onSuccess)
	{
		if (!FunctionController.I.IsFunctionUnlocked(FunctionType.MISSION))
		{
			return;
		}
		Dictionary<string, string> postParams = HTTP.MakePostParams2(new string[]
		{
			"missions",
			Drarivan.JSONSerializer.Serialize<List<UserMissionModel>>(models.Select((MissionModel x) => new UserMissionModel(x.mid, x.category, x.count)).ToList<UserMissionModel>())
		});
		Singleton<HTTPRequest2>.I.RequestAPI<MissionUpdateRecvModel>("/mission/update", postParams, new APISuccess<MissionUpdateRecvModel>(delegate(MissionUpdateRecvModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode != ErrorCode.NON_ERROR)
			{
				Debug.Log("@@@ WebRequest Failed. " + result.error);
			}
			else if (onSuccess != null)
			{
				onSuccess();
			}
		}), delegate
		{
			Debug.Log("@@@ WebRequest Failed. ");
		}, null, true);
	}

	/// <summary>
	/// Starts upgrading the event building target.id. The caller's callbacks go straight to the
	/// transport, with no error handling here.
	/// </summary>
	public void startUpgradeBuilding(UpgradeEventTargetData target, APISuccess<UpgradeEventUpgradeResModel> onSuccess, Action onFail)
	{
		Dictionary<string, string> parms = HTTP.MakePostParams2(new string[]
		{
			"eventUpgradeItemId",
			target.id.ToString()
		});
		Singleton<HTTPRequest2>.I.RequestAPI<UpgradeEventUpgradeResModel>("/user-event-upgrade/start", parms, onSuccess, onFail, null, true);
	}

	/// <summary>
	/// Completes the upgrade for target.upgradeEventItemId, passing the callbacks straight through
	/// as startUpgradeBuilding does.
	/// </summary>
	public void finishUpgradeBuilding(UpgradeEventModel target, APISuccess<UpgradeEventUpgradeResModel> onSuccess, Action onFail)
	{
		Dictionary<string, string> parms = HTTP.MakePostParams2(new string[]
		{
			"eventUpgradeItemId",
			target.upgradeEventItemId.ToString()
		});
		Singleton<HTTPRequest2>.I.RequestAPI<UpgradeEventUpgradeResModel>("/user-event-upgrade/complete", parms, onSuccess, onFail, null, true);
	}

	/// <summary>
	/// Sends maintenance save data: the common blob as it is and the island list serialized to
	/// JSON.
	/// </summary>
	public void maintenanceSaveData(UserBackupModel backup, APISuccess<UserMaintenance> onSuccess, Action onFail)
	{
		Dictionary<string, string> parms = HTTP.MakePostParams2(new string[]
		{
			"common",
			backup.common,
			"islands",
			Drarivan.JSONSerializer.Serialize<List<Drarivan.Models.UserBackupIslandModel>>(backup.islands)
		});
		Singleton<HTTPRequest2>.I.RequestAPI<UserMaintenance>("/user-maintenance/execute", parms, onSuccess, onFail, null, true);
	}

	/// <summary>
	/// Marks maintenance complete on the server. Callbacks are passed straight through.
	/// </summary>
	public void complateMaintenance(APISuccess<EmptyModel> onSuccess, Action onFail)
	{
		Singleton<HTTPRequest2>.I.RequestAPI<EmptyModel>("/user-maintenance/complete", onSuccess, onFail, null, true);
	}

	/// <summary>
	/// Sends a care action for traveler id. SetWaitSignal(false) is called on each of these typed
	/// requests before sending. error.hasError selects the callback, and the panel flag is reset
	/// after either one.
	/// </summary>
	public void ReqTravelerCare(int id, UserTravelerActionTypeModel type, APISuccess<Null> _onSuccess, Action _onFailed)
	{
		this.m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Drarivan.Models.Apis.ReceiveTravelerAction apiRequest = new Drarivan.Models.Apis.ReceiveTravelerAction(id, type);
		apiRequest.SetWaitSignal(false);
		apiRequest.Request(delegate(Drarivan.Error error, Null n, Dictionary<string, string> data)
		{
			if (error.hasError)
			{
				_onFailed();
			}
			else
			{
				_onSuccess(n);
			}
			this.m_VisibleConnectingPanel = true;
		});
	}

	/// <summary>
	/// Same pattern as ReqTravelerCare for assigning the traveler sign.
	/// </summary>
	public void ReqTravelerSetSign(UserTravelerActionTypeModel type, APISuccess<Null> _onSuccess, Action _onFailed)
	{
		this.m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Drarivan.Models.Apis.AssignTravelerAction apiRequest = new Drarivan.Models.Apis.AssignTravelerAction(type);
		apiRequest.SetWaitSignal(false);
		apiRequest.Request(delegate(Drarivan.Error error, Null n, Dictionary<string, string> data)
		{
			if (error.hasError)
			{
				_onFailed();
			}
			else
			{
				_onSuccess(n);
			}
			this.m_VisibleConnectingPanel = true;
		});
	}

	/// <summary>
	/// Locks a traveler mail. The Drarivan.Error object is passed to _onFailed so the caller can
	/// inspect it.
	/// </summary>
	public void ReqFavoriteMail(int mailID, APISuccess<Null> _onSuccess, Action<Drarivan.Error> _onFailed)
	{
		Drarivan.Models.Apis.LockTravelerMail apiRequest = new Drarivan.Models.Apis.LockTravelerMail(mailID);
		apiRequest.SetWaitSignal(false);
		apiRequest.Request(delegate(Drarivan.Error error, Null data)
		{
			if (error.hasError)
			{
				_onFailed(error);
			}
			else
			{
				_onSuccess(data);
			}
		});
	}

	/// <summary>
	/// Unlocks a traveler mail, the reverse of ReqFavoriteMail.
	/// </summary>
	public void ReqUnfavoriteMail(int mailID, APISuccess<Null> _onSuccess, Action<Drarivan.Error> _onFailed)
	{
		Drarivan.Models.Apis.UnLockTravelerMail apiRequest = new Drarivan.Models.Apis.UnLockTravelerMail(mailID);
		apiRequest.SetWaitSignal(false);
		apiRequest.Request(delegate(Drarivan.Error error, Null data)
		{
			if (error.hasError)
			{
				_onFailed(error);
			}
			else
			{
				_onSuccess(data);
			}
		});
	}

	/// <summary>
	/// Sends the traveler off with the time, colour, head and body items. Note that the request's
	/// constructor takes the colour before the two items.
	/// </summary>
	public void ReqTravelerDeparture(int time, ItemList _head, ItemList _body, Color _col, APISuccess<Null> _onSuccess, Action<Drarivan.Error> _onFailed)
	{
		Drarivan.Models.Apis.DepartTraveler apiRequest = new Drarivan.Models.Apis.DepartTraveler(time, _col, _head, _body);
		apiRequest.SetWaitSignal(false);
		apiRequest.Request(delegate(Drarivan.Error error, Null data)
		{
			if (error.hasError)
			{
				_onFailed(error);
			}
			else
			{
				_onSuccess(data);
			}
		});
	}

	/// <summary>
	/// Brings the traveler back and passes the returned traveler model to _onSuccess.
	/// </summary>
	public void ReqTravelerGetPresent(APISuccess<UserTravelerModel> _onSuccess, Action<Drarivan.Error> _onFailed)
	{
		Drarivan.Models.Apis.ReturnTraveler apiRequest = new Drarivan.Models.Apis.ReturnTraveler();
		apiRequest.SetWaitSignal(false);
		apiRequest.Request(delegate(Drarivan.Error error, UserTravelerModel data)
		{
			if (error.hasError)
			{
				_onFailed(error);
			}
			else
			{
				_onSuccess(data);
			}
		});
	}

	/// <summary>
	/// The id is narrowed from long to int for the request object.
	/// </summary>
	public void ReqTravelerGood(long id, APISuccess<List<ItemRewardModel>> _onSuccess, Action<Drarivan.Error> _onFailed)
	{
		Drarivan.Models.Apis.GoodTraveler apiRequest = new Drarivan.Models.Apis.GoodTraveler((int)id);
		apiRequest.SetWaitSignal(false);
		apiRequest.Request(delegate(Drarivan.Error error, List<ItemRewardModel> data)
		{
			if (error.hasError)
			{
				_onFailed(error);
			}
			else
			{
				_onSuccess(data);
			}
		});
	}

	/// <summary>
	/// Collects the traveler book rewards. The extra dictionary from the response is not used.
	/// </summary>
	public void ReqUpdateTravelerRewards(APISuccess<List<RewardModel>> _onSuccess, Action<Drarivan.Error> _onFailed)
	{
		Drarivan.Models.Apis.RewardTravelerBook apiRequest = new Drarivan.Models.Apis.RewardTravelerBook();
		apiRequest.SetWaitSignal(false);
		apiRequest.Request(delegate(Drarivan.Error error, List<RewardModel> rewards, Dictionary<string, string> data)
		{
			if (error.hasError)
			{
				_onFailed(error);
			}
			else
			{
				_onSuccess(rewards);
			}
		});
	}

	/// <summary>
	/// Claims the book achievement reward for an item and count.
	/// </summary>
	public void ReqTravelerReward(ItemList item, int count, APISuccess<RewardModel> _onSuccess, Action<Drarivan.Error> _onFailed)
	{
		Drarivan.Models.Apis.RewardTravelerBookAchievement apiRequest = new Drarivan.Models.Apis.RewardTravelerBookAchievement(item, count);
		apiRequest.SetWaitSignal(false);
		apiRequest.Request(delegate(Drarivan.Error error, Drarivan.Models.ItemRewardModel rewards, Dictionary<string, string> data)
		{
			if (error.hasError)
			{
				_onFailed(error);
			}
			else
			{
				_onSuccess(rewards);
			}
		});
	}

	/// <summary>
	/// Fetches the book achievement list.
	/// </summary>
	public void ReqTravelerRewardList(APISuccess<TravelerBookItemAchievementModel> _onSuccess, Action<Drarivan.Error> _onFailed)
	{
		Drarivan.Models.Apis.GetTravelerBookAchievement apiRequest = new Drarivan.Models.Apis.GetTravelerBookAchievement();
		apiRequest.SetWaitSignal(false);
		apiRequest.Request(delegate(Drarivan.Error error, TravelerBookItemAchievementModel rewards, Dictionary<string, string> data)
		{
			if (error.hasError)
			{
				_onFailed(error);
			}
			else
			{
				_onSuccess(rewards);
			}
		});
	}

	/// <summary>
	/// Trades the given source items for trade id _tradeID.
	/// </summary>
	public void ReqExchange(int _tradeID, List<ExchangeItem.ItemData> _srcItem, APISuccess<ExchangeRewardModel> _onSuccess, Action<Drarivan.Error> _onFailed)
	{
		Drarivan.Models.Apis.ExchangeReward apiRequest = new Drarivan.Models.Apis.ExchangeReward(_tradeID, _srcItem);
		apiRequest.SetWaitSignal(false);
		apiRequest.Request(delegate(Drarivan.Error error, ExchangeRewardModel rewards, Dictionary<string, string> data)
		{
			if (error.hasError)
			{
				_onFailed(error);
			}
			else
			{
				_onSuccess(rewards);
			}
		});
	}

	/// <summary>
	/// Backed by PlayerPrefs "LogEnabled", with 1 as the default, so exception reporting is on
	/// until something stores 0.
	/// </summary>
	public static bool logEnabled
	{
		get
		{
			return PlayerPrefs.GetInt("LogEnabled", 1) != 0;
		}
		set
		{
			PlayerPrefs.SetInt("LogEnabled", (!value) ? 0 : 1);
		}
	}

	/// <summary>
	/// Log handler hooked in Awake. It reports only exceptions, only while logging is enabled, and
	/// skips two known engine messages. An exception whose text equals the last one reported is
	/// dropped, so A, A sends once, while A, B, A sends all three. The report is the message and
	/// the stack trace joined by a newline and sent through sInstance.
	/// </summary>
	private static void SendLog(string _condition, string _stackTrace, LogType _type)
	{
		if (!WebRequest.logEnabled)
		{
			return;
		}
		if (_type != LogType.Exception)
		{
			return;
		}
		if (_condition.StartsWith("There are no audio listeners") || _condition.StartsWith("Font size and style overrides are only supported"))
		{
			return;
		}
		if (_condition == WebRequest.s_BeforeSendLog)
		{
			return;
		}
		WebRequest.s_BeforeSendLog = _condition;
		StringBuilder stringBuilder = new StringBuilder(_condition);
		stringBuilder.Append(Environment.NewLine).Append(_stackTrace);
		string report = stringBuilder.ToString();
		WebRequest.sInstance.sendReport(report);
	}

	/// <summary>
	/// Text of the last exception reported by SendLog, used to drop immediate repeats.
	/// </summary>
	private static string s_BeforeSendLog;

	/// <summary>
	/// Refreshes traveler and hide-and-seek state through a retrying request. On success the
	/// traveler parameters are set up only when present, and the hide-and-seek models are always
	/// replaced. On error both are cleared (null traveler, setup false, null models) before
	/// onFailed. Both callbacks are optional.
	/// </summary>
	public static void Refresh(Action onSuccess, Action onFailed)
	{
		Drarivan.Models.Apis.Refresh apiRequest = new Drarivan.Models.Apis.Refresh();
		apiRequest.SetWaitSignal(false);
		apiRequest.RequestWithRetry(delegate(Drarivan.Error error, Drarivan.Models.Apis.Responses.Refresh refresh)
		{
			if (!error.hasError)
			{
				if (refresh.traveler != null)
				{
					ServerParamManager.I.SetParamTraveler(refresh.traveler);
					ServerParamManager.I.SetupTraveler(true);
				}
				EL_Singleton<HideSeekEventController>.GetInstance().UpdateModel(refresh.hideSeeks);
				if (onSuccess != null)
				{
					onSuccess();
				}
			}
			else
			{
				ServerParamManager.I.SetParamTraveler(null);
				ServerParamManager.I.SetupTraveler(false);
				EL_Singleton<HideSeekEventController>.GetInstance().UpdateModel(null);
				if (onFailed != null)
				{
					onFailed();
				}
			}
		}, 3, 0, 30);
	}

	/// <summary>
	/// Reports the coin campaign state. The change type is sent as its numeric enum value.
	/// </summary>
	public void SendJalrizoCoinCampaignStatus(int eventId, int currentCount, int totalCount, int changeCount, EventArgument.EEventCurrencyFunctionType changeType, int changeParameter)
	{
		this.m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Singleton<HTTPRequest2>.I.RequestAPI<JalrizoCoinCampaignStatusModel>("/event/jalrizocoincampaignstatus", HTTP.MakePostParams2(new string[]
		{
			"eventId",
			eventId.ToString(),
			"currentCount",
			currentCount.ToString(),
			"totalCount",
			totalCount.ToString(),
			"changeCount",
			changeCount.ToString(),
			"changeType",
			((int)changeType).ToString(),
			"changeParameter",
			changeParameter.ToString()
		}), new APISuccess<JalrizoCoinCampaignStatusModel>(delegate(JalrizoCoinCampaignStatusModel result)
		{
			this.m_VisibleConnectingPanel = true;
		}), delegate
		{
			this.m_VisibleConnectingPanel = true;
		}, null, true);
	}

	/// <summary>
	/// Opens news at most once per calendar day for players above level 1, returning true only when
	/// it opens. For example, stored day 45 and today 45 returns false, while today 46 opens the
	/// dialog and stores 46. Only DateTime.Today's day of the year is stored, so the year is not
	/// part of the comparison.
	/// </summary>
	private bool ShowNewsForDaily(int newsId)
	{
		if (PlayerController.GetLevel() <= 1)
		{
			return false;
		}
		int lastShownDay = 0;
		if (PlayerPrefs.HasKey(WebRequest.LAST_SHOW_NEWS_DATE))
		{
			lastShownDay = PlayerPrefs.GetInt(WebRequest.LAST_SHOW_NEWS_DATE);
		}
		DateTime today = DateTime.Today;
		int dayOfYear = today.DayOfYear;
		if (lastShownDay == dayOfYear)
		{
			return false;
		}
		PlayerController.SetLatestNewsId(newsId);
		UIController.sInstance.OpenNewsDialog();
		PlayerPrefs.SetInt(WebRequest.LAST_SHOW_NEWS_DATE, dayOfYear);
		return true;
	}

	/// <summary>
	/// Checks that each backup part parses into its save type before upload. Common data and island
	/// 1 are required, while island 2 is checked only when non-empty. A null result or any
	/// exception logs the failing part and returns false. The ref parameters are not reassigned.
	/// </summary>
	private bool CheckSaveDataBeforeSendBackup(ref string _cmmData, ref BackupIslandList _islandData)
	{
		try
		{
			SaveDataModel_2.CommonSaveData commonSaveData = Drarivan.JSONSerializer.TryDeserialize<SaveDataModel_2.CommonSaveData>(_cmmData);
			if (commonSaveData == null)
			{
				Debug.LogError("CheckSaveDataBeforeSendBackup: TryDeserialize common");
				return false;
			}
		}
		catch (Exception ex)
		{
			Debug.LogError("CheckSaveDataBeforeSendBackup: TryDeserialize common, message=" + ex.ToString());
			return false;
		}
		try
		{
			SaveDataModel_2.FirstIslandData firstIslandData = Drarivan.JSONSerializer.TryDeserialize<SaveDataModel_2.FirstIslandData>(_islandData.island_1);
			if (firstIslandData == null)
			{
				Debug.LogError("CheckSaveDataBeforeSendBackup: TryDeserialize island1");
				return false;
			}
		}
		catch (Exception ex2)
		{
			Debug.LogError("CheckSaveDataBeforeSendBackup: TryDeserialize island1, message=" + ex2.ToString());
			return false;
		}
		if (!string.IsNullOrEmpty(_islandData.island_2))
		{
			try
			{
				SaveDataModel_2.SecondIslandData secondIslandData = Drarivan.JSONSerializer.TryDeserialize<SaveDataModel_2.SecondIslandData>(_islandData.island_2);
				if (secondIslandData == null)
				{
					Debug.LogError("CheckSaveDataBeforeSendBackup: TryDeserialize island2");
					return false;
				}
			}
			catch (Exception ex3)
			{
				Debug.LogError("CheckSaveDataBeforeSendBackup: TryDeserialize island2, message=" + ex3.ToString());
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Same validation and upload as SaveBackupPartial, plus an "Immediate" field set from
	/// BoolToNumber(true). Every outcome is shown through OpenErrorDialog: a localized error with
	/// the error code in brackets, a localized success text, or the error text followed by "(B)" on
	/// transport failure.
	/// </summary>
	public void ImmediateSaveBackupPartial(string _cmmData, BackupIslandList _islandData, int _isAdvancedBackup)
	{
		if (string.IsNullOrEmpty(_cmmData) || _islandData == null)
		{
			UnityEngine.Debug.LogError("Backup Data Error...");
			return;
		}
		if (!this.CheckSaveDataBeforeSendBackup(ref _cmmData, ref _islandData))
		{
			return;
		}
		byte[] bytes = Encoding.UTF8.GetBytes(_cmmData);
		int length = _cmmData.Length;
		bool isImmediate = true;
		Dictionary<string, string> postParams = HTTP.MakePostParams2(new string[]
		{
			"common",
			_cmmData,
			"island1",
			_islandData.island_1,
			"island2",
			_islandData.island_2,
			"isEnableOnlyAdvanced",
			_isAdvancedBackup.ToString(),
			"Immediate",
			CommonFunction.BoolToNumber(isImmediate)
		});
		Singleton<HTTPRequest2>.I.RequestAPI<BackupModel>("/save/backupdivided", postParams, new APISuccess<BackupModel>(delegate(BackupModel result)
		{
			if (result.IsError())
			{
				string errorCodeText = result.GetErrorCode().ToString();
				string errorMessage = GameString.GetString("ImmediateSave_Error", false, true) + "(" + errorCodeText + ")";
				UIController.OpenErrorDialog(errorMessage, null);
			}
			else
			{
				string successMessage = GameString.GetString("ImmediateSave_Success", false, true);
				UIController.OpenErrorDialog(successMessage, null);
			}
			this.m_VisibleConnectingPanel = true;
		}), delegate
		{
			string errorMessage = GameString.GetString("ImmediateSave_Error", false, true) + "(B)";
			UIController.OpenErrorDialog(errorMessage, null);
			this.m_VisibleConnectingPanel = true;
		}, null, true);
	}

	/// <summary>
	/// Logs a voice message's duration with the user id. float.ToString uses the current culture's
	/// number format.
	/// </summary>
	public void SendYoumeVoiceMessageLog(float duration)
	{
		this.m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Singleton<HTTPRequest2>.I.RequestAPI<YoumeVoiceMessageLogModel>("/actionlog/logyoumevoicemsg", HTTP.MakePostParams2(new string[]
		{
			"userid",
			PlayerController.GetUserId().ToString(),
			"duration",
			duration.ToString()
		}), new APISuccess<YoumeVoiceMessageLogModel>(delegate(YoumeVoiceMessageLogModel result)
		{
			this.m_VisibleConnectingPanel = true;
		}), delegate
		{
			this.m_VisibleConnectingPanel = true;
		}, null, true);
	}
}
