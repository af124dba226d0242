using Drarivan.Networking;

namespace Drarivan.Models.Apis
{
    /// <summary>
    /// Fetches one exchange (its groups, lines and items) to show in the exchange dialog.
    /// </summary>
    [EntryPoint("/user-trade/show")]
    public class ShowExchange : Api<ExchangeDataModel>
    {
        [PostParam("tradeId")]
        protected int m_tradeId;

        public ShowExchange() { }

        public ShowExchange(int tradeId)
        {
            m_tradeId = tradeId;
        }
    }
}
