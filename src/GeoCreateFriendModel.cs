/// <summary>
/// Reply of /geo/createfriend: whether this place was registered for the nearby search.
/// </summary>
public class GeoCreateFriendModel : BaseModel<GeoCreateFriendModel>
{
	public bool success;
}
