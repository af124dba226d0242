/// <summary>
/// One island in the friend lists (friends, fans, recommended, nearby): its details and the
/// decoration (fireworks) it has put up.
/// </summary>
public class FriendListInfoModel
{
	public FriendListDetailModel friendDetail;
	public FireworksInfoModel fireworks;
}
