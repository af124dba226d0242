using UnityEngine;

/// <summary>
/// Real seconds since start, not slowed or stopped by Time.timeScale.
/// </summary>
public static class RealTime
{
	public static float time
	{
		get { return Time.realtimeSinceStartup; }
	}
}
