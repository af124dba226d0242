/// <summary>
/// The state of the Halloween table event's reward decoration (see EventBreedUtil).
/// </summary>
public class Halloween16TableEventUtil : EventBreedUtil
{
	public static STATE GetRewardState()
	{
		return GetRewardState(EventBreedManager.EventType.HALLOWEEN16TABLE);
	}
}
