/// <summary>
/// Reply of /rascalevent/hasevolved; no field of it is read.
/// </summary>
public class RascalHasEvolvedRecvModel : BaseModel<RascalHasEvolvedRecvModel>
{
}
