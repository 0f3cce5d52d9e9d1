/*
 * Turns raw websocket text into what the websocket service acts on: a serialized ping string to
 * send, a candle update, or null so that the message is ignored.
 */
using System.Collections.Generic;
using Ixvanix.Common.Helpers;
using Ixvanix.Exchange.KuCoin.Models.WebSocket;
using Ixvanix.Models.Models.Misc;
using Ixvanix.Requests.Notifications.WebSocket;
using Newtonsoft.Json.Linq;

namespace Ixvanix.Exchange.KuCoin.Misc
{
    public static class WebSocketMessageHandler
    {
        /// <summary>
        /// "ping" (the service's ping tick) gets KuCoin's ping message; candle pushes
        /// ({"topic":"/market/candles:BTC-USDT_1min","data":{"symbol","candles":[...]}}) become
        /// updates read like the REST rows, volume from index 6; anything else is ignored.
        /// </summary>
        public static object Handle(string message, Dictionary<string, object> data, WebsocketOptions options)
        {
            // Tested before any parsing, so the bare ping text, which is not JSON, never reaches
            // JObject.Parse.
            if (message == "ping")
                return Utils.ToJsonString(new SocketRequest { Id = DateUtils.GetTimestampInMiliseconds(), Type = "ping" });
            // A substring test on the raw text rather than on a parsed field, so any message
            // containing this text goes on to be parsed.
            if (!message.Contains("trade.candles.update"))
                return null;

            // Parse throws on malformed JSON. The indexing below throws if data, candles or topic
            // is missing, or if the array has fewer than seven items. Nothing here catches these
            // errors.
            var msg = JObject.Parse(message);
            var candle = msg["data"]["candles"];
            // For example, symbol BTC-USDT with topic ending _1min gives MarketSymbol BTCUSDT and
            // OriginalResolution 1min, and a start of 1700000000 s becomes TimeStamp 1700000000000
            // ms.
            return new CandlesWebsocketUpdate
            {
                MarketSymbol = msg["data"]["symbol"].ToString().Replace("-", string.Empty),
                OriginalResolution = msg["topic"].ToString().Substring(msg["topic"].ToString().LastIndexOf('_') + 1),
                TimeStamp = long.Parse(candle[0].ToString()) * 1000,
                Open = decimal.Parse(candle[1].ToString()),
                Close = decimal.Parse(candle[2].ToString()),
                High = decimal.Parse(candle[3].ToString()),
                Low = decimal.Parse(candle[4].ToString()),
                Volume = decimal.Parse(candle[6].ToString()),
            };
        }
    }
}
