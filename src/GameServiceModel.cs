using System.Collections.Generic;

/// <summary>
/// String-keyed table recording whether each entry has been tracked, empty by default.
/// </summary>
public class GameServiceModel {
	public Dictionary<string, bool> hasTracked = new Dictionary<string, bool>();
}
