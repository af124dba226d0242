/// <summary>
/// A reply that carries an island's save in its divided form: like the friend-island replies, its
/// text is parsed without being unescaped first (HTTPRequest2).
/// </summary>
public class IslandPartialModel : BaseModel<IslandPartialModel>
{
}
