/*
 * Provides historical candles over HTTP and live ticker and candle updates over the websocket.
 * GetBars turns second-based bounds into milliseconds and maps the chart resolution to a native
 * interval through GetCandlesProps. It then sends an unsigned klines request and splits each
 * returned row into the column lists of BarsData, with times back in seconds. Each subscribe
 * method has a matching unsubscribe method that builds the same stream name and passes the same
 * key string to the base-class open and close calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Ixvanix.Common.Helpers;
using Ixvanix.Common.SDK;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Chart;
using Ixvanix.Models.Models.Exchanges;
using Ixvanix.Exchange.Binance.Models.WebSocket;
using RalroRel;

namespace Ixvanix.Exchange.Binance.APIs
{
    /// <summary>
    /// One class serves both the bar interface and the ticker-stream interface;
    /// ServicesRegistration registers it under each.
    /// </summary>
    public class MarketDataApi : Api, IMarketDataApi, ITickerStreamApi
    {
        public MarketDataApi(ExchangeBase account) : base(account)
        {
        }

        public async Task SubscribeForTickerStream()
        {
            var request = new SocketRequest
            {
                Method = "SUBSCRIBE",
                Params = new List<string> { "!ticker@arr" }
            };

            // The key must equal the one passed in UnsubscribeFromTickerStream, or the close call
            // will not match this subscription.
            await OpenWebSocketSubscription("!ticker@arr", request);
        }

        public async Task UnsubscribeFromTickerStream()
        {
            var request = new SocketRequest
            {
                Method = "UNSUBSCRIBE",
                Params = new List<string> { "!ticker@arr" }
            };

            await CloseWebSocketSubscription("!ticker@arr", request);
        }

        public virtual async Task<BarsData> GetBars(Market pair, long from, long to, string resolution)
        {
            // Callers pass Unix seconds, and the query takes milliseconds, so a from of 60 is sent
            // as 60000.
            from *= 1000;
            to *= 1000;
            var nativeResolution = GetCandlesProps().GetNativeResolution(resolution);

            // The symbol is base followed by quote, so base "ABC" and quote "XYZ" give "ABCXYZ".
            // The limit=1000 parameter caps the rows requested in one call.
            var path = $"klines?symbol={pair.BaseSymbol}{pair.QuoteSymbol}&interval={nativeResolution}&startTime={from}&endTime={to}&limit=1000";
            var request = new HttpClient($"{Endpoint}{path}", HttpMethod.GET);
            await SendUnsignedRequest(request);

            // Each row is an untyped array; positions 0 to 5 are read as time, open, high, low,
            // close and volume.
            var barsList = request.ResponseText.ParseJsonArray<List<object>>();
            var bars = new BarsData();

            foreach (var obj in barsList)
            {
                // Converting back to seconds keeps the output in the unit the caller passed in.
                bars.Time.Add(long.Parse(obj[0].ToString()) / 1000);
                // Parsing with InvariantCulture keeps '.' as the decimal separator on every
                // machine locale.
                bars.Open.Add(decimal.Parse(obj[1].ToString(), CultureInfo.InvariantCulture));
                bars.High.Add(decimal.Parse(obj[2].ToString(), CultureInfo.InvariantCulture));
                bars.Low.Add(decimal.Parse(obj[3].ToString(), CultureInfo.InvariantCulture));
                bars.Close.Add(decimal.Parse(obj[4].ToString(), CultureInfo.InvariantCulture));
                bars.Volume.Add(decimal.Parse(obj[5].ToString(), CultureInfo.InvariantCulture));
            }

            return bars;
        }


        public async Task SubscribeForBarsUpdate(Market pair, string resolution)
        {
            // Stream names use the lowercase symbol, so resolution "5" for ABC/XYZ subscribes to
            // "abcxyz@kline_5m".
            var market = $"{pair.BaseSymbol}{pair.QuoteSymbol}".ToLower();
            var nativeResolution = GetCandlesProps().GetNativeResolution(resolution);
            var request = new SocketRequest
            {
                Method = "SUBSCRIBE",
                Params = new List<string> { $"{market}@kline_{nativeResolution}" }
            };

            // The key is not the stream name, so UnsubscribeFromBarsUpdate has to build exactly
            // the same string.
            await OpenWebSocketSubscription($"klines?symbol={market}&interval={nativeResolution}", request);
        }

        public async Task UnsubscribeFromBarsUpdate(Market pair, string resolution)
        {
            var market = $"{pair.BaseSymbol}{pair.QuoteSymbol}".ToLower();
            var nativeResolution = GetCandlesProps().GetNativeResolution(resolution);
            var request = new SocketRequest
            {
                Method = "UNSUBSCRIBE",
                Params = new List<string> { $"{market}@kline_{nativeResolution}" }
            };

            await CloseWebSocketSubscription($"klines?symbol={market}&interval={nativeResolution}", request);
        }

        /// <summary>
        /// A new instance is built on every call; the second value of each resolution is the native
        /// interval sent in queries and stream names.
        /// </summary>
        public CandlesProps GetCandlesProps()
        {
            // Case matters in the native values: "1" maps to "1m" and "1M" maps to "1M", which are
            // separate intervals.
            return new CandlesProps
            {
                Resolutions =
                {
                    new ChartResolution("1", "1m"),
                    new ChartResolution("5", "5m"),
                    new ChartResolution("15", "15m"),
                    new ChartResolution("30", "30m"),
                    new ChartResolution("60", "1h"),
                    new ChartResolution("240", "4h"),
                    new ChartResolution("1D", "1d"),
                    new ChartResolution("1W", "1w"),
                    new ChartResolution("1M", "1M")
                }
            };
        }
    }
}
