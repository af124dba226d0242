/// <summary>
/// Reply of /event/eventcurrencystatus; the client ignores it.
/// </summary>
public class EventCurrencyStatusModel : BaseModel<EventCurrencyStatusModel>
{
}
