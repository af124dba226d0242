/// <summary>
/// Serializable reply model holding a single success flag that defaults to false.
/// </summary>
[System.Serializable]
public class EventFishDictionaryRecvModel : BaseModel<EventFishDictionaryRecvModel> {
	public bool success = false;
}
