/*
 * MediatR notification built from a CandlesWebsocketUpdate: the constructor copies the exchange,
 * symbol and original resolution and packs the price and volume fields into a CandleInfo.
 */
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Chart;
using Ixvanix.Requests.Notifications.WebSocket;
using MediatR;

namespace Ixvanix.Requests.Notifications.Candles
{
    public class CandleUpdated : INotification
    {
        public CandleUpdated(CandlesWebsocketUpdate update, long barDuration)
        {
            ExchangeId = update.ExchangeId;
            MarketSymbol = update.MarketSymbol;
            // Time is TimeStamp divided by 1000 with integer truncation, and NextTime adds
            // barDuration to that value, so barDuration must be in the divided unit; TimeStamp
            // 125999 with barDuration 60 gives Time 125 and NextTime 185.
            Candle = new CandleInfo
            {
                Time = update.TimeStamp / 1000,
                Open = update.Open,
                High = update.High,
                Low = update.Low,
                Close = update.Close,
                Volume = update.Volume,
                NextTime = (update.TimeStamp / 1000) + barDuration
            };
            OriginalResolution = update.OriginalResolution;
        }

        public string ExchangeId { get; set; }

        public string MarketSymbol { get; set; }

        public CandleInfo Candle { get; set; }

        public string OriginalResolution { get; set; }
        /// <summary>
        /// The constructor leaves Resolution and Market null.
        /// </summary>
        public string Resolution { get; set; }
        public Market Market { get; set; }
    }
}
