/// <summary>
/// Reply of /loginBonus/list: whether today's bonus was added, the newest news id, and the
/// account after the bonus.
/// </summary>
public class LoginBonusModel : BaseModel<LoginBonusModel>
{
	public bool isAdd;
	public int latestNewsId;
	public UserModel my;
}
