/*
 * Plain settable holder for one ticker row: symbol, last and open values, quote volume and a long
 * Time value.
 */
namespace Ixvanix.Requests.Notifications.WebSocket
{
    public class StreamTicker
    {
        public StreamTicker()
        {
        }

        public string Symbol { get; set; }

        public decimal Last { get; set; }

        public decimal Open { get; set; }

        public decimal QuoteVolume { get; set; }

        public long Time { get; set; }
    }
}
