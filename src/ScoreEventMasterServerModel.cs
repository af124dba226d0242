using System;

/// <summary>
/// A score event as the server sends it (ServerParameterModel.SCORE_EVENT_INFO_LIST): the seconds
/// left to report points (eventRemaining) and to play (playableRemaining), its icon and page, and
/// whether its reward boost is on. ScoreEventPrefsAccessor keeps it.
/// </summary>
[Serializable]
public class ScoreEventMasterServerModel
{
	public int scoreEventId;
	public float eventRemaining;
	public float playableRemaining;
	public string iconImageName;
	public string iconImageWidth;
	public string iconImageHeight;
	public string url;
	public bool isBoostEnable;
}
