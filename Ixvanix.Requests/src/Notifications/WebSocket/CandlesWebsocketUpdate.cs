/*
 * Holds one candle pushed over a websocket, with ExchangeId inherited from WebsocketNotification;
 * the CandleUpdated constructor reads these fields and divides TimeStamp by 1000.
 */
namespace Ixvanix.Requests.Notifications.WebSocket
{
    public class CandlesWebsocketUpdate : WebsocketNotification
    {
        public CandlesWebsocketUpdate()
        {
        }

        public string MarketSymbol { get; set; }

        public long TimeStamp { get; set; }

        public decimal Open { get; set; }

        public decimal High { get; set; }

        public decimal Low { get; set; }

        public decimal Close { get; set; }

        public decimal Volume { get; set; }

        public string OriginalResolution { get; set; }
    }
}
