using System;

/// <summary>
/// Reply of /fishing/seteventparam: the fishing event's version and how many of its presents the player
/// has been given.
/// </summary>
[Serializable]
public class FishingEventModel : BaseModel<FishingEventModel>
{
	public int versionId;
	public int alreadyGotPresentNum;
}
