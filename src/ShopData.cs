// ShopData
using System;
using System.Linq;
using System.Collections.Generic;
using Drarivan.Models;
using UnityEngine;

//  ショップのデータを作成する
//------------------------
public class ShopData {
	/// <summary>
	/// Shelf capacity. When a shelf reaches this many items it is closed and a new one is started.
	/// Layouts that are not IsDeploy stop one item short, so their single shelf never holds more
	/// than three items.
	/// </summary>
	private readonly int SHOP_ITEM_MAX_NUM_IN_SHELF		= 4;
	/// <summary>
	/// Locked items are placed on shelves only when the player level is at least this value. Below
	/// it they are still collected into the locked lists, but they are then discarded.
	/// </summary>
	private readonly int SHOW_LOCKED_ITEM_LEVEL			= 10;
	/// <summary>
	/// Shop types left out when the box category is rebuilt in GetShopCategoryData, even if the
	/// player holds such items in the box.
	/// </summary>
	private readonly List<ShopType> IGNORE_BOX_ITEM = new List<ShopType>() { ShopType.EASEL };

	/// <summary>ワンオブジェクト（箱アイテム）のカテゴリ名.</summary>
	public static readonly string BOX_ITEM_CATEGORY_NAME = "BOXITEM";
#region 商品情報 作成
	/// <summary>
	/// The layout list depends on the current map. SECOND_MAP has its own list, and any other map
	/// type falls back to the default ShopLayoutList.
	/// </summary>
	private static List<ShopLayoutModel> GetShopLayoutData()
	{
		if (PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP)
		{
			return ShopLayoutSettings.I.ShopLayoutData.secondLayout;
		}

		return ShopLayoutSettings.I.ShopLayoutData.ShopLayoutList;
	}

	/// <summary>
	/// Scans the current map's layouts in order and returns the parts list of the first entry whose
	/// item equals target. That list is returned as stored, not copied. On a miss it returns a new
	/// empty list, so callers get a list in both cases.
	/// </summary>
	public static List<StoreBuildingCategoryItemPartModel> GetItemPartModel(ItemList target)
	{
		var layoutList = GetShopLayoutData();
		for (var i = 0; i < layoutList.Count; i++)
		{
			var itemNoList = layoutList[i].items;
			for(var j = 0; j < itemNoList.Count; j++)
			{
				if (itemNoList[j].item == target)
				{
					return itemNoList[j].parts;
				}
			}
		}
		return new List<StoreBuildingCategoryItemPartModel>();
	}

	// ショップのアイテムデータを作成する
	// (カテゴリのデータは別メソッドを使用)
	public List<ShopShelf.Data> GetShopItemData() {

		// With no layout settings the result is an empty, indexed list. Otherwise each non-box
		// layout is turned into shelves, and all shelves are concatenated in layout order before
		// indices are assigned.
		if (ShopLayoutSettings.I.ShopLayoutData == null) {
			return SetShelfIndex(new List<ShopShelf.Data>());
		}

		var shopItemList = new List<ShopShelf.Data>();
		List<ShopLayoutModel> shopLayoutDatas = GetShopLayoutData();
		// A null layout list for the current map is logged, and an empty list is returned.
		if(shopLayoutDatas == null) {
			Debug.LogError("shopLayoutDatas is null");
			return SetShelfIndex(shopItemList);
		}
		foreach(ShopLayoutModel currentLayoutInfo in GetShopLayoutData()) {

			// Null layout entries are skipped, so one bad entry does not drop the rest of the
			// shop.
			if(currentLayoutInfo == null) {
				continue;
			}

			// 箱アイテムのカテゴリは動的に作成するので飛ばす
			if(currentLayoutInfo.isBox) {
				continue;
			}
			List<ShopShelf.Data> newItemlist = new List<ShopShelf.Data>();
			List<ShopItem.Data> lockedItemDataList = new List<ShopItem.Data>();
			List<ShopItem.Data> lockedFishingItemDataList = new List<ShopItem.Data>();
			List<ShopItem.Data> lockedRankingItemDataList = new List<ShopItem.Data>();
			// Each layout starts with a fresh shelf from the constructor. Shelves created later in
			// the loops get an empty badge and label name and a "NONE" label type explicitly,
			// while the first shelf keeps whatever the constructor set.
			ShopShelf.Data data = new ShopShelf.Data(currentLayoutInfo);

			foreach(StoreBuildingCategoryItemModel currItemLayoutInfo in currentLayoutInfo.items) {

				// 表示する対象が無い
				if(currItemLayoutInfo.param == null) {
					continue;
				}

				// An entry is dropped when its shop data is null, its display type is NONE, its
				// item parameters are missing, or the function type it belongs to is not unlocked.
				ItemList itemId = currItemLayoutInfo.param.ObjectName;
				ItemListParam.InnerClass itemInfo = GameController.GetItemParam(itemId);

				// アイテムレイアウトの生成
				ShopItem.Data newItemdata = CreateShopItemDataById((int)itemId);

				// アイテムの情報が取得できない、表示しないアイテム、無いならスルー
				if(newItemdata == null || newItemdata.m_displayType == ShopItem.DisplayType.NONE || itemInfo == null || !FunctionController.I.IsFunctionUnlocked(itemInfo.FunctionType)) {
					continue;
				}

				// 解放条件を満たしていない場合は対象です。
				if(newItemdata.m_displayType == ShopItem.DisplayType.SHOP_LOCKED) {

					// Locked items are split three ways. If both the player unlock level and the
					// fishing unlock level are above zero, the item goes to the ranking list. If
					// only the player level is above zero, it goes to the level list. Everything
					// else, including both levels at zero, goes to the fishing list.
					if (GetUnlockLevel(itemId) > 0 && GetUnlockFishingLevel(itemId) > 0)
					{
						lockedRankingItemDataList.Add(newItemdata);
					}
					else if(GetUnlockLevel(itemId) > 0)
					{
						lockedItemDataList.Add(newItemdata);
					}
					else
					{
						lockedFishingItemDataList.Add(newItemdata);
					}
				} else {

					// 一つの棚に４つ以上入らないようにチェック
					if(!currentLayoutInfo.IsDeploy && data.m_itemDataList.Count == (SHOP_ITEM_MAX_NUM_IN_SHELF - 1)) {
						// For non-deployed layouts the shelf closes at three items, and later
						// unlocked items are skipped. Because the count never reaches four here,
						// data is never set to null for such layouts.
						continue;
					}

					// 対象がいない場合は作成
					if(data == null) {
						// Recreates the shelf after a full one was pushed. This only happens in
						// deployed layouts, where shelves can fill to four.
						data = new ShopShelf.Data(currentLayoutInfo);
						data.m_badgeName = string.Empty;
						data.m_labelType = "NONE";
						data.m_labelName = string.Empty;
					}
					// 解放条件を満たしている場合のみ箱内dataに追加
					if(itemInfo.IsUnlocked() || IsInBox(itemInfo.ObjectName)) {
						// Items that are not SHOP_LOCKED still need IsUnlocked or a copy in the
						// box to be shelved. Otherwise they are silently dropped.
						data.m_itemDataList.Add(newItemdata);
						// 一つの棚には「４つ」のアイテム
						if(data.m_itemDataList.Count == SHOP_ITEM_MAX_NUM_IN_SHELF) {
							// A full shelf is pushed, and data is set to null so the next item
							// triggers a new shelf for this layout.
							newItemlist.Add(data);
							data = null;
						}
					}
				}
			}

			// 解放条件を満たしていないものをソート
			if(PlayerController.GetLevel() >= SHOW_LOCKED_ITEM_LEVEL) {
				// List.Sort is not stable, so locked items with equal unlock levels may come out
				// in any order relative to each other.
				lockedItemDataList.Sort(CompareByUnlockLevel);
				lockedFishingItemDataList.Sort(CompareByUnlockFishingLevel);

				// Remembers the last locked item placed, so only items sharing the first (lowest)
				// unlock level are shown.
				ShopItem.Data lockedBackupItem = null;
				foreach(ShopItem.Data lockedItemData in lockedItemDataList) {
					// IsDeploy is tested first. For deployed layouts the null data check below is
					// reached instead. For non-deployed layouts data is never null because their
					// shelf never fills to four.
					if(!currentLayoutInfo.IsDeploy && data.m_itemDataList.Count == (SHOP_ITEM_MAX_NUM_IN_SHELF - 1)) {
						break;
					}
					// This stops at the first change of unlock level. With sorted levels 12, 12,
					// 15, only the two level-12 items are shown, and the level-15 item waits until
					// those unlock.
					if(lockedBackupItem != null && lockedBackupItem.m_unlockLevel != lockedItemData.m_unlockLevel) {
						break;
					}
					// 対象がいない場合は作成
					if(data == null) {
						data = new ShopShelf.Data(currentLayoutInfo);
						data.m_badgeName = string.Empty;
						data.m_labelType = "NONE";
						data.m_labelName = string.Empty;
					}
					if(lockedItemData != null) {
						data.m_itemDataList.Add(lockedItemData);
						lockedBackupItem = lockedItemData;
					}
					if(data.m_itemDataList.Count == SHOP_ITEM_MAX_NUM_IN_SHELF) {
						newItemlist.Add(data);
						data = null;
					}
				}

				// Fishing-level and ranking locked items appear only after FishingController
				// reports HasExtended. Otherwise only player-level locked items are shown.
				if (FishingController.sInstance.HasExtended())
				{
					lockedBackupItem = null;
					// Same lowest-level grouping as above, but keyed on m_unlockFishingLevel. The
					// tracker is reset so the previous loop's last item does not cut this list
					// short.
					foreach(ShopItem.Data lockedItemData in lockedFishingItemDataList) {
						if(!currentLayoutInfo.IsDeploy && data.m_itemDataList.Count == (SHOP_ITEM_MAX_NUM_IN_SHELF - 1)) {
							break;
						}
						if(lockedBackupItem != null && lockedBackupItem.m_unlockFishingLevel != lockedItemData.m_unlockFishingLevel) {
							break;
						}
						// 対象がいない場合は作成
						if(data == null) {
							data = new ShopShelf.Data(currentLayoutInfo);
							data.m_badgeName = string.Empty;
							data.m_labelType = "NONE";
							data.m_labelName = string.Empty;
						}
						if(lockedItemData != null) {
							data.m_itemDataList.Add(lockedItemData);
							lockedBackupItem = lockedItemData;
						}
						if(data.m_itemDataList.Count == SHOP_ITEM_MAX_NUM_IN_SHELF) {
							newItemlist.Add(data);
							data = null;
						}
					}
					
					// Ranking items are not sorted and are not grouped by level. Every one is
					// appended, up to the non-deployed three-item cap.
					foreach(ShopItem.Data lockedItemData in lockedRankingItemDataList) {
						if(!currentLayoutInfo.IsDeploy && data.m_itemDataList.Count == (SHOP_ITEM_MAX_NUM_IN_SHELF - 1)) {
							break;
						}
						// 対象がいない場合は作成
						if(data == null) {
							data = new ShopShelf.Data(currentLayoutInfo);
							data.m_badgeName = string.Empty;
							data.m_labelType = "NONE";
							data.m_labelName = string.Empty;
						}
						if(lockedItemData != null) {
							data.m_itemDataList.Add(lockedItemData);
							lockedBackupItem = lockedItemData;
						}
						if(data.m_itemDataList.Count == SHOP_ITEM_MAX_NUM_IN_SHELF) {
							newItemlist.Add(data);
							data = null;
						}
					}
				}
			}
			// 中途半端に入っているなら最後に追加
			if(data != null && data.m_itemDataList.Count > 0) {
				newItemlist.Add(data);
				data = null;
			}

			// 最後に上記で作ったデータを入れる
			foreach(ShopShelf.Data currentShelfData in newItemlist) {
				shopItemList.Add(currentShelfData);
			}
		}

		// Indices are assigned across all layouts together, numbered 0, 1, 2 and so on over the
		// whole result.
		return SetShelfIndex(shopItemList);
	}

