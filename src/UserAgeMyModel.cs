/// <summary>
/// Reply of /userage/my: the birthday the player gave (empty until then), and the monthly purchase limit of
/// the player's age (0: none) with whether a grown-up has lifted it.
/// </summary>
public class UserAgeMyModel : BaseModel<UserAgeMyModel>
{
	public string birthday;
	public int chargeLimit;
	public bool isUnlocked;
}
