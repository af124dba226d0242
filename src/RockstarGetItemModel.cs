/// <summary>
/// Reply of /rockstar/getitem; only its error is read.
/// </summary>
public class RockstarGetItemModel : BaseModel<RockstarGetItemModel>
{
}
