/// <summary>
/// Reply of /customer/getachieve: how many rewards of the customer book's rank went to the present
/// box.
/// </summary>
public class CustomerAchievementModel : BaseModel<CustomerAchievementModel>
{
	public int acceptCount;
}
