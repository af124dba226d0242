using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shelves of the shop (ShopShelf, made from m_ShelfPrefab under this object, one row each):
/// built from ShopData when the shop opens, every category deployed or shown by its button; a
/// category's button shows that category alone. A tapped item is offered in the buy dialog
/// ("DialogSHOPAkindo"), whose buy button takes it: one waiting in the box is taken out to
/// be put back (TouchController's reposit). Any other item is bought: an object to place goes to
/// the island in placing mode (paid for when placed, TouchController), an event item through its
/// event's currency, and a tool, bait, flower seed, rod or animal is paid for and given at once (for rubies
/// through the server: WebRequest.CheckRuby); a new cat, an extension or the cat shop's colour is
/// paid for and bought through GameController's purchase of its own. The belongings screen's
/// shelves are the same controller named "DetailShelfController".
/// </summary>
public class ShopShelfController : MonoBehaviour
{
	private const string SHOP_DIALOG_NAME = "DialogSHOP";
	private const string AKINDO_DIALOG_NAME = "DialogSHOPAkindo";

	[SerializeField]
	private ShopShelf m_ShelfPrefab;
	[SerializeField]
	private float m_ShelfHeight = 240f;

	private List<ShopShelf> m_Shelves = new List<ShopShelf>();

	private void OnEnable()
	{
		Build(null);
	}

	/// <summary>Fills the shelves: every category (category null) or the one category.</summary>
	public void Build(string category)
	{
		foreach (ShopShelf shelf in m_Shelves)
		{
			if (shelf != null)
			{
				// Out of the shop at once: its items wait for the frame's end to go.
				shelf.transform.parent = null;
				shelf.Destroy();
			}
		}
		m_Shelves.Clear();
		if (m_ShelfPrefab == null || GameController.sInstance == null)
		{
			return;
		}
		ShopData shopData = new ShopData();
		List<ShopShelf.Data> shelves = (category == null) ? shopData.GetShopItemData() : shopData.GetShopCategoryData(category);
		HashSet<ItemList> newItems = PlayerController.GetNewShopItemList();
		foreach (ShopShelf.Data data in shelves)
		{
			ShopShelf shelf = Instantiate(m_ShelfPrefab);
			shelf.transform.parent = transform;
			shelf.transform.localPosition = new Vector3(0f, -m_ShelfHeight * m_Shelves.Count, 0f);
			shelf.transform.localScale = Vector3.one;
			shelf.CreateShelf(this, data, newItems, OnTapItem, OnTapCategory);
			m_Shelves.Add(shelf);
		}
		ShopDialog dialog = GetComponentInParent<ShopDialog>();
		if (dialog != null)
		{
			dialog.SetShelfCount(m_Shelves.Count, m_ShelfHeight);
		}
	}

	public void OnTapCategory(string category)
	{
		Build(category);
	}

	/// <summary>
	/// Offers the tapped item (its number) in the buy dialog: its buy button buys it, its other
	/// button tells the tutorials it was not bought.
	/// </summary>
	public void OnTapItem(int itemId)
	{
		ItemList item = (ItemList)itemId;
		if (GameController.GetItemParam(item) == null)
		{
			return;
		}
		UIController.GetDialog<ShopAkindoDialog>(AKINDO_DIALOG_NAME).SetUI(item, AkindoShopType.Default, offered => _Purchase(item, offered),
			() => TutorialController.OnShopButtonReleased("NonPurchaseButton", item.ToString()));
		UIController.OpenDialog(AKINDO_DIALOG_NAME, true);
	}

