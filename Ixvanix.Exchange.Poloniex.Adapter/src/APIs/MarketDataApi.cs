/*
 * Serves chart candles for one market, both as a REST history and as live websocket subscriptions.
 * Every method translates the caller's chart resolution to the exchange's interval name through
 * the table in GetCandlesProps. GetBars fetches and filters candles by time. The subscribe and
 * unsubscribe methods build matching request objects and register or close them under the same
 * subscription key. Live updates then arrive through WebSocketMessageHandler, which is wired up in
 * Api.
 */
using RalroRel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixvanix.Common.Helpers;
using Ixvanix.Common.SDK;
using Ixvanix.Exchange.Poloniex.Models.WebSocket;
using Ixvanix.Models.Constants;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Chart;
using Ixvanix.Models.Models.Exchanges;
using Ixvanix.Requests.Notifications.WebSocket;
using Newtonsoft.Json.Linq;

namespace Ixvanix.Exchange.Poloniex.APIs
{
    public class MarketDataApi : Api, IMarketDataApi
    {
        public MarketDataApi(ExchangeBase account) : base(account)
        {
        }

        public async Task<BarsData> GetBars(Market pair, long from, long to, string resolution)
        {
            // The caller passes seconds and the endpoint works in milliseconds, for example
            // from=1700000000 becomes 1700000000000; the times are divided back by 1000 when
            // stored in bars.
            from = from * 1000;
            to = to * 1000;
            var nativeResolution = GetCandlesProps().GetNativeResolution(resolution);
            var url = Endpoint + $"/markets/{pair.BaseSymbol}_{pair.QuoteSymbol}/candles?interval={nativeResolution}&startTime={from}&endTime={to}";

            var client = new HttpClient(url, HttpVerbs.Get);

            await SendUnsignedRequest(client);

            var response = Utils.ParseJsonArray<List<object>>(client.ResponseText);
            var bars = new BarsData();

            foreach (var candle in response)
            {
                // Each candle is a positional array: index 12 is the start time, 0 to 3 are low,
                // high, open and close, and 4 is the volume read into bars.
                var time = (long)candle[12];

                // Candles before the requested window are skipped.
                if (time < from)
                    continue;

                // The loop stops at the first candle past `to`, which relies on candles arriving
                // in ascending time order.
                if (time > to)
                    break;

                bars.Time.Add(time / 1000);
                bars.Open.Add(decimal.Parse(candle[2].ToString()));
                bars.High.Add(decimal.Parse(candle[1].ToString()));
                bars.Low.Add(decimal.Parse(candle[0].ToString()));
                bars.Close.Add(decimal.Parse(candle[3].ToString()));
                bars.Volume.Add(decimal.Parse(candle[4].ToString()));
            }

            return bars;
        }

        public async Task SubscribeForBarsUpdate(Market pair, string resolution)
        {
            // The symbol is lower-cased for the socket request, for example base BTC and quote
            // USDT give "btc_usdt".
            var marketSymbol = $"{pair.BaseSymbol}_{pair.QuoteSymbol}".ToLower();
            var nativeResolution = GetCandlesProps().GetNativeResolution(resolution);
            // For resolution "15", which the table pairs with "MINUTE_15", this subscribes to
            // channel "candles_minute_15".
            var candleRequestObject = new SocketRequest()
            {
                Event = "subscribe",
                Channel = new List<string>()
                {
                    $"candles_{nativeResolution.ToLower()}"
                },
                Symbols = new List<string>()
                {
                    marketSymbol
                },
            };

            // The key, for example "Candles-btc_usdt_MINUTE_15", must be built the same way in
            // UnsubscribeFromBarsUpdate so the close finds this subscription.
            await OpenWebSocketSubscription($"Candles-{marketSymbol}_{nativeResolution}", candleRequestObject);
        }

        public async Task UnsubscribeFromBarsUpdate(Market pair, string resolution)
        {
            var marketSymbol = $"{pair.BaseSymbol}_{pair.QuoteSymbol}".ToLower();
            var nativeResolution = GetCandlesProps().GetNativeResolution(resolution);
            var candleRequestObject = new SocketRequest()
            {
                Event = "unsubscribe",
                Channel = new List<string>()
                {
                    $"candles_{nativeResolution.ToLower()}"
                },
                Symbols = new List<string>()
                {
                    marketSymbol
                },
            };

            // The key is built exactly as in SubscribeForBarsUpdate; any change to one format must
            // be made in both.
            await CloseWebSocketSubscription($"Candles-{marketSymbol}_{nativeResolution}", candleRequestObject);
        }

        /// <summary>
        /// A new table is built on each call. It pairs chart resolutions with the exchange's
        /// interval names, for example "1D" with "DAY_1", and every resolution lookup in this class
        /// goes through it.
        /// </summary>
        public CandlesProps GetCandlesProps()
        {
            return new CandlesProps
            {
                Resolutions =
                {
                    new ChartResolution("1", "MINUTE_1"),
                    new ChartResolution("15", "MINUTE_15"),
                    new ChartResolution("30", "MINUTE_30"),
                    new ChartResolution("60", "HOUR_1"),
                    new ChartResolution("120", "HOUR_2"),
                    new ChartResolution("240", "HOUR_4"),
                    new ChartResolution("5", "MINUTE_5"),
                    new ChartResolution("120", "MINUTE_120"),
                    new ChartResolution("240", "MINUTE_240"),
                    new ChartResolution("1D", "DAY_1"),
                    new ChartResolution("5", "MINUTE_5"),
                    new ChartResolution("5", "MINUTE_5"),
                    new ChartResolution("60", "MINUTE_60"),
                    new ChartResolution("60", "MINUTE_120"),
                }
            };
        }
    }
}
