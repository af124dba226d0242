/// <summary>
/// The player's account as the server sends it in "my": user id and premium currency (gold).
/// </summary>
public class UserModel
{
	public int id;
	public int gold;
}
