/*
 * Checks that the shipped item, order and level tables load through Resources with the layout the
 * game's lookups rely on: one item row per index up to ItemListCount.N, and order and level rows
 * whose position equals their id. Each fact loads its own table; the constructor only resets the
 * engine host first.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The item master table and the order / level tables, loaded from the shipped data as the game loads them.
public class ItemTableTests
{
	public ItemTableTests()
	{
		// xUnit builds a new instance for every fact, so this reset runs before each one.
		EngineHost.Reset();
	}

	[Fact]
	public void ItemTableGivesEachItemItsRow()
	{
		ItemListParam table = Resources.Load<ItemListParam>("ItemListParam.param");

		// The table is indexed directly by an item's enum value, so its length must match
		// ItemListCount.N for the indexing below to stay in range.
		Assert.Equal((int)ItemListCount.N, table.Param.Length);
		ItemListParam.InnerClass wheat = table.Param[(int)ItemList.WHEAT];
		Assert.Equal(ItemList.WHEAT, wheat.ObjectName);
		Assert.Equal(ShopType.CROP, wheat.ShopType);
		Assert.Equal(ItemList.WHEAT, table.Param[(int)ItemList.BREAD].Material_0);
		Assert.Equal(ItemList.NONE, table.Param[(int)ItemList.BREAD].Material_2);
		Assert.Equal(ShopType.CRUISESHIP, table.Param[(int)ItemList.CRUISESHIP_EXTEND].ShopType);
		Assert.True(table.Param[2381].CatCoin > 0);

		// Every named item has its row (a decoration with its class, an event's reward, a facility's goods); a number
		// no item bears has a blank row, so scans over the whole table and the game's look-ups hold.
		foreach (ItemList item in System.Enum.GetValues(typeof(ItemList)))
		{
			// NONE and WHEAT are exempt from the nonzero ObjectId check; any other named item with
			// a blank row fails, with its name as the message.
			Assert.True(item == ItemList.NONE || table.Param[(int)item].ObjectId != 0 || item == ItemList.WHEAT, item.ToString());
		}
		Assert.Equal(ShopType.DECORATION, CommonFunction.GetItemShopType(table, ItemList.CASTLE));
		Assert.Equal(ShopType.EVENTBREED, CommonFunction.GetItemShopType(table, ItemList.GIRAFFEEVENTREWARD));
		Assert.Equal(ItemList.BUTTER, table.Param.First(c => c.FacilityId == (int)FACILITY_ID.DAIRY).ItemList);
		Assert.Equal(ShopType.NONE, CommonFunction.GetItemShopType(table, (ItemList)357));
		Assert.Equal(ShopType.FISHINGROD, CommonFunction.GetItemShopType(table, ItemList.FISHROD2));
		Assert.Equal(2, table.Param.Count(c => c.ShopType == ShopType.FISHINGROD));
		// The NONE item has no row to return.
		Assert.Null(table.GetParam(ItemList.NONE));

		// GetPrice reports the currency through isRuby and the amount through count, so the axe
		// costs 50 coins.
		ItemListParam.PriceParam ruby = table.GetPrice(ItemList.TULIP);
		Assert.True(ruby.isRuby);
		ItemListParam.PriceParam coin = table.GetPrice(ItemList.AX);
		Assert.False(coin.isRuby);
		Assert.Equal(50, coin.count);
		Assert.Contains(table.GetItemsRequiredFishingLv(), c => c.ObjectName == ItemList.FISHFISHSABA);
		Assert.DoesNotContain(table.GetItemsRequiredFishingLv(), c => c.ObjectName == ItemList.WHEAT);
	}

	[Fact]
	public void OrderAndLevelTablesAreIndexedById()
	{
		OrderList orders = Resources.Load<OrderList>("OrderList.param");
		// Order ids must equal their row positions, so an order can be read as Param[id].
		for (int i = 0; i < orders.Param.Length; i++)
		{
			Assert.Equal(i, orders.Param[i].OrderId);
		}
		Assert.Equal(ItemList.WHEAT, orders.Param[0].Order_0);
		Assert.Equal(ItemList.NONE, orders.Param[0].Order_1);
		Assert.False(orders.IsFishingOrder(0));
		Assert.True(orders.IsFishingOrder(8));

		LevelController levels = Resources.Load<LevelController>("LevelController.param");
		// Levels follow the same rule, with row i holding level i.
		for (int i = 0; i < levels.Param.Length; i++)
		{
			Assert.Equal(i, levels.Param[i].Level);
		}
		Assert.Equal(ItemList.CORN, levels.Param[2].LevelUnLockItem_0);
		Assert.Equal(ItemList.NONE, levels.Param[1].LevelUnLockItem_0);
		Assert.Equal("COMMENT0", levels.Param[1].CommentType);
	}
}