	// 指定したカテゴリの商品情報を作成する
	public List<ShopShelf.Data> GetShopCategoryData(string category) {

		// 追加する商品一覧
		List<ShopShelf.Data> retList = new List<ShopShelf.Data>();
		// Builds the shelves of the first layout whose Category equals category. Deployed or not,
		// this view has no three-item cap, and every returned shelf is marked deployed. Box
		// layouts are rebuilt on every call, even when another category is requested, up to the
		// layout where the match is found.
		List<ShopLayoutModel> shopLayoutDatas = GetShopLayoutData();

		if(ShopLayoutSettings.I.ShopLayoutData != null) {
			foreach(ShopLayoutModel currentLayoutInfo in shopLayoutDatas) {

				// 箱アイテムのカテゴリは動的に作成
				if(currentLayoutInfo.isBox) {
					// 作成したボックスの中身を、BOX_NUMBERデータに入れる
					SortedDictionary<ItemList, int> boxDictionary = new SortedDictionary<ItemList, int>(PlayerController.GetBox());

					// とってきた箱CDPの情報をBOX_NUMBERデータに入れる
					var boxCustomList = CustomDecoPartsUtil.GetInBoxCDP();

					// Merges the player's box contents with the custom deco parts held in the box
					// into one dictionary, which is sorted by item enum value.
					for(int index = 0; index < boxCustomList.Count; ++index) {
						// SortedDictionary.Add throws ArgumentException if a custom deco part key
						// is already present from PlayerController.GetBox.
						boxDictionary.Add(boxCustomList[index].Key, boxCustomList[index].Value);
					}

					// This modifies the shared layout settings in place. The box layout's item
					// list is replaced by the current box contents on every call.
					currentLayoutInfo.items.Clear();

					// Keys come in ascending order and each is inserted at index 0, so the rebuilt
					// list ends up in descending item order.
					foreach(var item in boxDictionary) {
						if(item.Key == ItemList.NONE) {
							continue;
						}

						ItemListParam.InnerClass itemInfo = GameController.GetItemParam(item.Key);
						// Items whose shop type is in IGNORE_BOX_ITEM are not listed in the box
						// category.
						if(itemInfo != null && IGNORE_BOX_ITEM.Contains(itemInfo.ShopType))
						{
							continue;
						}

						// Each box entry becomes a layout item built from the item's ObjectId. The
						// lookup runs again here, without a null check.
						currentLayoutInfo.items.Insert(0, new StoreBuildingCategoryItemModel(GameController.GetItemParam(item.Key).ObjectId));
					}
				}

				// 1カテゴリの商品数が0ならスルー
				if(currentLayoutInfo.items.Count <= 0) {
					// Empty layouts are skipped before the category check. An empty box layout
					// therefore never matches, and the result is an empty list.
					continue;
				}

				// 指定したカテゴリかどうか
				if(currentLayoutInfo.Category.Equals(category)) {
					List<ShopShelf.Data> newItemlist = new List<ShopShelf.Data>();
					List<ShopItem.Data> lockedItemDataList = new List<ShopItem.Data>();
					List<ShopItem.Data> lockedFishingItemDataList = new List<ShopItem.Data>();
					List<ShopItem.Data> lockedRankingItemDataList = new List<ShopItem.Data>();
					// The query below is lazy. CreateShopItemDataById and GetItemParam run for
					// each entry as the foreach reaches it, and entries with null param are
					// filtered out first.
					ShopShelf.Data data = new ShopShelf.Data(currentLayoutInfo);

					// アイテムレイアウトの順列一覧
					foreach (var itemKVP in
						currentLayoutInfo.items.Where(currItemLayoutInfo => currItemLayoutInfo.param != null).Select(currItemLayoutInfo => new
						{
							Id = (int) currItemLayoutInfo.param.ObjectName,
							Info = GameController.GetItemParam(currItemLayoutInfo.param.ObjectName),
							Data = CreateShopItemDataById((int) currItemLayoutInfo.param.ObjectName)
						}))
					{
						// アイテムの情報が取得できない、表示しないアイテム、無いならスルー
						if(itemKVP.Data == null || itemKVP.Data.m_displayType == ShopItem.DisplayType.NONE || itemKVP.Info == null || !FunctionController.I.IsFunctionUnlocked(itemKVP.Info.FunctionType))
						{
							continue;
						}

						// 解放条件を満たしていない場合は対象です。
						if(itemKVP.Data.m_displayType == ShopItem.DisplayType.SHOP_LOCKED) {

							// The same three-way split as in GetShopItemData: both levels above
							// zero goes to ranking, player level only goes to the level list, and
							// anything else goes to the fishing list.
							if (GetUnlockLevel((ItemList)itemKVP.Id) > 0 && GetUnlockFishingLevel((ItemList)itemKVP.Id) > 0)
							{
								lockedRankingItemDataList.Add(itemKVP.Data);
							}
							else if(GetUnlockLevel((ItemList)itemKVP.Id) > 0)
							{
								lockedItemDataList.Add(itemKVP.Data);
							}
							else
							{
								lockedFishingItemDataList.Add(itemKVP.Data);
							}
						} else {

							// 対象がいない場合は作成
							if(data == null) {
								// Recreates the shelf after a full one was pushed. Here shelves
								// can fill to four, so this branch is reached whenever a category
								// has more than four items.
								data = new ShopShelf.Data(currentLayoutInfo);
								data.m_badgeName = string.Empty;
								data.m_labelType = "NONE";
								data.m_labelName = string.Empty;
							}
							// 解放条件を満たしているか、箱内にあるかをチェック
							if(itemKVP.Info.IsUnlocked() || IsInBox(itemKVP.Info.ObjectName)) {
								// Shelved only if unlocked or present in the box. Other non-locked
								// items are dropped.
								data.m_itemDataList.Add(itemKVP.Data);

								// 一つの棚には「４つ」のアイテム
								if(data.m_itemDataList.Count == SHOP_ITEM_MAX_NUM_IN_SHELF) {
									newItemlist.Add(data);
									data = null;
								}
							}
						}
					}

					// 解放条件を満たしていないものをソート
					if(PlayerController.GetLevel() >= SHOW_LOCKED_ITEM_LEVEL) {
						// Sorted ascending by level with nulls last. The sort is unstable, so ties
						// keep no guaranteed order.
						lockedItemDataList.Sort(CompareByUnlockLevel);
						lockedFishingItemDataList.Sort(CompareByUnlockFishingLevel);

						ShopItem.Data lockedBackupItem = null;
						// There is no capacity break in this view. Only the change of unlock level
						// ends the loop, so every locked item at the lowest level is shown across
						// as many shelves as needed.
						foreach(ShopItem.Data lockedItemData in lockedItemDataList) {
							if(lockedBackupItem != null && lockedBackupItem.m_unlockLevel != lockedItemData.m_unlockLevel) {
								break;
							}
							// 対象がいない場合は作成
							if(data == null) {
								data = new ShopShelf.Data(currentLayoutInfo);
								data.m_badgeName = string.Empty;
								data.m_labelType = "NONE";
								data.m_labelName = string.Empty;
							}
							if(lockedItemData != null) {
								data.m_itemDataList.Add(lockedItemData);
								lockedBackupItem = lockedItemData;
							}
							if(data.m_itemDataList.Count == SHOP_ITEM_MAX_NUM_IN_SHELF) {
								newItemlist.Add(data);
								data = null;
							}
						}
						if (FishingController.sInstance.HasExtended())
						{
							lockedBackupItem = null;
							// Fishing items are grouped by the lowest fishing unlock level, and
							// the tracker was reset just above.
							foreach(ShopItem.Data lockedItemData in lockedFishingItemDataList) {
								if(lockedBackupItem != null && lockedBackupItem.m_unlockFishingLevel != lockedItemData.m_unlockFishingLevel) {
									break;
								}
								// 対象がいない場合は作成
								if(data == null) {
									data = new ShopShelf.Data(currentLayoutInfo);
									data.m_badgeName = string.Empty;
									data.m_labelType = "NONE";
									data.m_labelName = string.Empty;
								}
								if(lockedItemData != null) {
									data.m_itemDataList.Add(lockedItemData);
									lockedBackupItem = lockedItemData;
								}
								if(data.m_itemDataList.Count == SHOP_ITEM_MAX_NUM_IN_SHELF) {
									newItemlist.Add(data);
									data = null;
								}
							}
							
							// Every ranking item is appended, unsorted and without grouping.
							foreach(ShopItem.Data lockedItemData in lockedRankingItemDataList) {
								// 対象がいない場合は作成
								if(data == null) {
									data = new ShopShelf.Data(currentLayoutInfo);
									data.m_badgeName = string.Empty;
									data.m_labelType = "NONE";
									data.m_labelName = string.Empty;
								}
								if(lockedItemData != null) {
									data.m_itemDataList.Add(lockedItemData);
									lockedBackupItem = lockedItemData;
								}
								if(data.m_itemDataList.Count == SHOP_ITEM_MAX_NUM_IN_SHELF) {
									newItemlist.Add(data);
									data = null;
								}
							}
						}
					}
					// 中途半端に入っているなら最後に追加
					if(data != null && data.m_itemDataList.Count > 0) {
						// A partly filled last shelf is kept, and an empty one is dropped.
						newItemlist.Add(data);
						data = null;
					}

					// 最後に上記で作ったデータを入れる
					foreach(ShopShelf.Data currentShelfData in newItemlist) {
						// Every shelf returned by this method is flagged deployed, whatever the
						// layout's own IsDeploy value.
						currentShelfData.m_isDeploy = true;
						retList.Add(currentShelfData);
					}
					// Only the first layout with a matching category is used. Later layouts with
					// the same category are ignored.
					break;
				}
			}
		}

		// When no category matches or the settings are missing, this returns an empty list.
		return SetShelfIndex(retList);
	}

