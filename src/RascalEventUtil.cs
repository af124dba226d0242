/// <summary>
/// The state of the rascal event's reward decoration (see EventBreedUtil).
/// </summary>
public class RascalEventUtil : EventBreedUtil
{
	public static STATE GetRascalHouseState()
	{
		return GetRewardState(EventBreedManager.EventType.RASCAL);
	}
}
