/*
 * Serves chart data for one market. GetBars fetches a range of past candles over REST, and the
 * subscribe and unsubscribe methods open and close a websocket candle channel. All three translate
 * the chart resolution through GetCandlesProps into the exchange's interval string and build the
 * instrument id as base, hyphen, quote. Subscribe and unsubscribe build the same key string from
 * instrument and interval, which pairs each close with its open.
 */
using Ixvanix.Common.Helpers;
using Ixvanix.Common.SDK;
using Ixvanix.Exchange.Okex.Models;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Chart;
using Ixvanix.Models.Models.Exchanges;
using Newtonsoft.Json.Linq;
using RalroRel;
using System;
using System.Linq;
using System.Threading.Tasks;
using Ixvanix.Exchange.Okex.Models.WebSocket;

namespace Ixvanix.Exchange.Okex.APIs;

public class MarketDataApi : Api, IMarketDataApi
{
    //Constructor
    public MarketDataApi(ExchangeBase account) : base(account) { }


    //Interface Implementation
    public async Task<BarsData> GetBars(Market pair, long from, long to, string resolution)
    {
        var nativeResolution = GetCandlesProps().GetNativeResolution(resolution);
        var instrument = $"{pair.BaseSymbol}{"-"}{pair.QuoteSymbol}";
        // from and to are in seconds and become milliseconds, widened by one millisecond each way.
        // For example, from=100 and to=200 give before=99999 and after=200001, and from=0 is
        // clamped to before=0 instead of -1.
        string url = $"{Endpoint}/api/v5/market/candles?instId={instrument}&bar={nativeResolution}&after={to * 1000 + 1}&before={Math.Max(from * 1000 - 1, 0)}";

        var client = new HttpClient(url, "GET");
        await SendUnsignedRequest(client);

        var barsDataResponse = Utils.ParseJsonObject<GetBarsResponse>(client.ResponseText);
        var data = new BarsData();
        // Rows are sorted by their millisecond timestamp so the series run oldest first, whatever
        // order the response uses. Each row is an array of strings read by position.
        foreach (var bar in barsDataResponse.Data.OrderBy(x => long.Parse(x[0])))
        {
            // Timestamps go back to seconds to match the from and to arguments.
            data.Time.Add(long.Parse(bar[0]) / 1000);
            data.Open.Add(decimal.Parse(bar[1]));
            data.High.Add(decimal.Parse(bar[2]));
            data.Low.Add(decimal.Parse(bar[3]));
            data.Close.Add(decimal.Parse(bar[4]));
            data.Volume.Add(decimal.Parse(bar[6]));
        }

        return data;
    }

    public async Task SubscribeForBarsUpdate(Market pair, string resolution)
    {
        // Unlike in GetBars, the instrument id is upper-cased here and in the unsubscribe method.
        var instrument = (pair.BaseSymbol + "-" + pair.QuoteSymbol).ToUpper();
        var nativeResolution = GetCandlesProps().GetNativeResolution(resolution);
        var request = new SocketRequest
        {
            Op = "subscribe",
            Args = new System.Collections.Generic.List<Arg>
            {
                new()
                {
                    Channel = "candle" + nativeResolution,
                    InstId = instrument,
                },
            },
        };

        // For example, BTC/USDT at resolution 60 gives the key Bars_BTC-USDT_1H.
        await OpenWebSocketSubscription($"Bars_{instrument}_{nativeResolution}", request);
    }

    public async Task UnsubscribeFromBarsUpdate(Market pair, string resolution)
    {
        var instrument = (pair.BaseSymbol + "-" + pair.QuoteSymbol).ToUpper();
        var nativeResolution = GetCandlesProps().GetNativeResolution(resolution);
        var request = new SocketRequest
        {
            Op = "unsubscribe",
            Args = new System.Collections.Generic.List<Arg>
            {
                new()
                {
                    Channel = "candle" + nativeResolution,
                    InstId = instrument,
                },
            },
        };

        await CloseWebSocketSubscription($"Bars_{instrument}_{nativeResolution}", request);
    }

    /// <summary>
    /// A new CandlesProps is built on every call. It maps each chart resolution to the exchange's
    /// interval, so 60 becomes 1H and 240 becomes 4H.
    /// </summary>
    public CandlesProps GetCandlesProps() => new()
    {
        Resolutions =
        {
            new ChartResolution("1", originalResolution: "1m"),
            new ChartResolution("3", originalResolution: "3m"),
            new ChartResolution("5", originalResolution: "5m"),
            new ChartResolution("15", originalResolution: "15m"),
            new ChartResolution("30", originalResolution: "30m"),
            new ChartResolution("60", originalResolution: "1H"),
            new ChartResolution("120", originalResolution: "2H"),
            new ChartResolution("240", originalResolution: "4H"),
            new ChartResolution("360", originalResolution: "6H"),
            new ChartResolution("720", originalResolution: "12H"),
            new ChartResolution("1D", originalResolution: "1D"),
            new ChartResolution("1W", originalResolution: "1W"),
            new ChartResolution("1M", originalResolution: "1M"),
        },
    };
}