	// 商品一覧に値を入れる
	private List<ShopShelf.Data> SetShelfIndex(List<ShopShelf.Data> dataList) {
		// Writes 0-based positions in list order into each shelf and returns the same list
		// instance. An empty list is returned unchanged.
		int index = 0;
		foreach(ShopShelf.Data data in dataList) {
			data.m_index = index;
			index++;
		}

		return dataList;
	}

	// 個別の商品情報を作成する
	private ShopItem.Data CreateShopItemDataById(int itemId) {

		// m_itemId keeps the requested id. The id used below may be remapped, so prices, levels,
		// display state and sold-out state can describe a different item than m_itemId.
		ShopItem.Data retItemdata = new ShopItem.Data();

		retItemdata.m_itemId = itemId;
		retItemdata.m_purchaseType = ShopPurchaseType.NONE;

		// 固有変換
		if((ItemList)itemId == ItemList.CRUISESHIP_EXTEND)
		{
			// CRUISESHIP_EXTEND is resolved to the cruise ship item for the level returned by
			// GetCruiseShipLevel(1). If no data is found, the original id stays in use.
			ItemListParam.InnerClass ret = GameController.GetCruiseShipData(MapController.GetCruiseShipLevel(1));
			if(ret != null)
			{
				itemId = (int)ret.ObjectName;
			}
		}

		// 購入タイプ（固有引数）
		int itemCoinPrice = GameController.GetCoinPrice((ItemList)itemId);
		int itemRubyPrice = GameController.GetRubyPrice((ItemList)itemId);
		int itemCatCoinPrice = GameController.GetCatCoinPrice((ItemList)itemId);

		// コインのみ
		if(1 <= itemCoinPrice && itemRubyPrice <= 0 && itemCatCoinPrice <= 0) {
			// Coin only. For example coin 500, ruby 0 and cat coin 0 give COIN with m_price 500.
			retItemdata.m_purchaseType = ShopPurchaseType.COIN;
			retItemdata.m_price = itemCoinPrice;
		}
		// ルビーのみ
		else if(itemCoinPrice <= 0 && 1 <= itemRubyPrice && itemCatCoinPrice <= 0) {
			retItemdata.m_purchaseType = ShopPurchaseType.RUBY;
			retItemdata.m_price = itemRubyPrice;
		}
		// にゃんこメダルのみ
		else if(itemCoinPrice <= 0 && itemRubyPrice <= 0 && 1 <= itemCatCoinPrice) {
			// Cat-coin-only items set m_catCoinPrice and leave m_price at its default. The type is
			// OR-ed onto NONE rather than assigned.
			retItemdata.m_purchaseType |= ShopPurchaseType.CATCOIN;
			retItemdata.m_catCoinPrice = itemCatCoinPrice;
		}
		else if(GameController.GetItemParam((ItemList)itemId).ShopType == ShopType.CDP_MAIN) {
			// CDPショップ建築物
			retItemdata.m_purchaseType = ShopPurchaseType.RUBY;
			// The CDP_MAIN fallback is reached when the prices are mixed or all zero, and it
			// forces RUBY with the ruby price even if that price is 0. Other mixed-price items
			// keep purchase type NONE.
			retItemdata.m_price = itemRubyPrice;
		}

		// ショップデータの特殊引数を作成・変更
		EventFunction.SetShopDataArgument(retItemdata, (ItemList)itemId);


		// コンテンツ解放レベル
		retItemdata.m_unlockLevel = GetUnlockLevel((ItemList)itemId);

		// EventFunction.SetShopDataArgument runs before these lines, so any changes it makes to
		// the unlock fields or display are overwritten by the values computed here.
		retItemdata.m_unlockFishingLevel = GetUnlockFishingLevel((ItemList)itemId);
		// 表示種類
		retItemdata.m_displayType = GetDisplayType(itemId);

		// 売り切れ
		retItemdata.m_isSoldOut = IsSoldOut((ItemList)itemId);
		// m_isSoldOut is computed separately from m_displayType. An item can be flagged sold out
		// while displaying as SHOP_IN_BOX or SHOP_UNLOCKED_IMPERMANENCE.
		return retItemdata;
	}

