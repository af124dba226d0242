using System;

/// <summary>
/// The points one item is worth in a score event (ServerParameterModel.SCORE_EVENT_INFO_POINT_LIST).
/// </summary>
[Serializable]
public class ScoreEventItemPointMasterServerModel
{
	public int scoreEventId;
	public int itemId;
	public int point;
}
