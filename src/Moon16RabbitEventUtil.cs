/// <summary>
/// The state of the moon rabbit event's reward decoration (see EventBreedUtil).
/// </summary>
public class Moon16RabbitEventUtil : EventBreedUtil
{
	public static STATE GetRewardState()
	{
		return GetRewardState(EventBreedManager.EventType.MOON16RABBIT);
	}
}
