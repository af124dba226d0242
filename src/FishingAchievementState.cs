/// <summary>
/// A fish book goal's state in FishingModel.FishRecord (achieve1_state ...): NONE not met; COMPLETE met
/// and not yet reported to the server (/fishing/getachieve answers the states it keeps).
/// </summary>
public enum FishingAchievementState
{
	NONE = 0,
	COMPLETE = 1,
}
