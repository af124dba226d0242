/// <summary>
/// The state of the ryugufish event's reward decoration (see EventBreedUtil).
/// </summary>
public class RyugufishEventUtil : EventBreedUtil
{
	public static STATE GetRewardState()
	{
		return GetRewardState(EventBreedManager.EventType.RYUGUFISH);
	}
}
