/// <summary>
/// How event currency was got, as /actionlog/geteventcurrency is told (by name).
/// </summary>
public enum EventCurrencyType
{
	NONE,
	ORDER,
}
