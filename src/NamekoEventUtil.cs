/// <summary>
/// The state of the nameko event's reward decoration (see EventBreedUtil).
/// </summary>
public class NamekoEventUtil : EventBreedUtil
{
	public static STATE GetRewardState()
	{
		return GetRewardState(EventBreedManager.EventType.NAMEKO);
	}
}
