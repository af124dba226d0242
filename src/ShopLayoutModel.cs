using System.Collections.Generic;
using Drarivan.Models;

/// <summary>
/// A category of the shop as the shelves show it (ShopLayoutSettings builds them from the
/// StoreBuildingCategoryModels; ShopShelf.Data reads them): deployed (its items on shelves) or shown
/// as its category button only, its badge and label, the picture file of its button and its items.
/// The box category (isBox) holds the player's stored items, filled when the shop opens it.
/// </summary>
public class ShopLayoutModel
{
	public int id;
	public bool IsDeploy;
	public bool isBox;
	/// <summary>The badge's text.</summary>
	public string Name;
	public string BadgeType;
	public string LabelName;
	public string LabelType;
	/// <summary>The category's name (categoryType).</summary>
	public string Category;
	/// <summary>The shelf's look, by ShelfType's member name.</summary>
	public string ShelfType = global::ShelfType.NONE.ToString();
	public string fileName;
	public List<StoreBuildingCategoryItemModel> items;

	public ShopLayoutModel(int id, bool isDeploy, string badge, string badgeType, string label, string labelType, string categoryType, string fileName, List<StoreBuildingCategoryItemModel> items)
	{
		this.id = id;
		IsDeploy = isDeploy;
		Name = (badge != null) ? badge : string.Empty;
		BadgeType = badgeType;
		LabelName = label;
		LabelType = labelType;
		Category = (categoryType != null) ? categoryType : string.Empty;
		this.fileName = fileName;
		this.items = (items != null) ? items : new List<StoreBuildingCategoryItemModel>();
	}
}
