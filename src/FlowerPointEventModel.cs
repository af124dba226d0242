using System;

/// <summary>
/// The flower point event as the server sends it (ServerParameterModel.FLOWER_POINT_EVENT): its key
/// (empty for none), the seconds left of the event and of its board (counted down by
/// EventController).
/// </summary>
[Serializable]
public class FlowerPointEventModel
{
	public string key = string.Empty;
	public float e_remaining;
	public float b_remaining;
}
