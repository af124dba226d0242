using System.Collections.Generic;

namespace Drarivan.Models.Apis.Responses
{
    /// <summary>
    /// Response of the typed refresh API: the current traveler state and hide-and-seek events.
    /// </summary>
    public class Refresh
    {
        public TravelerModel traveler;
        public List<UserHideSeekEventModel> hideSeeks;
    }
}
