/// <summary>
/// The state of the penguin event's reward decoration (see EventBreedUtil).
/// </summary>
public class PenguinEventUtil : EventBreedUtil
{
	public static STATE GetRewardState()
	{
		return GetRewardState(EventBreedManager.EventType.PENGUIN);
	}
}
