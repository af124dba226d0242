using System;

/// <summary>
/// The server's setting of the collaboration visitor's pear event (FunassyiServerParameterModel);
/// the client reads none of it: the event stays off (EventController.IsFunassyiPearEventEnable).
/// </summary>
[Serializable]
public class FunassyiPearEventModel
{
}
