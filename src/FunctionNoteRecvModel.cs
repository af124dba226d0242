using System.Collections.Generic;

/// <summary>
/// Reply of /function/getfunctionnote: the functions the server has released, by FunctionType
/// name, in the shape of the save's note (FunctionNoteSaveModel).
/// </summary>
public class FunctionNoteRecvModel : BaseModel<FunctionNoteRecvModel>
{
	public Dictionary<string, bool> data = new Dictionary<string, bool>();
}
