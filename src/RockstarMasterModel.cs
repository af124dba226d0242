using System.Collections.Generic;

/// <summary>
/// Reply of /rockstar/getparameter: how many star rocks may lie on the island at once, the seconds
/// before a new one falls, and the items a rock may hold, drawn by weight (RockManager).
/// </summary>
public class RockstarMasterModel : BaseModel<RockstarMasterModel>
{
	public int maxStarNum;
	public int interval;
	public List<RockstarItemModel> itemList = new List<RockstarItemModel>();
}
