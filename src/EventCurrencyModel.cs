/*
 * Serializable table mapping int keys to int amounts, starting empty.
 */
using System;
using System.Collections.Generic;

[Serializable()]
public class EventCurrencyModel
{
	public Dictionary<int, int> data = new Dictionary<int, int>();
}