	/// <summary>Buys the tapped item (the dialog offers a ship's extension as the ship it gives, at that ship's price).</summary>
	private void _Purchase(ItemList item, ItemList offered)
	{
		UIController.CloseDialogNonAnimation(AKINDO_DIALOG_NAME);
		ItemListParam.InnerClass param = GameController.GetItemParam(item);
		// One the player put in the box comes out of it to be put back, not bought again.
		if (PlayerController.GetCountInBox(item) > 0)
		{
			UIController.CloseDialog(SHOP_DIALOG_NAME);
			GameController.sInstance.ItemReposit(item, false, Vector2Int.minValue, true);
			return;
		}
		if (GameController.GetEventCurrencyPrice(item) > 0)
		{
			EventFunction.OnTappedShopDlgPurchaseButton(SHOP_DIALOG_NAME, item);
			return;
		}
		int rubyPrice = GameController.GetRubyPrice(item);
		switch (param.ShopType)
		{
		case ShopType.TOOL:
		case ShopType.FISHINGBAIT:
		case ShopType.FLOWERSEED:
		case ShopType.FISHINGROD:
		case ShopType.ANIMAL:
			if (rubyPrice > 0)
			{
				UseRubyType type = (param.ShopType == ShopType.FISHINGROD) ? UseRubyType.buy_fishingrod : UseRubyType.buy_animal;
				WebRequest.sInstance.CheckRuby(type.ToString(), rubyPrice.ToString(), item);
				return;
			}
			if (_PayCoins(item))
			{
				// A bought animal goes to a pen of its kind with room (the camera goes there first).
				if (ItemUtility.IsAnimalItem(item))
				{
					UIController.CloseDialog(SHOP_DIALOG_NAME);
					GameController.sInstance.ActivateAnimal(item);
					return;
				}
				// A ten-piece set (the shop shows it as ten of its tool) gives ten of the tool.
				if (item == ItemList.AX10 || item == ItemList.PICKAX10)
				{
					ItemUtility.AddItem(item == ItemList.AX10 ? ItemList.AX : ItemList.PICKAX, 10);
					return;
				}
				if (param.ShopType == ShopType.FISHINGROD)
				{
					FishingController.BuyRod(item.ToString());
					return;
				}
				ItemUtility.AddItem(item, 1);
			}
			return;
		}
		System.Action purchase = _GetOwnPurchase(item);
		if (purchase != null)
		{
			if (_PayCoins(offered))
			{
				UIController.CloseDialog(SHOP_DIALOG_NAME);
				purchase();
			}
			return;
		}
		UIController.CloseDialog(SHOP_DIALOG_NAME);
		GameController.sInstance.ItemPurchase(item, rubyPrice > 0, false, Vector2Int.minValue);
	}

	/// <summary>
	/// What is bought through a purchase of its own: a new cat (one more of the player's), the shop's
	/// or the cruise ship's extension, the cat shop's colour.
	/// </summary>
	private static System.Action _GetOwnPurchase(ItemList item)
	{
		GameController game = GameController.sInstance;
		switch (item)
		{
		case ItemList.DRARIVAN:
			return () =>
			{
				PlayerController.AddAllCatCount(1);
				game.DrarivanPurchase();
			};
		case ItemList.EXTENDSHOP:
			return game.ShopExtendPurchase;
		case ItemList.CRUISESHIP_EXTEND:
			return game.CruiseShipExtendPurchase;
		}
		return ItemUtility.IsSecondIslandCatShop(item) ? () => game.Island2CatShopColorChangePurchase(item) : (System.Action)null;
	}

	/// <summary>
	/// Pays the coin price (what has none, its cat coin price, shown at once); without the coins or
	/// cat coins, says how many are missing, and tells whether it was paid.
	/// </summary>
	private bool _PayCoins(ItemList item)
	{
		int coin = GameController.GetCoinPrice(item);
		int catCoin = GameController.GetCatCoinPrice(item);
		if (coin == 0 && catCoin > 0)
		{
			if (PlayerController.SubCatCoin(catCoin, "Purchase") >= 0)
			{
				PlayerController.AddDisplayCatCoin(-catCoin, true);
				return true;
			}
			Dictionary<string, int> need = new Dictionary<string, int>();
			need.Add("ItemId", (int)ItemList.CATCOIN);
			need.Add("NeedCount", catCoin - PlayerController.GetCatCoin());
			UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_ITEM, need);
			return false;
		}
		if (!PlayerController.HasMoney(-coin))
		{
			Dictionary<string, int> lost = new Dictionary<string, int>();
			lost.Add("LostMoney", Mathf.Abs((int)PlayerController.GetMoney() - coin));
			UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_MONEY, lost);
			return false;
		}
		PlayerController.AddMoney(-coin, true, "Purchase");
		PlayerController.AddDummyMoney(-coin, true);
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Casher);
		return true;
	}
}
