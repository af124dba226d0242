using Drarivan.Models;
using Drarivan.Networking;

namespace Drarivan.Models.Apis
{
    /// <summary>
    /// Unlocks one traveler message (the reverse of LockTravelerMail); the response carries no
    /// data.
    /// </summary>
    [EntryPoint("/user-travel-nya-message/unlock")]
    public class UnLockTravelerMail : Api<Null>
    {
        [PostParam("userTravelNyaMessageId")]
        protected int m_userTravelNyaMessageId;

        public UnLockTravelerMail() { }

        public UnLockTravelerMail(int userTravelNyaMessageId)
        {
            m_userTravelNyaMessageId = userTravelNyaMessageId;
        }
    }
}
