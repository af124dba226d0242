/// <summary>
/// Reply of /user-event-upgrade/start and /user-event-upgrade/complete; only its error is read.
/// </summary>
public class UpgradeEventUpgradeResModel : BaseModel<UpgradeEventUpgradeResModel>
{
}
