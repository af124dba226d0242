/// <summary>
/// The state of the hot spring monkey event's reward decoration (see EventBreedUtil).
/// </summary>
public class HotSpring16MonkeyEventUtil : EventBreedUtil
{
	public static STATE GetRewardState()
	{
		return GetRewardState(EventBreedManager.EventType.HOTSPRING16MONKEY);
	}
}
