/// <summary>
/// Reply of /function/getfunctionnote; no field of it is read.
/// </summary>
public class FunctionNoteRecvModel : BaseModel<FunctionNoteRecvModel>
{
}