	// 商品の表示状態を取得する
	private ShopItem.DisplayType GetDisplayType(int itemId) {

		// Id初期化
		ItemList item = (ItemList)itemId;

		// The checks are ordered by precedence: hidden, second-island cat shop colour, in box, CDP
		// shop, sold out, then locked versus unlocked. Moving a check changes which state wins.
		ItemListParam.InnerClass itemInfo = GameController.GetItemParam(item);

		// 非表示を判定
		if(IsDisplayNone(item)) {
			// Hidden items are reported as NONE, and both shop builders then drop them entirely.
			return ShopItem.DisplayType.NONE;
		}

		// 2c島ショップカテゴリ
		if(ItemUtility.IsSecondIslandCatShop(item)) {
			// The cat shop item whose colour is the one currently saved shows as sold out. The
			// other colours stay purchasable.
			if(IsCatShopUsingColor(item)) {
				return ShopItem.DisplayType.SOLD_OUT;
			} else {
				return ShopItem.DisplayType.SHOP_UNLOCKED;
			}
		}

		// 箱にあるか
		if(IsInBox(item)) {
			// An item in the box shows as SHOP_IN_BOX, which takes priority over sold out and
			// locked. Easels are the exception and show sold out once any easel exists.
			if(itemInfo != null && itemInfo.ShopType == ShopType.EASEL && GameController.GetEaselCount() > 0)
			{
				return ShopItem.DisplayType.SOLD_OUT;
			}
			else
			{
				return ShopItem.DisplayType.SHOP_IN_BOX;
			}
		}

		// CDPショップは基本売り切れ表示にならないので、例外処理
		if(itemInfo.ShopType == ShopType.CDP_MAIN) {
			// CDP shop items never reach the sold-out check. A positive shop item count gives the
			// IMPERMANENCE variant, and zero or less gives the plain unlocked state.
			return (CustomDecoPartsUtil.GetShopItemCount(item) <= 0) ? ShopItem.DisplayType.SHOP_UNLOCKED : ShopItem.DisplayType.SHOP_UNLOCKED_IMPERMANENCE;
		}

		// 売り切れ
		if(IsSoldOut(item)){
			// Sold out is checked before locked, so a sold-out item never shows as locked.
			return ShopItem.DisplayType.SOLD_OUT;
		}

		//; 解放条件を満たしているか
		if(IsLocked(item)) {
			// Locked if either the player level or the fishing level is below its requirement.
			return ShopItem.DisplayType.SHOP_LOCKED;
		} else {
			return ShopItem.DisplayType.SHOP_UNLOCKED;
		}
	}

