namespace Drarivan.Models
{
    /// <summary>
    /// The exchange-shop button; exchangeId is the exchange its tap opens (ShowExchange).
    /// </summary>
    public class ExchangeUIButtonModel : UIButtonModel
    {
        public int exchangeId;
    }
}
