/// <summary>
/// Two values kept together, such as an item and its count.
/// </summary>
public class Pair<TKey, TValue>
{
	public TKey Key;
	public TValue Value;

	public Pair(TKey key, TValue value)
	{
		Key = key;
		Value = value;
	}
}
