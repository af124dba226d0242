using System;

/// <summary>
/// One fish's record in the event fish book, as sent to and from the server: the fish's object id,
/// how many were caught, the biggest size, the three goals' states and whether it is new.
/// </summary>
[Serializable]
public class EventFishDictionaryFishModel
{
	public int id;
	public int c;
	public float s;
	public int a1s;
	public int a2s;
	public int a3s;
	public bool n;
}
