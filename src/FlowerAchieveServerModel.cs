/// <summary>
/// The answer of /flower/getachieve: how many rewards the server put in the gift box for the
/// flower book's goals.
/// </summary>
public class FlowerAchieveServerModel : BaseModel<FlowerAchieveServerModel>
{
	public int acceptCount;
}
