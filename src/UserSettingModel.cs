/// <summary>
/// The account's settings as the server keeps them (/usersetting/my, and the login reply): push
/// notifications, the purchase stopper and the family-safety password lock.
/// </summary>
public class UserSettingModel : BaseModel<UserSettingModel>
{
	public bool useNotify;
	public bool useStopper;
	public bool useFamilySafety;
}
