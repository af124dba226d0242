using System;

namespace Drarivan.Models
{
	/// <summary>A custom decoration part the shop sells for an item (StoreBuildingCategoryItemModel.parts).</summary>
	[Serializable]
	public class StoreBuildingCategoryItemPartModel
	{
		public ItemList item = ItemList.NONE;
	}
}
