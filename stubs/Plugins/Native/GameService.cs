// Stand-in for the platform game service (Game Center / Google Play Games achievements). There is
// no such service here: the player is never signed in, and reports are only logged.
using System;
using UnityEngine;

public class GameService : Singleton<GameService>
{
	protected override void Initialize()
	{
	}

	public bool IsAutoLoginEnable()
	{
		return false;
	}

	public bool IsUserAuthenticated()
	{
		return false;
	}

	public void AutoLogInGameService()
	{
		Debug.Log("[GameService] not signed in");
	}

	/// <summary>
	/// Not signed in, so the report fails.
	/// </summary>
	public void ReportAchievement(string achievementId, int percent, Action<bool> callback)
	{
		Debug.Log("[GameService] ReportAchievement " + achievementId + " " + percent + "%: not signed in");
		if (callback != null)
		{
			callback(false);
		}
	}

	public void ShowAchievements()
	{
		Debug.Log("[GameService] ShowAchievements: not signed in");
	}
}
