using System;
using System.Collections.Generic;

namespace Drarivan.Models
{
	/// <summary>
	/// A category of the shop, as the server sends it (/parameter/get "shop") or as the game ships
	/// it (ShopLayoutParam): the islands it is on, whether only its category button shows (partial),
	/// its badge and label, the file of its button's picture and the items it sells.
	/// </summary>
	[Serializable]
	public class StoreBuildingCategoryModel
	{
		public int id;
		public List<int> islandIds = new List<int>();
		public bool partial;
		public string categoryType = string.Empty;
		public string badge = string.Empty;
		public string badgeType = string.Empty;
		public string label = string.Empty;
		public string labelType = string.Empty;
		public string fileName = string.Empty;
		public List<StoreBuildingCategoryItemModel> items = new List<StoreBuildingCategoryItemModel>();

		public StoreBuildingCategoryModel()
		{
		}

		public StoreBuildingCategoryModel(ShopLayoutParam.InnerClass param)
		{
			id = param.id;
			islandIds = (param.islandIds != null) ? new List<int>(param.islandIds) : new List<int>();
			partial = param.partial;
			categoryType = param.categoryType;
			badge = param.badge;
			badgeType = param.badgeType;
			label = param.label;
			labelType = param.labelType;
			fileName = param.fileName;
			items = (param.items != null) ? new List<StoreBuildingCategoryItemModel>(param.items) : new List<StoreBuildingCategoryItemModel>();
		}

		/// <summary>The category is sold on the island (1 first, 2 second).</summary>
		public bool hasByIslandId(int islandId)
		{
			return islandIds != null && islandIds.Contains(islandId);
		}
	}
}
