using System;
using System.Collections.Generic;

/// <summary>
/// One shelf of the accessory shop's body space, as the server parameters send it
/// (ServerParameterModel) and the prefs keep it, one JSON object a line (AccessoryNetworkHelper): the
/// accessory item ids it shows.
/// </summary>
[Serializable]
public class AccessoryBodyShelfModel
{
	public List<int> items = new List<int>();
}
