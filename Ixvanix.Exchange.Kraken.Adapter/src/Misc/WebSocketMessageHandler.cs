/*
 * Routes raw websocket text by substring checks. JSON arrays that mention an "ohlc-" channel are
 * parsed by position into a candle update. Messages with a heartbeat event return the string "ok".
 * Anything else returns null. The candle check runs first, so a message matching both patterns is
 * treated as a candle.
 */
using Ixvanix.Models.Models.Misc;
using Ixvanix.Requests.Notifications.WebSocket;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Ixvanix.Exchange.Kraken.Misc
{
    public static class WebSocketMessageHandler
    {
        public static object Handle(string message, Dictionary<string, object> data, WebsocketOptions options)
        {
            if (message.StartsWith("[") && message.Contains("\"ohlc-"))
            {
                return HandleCandlesMessage(message);
            }
            if (message.Contains("\"event\":\"heartbeat\""))
            {
                return "ok";
            }
            return null;
        }

        private static CandlesWebsocketUpdate HandleCandlesMessage (string s)
        {
            dynamic d = JsonConvert.DeserializeObject<dynamic>(s);
            CandlesWebsocketUpdate res = new CandlesWebsocketUpdate();
            // If element 1 is not a JSON array (for example an object), the method returns null
            // instead of an update.
            JArray candle = d[1] as JArray;
            if (candle != null)
            {
                // Element 3 is a pair such as "BASE/QUOTE"; each side is normalized separately and
                // the two are concatenated into one symbol.
                dynamic symbol = d[3].ToString().Split('/');
                res.MarketSymbol = SymbolHelper.NormalizeBase(symbol[0]) + SymbolHelper.NormalizeQuote(symbol[1]);
                // The part after the dash in the channel name, for example "5" from "ohlc-5", is
                // the interval in minutes.
                res.OriginalResolution = d[2].ToString().Split('-')[1];
                long barEndSeconds = (long)double.Parse(candle[1].ToString()), intervalMinutes = long.Parse(res.OriginalResolution);
                // The bar-end seconds minus the interval gives the bar start in milliseconds, for
                // example (1700000300 - 5 * 60) * 1000 = 1700000000000.
                res.TimeStamp = (barEndSeconds - intervalMinutes * 60) * 1000;
                res.Open = decimal.Parse(candle[2].ToString());
                res.High = decimal.Parse(candle[3].ToString());
                res.Low = decimal.Parse(candle[4].ToString());
                res.Close = decimal.Parse(candle[5].ToString());
                // Index 6 is skipped, and volume is read from index 7.
                res.Volume = decimal.Parse(candle[7].ToString());
            }
            else
            {
                return null;
            }
            return res;
        }
    }
}
