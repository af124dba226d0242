/// <summary>
/// Reply of /explorer/seteventparam: how many of the event's presents the player has been given.
/// </summary>
public class ExplorerPointEventRecvModel : BaseModel<ExplorerPointEventRecvModel>
{
	public int alreadyGotPresentNum;
}
