/// <summary>
/// Keeps the bird-area event reward's evolution level in step with the server and reports its
/// stage. It skips the request once the reward is at LEVEL2 or when the event's total points equal
/// the last stored checkpoint.
/// </summary>
public static class BirdAreaEventUtil
{
	public enum STATE
	{
		NONE,
		LEVEL1,
		LEVEL2,
		LEVEL3,
		LEVEL4,
		LEVEL5
	}

	public static void UpdateEvolvedState()
	{
		if (EvolutionItemController.GetItemLevel(ItemList.BIRDAREAEVENTREWARD) == EvolutionItemController.Level.LEVEL2)
		{
			return;
		}
		int totalPoint = ScoreEventPrefsAccessor.GetTotalPoint(3);
		if (ScoreEventPrefsAccessor.IsUpdateCheckPointSame(3, totalPoint))
		{
			return;
		}
		// On reply, the level becomes LEVEL2 or LEVEL1 and the server's point becomes the new
		// checkpoint, so later calls skip until the points change.
		WebRequest.sInstance.DecoHasEvolved(3, delegate(DecoHasEvolvedRecvModel result)
		{
			EvolutionItemController.SetItemLevel(ItemList.BIRDAREAEVENTREWARD, result.hasEvolved ? EvolutionItemController.Level.LEVEL2 : EvolutionItemController.Level.LEVEL1);
			ScoreEventPrefsAccessor.SetUpdateCheckPoint(3, result.point);
		}, null);
	}

	public static BirdAreaEventUtil.STATE GetBirdAreaRewardState()
	{
		// The cast relies on the level number matching STATE's order, NONE = 0 up to LEVEL5 = 5.
		return (BirdAreaEventUtil.STATE)EventBreedManager.GetStateLevel(ItemList.BIRDAREAEVENTREWARD, EventBreedManager.EventType.BIRDAREA);
	}
}
