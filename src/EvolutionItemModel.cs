using System.Collections.Generic;

/// <summary>
/// The level each evolving item has reached, keyed by the item's ItemList number as text.
/// </summary>
public class EvolutionItemModel
{
	public Dictionary<string, int> target = new Dictionary<string, int>();
}
