/// <summary>
/// Form API response with no data of its own, only the error and maintenance fields.
/// </summary>
public class EmptyModel : BaseModel<EmptyModel>
{
}