	// 売り切れ状態を調べる
	private bool IsSoldOut(ItemList item) {

		// Shop-type rules run first, then per-item rules. The first rule that matches returns
		// true, and false means neither switch matched. GetItemParam's result is used without a
		// null check.
		ItemListParam.InnerClass itemInfo = GameController.GetItemParam(item);
		// PRODUCT_MAIN and EASEL are sold out once at least one exists. Rods and boats are sold
		// out once their buy status, looked up by enum name, is set.
		switch(itemInfo.ShopType) {
		case ShopType.PRODUCT_MAIN: {
				int count = GameController.GetFacilityDecoMainCount(item);

				if(count > 0) {
					return true;
				}
			}
			break;
		case ShopType.EASEL:
			{
				int count = GameController.GetEaselCount();

				if(count > 0)
				{
					return true;
				}
			}
			break;
		case ShopType.FISHINGROD:
			if (FishingController.GetRodBuyStatus(item.ToString()))
			{
				return true;
			}
			break;
		case ShopType.FISHERYBOAT:
			if (FisheryController.GetBoatBuyStatus(item.ToString()))
			{
				return true;
			}
			break;
		}

		// Per-item caps compare how many are owned or placed against how many the player level
		// allows.
		switch(item) {
			case ItemList.EXTENDSHOP: {
					// The extend-shop item is sold out only at shop level 4.
					if(ShopLevelController.GetShopLevel() == 4) {
						return true;
					}
				}
				break;

			case ItemList.CRUISESHIP_EXTEND: {
				// Note that this check reads cruise ship level with argument 0, while
				// CreateShopItemDataById reads it with argument 1.
				if((int)MapController.GetCruiseShipLevel(0) >= 2)
				{
					return true;
				}
			}
			break;

		case ItemList.DRARIVAN: {
				// Sold out when the total cat count reaches the level-based Drarivan limit. For
				// example a limit of 6 with 6 cats gives sold out.
				if(GetBuyableDrarivanCount() <= PlayerController.GetTotalCatCount()) {
					return true;
				}
			}
			break;

		case ItemList.FIELD: {
				// Fields are counted across the box and both maps. The current map is counted from
				// live scene children, and the other map from saved coordinates. The cap starts at
				// 4 plus level unlocks, so a cap of 10 against 2 + 5 + 3 gives sold out.
				int countInBox = PlayerController.GetCountInBox(item);
				int countInFirstMap = 0;
				int countInSecondMap = 0;
				// A null second-island save counts as zero fields on the second map.
				if (PlayerController.I.GetMapType() == MAP_TYPE.FIRST_MAP)
				{
					countInFirstMap = GameController.sInstance.m_FieldBox.transform.childCount;
					if (SaveDataManager.GetSaveData().m_secondIslandData != null)
					{
						countInSecondMap = SaveDataManager.GetSaveData().m_secondIslandData.field.coords.Count;
					}
				}
				else
				{
					countInFirstMap = SaveDataManager.GetSaveData().m_firstIslandData.field.coords.Count;
					countInSecondMap = GameController.sInstance.m_FieldBox.transform.childCount;
				}

				// The field cap starts at a base of 4. Chicken coops use a base of 1, and the
				// other items use 0.
				if(GetBuyableLevelUnlockItemCount(item, 4) <= countInBox + countInFirstMap + countInSecondMap)
					return true;

			}
			break;

		case ItemList.FLOWERBED: {
				// Flower beds count placed ones plus box copies. Apiaries and coops count only
				// placed ones.
				if(GetBuyableLevelUnlockItemCount(item) <= GameController.sInstance.m_FlowerBedBox.transform.childCount + PlayerController.GetCountInBox(item)) {
					return true;
				}
			}
			break;

		case ItemList.CHICKENCOOP: {
				// The coop cap is 1 plus level unlocks, compared only against coops placed in the
				// scene.
				if(GetBuyableLevelUnlockItemCount(item, 1) <= GameController.sInstance.m_ChickenCoopBox.transform.childCount) {
					return true;
				}
			}
			break;

		case ItemList.APIARY: {
				if(GetBuyableLevelUnlockItemCount(item) <= GameController.sInstance.m_ApiaryBox.transform.childCount) {
					return true;
				}
			}
			break;

		case ItemList.COWPASTURE: {
				// On the second map, pastures (and pig pens below) are capped at one placed
				// regardless of level. On other maps the level-based cap applies.
				if(PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP)
				{
					if(GameController.sInstance.m_CowPastureBox.transform.childCount >= 1)
						return true;
				}
				else
				{
					if(GetBuyableLevelUnlockItemCount(item) <= GameController.sInstance.m_CowPastureBox.transform.childCount) {
						return true;
					}
				}
			}
			break;

		case ItemList.PIGPEN: {
				if(PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP)
				{
					if(GameController.sInstance.m_PigPenBox.transform.childCount >= 1)
						return true;
				}
				else
				{
					if(GetBuyableLevelUnlockItemCount(item) <= GameController.sInstance.m_PigPenBox.transform.childCount) {
						return true;
					}
				}
			}
			break;

		default: {
				// Items without their own case fall through to the animal-capacity and
				// facility-placement checks.
				if (IsSoldOutAnimal(item))
				{
					return true;
				}

				if (IsFacilitySoldOut(item))
				{
					return true;
				}
				break;
			}
		}

		return false;
	}

	// 非表示かを取得する
	private bool IsDisplayNone(ItemList item) {
		// This is checked first by GetDisplayType. True hides the item from every shop view. Items
		// without a matching rule fall through to the shop-type checks after the switch.
		switch(item) {
		case ItemList.CATSHOP2_RED:
		case ItemList.CATSHOP2_BLUE:
		case ItemList.CATSHOP2_GREEN:
		case ItemList.CATSHOP2_PINK:
		{
			// Cat shop colours appear only on the second map, and only after its makeover tutorial
			// has finished or its shelf has been unlocked by the running tutorial. On any other
			// map they are hidden.
			if(PlayerController.sInstance.IsSecondMap())
			{
				if(TutorialController.IsTutorialEnd("Island2_MakeoverShop"))
				{
					return false;
				}
				if(Tutorial_Island2_MakeoverShop.sInstance != null && Tutorial_Island2_MakeoverShop.sInstance.IsUnlockedMakeoverShopShelf())
					return false;
			}
		}
			// This return is reached by falling out of the braced block when no unhiding condition
			// matched.
			return true;
			
		case ItemList.CRUISESHIP_EXTEND:
		case ItemList.CRUISESHIP_01:
		case ItemList.CRUISESHIP_02:
		case ItemList.CRUISESHIP_03:
		case ItemList.CRUISESHIP_04:
		case ItemList.CRUISESHIP_05:
		{
			// Cruise ship items follow the same rule, gated by their own second-island tutorial.
			if(PlayerController.sInstance.IsSecondMap())
			{
				if(TutorialController.IsTutorialEnd("Island2_CruiseShip"))
				{
					return false;
				}
				if(Tutorial_Island2_CruiseShip.sInstance != null && Tutorial_Island2_CruiseShip.sInstance.IsUnlockedCruiseShipShelf())
					return false;
			}
		}
			return true;
			
		case ItemList.DONUTSHOP:
		case ItemList.SOUPSHOP:
		case ItemList.CREPESHOP:
		case ItemList.RAMENSHOP:
		case ItemList.GELATOSHOP:
		{
			// The food shops share one rule. On the first map all five appear once a donut shop
			// has been built. On the second map they appear once the opening tutorial has finished
			// or unlocked the build shelf. On any other map they are hidden.
			if(PlayerController.sInstance.IsFirstMap())
			{
				if(FacilityBuildController.sInstance.IsExist(ItemList.DONUTSHOP))
					return false;
			}else if(PlayerController.sInstance.IsSecondMap())
			{
				if(TutorialController.IsTutorialEnd("Island2_Opening5"))
				{
					return false;
				}

				if(Tutorial_Island2_Opening5.sInstance != null && Tutorial_Island2_Opening5.sInstance.IsUnlockedBuildShelf())
					return false;

			}
		}
			return true;
			
			
		case ItemList.AX:
		case ItemList.PICKAX:
			// Level gates by item: axes from level 6, chickens and coops from level 4.
			return PlayerController.GetLevel() < 6;

		case ItemList.EXTENDSHOP:
			// The extend-shop item is hidden while the shop level is -1, or before player level 8.
			return (ShopLevelController.GetShopLevel() == -1 || PlayerController.GetLevel() < 8);
		
		case ItemList.CHICKEN: {
				return PlayerController.GetLevel() < 4;
			}
		case ItemList.CHICKENCOOP: {
				return PlayerController.GetLevel() < 4;
		}
		case ItemList.XMAS2015CPTICKET:
			// Always hidden, whatever the player state.
			return true;
			
		case ItemList.MISSIONBOARD:
		{
			// On the second map the mission board is shown only if one is saved on the first map.
			if(PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP)
			{
				Dictionary<Vector2Int, int> list = null;
				bool isSummonedFirstMap = false;
				list = SaveDataManager.GetObjectList(MAP_TYPE.FIRST_MAP);
				if(list != null)
				{
					foreach(var pair in list)
					{
						if( (int)item == pair.Value)
							isSummonedFirstMap = true;
					}
				}
				if(!isSummonedFirstMap)
					return true;
			}
		}
			break;
			
		case ItemList.FACILITYENHANCER:
		{
			// On the second map the facility enhancer is hidden until the FacilityEnhance tutorial
			// is saved as finished.
			if(PlayerController.I.IsSecondMap() && !SaveDataManager.IsTutorialEnd("FacilityEnhance"))
				return true;
		}
			break;
		}

		// If no item rule returned, the shop type decides next. Only the item packs, the PRODUCT
		// types and the fishery boats have gating rules.
		ItemListParam.InnerClass itemInfo = GameController.GetItemParam(item);

		// The ANIMAL_FRUIT, BLUEPRINT and UPGRADEEVENT cases do nothing. They end up visible just
		// like shop types that have no case at all.
		switch(itemInfo.ShopType) {
		case ShopType.ITEMPACK:
			if(PlayerController.GetLevel() < itemInfo.UnLockLevel) {
				return true;
			}
			break;

		case ShopType.ANIMAL_FRUIT:
			break;

		case ShopType.BLUEPRINT:
			break;

		case ShopType.UPGRADEEVENT:
			break;

		case ShopType.PRODUCT_MAIN:
			if(PlayerController.GetLevel() < itemInfo.UnLockLevel) {
				return true;
			}
			break;

		case ShopType.PRODUCT_SUB:
			if(PlayerController.GetLevel() < itemInfo.UnLockLevel) {
				return true;
			}
			break;

		case ShopType.FISHERYBOAT:
		{
			// Boats stay hidden until the fishery has been extended.
			if(!FisheryController.sInstance.m_HasExtended)
				return true;
			
			Dictionary<string, FisheryModel.BoatInfo> buyDic = FisheryController.sInstance.m_BoatListIndexSorted;
			string objectName = itemInfo.ObjectName.ToString();
			// Boats that are already bought stay visible, and so does the single next boat
			// offered. Any other boat is hidden. The dictionary indexer throws if the boat name is
			// missing.
			return (!buyDic[objectName].isBuy && FisheryController.sInstance.GetNextBoatInShop() != item);
		}
		}

		return false;
	}

