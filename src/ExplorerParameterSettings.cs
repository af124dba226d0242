/// <summary>
/// The explorer's tuning: the level from which the explorer's events are open, the timber a felled
/// obstacle tree gives, and how likely an order is to bring a scoop (ExplorerParameterSettingsUtil draws
/// which), and the explorer's trips: their time (seconds) and how many things a trip finds.
/// </summary>
public class ExplorerParameterSettings
{
	public const int EXPLORER_UNLOCK_LV = 15;
	public const int DROP_TIMBER_COUNT = 1;
	public const float ORDER_SCOOP_RATE = 0.05f;
	public const int EXPLORING_TIME = 600;
	public const int EXPLORING_FIND_COUNT = 3;
}
