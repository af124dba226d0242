/// <summary>
/// Reply of /event/jalrizocoincampaignstatus; the client ignores it.
/// </summary>
public class JalrizoCoinCampaignStatusModel : BaseModel<JalrizoCoinCampaignStatusModel>
{
}
