/// <summary>
/// The state of the giraffe event's reward decoration (see EventBreedUtil).
/// </summary>
public class GiraffeEventUtil : EventBreedUtil
{
	public static STATE GetRewardState()
	{
		return GetRewardState(EventBreedManager.EventType.GIRAFFE);
	}
}