	// 箱の中にアイテムがあるか
	private bool IsInBox(ItemList item) {
		// A box count of zero or less counts as not in the box.
		return PlayerController.GetCountInBox(item) > 0;
	}

	// 解放条件を満たしているか
	private bool IsLocked(ItemList item) {
		// Both requirements have to be met, and a requirement of 0 never locks. For example,
		// player level 12 with a requirement of 15 is locked regardless of the fishing level.
		return PlayerController.GetLevel() < GetUnlockLevel(item) || FishingController.GetLevel() < GetUnlockFishingLevel(item);
	}

	// カラーが使われているか調べる
	private bool IsCatShopUsingColor(ItemList item) {

		// True only for the cat shop item whose colour matches the colour saved for the second
		// island. It is false when the save or its island data is missing.
		ItemListParam.InnerClass itemInfo = GameController.GetItemParam(item);
		SaveDataModel_2 saveData = SaveDataManager.GetSaveData();
		if(itemInfo != null && ItemUtility.IsSecondIslandCatShop(itemInfo.ItemList)) {
			if(saveData != null && saveData.m_secondIslandData != null) {
				if(
					(item == ItemList.CATSHOP2_RED &&   saveData.m_secondIslandData.catShopInfo.catShopColor == CatShopInfo.KIND.RED) ||
					(item == ItemList.CATSHOP2_GREEN &&  saveData.m_secondIslandData.catShopInfo.catShopColor == CatShopInfo.KIND.GREEN) ||
					(item == ItemList.CATSHOP2_BLUE &&  saveData.m_secondIslandData.catShopInfo.catShopColor ==  CatShopInfo.KIND.BLUE) ||
					(item == ItemList.CATSHOP2_PINK &&  saveData.m_secondIslandData.catShopInfo.catShopColor == CatShopInfo.KIND.PINK)
				) {
					return true;
				}
			}
		}

		return false;
	}

	// 解放できる制限数を取得する
	public int GetBuyableDrarivanCount() {
		// The Drarivan limit is a base of 3 plus the unlocks from every level row from 0 to the
		// player level inclusive. The level table therefore needs at least playerLevel + 1 rows.
		int ret = 3;
		int playerLevel = PlayerController.GetLevel();
		LevelController levelingconf = GameController.sInstance.m_LevelController;
		for(int i = 0; i < (playerLevel + 1); i++) {
			// Rows at level 100 and above count only once the SECOND_ISLAND function is unlocked.
			if( i >= 100 && !FunctionController.I.IsFunctionUnlocked(FunctionType.SECOND_ISLAND))
			{
				continue;
			}

			// A slot count of zero or less still adds one. For example, level 5 with Drarivan at
			// row 2 (count 0) and row 4 (count 2) gives 3 + 1 + 2 = 6.
			if(levelingconf.Param[i].LevelUnLockItem_0 == ItemList.DRARIVAN) {
				if(levelingconf.Param[i].LevelUnLockItemCount_0 <= 0) {
					++ret;
				} else {
					ret += levelingconf.Param[i].LevelUnLockItemCount_0;
				}
			}
			if(levelingconf.Param[i].LevelUnLockItem_1 == ItemList.DRARIVAN) {
				if(levelingconf.Param[i].LevelUnLockItemCount_1 <= 0) {
					++ret;
				} else {
					ret += levelingconf.Param[i].LevelUnLockItemCount_1;
				}
			}
			if(levelingconf.Param[i].LevelUnLockItem_2 == ItemList.DRARIVAN) {
				if(levelingconf.Param[i].LevelUnLockItemCount_2 <= 0) {
					++ret;
				} else {
					ret += levelingconf.Param[i].LevelUnLockItemCount_2;
				}
			}
			if(levelingconf.Param[i].LevelUnLockItem_3 == ItemList.DRARIVAN) {
				if(levelingconf.Param[i].LevelUnLockItemCount_3 <= 0) {
					++ret;
				} else {
					ret += levelingconf.Param[i].LevelUnLockItemCount_3;
				}
			}
			if(levelingconf.Param[i].LevelUnLockItem_4 == ItemList.DRARIVAN) {
				if(levelingconf.Param[i].LevelUnLockItemCount_4 <= 0) {
					++ret;
				} else {
					ret += levelingconf.Param[i].LevelUnLockItemCount_4;
				}
			}
			if(levelingconf.Param[i].LevelUnLockItem_5 == ItemList.DRARIVAN) {
				if(levelingconf.Param[i].LevelUnLockItemCount_5 <= 0) {
					++ret;
				} else {
					ret += levelingconf.Param[i].LevelUnLockItemCount_5;
				}
			}
		}

		return ret;
	}

