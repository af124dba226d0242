using System;

/// <summary>
/// Reply of /fishing/getachieve and /fishing/geteventachieve: the fish's three goal states as the server
/// keeps them, and how many rewards it put in the present box.
/// </summary>
[Serializable]
public class FishingAchievementModel : BaseModel<FishingAchievementModel>
{
	public int achieve1;
	public int achieve2;
	public int achieve3;
	public int acceptCount;
}
