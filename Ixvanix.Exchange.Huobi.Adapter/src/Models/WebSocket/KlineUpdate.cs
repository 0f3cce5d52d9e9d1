namespace Ixvanix.Exchange.Huobi.Models.WebSocket
{
    /// <summary>
    /// Kline push: ch is market.&lt;symbol&gt;.kline.&lt;period&gt;; tick.id is the bar open time in seconds.
    /// </summary>
    class KlineUpdate
    {
        public string ch { get; set; }
        public Tick tick { get; set; }
    }

    class Tick
    {
        public long id { get; set; }
        public decimal open { get; set; }
        public decimal close { get; set; }
        public decimal high { get; set; }
        public decimal low { get; set; }
        public decimal vol { get; set; }
    }
}