	// 解放できる制限数を取得する
	private int GetBuyableFieldCount() {
		// Field limit: a base of 4 plus the counts of every level row up to the player level,
		// taking counts as stored. Unlike the Drarivan limit, a count of 0 adds nothing, and there
		// is no function or level-100 gate.
		int ret = 4;
		int playerLevel = PlayerController.GetLevel();
		LevelController levelingconf = GameController.sInstance.m_LevelController;
		for(int i = 0; i < (playerLevel + 1); i++) {
			if(levelingconf.Param[i].LevelUnLockItem_0 == ItemList.FIELD) {
				ret += levelingconf.Param[i].LevelUnLockItemCount_0;
			}
			if(levelingconf.Param[i].LevelUnLockItem_1 == ItemList.FIELD) {
				ret += levelingconf.Param[i].LevelUnLockItemCount_1;
			}
			if(levelingconf.Param[i].LevelUnLockItem_2 == ItemList.FIELD) {
				ret += levelingconf.Param[i].LevelUnLockItemCount_2;
			}
			if(levelingconf.Param[i].LevelUnLockItem_3 == ItemList.FIELD) {
				ret += levelingconf.Param[i].LevelUnLockItemCount_3;
			}
			if(levelingconf.Param[i].LevelUnLockItem_4 == ItemList.FIELD) {
				ret += levelingconf.Param[i].LevelUnLockItemCount_4;
			}
			if(levelingconf.Param[i].LevelUnLockItem_5 == ItemList.FIELD) {
				ret += levelingconf.Param[i].LevelUnLockItemCount_5;
			}
		}

		return ret;
	}

	// 解放できる制限数を取得する
	private int GetBuyableFlowerBedCount() {
		// Flower bed limit: the same summing as the field limit but from a base of 0. IsSoldOut
		// uses GetBuyableLevelUnlockItemCount for its caps instead.
		int ret = 0;
		int playerLevel = PlayerController.GetLevel();
		LevelController levelingconf = GameController.sInstance.m_LevelController;
		for(int i = 0; i < (playerLevel + 1); i++) {
			if(levelingconf.Param[i].LevelUnLockItem_0 == ItemList.FLOWERBED) {
				ret += levelingconf.Param[i].LevelUnLockItemCount_0;
			}
			if(levelingconf.Param[i].LevelUnLockItem_1 == ItemList.FLOWERBED) {
				ret += levelingconf.Param[i].LevelUnLockItemCount_1;
			}
			if(levelingconf.Param[i].LevelUnLockItem_2 == ItemList.FLOWERBED) {
				ret += levelingconf.Param[i].LevelUnLockItemCount_2;
			}
			if(levelingconf.Param[i].LevelUnLockItem_3 == ItemList.FLOWERBED) {
				ret += levelingconf.Param[i].LevelUnLockItemCount_3;
			}
			if(levelingconf.Param[i].LevelUnLockItem_4 == ItemList.FLOWERBED) {
				ret += levelingconf.Param[i].LevelUnLockItemCount_4;
			}
			if(levelingconf.Param[i].LevelUnLockItem_5 == ItemList.FLOWERBED) {
				ret += levelingconf.Param[i].LevelUnLockItemCount_5;
			}
		}

		return ret;
	}

	// レベルアップで解放される量の合計数を取得する
	private int GetBuyableLevelUnlockItemCount(ItemList item, int initVal = 0) {
		// Starts from initVal and adds each level row's unlock count for item, for rows 0 through
		// the player level. For example, flower beds unlocked at rows 3 and 7 with player level 8
		// give 0 + 1 + 1 = 2 when each count is 1.
		int ret = initVal;
		int playerLevel = PlayerController.GetLevel();
		for(int i = 0; i < (playerLevel + 1); i++) {
			// A new dictionary is built for every row on each call, so the cost grows with the
			// player level.
			Dictionary<ItemList, int> levelupUnlockItemData = GenerateUnlockItem(i);
			if(levelupUnlockItemData.ContainsKey(item)) {
				ret += levelupUnlockItemData[item];
			}
		}

		return ret;
	}

