/// <summary>
/// Reply of /userage/my; only its error code is read.
/// </summary>
public class UserAgeMyModel : BaseModel<UserAgeMyModel>
{
}
