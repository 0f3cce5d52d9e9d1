namespace Ixvanix.Exchange.Bybit.APIs
{
    /// <summary>
    /// One entry of the v5 tickers list; numbers stay strings as the exchange sends them.
    /// </summary>
    public class TickerV5
    {
        public string Symbol { get; set; }
        public string LastPrice { get; set; }
        public string Price24hPcnt { get; set; }
        public string Turnover24h { get; set; }
        public string LowPrice24h { get; set; }
        public string HighPrice24h { get; set; }
    }

    public class PriceFilterV5
    {
        public string TickSize { get; set; }
    }
}
