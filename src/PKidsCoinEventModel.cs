using System;

/// <summary>
/// The server's setting of the collaboration coin event (PKidsServerParameterModel); the client
/// reads none of it: the event stays off (EventController.IsPKidsCoinEventEnable).
/// </summary>
[Serializable]
public class PKidsCoinEventModel
{
}
