/*
 * Reads candle history over REST and manages live candle subscriptions over the shared WebSocket,
 * each for one market pair. Every call maps the caller's resolution to the exchange's native
 * period through the table from GetCandlesProps, and builds the lower-case base-plus-quote symbol
 * the exchange expects. History is requested as a count of bars back from now and then trimmed to
 * the asked window. Subscribe and unsubscribe send a request on a channel name that also serves as
 * the subscription key, so both must build the same string for a given pair and resolution.
 */
using Ixvanix.Common.Helpers;
using Ixvanix.Common.SDK;
using Ixvanix.Exchange.Huobi.Models;
using Ixvanix.Exchange.Huobi.Models.WebSocket;
using Ixvanix.Models.Enums;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Chart;
using Ixvanix.Models.Models.Exchanges;
using Ixvanix.Models.Models.Misc;
using Ixvanix.Requests.Notifications.WebSocket;
using RalroRel;
using Newtonsoft.Json;
using System.Linq;
using System.Threading.Tasks;

namespace Ixvanix.Exchange.Huobi.APIs
{
    public class MarketDataApi : Api, IMarketDataApi
    {
        public MarketDataApi(ExchangeBase account) : base(account)
        {
        }

        public async Task<BarsData> GetBars(Market pair, long from, long to, string resolution)
        {
            string nativeResolution = this.GetCandlesProps().GetNativeResolution(resolution);
            long barSeconds = resolution.GetSingleBarSeconds();
            // The request takes a bar count rather than a start time, so the count spans from
            // 'from' up to now, plus one. For example, with 60-second bars and 'from' one hour
            // ago, 3600 / 60 + 1 = 61. The count is capped at 2000, so a 'from' more than 2000
            // bars back gets its earliest bars cut off.
            int limit = (int)((DateUtils.GetTimestampInSeconds() - from) / barSeconds) + 1;
            limit = limit > 2000 ? 2000 : limit;

            string url = $"/market/history/kline?period={nativeResolution}&size={limit}&symbol={pair.BaseSymbol.ToLower()}{pair.QuoteSymbol.ToLower()}";
            var client = new HttpClient($"{Endpoint}{url}", method: "GET");
            await SendUnsignedRequest(client);

            var response = client.ResponseText.ParseJsonObject<CandlesResponse>();

            BarsData data = new BarsData();

            // Candle ids are compared with the second-based from and to. Sorting by id lets the
            // loop skip candles before from and stop at the first one after to.
            foreach (var candle in response.Data.OrderBy(candle => candle.Id))
            {
                if (candle.Id < from) continue;
                if (candle.Id > to) break;

                data.Time.Add(candle.Id);
                data.Open.Add(candle.Open);
                data.High.Add(candle.High);
                data.Low.Add(candle.Low);
                data.Close.Add(candle.Close);
                data.Volume.Add(candle.Vol);
            }

            return data;
        }

        public CandlesProps GetCandlesProps()
        {
            // Each entry pairs the resolution as the caller names it with the exchange's native
            // period string; the resolutions are minutes, except the two second-based ones.
            return new CandlesProps
            {
                Resolutions =
                {
                    new ChartResolution("15s", "15sec"),
                    new ChartResolution("30s", "30sec"),
                    new ChartResolution("1", "1min"),
                    new ChartResolution("3", "3min"),
                    new ChartResolution("5", "5min"),
                    new ChartResolution("15", "15min"),
                    new ChartResolution("30", "30min"),
                    new ChartResolution("60", "60min"),
                }
            };
        }

        public async Task SubscribeForBarsUpdate(Market pair, string resolution)
        {
            string symbol = $"{pair.BaseSymbol}{pair.QuoteSymbol}".ToLower();
            string nativeResolution = this.GetCandlesProps().GetNativeResolution(resolution);
            // The Id is the millisecond timestamp with a sub prefix, so requests differ unless two
            // are made within the same millisecond.
            var request = new SubscribeRequest
            {
                Sub = $"market.{symbol}.kline.{nativeResolution}",
                Id = $"sub{DateUtils.GetTimestampInMiliseconds()}"
            };
            // The channel name is the key; UnsubscribeFromBarsUpdate passes the identical string
            // when closing.
            await OpenWebSocketSubscription($"market.{symbol}.kline.{nativeResolution}", request);
        }

        public async Task UnsubscribeFromBarsUpdate(Market pair, string resolution)
        {
            string symbol = $"{pair.BaseSymbol}{pair.QuoteSymbol}".ToLower();
            string nativeResolution = this.GetCandlesProps().GetNativeResolution(resolution);
            var request = new UnsubscribeRequest
            {
                Unsub = $"market.{symbol}.kline.{nativeResolution}",
                Id = $"sub{DateUtils.GetTimestampInMiliseconds()}"
            };
            await CloseWebSocketSubscription($"market.{symbol}.kline.{nativeResolution}", request);
        }
    }
}
