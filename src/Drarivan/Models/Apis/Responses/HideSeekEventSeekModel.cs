using System.Collections.Generic;

namespace Drarivan.Models.Apis.Responses
{
	/// <summary>
	/// Response of /user-hide-seek/seek: the reward of the find and what is left on each island.
	/// </summary>
	public class HideSeekEventSeekModel
	{
		public ItemRewardModel reward;
		public List<UserHideSeekEventRemainingModel> seeks;
	}
}
