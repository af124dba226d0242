namespace Drarivan.Models
{
	/// <summary>
	/// How many hidden objects may still be found on one island (islandId 1 or 2).
	/// </summary>
	public class UserHideSeekEventRemainingModel
	{
		public int islandId;
		public int remainingCount;
	}
}
