/*
 * Building purchase request. The item's object id, count and price come from a BuyItemModel, and
 * the parts list and an execute flag are added to them. The two-argument constructor passes false
 * for execute.
 */
using Drarivan.Models;
using System.Collections.Generic;
using Drarivan.Networking;
using UnityEngine;

namespace Drarivan.Models.Apis
{
    [EntryPoint("/user-store-building-category-item/buy")]
    public class BuyBuilding : Api<Null>
    {
        [PostParam("itemId", "アイテムID")]
        protected int m_itemId;

        [PostParam("itemCount", "アイテム数")]
        protected int m_itemCount;

        [PostParam("parts", "パーツリスト")]
        protected List<BuyItemModel> m_parts;

        [PostParam("price", "価格")]
        protected PriceModel m_price;

        [PostParam("execute", "falseでdry-run")]
        protected bool m_execute;

        public BuyBuilding() { }

        public BuyBuilding(
            BuyItemModel item,
            List<BuyItemModel> parts,
            bool execute
        )
        {
            m_itemId = item.param.ObjectId;
            m_itemCount = item.itemCount;
            m_parts = parts;
            m_price = item.param.price;
            m_execute = execute;

            // With network logging on, the request is written as one line, for example
            // "api=user-store-building-category-item/buy, m_itemId=5, m_itemCount=1[a, b, ],
            // m_price=..., m_execute=True". The parts list has no label, and because each part's
            // log is followed by a comma and a space, the list ends with a trailing separator.
            if (DebugFunction.m_LogNetwork)
            {
                string logText = string.Empty;
                logText += "api=user-store-building-category-item/buy";
                logText += ", m_itemId=" + m_itemId;
                logText += ", m_itemCount=" + m_itemCount;
                logText += "[";
                {
                    foreach (var model in m_parts)
                    {
                        logText += model.GetLog() + ", ";
                    }
                }
                logText += "]";
                logText += ", m_price=" + m_price.GetLog();
                logText += ", m_execute=" + m_execute;
                Debug.Log("[Network]" + logText);
            }
        }

        /// <summary>
        /// Leaves the purchase unexecuted by passing false for execute.
        /// </summary>
        public BuyBuilding(
            BuyItemModel item,
            List<BuyItemModel> parts
        ) : this(item, parts, false)
        {
        }
    }
}
