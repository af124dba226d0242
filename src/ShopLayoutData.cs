using System.Collections.Generic;
using Drarivan.Models;

/// <summary>
/// The shop's categories of each island (ShopLayoutList: the first island, secondLayout: the
/// second), in the order the shelves show them; the box category comes last on both.
/// </summary>
public class ShopLayoutData
{
	/// <summary>The picture of the box category's button.</summary>
	private const string BOX_ITEM_FILE_NAME = "shop_category_box";

	public List<ShopLayoutModel> ShopLayoutList;
	public List<ShopLayoutModel> secondLayout;

	/// <summary>Adds the category of the player's stored items (its items are filled when it is opened).</summary>
	public void AddBoxItemCategory()
	{
		if (ShopLayoutList != null)
		{
			ShopLayoutList.Add(_CreateBoxItemCategory());
		}
		if (secondLayout != null)
		{
			secondLayout.Add(_CreateBoxItemCategory());
		}
	}

	private static ShopLayoutModel _CreateBoxItemCategory()
	{
		ShopLayoutModel box = new ShopLayoutModel(-1, false, string.Empty, global::BadgeType.NONE.ToString(), string.Empty, global::LabelType.NONE.ToString(), ShopData.BOX_ITEM_CATEGORY_NAME, BOX_ITEM_FILE_NAME, new List<StoreBuildingCategoryItemModel>());
		box.isBox = true;
		return box;
	}
}
