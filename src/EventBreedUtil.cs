using System.Collections.Generic;

/// <summary>
/// The shared part of the breeding events' utils (GiraffeEventUtil, NamekoEventUtil, ...): each
/// event's reward decoration carries the event's EventBreedManager, registered under the
/// decoration's item, and the decoration's STATE is EventBreedManager.GetStateLevel of it:
/// NONE (no such decoration), LEVEL1 (the event runs), LEVEL2 (the event runs and a feed is growing),
/// LEVEL3 (a feed still grows after the event), LEVEL4 (not evolved), LEVEL5 (evolved).
/// Whether a decoration evolved comes from the server, after each score report (UpdateEvolvedState).
/// </summary>
public class EventBreedUtil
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

	/// <summary>
	/// Each breeding event's reward decoration. The event's number is its score event id.
	/// </summary>
	private static readonly Dictionary<EventBreedManager.EventType, ItemList> REWARD_ITEMS = new Dictionary<EventBreedManager.EventType, ItemList>
	{
		{ EventBreedManager.EventType.RASCAL, ItemList.RASCALEVENTHOUSE },
		{ EventBreedManager.EventType.MARMOT, ItemList.MARMOTEVENTBENCH },
		{ EventBreedManager.EventType.BIRDAREA, ItemList.BIRDAREAEVENTREWARD },
		{ EventBreedManager.EventType.GIRAFFE, ItemList.GIRAFFEEVENTREWARD },
		{ EventBreedManager.EventType.RYUGUFISH, ItemList.RYUGUFISHEVENTREWARD },
		{ EventBreedManager.EventType.MOON16RABBIT, ItemList.MOON16RABBIT },
		{ EventBreedManager.EventType.HALLOWEEN16TABLE, ItemList.HALLOWEEN16TABLE },
		{ EventBreedManager.EventType.NAMEKO, ItemList.NAMEKOEVENTREWARD },
		{ EventBreedManager.EventType.HOTSPRING16MONKEY, ItemList.HOTSPRING16MONKEYEVENT },
		{ EventBreedManager.EventType.PENGUIN, ItemList.PENGUINEVENTREWARD },
	};

	protected EventBreedUtil()
	{
	}

	protected static STATE GetRewardState(EventBreedManager.EventType eventType)
	{
		return (STATE)EventBreedManager.GetStateLevel(REWARD_ITEMS[eventType], eventType);
	}

	/// <summary>
	/// Asks the server, for each breeding event the player takes part in, whether its decoration has
	/// evolved, unless it already has or its points have not changed since the last answer.
	/// </summary>
	public static void UpdateEvolvedState()
	{
		foreach (KeyValuePair<EventBreedManager.EventType, ItemList> reward in REWARD_ITEMS)
		{
			UpdateEvolvedState((int)reward.Key, reward.Value);
		}
	}

	private static void UpdateEvolvedState(int scoreEventId, ItemList rewardItem)
	{
		if (!ScoreEventPrefsAccessor.IsIdEnable(scoreEventId))
		{
			return;
		}
		if (EvolutionItemController.GetItemLevel(rewardItem) == EvolutionItemController.Level.LEVEL2)
		{
			return;
		}
		int totalPoint = ScoreEventPrefsAccessor.GetTotalPoint(scoreEventId);
		if (ScoreEventPrefsAccessor.IsUpdateCheckPointSame(scoreEventId, totalPoint))
		{
			return;
		}
		WebRequest.sInstance.DecoHasEvolved(scoreEventId, delegate(DecoHasEvolvedRecvModel result)
		{
			EvolutionItemController.SetItemLevel(rewardItem, result.hasEvolved ? EvolutionItemController.Level.LEVEL2 : EvolutionItemController.Level.LEVEL1);
			ScoreEventPrefsAccessor.SetUpdateCheckPoint(scoreEventId, result.point);
		}, null);
	}
}
