using System;
using System.Collections.Generic;

namespace Drarivan.Models
{
	/// <summary>
	/// An item a shop category sells ({"id": the item's object id}), with the custom decoration parts
	/// sold for it (parts). param is the item's ItemListParam row (null for an id the table lacks).
	/// </summary>
	[Serializable]
	public class StoreBuildingCategoryItemModel
	{
		public int id;
		public List<StoreBuildingCategoryItemPartModel> parts = new List<StoreBuildingCategoryItemPartModel>();

		public StoreBuildingCategoryItemModel()
		{
		}

		public StoreBuildingCategoryItemModel(int objectId)
		{
			id = objectId;
		}

		public ItemListParam.InnerClass param
		{
			get { return GameController.GetItemParamByObjectId(id); }
		}

		public ItemList item
		{
			get
			{
				ItemListParam.InnerClass row = param;
				return (row != null) ? row.ObjectName : ItemList.NONE;
			}
		}
	}
}
