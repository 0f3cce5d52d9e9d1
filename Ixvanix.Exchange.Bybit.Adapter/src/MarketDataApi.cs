/*
 * Fetches candles in the account's product category. GetBars builds the kline URL from Endpoint,
 * the KLINE path, Category and the native interval, sends it unsigned, and reorders the reply into
 * ascending BarsData columns. The subscribe calls build the same-style topic and go through the
 * base class's websocket helpers, and GetCandlesProps supplies the resolution table both paths map
 * through.
 */
using System.Linq;
using System.Threading.Tasks;
using Ixvanix.Common.Helpers;
using Ixvanix.Common.SDK;
using Ixvanix.Exchange.Bybit.Helper;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Chart;
using Ixvanix.Models.Models.Exchanges;
using RalroRel;

namespace Ixvanix.Exchange.Bybit.APIs
{
    /// <summary>
    /// Candles of the account's category: v5 kline over REST (newest first, turned ascending) and the kline
    /// topic of the public websocket.
    /// </summary>
    public class MarketDataApi : Api, IMarketDataApi
    {
        public MarketDataApi(ExchangeBase account) : base(account) { }

        /// <summary>
        /// from and to arrive in seconds and are sent in milliseconds; at most 1000 bars come back per call.
        /// </summary>
        public virtual async Task<BarsData> GetBars(Market pair, long from, long to, string resolution)
        {
            // The chart resolution is mapped to the exchange interval through the table in
            // GetCandlesProps; for example, "1D" becomes "D" and "60" stays "60".
            var interval = GetCandlesProps().GetNativeResolution(resolution);
            // The symbol is base and quote joined with no separator, and seconds become
            // milliseconds; for example, from 100 and to 160 give start=100000 and end=160000.
            var client = new HttpClient($"{Endpoint}{Enums.EndPoints.KLINE.DisplayName()}{Category}&symbol={pair.BaseSymbol}{pair.QuoteSymbol}&interval={interval}&start={from * 1000}&end={to * 1000}&limit=1000", HttpMethods.GET);
            await SendUnsignedRequest(client);

            var bars = new BarsData();
            // The list is sorted by time so the oldest bar is at index 0, whatever order the reply
            // used.
            foreach (var bar in Utils.ParseJsonObject<GetKlinesResponseV5>(client.ResponseText).Result.List.Select(x => new BarInfoV5(x)).OrderBy(x => x.Time))
            {
                // The six lists are filled in step, so index i describes the same bar in each of
                // them.
                bars.Time.Add(bar.Time);
                bars.Open.Add(bar.Open);
                bars.High.Add(bar.High);
                bars.Low.Add(bar.Low);
                bars.Close.Add(bar.Close);
                bars.Volume.Add(bar.Volume);
            }
            return bars;
        }

        public async Task SubscribeForBarsUpdate(Market pair, string resolution)
        {
            var topic = Topic(pair, resolution);
            // The topic is both the subscription key and the only argument; unsubscribing works
            // only because Topic rebuilds the identical string.
            await OpenWebSocketSubscription(topic, new { op = "subscribe", args = new[] { topic } });
        }

        public async Task UnsubscribeFromBarsUpdate(Market pair, string resolution)
        {
            var topic = Topic(pair, resolution);
            await CloseWebSocketSubscription(topic, new { op = "unsubscribe", args = new[] { topic } });
        }

        /// <summary>
        /// For example, BTC/USDT at "1D" gives kline.D.BTCUSDT; WebSocketMessageHandler splits a
        /// pushed topic on '.' to recover the interval and the symbol.
        /// </summary>
        private string Topic(Market pair, string resolution) => $"kline.{GetCandlesProps().GetNativeResolution(resolution)}.{pair.BaseSymbol}{pair.QuoteSymbol}";

        /// <summary>
        /// The second value of each resolution is Bybit's own interval.
        /// </summary>
        public CandlesProps GetCandlesProps() => new CandlesProps
        {
            Resolutions =
            {
                new ChartResolution("1", "1"),
                new ChartResolution("3", "3"),
                new ChartResolution("5", "5"),
                new ChartResolution("15", "15"),
                new ChartResolution("30", "30"),
                new ChartResolution("60", "60"),
                new ChartResolution("120", "120"),
                new ChartResolution("240", "240"),
                new ChartResolution("360", "360"),
                new ChartResolution("720", "720"),
                new ChartResolution("1D", "D"),
                new ChartResolution("1W", "W"),
                new ChartResolution("1M", "M"),
            }
        };
    }
}
