/// <summary>
/// Reply of /friendisland/setislanddeco: the player's account after paying for the decoration (my),
/// also sent when the premium currency falls short.
/// </summary>
public class FriendSetIslandDecoModel : BaseModel<FriendSetIslandDecoModel>
{
	public UserModel my;
}
