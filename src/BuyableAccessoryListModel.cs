using System;

/// <summary>
/// An accessory on sale, as the server parameters send it (EventController.SHOP_ACCESSORY): its item id,
/// whether it can be bought, the seconds left on sale (counted down by EventController) and the end date
/// shown to the player.
/// </summary>
[Serializable]
public class BuyableAccessoryListModel
{
	public int id;
	public bool isBuyable;
	public float rem;
	public string ed;

	public BuyableAccessoryListModel()
	{
	}

	public BuyableAccessoryListModel(int id, bool isBuyable, float rem, string ed)
	{
		this.id = id;
		this.isBuyable = isBuyable;
		this.rem = rem;
		this.ed = ed;
	}
}
