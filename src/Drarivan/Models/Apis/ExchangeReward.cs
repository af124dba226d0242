/*
 * Trade request that posts a trade id and a list of item data to the exchange endpoint and reads
 * the reply as an ExchangeRewardModel. Both values are set only through the constructor.
 */
using UnityEngine;
using System.Collections.Generic;
using Drarivan.Networking;
using Drarivan.Models;
using Drarivan.Models.Apis.Responses;

namespace Drarivan.Models.Apis
{
    [EntryPoint("/user-trade/exchange")]
    public class ExchangeReward : Api<ExchangeRewardModel>
    {
        [PostParam("tradeId")]
        protected int m_tradeId;

        [PostParam("items")]
        protected List<ExchangeItem.ItemData> m_items;

        // コンストラクタ
        public ExchangeReward(int tradeId, List<ExchangeItem.ItemData> items)
        {
            // The list reference is stored as given, not copied.
            m_tradeId = tradeId;
            m_items = items;
        }
    }
}
