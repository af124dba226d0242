/// <summary>
/// Reply of /flower/seteventparam: how many of the event's presents the player has been given.
/// </summary>
public class FlowerPointEventRecvModel : BaseModel<FlowerPointEventRecvModel>
{
	public int alreadyGotPresentNum;
}
