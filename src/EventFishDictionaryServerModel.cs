using System;
using System.Collections.Generic;

/// <summary>
/// The event fish book as the server sends it (ServerParameterModel.EVENT_FISH_DICTIONARY): the
/// event's name and the records the server keeps of it (EventFishDictionarySettings makes the
/// client's book from them).
/// </summary>
[Serializable]
public class EventFishDictionaryServerModel
{
	public string EventName;
	public List<EventFishDictionaryFishModel> record = new List<EventFishDictionaryFishModel>();
}
