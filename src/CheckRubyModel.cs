/// <summary>
/// Reply of /gold/check: the gold the purchase needs and the account's balance.
/// </summary>
public class CheckRubyModel : BaseModel<CheckRubyModel>
{
	public int useRubyCount;
	public UserModel my;
}
