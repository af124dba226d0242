/// <summary>
/// A price: the currency (its ItemList number, e.g. coins or gold) and the amount.
/// </summary>
public class PriceModel
{
	public int type;
	public int value;

	public string GetLog()
	{
		return "type=" + type + ", value=" + value;
	}
}
