/// <summary>The screenshot share button: sharing to the SNS opens at this player level.</summary>
public static class ScreenShotAction
{
	public const int TWEET_UNLOCK_LEVEL = 5;
}
