using Drarivan.Models;
using Drarivan.Networking;

namespace Drarivan.Models.Apis
{
    /// <summary>
    /// Brings the player's traveler home; the response is the traveler with what it brought back.
    /// </summary>
    [EntryPoint("/user-travel-nya/return")]
    public class ReturnTraveler : Api<UserTravelerModel>
    {
    }
}
