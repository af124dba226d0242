/*
 * Posts a user travel-nya id to the nice endpoint and reads a list of item rewards back. The
 * parameterless constructor leaves the id at 0.
 */
using UnityEngine;
using System.Collections.Generic;
using Drarivan.Networking;
using Drarivan.Models;

namespace Drarivan.Models.Apis
{
    [EntryPoint("/user-travel-nya/nice")]
    public class GoodTraveler : Api<List<ItemRewardModel>>
    {
        [PostParam("userTravelNyaId")]
        protected int m_userTravelNyaId;

        public GoodTraveler()
        {
        }

        public GoodTraveler(int userTravelNyaId)
        {
            m_userTravelNyaId = userTravelNyaId;
        }
    }
}
