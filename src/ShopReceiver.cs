/*
 * Holds store price data and handles a finished purchase. ReceiveItemPriceData replaces the price
 * list from JSON, and GetItemMarketPriceByProductId then searches that list by sku. buyItem
 * releases the add-ruby dialog's protection, and for a non-empty item id it reports the purchase
 * to Adjust, refreshes user data and shows a success dialog.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using com.adjust.sdk;
using Drarivan;

public class ShopReceiver : Singleton<ShopReceiver>
{
	public ItemPriceSetList ItemPrices;

	// ============================================
	// Public methods

	protected override void Initialize ()
	{

	}
	void Start ()
	{
		// The receiver survives scene changes, while Singleton.Awake destroys any later duplicate.
		DontDestroyOnLoad (gameObject);
	}

	public void ReceiveItemPriceData (string json)
	{
		ItemPrices.ItemList.Clear ();
		// The whole ItemPrices object is replaced, not only its list.
		ItemPrices = JSONSerializer.Deserialize<ItemPriceSetList> (json);
	}

	public ItemPriceSet GetItemMarketPriceByProductId (string productId)
	{
		// Returns the first entry whose sku equals productId, or null when none does.
		var info = ItemPrices.ItemList.Find (c => c.sku == productId);

		if (info != null) {
			return info;
		}

		return null;
	}

	public void buyItem (string itemId)
	{
		AddRubyDialog adRubyDialog = UIController.GetDialog<AddRubyDialog> ("DialogAddRuby");
		if (adRubyDialog != null) {
			// Protection is switched off before the id check, so even a null or empty id releases
			// the dialog.
			adRubyDialog.SetProtectActive(false);
		}

		if (!string.IsNullOrEmpty (itemId)) {
			Debug.Log ("BUYITEM:" + itemId);
			if (adRubyDialog != null) {
				// Adjust is told only when the dialog exists to supply the product list.
				SendToAdjust(adRubyDialog.ItemList, itemId);
			}
			WebRequest.sInstance.GetUserDataAndUpdatePurchase ();
			UIController.OpenOkDialogStartCoroutine (null, GameString.GetString ("PURCHASE_SUCCESS", false, true), null, null, false, false);
			Native.TrackPageView ("/PurchaseCompletion");
		}
	}

	void SendToAdjust (PurchaseItemListModel m_ItemList, string aProductName)
	{
		string eventToken = string.Empty;
		// The product's position among the first six goldItems picks the event token.
		if (aProductName == m_ItemList.goldItems [0].productId) {
			eventToken = "ADJUST_EVENT_TOKEN_STAR_PURCHASE_5";
		} else if (aProductName == m_ItemList.goldItems [1].productId) {
			eventToken = "ADJUST_EVENT_TOKEN_STAR_PURCHASE_10";
		} else if (aProductName == m_ItemList.goldItems [2].productId) {
			eventToken = "ADJUST_EVENT_TOKEN_STAR_PURCHASE_30";
		} else if (aProductName == m_ItemList.goldItems [3].productId) {
			eventToken = "ADJUST_EVENT_TOKEN_STAR_PURCHASE_50";
		} else if (aProductName == m_ItemList.goldItems [4].productId) {
			eventToken = "ADJUST_EVENT_TOKEN_STAR_PURCHASE_100";
		} else if (aProductName == m_ItemList.goldItems [5].productId) {
			eventToken = "ADJUST_EVENT_TOKEN_STAR_PURCHASE_200";
		}

		AdjustEvent adjEvent = new AdjustEvent (eventToken);
		Adjust.trackEvent (adjEvent);

		//リワード課金済みフラグが立っていなかったら
		//リワード報酬回収時の課金として計測する。
		if (!GameController.sInstance.m_isUserPurchased) {
			// Sends the ad reward event in addition to the purchase event above.
			SendAddCallBack ();
		}
	}

	void SendAddCallBack ()
	{
		AdjustEvent adjEvent = new AdjustEvent ("ADJUST_EVENT_TOKEN_AD_REWARD");
		Adjust.trackEvent (adjEvent);
	}
}

[Serializable]
public class ItemPriceSetList
{
	public List<ItemPriceSet> ItemList;
}

[Serializable]
public class ItemPriceSet
{
	/// <summary>
	/// Matched against the product id in GetItemMarketPriceByProductId.
	/// </summary>
	public string sku;
	public string price;
	public string title;
	public string description;
}
