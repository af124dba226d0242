using System.Linq;
using UnityEngine;
using Xunit;

// The item master table and the order / level tables, loaded from the shipped data as the game loads them.
public class ItemTableTests
{
	public ItemTableTests()
	{
		EngineHost.Reset();
	}

	[Fact]
	public void ItemTableGivesEachItemItsRow()
	{
		ItemListParam table = Resources.Load<ItemListParam>("ItemListParam.param");

		Assert.Equal((int)ItemListCount.N, table.Param.Length);
		ItemListParam.InnerClass wheat = table.Param[(int)ItemList.WHEAT];
		Assert.Equal(ItemList.WHEAT, wheat.ObjectName);
		Assert.Equal(ShopType.CROP, wheat.ShopType);
		Assert.Equal(ItemList.WHEAT, table.Param[(int)ItemList.BREAD].Material_0);
		Assert.Equal(ItemList.NONE, table.Param[(int)ItemList.BREAD].Material_2);
		Assert.Equal(ShopType.CRUISESHIP, table.Param[(int)ItemList.CRUISESHIP_EXTEND].ShopType);
		Assert.True(table.Param[2381].CatCoin > 0);

		// An item with no data row has a blank row, so scans over the whole table and the game's look-ups hold.
		Assert.Equal(ShopType.NONE, CommonFunction.GetItemShopType(table, ItemList.SNOWMAN2));
		Assert.Equal(ShopType.FISHINGROD, CommonFunction.GetItemShopType(table, ItemList.FISHROD2));
		Assert.Equal(2, table.Param.Count(c => c.ShopType == ShopType.FISHINGROD));
		Assert.Null(table.GetParam(ItemList.NONE));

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
		for (int i = 0; i < orders.Param.Length; i++)
		{
			Assert.Equal(i, orders.Param[i].OrderId);
		}
		Assert.Equal(ItemList.WHEAT, orders.Param[0].Order_0);
		Assert.Equal(ItemList.NONE, orders.Param[0].Order_1);
		Assert.False(orders.IsFishingOrder(0));
		Assert.True(orders.IsFishingOrder(8));

		LevelController levels = Resources.Load<LevelController>("LevelController.param");
		for (int i = 0; i < levels.Param.Length; i++)
		{
			Assert.Equal(i, levels.Param[i].Level);
		}
		Assert.Equal(ItemList.CORN, levels.Param[2].LevelUnLockItem_0);
		Assert.Equal(ItemList.NONE, levels.Param[1].LevelUnLockItem_0);
		Assert.Equal("COMMENT0", levels.Param[1].CommentType);
	}
}
