/// <summary>
/// Where an event stands in its period (UpgradeEventData.GetEventHoldingPeriod).
/// </summary>
public enum EventHoldingPeriod
{
	UPCOMING,
	HOLDING,
	FINISH,
}
