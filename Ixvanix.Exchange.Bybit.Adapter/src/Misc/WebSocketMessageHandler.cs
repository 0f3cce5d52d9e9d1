using System.Collections.Generic;
using System.Linq;
using Ixvanix.Models.Models.Misc;
using Ixvanix.Requests.Notifications.WebSocket;
using Newtonsoft.Json.Linq;

namespace Ixvanix.Exchange.Bybit.Misc
{
    public static class WebSocketMessageHandler
    {
        /// <summary>
        /// "ping" (the service's ping timer) gives Bybit's ping command; a kline push (topic kline.&lt;interval&gt;.&lt;SYMBOL&gt;)
        /// gives one update per candle; anything else (acks, pongs) gives null.
        /// </summary>
        public static object Handle(string message, Dictionary<string, object> data, WebsocketOptions options)
        {
            if (message == "ping") return "{\"op\":\"ping\"}";
            if (!message.Contains("\"topic\":\"kline.")) return null;

            var update = JObject.Parse(message);
            var topic = update["topic"].ToString().Split('.');
            return update["data"].Select(k => new CandlesWebsocketUpdate
            {
                MarketSymbol = topic[2],
                OriginalResolution = topic[1],
                TimeStamp = (long)k["start"],
                Open = (decimal)k["open"],
                High = (decimal)k["high"],
                Low = (decimal)k["low"],
                Close = (decimal)k["close"],
                Volume = (decimal)k["volume"]
            }).ToList();
        }
    }
}
