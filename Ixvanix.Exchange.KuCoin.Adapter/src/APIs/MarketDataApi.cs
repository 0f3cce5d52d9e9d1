/*
 * Loads historical candles over REST and starts or stops live candle streams over the WebSocket.
 * Both paths use the exchange's interval name, which GetCandlesProps maps from the platform
 * resolution code. GetBars sorts the rows by time and spreads each row's columns into the parallel
 * lists of BarsData. Subscribe and unsubscribe build the same topic and stream key from the pair
 * and resolution, so an unsubscribe only matches a subscription made with the same pair and
 * resolution.
 */
using System.Linq;
using System.Threading.Tasks;
using Ixvanix.Common.Constants;
using Ixvanix.Common.Helpers;
using Ixvanix.Common.SDK;
using Ixvanix.Exchange.KuCoin.Constants;
using Ixvanix.Exchange.KuCoin.Models.WebSocket;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Exchanges;
using Ixvanix.Models.Models.Chart;
using RalroRel;
using SocketRequest = Ixvanix.Exchange.KuCoin.Models.WebSocket.SocketRequest;
using CandlesResponse = Ixvanix.Exchange.KuCoin.Models.CandlesResponse;

namespace Ixvanix.Exchange.KuCoin.APIs
{
    public class MarketDataApi : Api, IMarketDataApi
    {
        public MarketDataApi(ExchangeBase account) : base(account) { }

        public async Task<BarsData> GetBars(Market pair, long from, long to, string resolution)
        {
            // The platform resolution code is mapped to the exchange form first, e.g. "15"
            // becomes "15min".
            var nativeResolution = this.GetCandlesProps().GetNativeResolution(resolution);
            // The arguments fill the Paths.Candles template in this order: native resolution,
            // base, quote, from and to.
            var url = Endpoint + string.Format(Paths.Candles, nativeResolution, pair.BaseSymbol, pair.QuoteSymbol, from, to);

            var client = new HttpClient(url, Constant.HttpMethod.GET);

            await SendUnsignedRequest(client);

            var response = Utils.ParseJsonObject<CandlesResponse>(client.ResponseText);
            var barsData = new BarsData();

            // Rows are sorted ascending by their first element, the time, so every BarsData list
            // gets exactly one entry per row and they stay aligned by index.
            foreach (var kLine in response.Data.OrderBy(x => long.Parse(x[0].ToString())))
            {
                barsData.Time.Add(long.Parse(kLine[0].ToString()));
                barsData.Open.Add(decimal.Parse(kLine[1].ToString()));
                barsData.Close.Add(decimal.Parse(kLine[2].ToString()));
                barsData.High.Add(decimal.Parse(kLine[3].ToString()));
                barsData.Low.Add(decimal.Parse(kLine[4].ToString()));
                // Columns are read as 0 time, 1 open, 2 close, 3 high, 4 low and 6 volume; index 5
                // is skipped.
                barsData.Volume.Add(decimal.Parse(kLine[6].ToString()));
            }

            return barsData;
        }

        public async Task SubscribeForBarsUpdate(Market pair, string resolution)
        {
            // A BTC/USDT pair becomes "BTC-USDT".
            var symbol = string.Concat(pair.BaseSymbol, "-", pair.QuoteSymbol).ToUpper();
            var sResolution = this.GetCandlesProps().GetNativeResolution(resolution);

            // For resolution "15" the topic becomes "/market/candles:BTC-USDT_15min". The Id is
            // the current time in milliseconds.
            var request = new SocketRequest
            {
                Id = DateUtils.GetTimestampInMiliseconds(),
                Type = "subscribe",
                Topic = "/market/candles:" + symbol + "_" + sResolution
            };

            // The stream key uses the same symbol and interval suffix that
            // UnsubscribeFromBarsUpdate rebuilds to close it.
            await OpenWebSocketSubscription(DataStreams.Candles + symbol + "_" + sResolution, request);
        }

        public async Task UnsubscribeFromBarsUpdate(Market pair, string resolution)
        {
            var symbol = string.Concat(pair.BaseSymbol, "-", pair.QuoteSymbol).ToUpper();
            var sResolution = this.GetCandlesProps().GetNativeResolution(resolution);

            var request = new SocketRequest
            {
                Id = DateUtils.GetTimestampInMiliseconds(),
                Type = "unsubscribe",
                Topic = "/market/candles:" + symbol + "_" + sResolution
            };

            // This key must equal the one built in SubscribeForBarsUpdate for the same stream to
            // close.
            await CloseWebSocketSubscription(DataStreams.Candles + symbol + "_" + sResolution, request);
        }

        /// <summary>
        /// The resolution codes the platform offers (minutes, or D/W as GetSingleBarSeconds reads
        /// them), each paired with the exchange's own interval name. Codes not listed here cannot
        /// be used for candles.
        /// </summary>
        public CandlesProps GetCandlesProps()
        {
            // A new instance is built on every call.
            return new CandlesProps
            {
                Resolutions =
                {
                    new ChartResolution("1", "1min"),
                    new ChartResolution("3", "3min"),
                    new ChartResolution("5", "5min"),
                    new ChartResolution("15", "15min"),
                    new ChartResolution("30", "30min"),
                    new ChartResolution("60", "1hour"),
                    new ChartResolution("120", "2hour"),
                    new ChartResolution("240", "4hour"),
                    new ChartResolution("360", "6hour"),
                    new ChartResolution("480", "8hour"),
                    new ChartResolution("720", "12hour"),
                    new ChartResolution("1D", "1day"),
                    new ChartResolution("1W", "1week")
                }
            };
        }
    }
}
