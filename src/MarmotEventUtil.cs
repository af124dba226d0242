/// <summary>
/// The state of the marmot event's reward decoration (see EventBreedUtil).
/// </summary>
public class MarmotEventUtil : EventBreedUtil
{
	public static STATE GetMarmotHouseState()
	{
		return GetRewardState(EventBreedManager.EventType.MARMOT);
	}
}
