/*
 * Posts a travel-nya message id to the lock endpoint and expects a Null response. The
 * parameterless constructor leaves the id at 0.
 */
using UnityEngine;
using Drarivan.Networking;
using Drarivan.Models;

namespace Drarivan.Models.Apis
{
    [EntryPoint("/user-travel-nya-message/lock")]
    public class LockTravelerMail : Api<Null>
    {
        [PostParam("userTravelNyaMessageId")]
        protected int m_userTravelNyaMessageId;

        public LockTravelerMail() { }

        public LockTravelerMail(int userTravelNyaMessageId)
        {
            m_userTravelNyaMessageId = userTravelNyaMessageId;
        }
    }
}
