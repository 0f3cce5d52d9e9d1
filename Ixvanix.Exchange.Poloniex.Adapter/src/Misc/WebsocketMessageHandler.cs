/*
 * Turns raw websocket text into notifications by checking for substrings. Candle channel frames
 * become CandlesWebsocketUpdate objects, and other subscription acknowledgements become a
 * channel-open response. Any other frame yields null.
 */
using System.Collections.Generic;
using Ixvanix.Common.Helpers;
using Ixvanix.Exchange.Poloniex.Models.WebSocket;
using Ixvanix.Models.Constants;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Misc;
using Ixvanix.Requests.Notifications;
using Ixvanix.Requests.Notifications.WebSocket;

namespace Ixvanix.Exchange.Poloniex.Misc
{
    public static class WebSocketMessageHandler
    {
        public static object Handle(string message, Dictionary<string, object> data, WebsocketOptions options)
        {
            // This check runs first, so a candle-channel subscription acknowledgement is sent to
            // getBarsUpdate, which returns null for it, rather than to the "subscribed" branch.
            if (message.Contains("candles_"))
            {
                return getBarsUpdate(message);
            }
            else if (message.Contains("subscribed"))
            {
                return CommonNotifications.WebSocket.CHANNEL_OPEN_RESPONSE;
            }

            return null;
        }

        static CandlesWebsocketUpdate getBarsUpdate(string message)
        {
            // Any candle frame whose text contains "subscribe" is treated as a control message and
            // produces no update.
            if (message.Contains("subscribe"))
            {
                return null;
            }

            // Only the first data entry is used. The underscore is removed from the symbol, for
            // example "btc_usdt" becomes "btcusdt", and channel "candles_minute_15" gives
            // resolution "MINUTE_15".
            var msg = Utils.ParseJsonObject<KlineUpdate>(message);
            return new CandlesWebsocketUpdate()
            {
                MarketSymbol = msg.Data[0].Symbol.Replace("_", string.Empty),
                OriginalResolution = msg.Channel.Replace("candles_", string.Empty).ToUpper(),
                TimeStamp = msg.Data[0].StartTime,
                Open = decimal.Parse(msg.Data[0].Open),
                High = decimal.Parse(msg.Data[0].High),
                Low = decimal.Parse(msg.Data[0].Low),
                Close = decimal.Parse(msg.Data[0].Close),
                Volume = decimal.Parse(msg.Data[0].Amount),
            };
        }
    }
}
