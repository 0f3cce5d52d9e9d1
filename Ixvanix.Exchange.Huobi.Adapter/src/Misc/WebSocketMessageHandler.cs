/*
 * Routes raw WebSocket messages. Candle updates become CandlesWebsocketUpdate objects, ping
 * messages get a pong reply text, and anything else yields null.
 */
using Ixvanix.Common.Helpers;
using Ixvanix.Exchange.Huobi.Models.WebSocket;
using Ixvanix.Models.Models.Misc;
using Ixvanix.Requests.Notifications.WebSocket;
using System.Collections.Generic;

namespace Ixvanix.Exchange.Huobi.Misc
{
    public static class WebSocketMessageHandler
    {
        public static object Handle(string message, Dictionary<string, object> data, WebsocketOptions options)
        {
            // Both checks are substring matches, so any message containing tick is parsed as a
            // candle update before ping is considered.
            if (message.Contains("tick"))
            {
                return HandleCandlesUpdate(message);
            }
            else if (message.Contains("ping"))
            {
                return message.Replace("ping", "pong");
            }

            return null;
        }

        private static CandlesWebsocketUpdate HandleCandlesUpdate(string text)
        {
            var update = text.ParseJsonObject<KlineUpdate>();

            if (update.tick == null) return null;

            var candle = new CandlesWebsocketUpdate();
            // The channel reads market.{symbol}.kline.{period}, so part 1 is the symbol and part 3
            // the period; e.g. market.btcusdt.kline.1min gives BTCUSDT and 1min.
            candle.MarketSymbol = update.ch.Split('.')[1].ToUpper();
            candle.OriginalResolution = update.ch.Split('.')[3];
            candle.Open = update.tick.open;
            candle.Close = update.tick.close;
            candle.High = update.tick.high;
            candle.Low = update.tick.low;
            candle.Volume = update.tick.vol;
            // Candle ids are in seconds; multiplying by 1000 gives milliseconds.
            candle.TimeStamp = update.tick.id * 1000L;

            return candle;
        }
    }
}
