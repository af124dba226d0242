/*
 * Queries over a facility's upgrade models that only consider models reporting an active event.
 */
using System.Collections.Generic;
using System.Linq;

public static class UpgradeEventModelExtentions
{
    public static bool IsEnableEvent(this IEnumerable<UpgradeEventModel> model)
    {
        return model.Any(x => x.IsActiveEvent());
    }

    public static IEnumerable<UpgradeEventModel> GetCurrentEvent(this IEnumerable<UpgradeEventModel> model)
    {
        return model.Where(x => x.IsActiveEvent());
    }


	public static UpgradeEventModel GetTargetEvent(this IEnumerable<UpgradeEventModel> model, int targetId)
	{
		// Returns the first active model whose event data lists the target, or null; when several
		// match, their order in the sequence decides.
		return model.GetCurrentEvent ().FirstOrDefault (x => x.IsTarget (targetId));
	}
}
