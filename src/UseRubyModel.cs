/// <summary>
/// Reply of /gold/use: what was spent and the balance after it.
/// </summary>
public class UseRubyModel : BaseModel<UseRubyModel>
{
	public class UseRuby
	{
		public int useRubyCount;
		public UserModel my;
	}

	public UseRuby useRuby;
}
