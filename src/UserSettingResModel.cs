/// <summary>
/// Reply of the /usersetting/ changes (stopper, password); only its error code is read.
/// </summary>
public class UserSettingResModel : BaseModel<UserSettingResModel>
{
}
