/// <summary>
/// Reply of /advanced/getservertime: the server's Unix time, the user id, and the user's state
/// (3: the account may not play).
/// </summary>
public class ServerTimeModel : BaseModel<ServerTimeModel>
{
	public int serverTime;
	public int userId;
	public int userState;
}
