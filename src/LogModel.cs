/// <summary>
/// Reply of the /actionlog/*, /log/save and /report/drarivan calls; the client ignores it.
/// </summary>
public class LogModel : BaseModel<LogModel>
{
}
