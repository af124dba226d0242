/// <summary>
/// Reply of /evolveevent/hasevolved: whether the event decoration has evolved and the event
/// points so far.
/// </summary>
public class DecoHasEvolvedRecvModel : BaseModel<DecoHasEvolvedRecvModel>
{
	public bool hasEvolved;
	public int point;
}
