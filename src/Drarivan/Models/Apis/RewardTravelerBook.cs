using System.Collections.Generic;
using Drarivan.Models;
using Drarivan.Networking;

namespace Drarivan.Models.Apis
{
    /// <summary>
    /// Collects the traveler book's pending rewards.
    /// </summary>
    [EntryPoint("/user-travel-nya-book/reward")]
    public class RewardTravelerBook : Api<List<RewardModel>>
    {
    }
}
