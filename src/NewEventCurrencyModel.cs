using System;
using System.Collections.Generic;

/// <summary>
/// Serializable table mapping string keys to int amounts, starting empty.
/// </summary>
[Serializable()]
public class NewEventCurrencyModel
{
	public Dictionary<string, int> data = new Dictionary<string, int>();
}
