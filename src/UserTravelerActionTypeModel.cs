/// <summary>
/// What the player did for a traveler, as the traveler APIs send it (AssignTravelerAction,
/// ReceiveTravelerAction).
/// </summary>
public enum UserTravelerActionTypeModel
{
	NONE,
}