	// レベルアップで解放される商品を取得する
	private Dictionary<ItemList, int> GenerateUnlockItem(int level) {
		// 解放数
		Dictionary<ItemList, int> unlockItems = new Dictionary<ItemList, int>();

		// Reads the six unlock slots of one level row. Slots holding NONE, or an item whose
		// function is still locked, are left out, so locked functions do not raise caps.
		LevelController levelingconf = GameController.sInstance.m_LevelController;
		ItemListParam itemconf = GameController.sInstance.m_ItemList;
		// The item table is indexed by the enum's integer value, which requires ItemList values to
		// match positions in ItemListParam.Param.
		if(levelingconf.Param[level].LevelUnLockItem_0 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemconf.Param[(int)levelingconf.Param[level].LevelUnLockItem_0].FunctionType)) {
			// Dictionary.Add throws if the same item fills two slots of one row, so each row must
			// list an item at most once.
			unlockItems.Add(levelingconf.Param[level].LevelUnLockItem_0, levelingconf.Param[level].LevelUnLockItemCount_0);
		}
		if(levelingconf.Param[level].LevelUnLockItem_1 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemconf.Param[(int)levelingconf.Param[level].LevelUnLockItem_1].FunctionType)) {
			unlockItems.Add(levelingconf.Param[level].LevelUnLockItem_1, levelingconf.Param[level].LevelUnLockItemCount_1);
		}
		if(levelingconf.Param[level].LevelUnLockItem_2 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemconf.Param[(int)levelingconf.Param[level].LevelUnLockItem_2].FunctionType)) {
			unlockItems.Add(levelingconf.Param[level].LevelUnLockItem_2, levelingconf.Param[level].LevelUnLockItemCount_2);
		}
		if(levelingconf.Param[level].LevelUnLockItem_3 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemconf.Param[(int)levelingconf.Param[level].LevelUnLockItem_3].FunctionType)) {
			unlockItems.Add(levelingconf.Param[level].LevelUnLockItem_3, levelingconf.Param[level].LevelUnLockItemCount_3);
		}
		if(levelingconf.Param[level].LevelUnLockItem_4 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemconf.Param[(int)levelingconf.Param[level].LevelUnLockItem_4].FunctionType)) {
			unlockItems.Add(levelingconf.Param[level].LevelUnLockItem_4, levelingconf.Param[level].LevelUnLockItemCount_4);
		}
		if(levelingconf.Param[level].LevelUnLockItem_5 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemconf.Param[(int)levelingconf.Param[level].LevelUnLockItem_5].FunctionType)) {
			unlockItems.Add(levelingconf.Param[level].LevelUnLockItem_5, levelingconf.Param[level].LevelUnLockItemCount_5);
		}
		return unlockItems;
	}

	// 該当のアニマルが完売状態であるかどうかチェック
	private bool IsSoldOutAnimal(ItemList animal)
	{
		// Starts as full and is cleared by any pen with a free slot. It is also cleared when no
		// pens exist, so an animal with no pen is never sold out. Non-animal items return false.
		bool isFull = true;

		// The switch matches on the enum name as text, so the case labels must equal the ItemList
		// member names exactly.
		string key = animal.ToString();
		switch (key)
		{
			case "CHICKEN":
				// No pens placed means nothing can be full yet.
				if (GameController.sInstance.m_ChickenCoopBox.transform.childCount == 0) 
				{
					isFull = false;
				} else 
				{
					foreach (Transform child in GameController.sInstance.m_ChickenCoopBox.transform) 
					{
						DomesticAnimalManager m = child.GetComponent<DomesticAnimalManager> ();
						// A pen has room when its maximum for the animal type minus its active
						// animals is above zero.
						if (m != null && (m.m_AnimalMax [(int)m.m_AnimalType] - m.GetActiveAnimalCount ()) > 0) {
							isFull = false;
						}
					}
				}
				break;
			case "BEE":
				if (GameController.sInstance.m_ApiaryBox.transform.childCount == 0) 
				{
					isFull = false;
				} else 
				{
					foreach (Transform child in GameController.sInstance.m_ApiaryBox.transform) 
					{
						DomesticAnimalManager m = child.GetComponent<DomesticAnimalManager> ();
						if (m != null && (m.m_AnimalMax [(int)m.m_AnimalType] - m.GetActiveAnimalCount ()) > 0) {
							isFull = false;
						}
					}
				}
				break;
			case "COW":
				if (GameController.sInstance.m_CowPastureBox.transform.childCount == 0) 
				{
					isFull = false;
				} else 
				{
					foreach (Transform child in GameController.sInstance.m_CowPastureBox.transform) 
					{
						DomesticAnimalManager m = child.GetComponent<DomesticAnimalManager> ();
						// Cows use IsActiveAnimalFull and stop at the first pen with room. The
						// other animals scan every pen, with the same result.
						if (m != null && m.IsActiveAnimalFull() == false) {
							isFull = false;
							break;
						}
					}
				}
				break;
			case "PIG":
				if (GameController.sInstance.m_PigPenBox.transform.childCount == 0) 
				{
					isFull = false;
				} else 
				{
					foreach (Transform child in GameController.sInstance.m_PigPenBox.transform) 
					{
						DomesticAnimalManager m = child.GetComponent<DomesticAnimalManager> ();
						if (m != null && (m.m_AnimalMax [(int)m.m_AnimalType] - m.GetActiveAnimalCount ()) > 0) {
							isFull = false;
						}
					}
				}
				break;
			// Items that are not animals are not treated as sold out here.
			default:
				isFull = false;
				break;
		}
		return isFull;
	}

	private bool IsFacilitySoldOut(ItemList facility)
	{
		// Facilities are sold out once one is placed on the current map, matched by transform
		// name. They are also sold out when the save data of the other map contains one.
		if(FacilityUtil.IsFacilityItem(facility))
		{
			foreach(var child in GameController.GetFacilityTransforms())
			{
				if(child.name == ItemNameCache.ToStringCache(facility))
				{
					return true;
				}
			}

			// 出現済みかの判定追加
			if(IsItemPutOnInOtherMap(facility))
				return true;
		}
		else if(facility == ItemList.ACCESSORYSHOP)
		{
			// The accessory shop, flower book and mission board are sold out only when placed on
			// the current map. For them, the other map is not consulted.
			foreach(var child in GameController.GetAmuseTransforms())
			{
				if(child.name == ItemNameCache.ToStringCache(facility))
				{
					return true;
				}
			}
		}
		else if(facility == ItemList.FLORISTFLOWERBOOK)
		{
			foreach(var child in GameController.GetFlowerBookTransforms())
			{
				if(child.name == ItemNameCache.ToStringCache(facility))
				{
					return true;
				}
			}
		}
		else if(facility == ItemList.MISSIONBOARD)
		{
			foreach(var child in GameController.GetMissionBoardTransforms())
			{
				if(child.name == ItemNameCache.ToStringCache(facility))
				{
					return true;
				}
			}
		}
		else if(facility == ItemList.FACILITYENHANCER)
		{
			// The facility enhancer checks its own container in the scene, and then the save data
			// of the other map.
			foreach(Transform child in GameController.sInstance.FacilityEnhancerBox.transform)
			{
				if(child.name == ItemNameCache.ToStringCache(facility))
				{
					return true;
				}
			}
			
			// 出現済みかの判定追加
			if(IsItemPutOnInOtherMap(facility))
				return true;
		}

		return false;
	}

	private bool IsItemPutOnInOtherMap(ItemList item)
	{
		// Reads the save data of the map the player is not on: the first map when away from it,
		// otherwise the second map. Values are compared against the item's enum integer value.
		Dictionary<Vector2Int, int> list = SaveDataManager.GetObjectList( (!PlayerController.I.IsFirstMap() ? MAP_TYPE.FIRST_MAP : MAP_TYPE.SECOND_MAP));
		if(list != null)
		{
			foreach(var pair in list)
			{
				if( (int)item == pair.Value)
					return true;
			}
		}
		return false;
	}

	// レベルアップ時に解放されるアイテムレベルかを取得する
	private int GetUnlockLevel(ItemList item) {

		// Returns the player level an item needs, with 0 meaning no requirement. GetItemParam's
		// result is used without a null check.
		ItemListParam.InnerClass itemconf = GameController.GetItemParam(item);
		int level = 0;

		// Once cows or pastures are sold out, the requirement becomes 35 off the second map and 0
		// on it, replacing the configured level. Pigs and pig pens use 42 in the same way.
		if(item == ItemList.COWPASTURE || item == ItemList.COW) {
			if(IsSoldOut(item)) {
				if(PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP)
				{
					level = 0;
				}else
				{
					level = 35;
				}
			} else {
				level = itemconf.UnLockLevel;
			}
		} else if(item == ItemList.PIGPEN || item == ItemList.PIG) {
			if(IsSoldOut(item)) {
				if(PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP)
				{
					level = 0;
				}else
				{
					level = 42;
				}
			} else {
				level = itemconf.UnLockLevel;
			}
		} else if (itemconf.ShopType == ShopType.FISHERYBOAT || itemconf.ShopType == ShopType.FISHINGROD) {
			level = 0;
		} else {
			level = itemconf.UnLockLevel;
			// Configured levels above 999 are treated as no requirement. For example, 1000 gives
			// 0.
			if(level > 999) {
				level = 0;
			}
		}
		return level;
	}

	// タイタンクランチフィッシング解放時に解放されるアイテムレベルかを取得する
	private int GetUnlockFishingLevel(ItemList item) {
		ItemListParam.InnerClass itemconf = GameController.GetItemParam(item);
		int level = 0;

		// Rod levels come from the rod parameters. A missing entry is logged and gives 0, which
		// means unlocked.
		if(itemconf.ShopType == ShopType.FISHINGROD) {
			FishingRodParam.Param param = FishingController.GetRodParam(item);
			if (param != null)
			{
				level = param.UnlockFishingLevel;
			}
			else
			{
				Debug.LogError("FishingRodParam.Param not found " + item);
			}
		} else if (itemconf.ShopType == ShopType.FISHERYBOAT) {
			// Boat levels come from the fishery's boat parameters, looked up by item, with no null
			// check.
			level = FisheryController.sInstance.GetBoatParamByName(item).UnlockFishingLevel;
		} else {
			level = itemconf.UnLockFishingLevel;
		}
		return level;
	}

	/// <summary>
	/// Returns the configured shop type of the item id. The NONE initial value is overwritten
	/// immediately, and a missing item entry is not guarded.
	/// </summary>
	private ShopType GetShopType(int itemId) {
		ShopType type = ShopType.NONE;
		ItemListParam.InnerClass itemInfo = GameController.GetItemParam((ItemList)itemId);
		type = itemInfo.ShopType;
		return type;
	}

	/// <summary>
	/// Orders ascending by m_unlockLevel, with null entries sorted after every non-null one.
	/// </summary>
	private static int CompareByUnlockLevel(ShopItem.Data a, ShopItem.Data b) {
		if(a == null) {
			return (b == null) ? 0 : 1;
		}
		return (b == null) ? -1 : a.m_unlockLevel.CompareTo(b.m_unlockLevel);
	}
	/// <summary>
	/// The same null-last ascending order, keyed on m_unlockFishingLevel.
	/// </summary>
	private static int CompareByUnlockFishingLevel(ShopItem.Data a, ShopItem.Data b) {
		if(a == null) {
			return (b == null) ? 0 : 1;
		}
		return (b == null) ? -1 : a.m_unlockFishingLevel.CompareTo(b.m_unlockFishingLevel);
	}
#endregion
};
