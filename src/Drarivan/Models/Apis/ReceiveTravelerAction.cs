using Drarivan.Models;
using Drarivan.Networking;

namespace Drarivan.Models.Apis
{
    /// <summary>
    /// Reports that the player gave a visiting traveler the action it asked for; the response
    /// carries no data.
    /// </summary>
    [EntryPoint("/user-travel-nya-port/receive")]
    public class ReceiveTravelerAction : Api<Null>
    {
        [PostParam("userTravelNyaId")]
        protected int m_userTravelNyaId;

        [PostParam("actionType")]
        protected UserTravelerActionTypeModel m_actionType;

        public ReceiveTravelerAction() { }

        public ReceiveTravelerAction(int userTravelNyaId, UserTravelerActionTypeModel actionType)
        {
            m_userTravelNyaId = userTravelNyaId;
            m_actionType = actionType;
        }
    }
}
