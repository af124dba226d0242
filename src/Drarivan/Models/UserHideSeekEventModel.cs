using System.Collections.Generic;

namespace Drarivan.Models
{
	/// <summary>
	/// One running hide-and-seek event, as the login and refresh replies carry it: the hidden objects
	/// that may appear (targets), the item that must be set up on the island first (triggerItem, NONE
	/// for none), how many may show at once, whether each kind shows only once at a time, the seconds
	/// left, and what may still be found on each island (seeks, island 1 first).
	/// </summary>
	public class UserHideSeekEventModel
	{
		public int eventId;
		public List<UserHideSeekEventObjectModel> targets = new List<UserHideSeekEventObjectModel>();
		public ItemList triggerItem = ItemList.NONE;
		public int enableCount;
		public bool hasOriginal;
		public int remainingTime;
		public List<UserHideSeekEventRemainingModel> seeks = new List<UserHideSeekEventRemainingModel>();

		public UserHideSeekEventModel()
		{
		}

		public UserHideSeekEventModel(int eventId, List<UserHideSeekEventObjectModel> targets, ItemList triggerItem, int enableCount, bool hasOriginal, int remainingTime, List<UserHideSeekEventRemainingModel> seeks)
		{
			this.eventId = eventId;
			this.targets = targets;
			this.triggerItem = triggerItem;
			this.enableCount = enableCount;
			this.hasOriginal = hasOriginal;
			this.remainingTime = remainingTime;
			this.seeks = seeks;
		}

		/// <summary>
		/// Takes what the server says is left on each island after a find.
		/// </summary>
		public void UpdateSeek(List<UserHideSeekEventRemainingModel> seeks)
		{
			this.seeks = seeks;
		}
	}
}
