using System;

namespace Drarivan.Models
{
	/// <summary>
	/// An item and how many of it a purchase takes (BuyBuilding sends item and itemCount); param gives
	/// the item's object id and its price (premium currency when it has a ruby price, else coins).
	/// </summary>
	[Serializable]
	public class BuyItemModel
	{
		public class ItemParam
		{
			public int ObjectId;
			public PriceModel price = new PriceModel();
		}

		public ItemList item = ItemList.NONE;
		public int itemCount;

		public BuyItemModel()
		{
		}

		public BuyItemModel(ItemList item, int itemCount)
		{
			this.item = item;
			this.itemCount = itemCount;
		}

		public ItemParam param
		{
			get
			{
				ItemParam result = new ItemParam();
				ItemListParam.InnerClass row = GameController.GetItemParam(item);
				if (row == null)
				{
					return result;
				}
				result.ObjectId = row.ObjectId;
				bool isRuby = row.Ruby > 0;
				result.price.type = (int)(isRuby ? ItemList.RUBY : ItemList.COIN);
				result.price.value = (isRuby ? row.Ruby : row.Coin) * itemCount;
				return result;
			}
		}

		public string GetLog()
		{
			return "item=" + item + ", itemCount=" + itemCount;
		}
	}
}
