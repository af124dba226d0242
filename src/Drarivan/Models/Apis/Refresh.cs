using Drarivan.Models.Apis.Responses;
using Drarivan.Networking;

namespace Drarivan.Models.Apis
{
    /// <summary>
    /// Fetches the state that changes while the game runs: the traveler and hide-and-seek events.
    /// </summary>
    [EntryPoint("/user/refresh")]
    public class Refresh : Api<Drarivan.Models.Apis.Responses.Refresh>
    {
    }
}
