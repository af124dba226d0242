using System;

/// <summary>
/// The fireworks an island puts up (the friend list's fireworks): whether they are on, which kind
/// (an index into the firework prefabs) and the seconds they still last.
/// </summary>
[Serializable]
public class FireworksInfoModel
{
	public bool on;
	public int typeId;
	public int limit;
}
