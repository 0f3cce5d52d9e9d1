/*
 * Serves chart data for a market: historical bars from the public OHLC endpoint and live bar
 * updates over the websocket. Every bar method turns the requested resolution into a native
 * interval through GetCandlesProps, whose list maps each resolution to the same number. Subscribe
 * and unsubscribe build the same channel key from the upper-cased base/quote pair and the native
 * interval. A subscription is therefore closed only when both calls receive the same market and
 * resolution.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixvanix.Common.Helpers;
using Ixvanix.Common.SDK;
using Ixvanix.Exchange.Kraken.Models;
using Ixvanix.Exchange.Kraken.Models.WebSocket;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Chart;
using Ixvanix.Models.Models.Exchanges;
using RalroRel;
using Newtonsoft.Json.Linq;

namespace Ixvanix.Exchange.Kraken.APIs
{
    public class MarketDataApi : Api, IMarketDataApi
    {
        public MarketDataApi(ExchangeBase account) : base(account)
        {
        }

        public async Task<BarsData> GetBars(Market market, long from, long to, string resolution)
        {
            // The REST pair joins base and quote with no separator, unlike the slashed form used
            // for websocket subscriptions.
            var symbol = $"{market.OriginalBaseSymbol}{market.OriginalQuoteSymbol}";
            var nativeResolution = GetCandlesProps().GetNativeResolution(resolution);
            // from is sent as the since parameter, while to is never sent and is applied only in
            // the loop below.
            var url = $"/OHLC?pair={symbol}&interval={nativeResolution}&since={from}";
            var client = new HttpClient(PublicEndpoint + url, "GET");

            await SendUnsignedRequest(client);

            var body = JObject.Parse(client.ResponseText);
            // Only the first property of result is read as the bar array and any others are
            // ignored; an empty result makes First throw.
            var prop = body["result"].Children().First();
            var rawBars = prop.First.ToString();
            var data = new BarsData();
            var bars = Utils.ParseJsonArray<List<object>>(rawBars);

            foreach (var rawBar in bars)
            {
                var bar = new BarInfo(rawBar);
                // Bars before from are skipped, and the first bar after to ends the loop, which
                // relies on bars arriving in ascending time order.
                if (bar.Time < from)
                {
                    continue;
                }

                if (bar.Time > to)
                {
                    break;
                }

                // The six lists grow together, so index i describes the same bar in all of them.
                data.Time.Add(bar.Time);
                data.Open.Add(bar.Open);
                data.High.Add(bar.High);
                data.Low.Add(bar.Low);
                data.Close.Add(bar.Close);
                data.Volume.Add(bar.Volume);
            }

            return data;
        }

        public CandlesProps GetCandlesProps()
        {
            // Maps chart resolutions in minutes to native intervals, also in minutes.
            return new CandlesProps
            {
                Resolutions =
                {
                    new ChartResolution("1", "1"),
                    new ChartResolution("5", "5"),
                    new ChartResolution("15", "15"),
                    new ChartResolution("30", "30"),
                    new ChartResolution("60", "60"),
                    new ChartResolution("240", "240"),
                    new ChartResolution("720", "720"),
                    new ChartResolution("1440", "1440")
                }
            };
        }

        public async Task SubscribeForBarsUpdate(Market market, string resolution)
        {
            var pair = $"{market.OriginalBaseSymbol}/{market.OriginalQuoteSymbol}".ToUpper();
            var nativeResolution = GetCandlesProps().GetNativeResolution(resolution);
            var request = new SubscribeRequest
            {
                Event = "subscribe",
                Pair = new List<string> { pair },
                Subscription = new Subscription
                {
                    Name = "ohlc",
                    Interval = int.Parse(nativeResolution)
                }
            };

            // For example, market XBT/USD at resolution 60 gives the key ohlc-XBT/USD-60, which
            // UnsubscribeFromBarsUpdate rebuilds to close the same subscription.
            await OpenWebSocketSubscription($"ohlc-{pair}-{nativeResolution}", request);
        }

        public async Task UnsubscribeFromBarsUpdate(Market market, string resolution)
        {
            var pair = $"{market.OriginalBaseSymbol}/{market.OriginalQuoteSymbol}".ToUpper();
            var nativeResolution = GetCandlesProps().GetNativeResolution(resolution);
            var request = new SubscribeRequest
            {
                Event = "unsubscribe",
                Pair = new List<string> { pair },
                Subscription = new Subscription
                {
                    Name = "ohlc",
                    Interval = int.Parse(nativeResolution)
                }
            };

            await CloseWebSocketSubscription($"ohlc-{pair}-{nativeResolution}", request);
        }
    }
}
