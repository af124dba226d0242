/// <summary>
/// Reply of /userage/updatebirthday; only its error code is read.
/// </summary>
public class UserAgeUpdateBirthdayModel : BaseModel<UserAgeUpdateBirthdayModel>
{
}
