// Stands in for the public market-data REST and websocket APIs of the exchanges the plug-ins call: Binance spot and
// USD-M futures, OKX, Huobi, KuCoin, Poloniex, Kraken, Bybit spot and linear. Written from the adapters' calls and the
// exchanges' public API field names; it computes markets, 24 h tickers and candles from a 1-minute candle file given
// at start. Binds to 127.0.0.1 only. Start:
//   dotnet ExchangeStandIn.dll --data FILE [--port N | --urls http://127.0.0.1:N]   (port 0 or none: a free port)
//   dotnet ExchangeStandIn.dll --generate FILE [--minutes N]                        (writes a sample data file)
// Data file lines: symbol,base,quote,openTimeUnixSec,open,high,low,close,volume  (1-minute candles; '#' and header skipped)
// Each exchange lives under its own path prefix: http://127.0.0.1:PORT/<exchange>/<the exchange's own path>.
using System.Collections.Concurrent;
using System.Globalization;
using System.IO.Compression;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

/// <summary>
/// Serves fixed market data shaped like several exchanges' public REST and websocket APIs. Load
/// reads the 1-minute candles once, and Agg caches them per symbol and interval. Rest and OnMessage
/// then build markets, 24 h tickers and candles from those candles. Nothing changes after loading:
/// there are no trades, order books, authentication or rate limits. Ticker trade counts and
/// first/last ids count and index minutes, not trades. Each websocket subscription gets one candle
/// message, not a live stream.
/// </summary>
record Bar(long T, long E, decimal O, decimal H, decimal L, decimal C, decimal V, decimal Q, int N, int I);
record Iv(long Sec, int Mon, long Off);
record St(decimal Open, decimal Last, decimal High, decimal Low, decimal Vol, decimal QVol, int N, int First, long OpenT, long CloseT)
{
    public decimal Frac => Open == 0 ? 0 : (Last - Open) / Open;
    public decimal Vwap(int ps) => Vol == 0 ? Last : Math.Round(QVol / Vol, ps);
}

class Sym
{
    public string Name, B, Q;
    public List<Bar> M = new();
    public int Ps, Qs;
    public decimal Tick, Step, MinNotional, MaxPrice, MaxQty, MaxQuote;
    public ConcurrentDictionary<Iv, List<Bar>> Agg = new();
    public Bar Last => M[^1];
}

static class StandIn
{
    static List<Sym> Syms = new();
    static readonly ConcurrentDictionary<string, bool> Tokens = new();
    static readonly Dictionary<string, string> Prefixes = new()
    {
        ["binance"] = "binance", ["binancefutures"] = "binance", ["okx"] = "okx", ["huobi"] = "huobi",
        ["kucoin"] = "kucoin", ["poloniex"] = "poloniex", ["kraken"] = "kraken", ["bybit"] = "bybit",
        ["bybitfutures"] = "bybit",
    };

    // Each exchange's own interval names -> length in minutes (M<n> = n calendar months); OKX (non-utc bars) and
    // Huobi align bars to UTC+8, weeks start on Monday.
    static Dictionary<string, Iv> T(string spec, long off = 0) => spec.Split(',').Select(p => p.Split('=')).ToDictionary(p => p[0],
        p => p[1][0] == 'M' ? new Iv(0, int.Parse(p[1][1..]), off) : new Iv(long.Parse(p[1]) * 60, 0, off));
    static readonly Dictionary<string, Iv> BinIv = T("1m=1,3m=3,5m=5,15m=15,30m=30,1h=60,2h=120,4h=240,6h=360,8h=480,12h=720,1d=1440,3d=4320,1w=10080,1M=M1");
    static readonly Dictionary<string, Iv> OkxIv = T("1m=1,3m=3,5m=5,15m=15,30m=30,1H=60,2H=120,4H=240,6H=360,12H=720,1D=1440,2D=2880,3D=4320,1W=10080,1M=M1,3M=M3", 28800)
        .Concat(T("6Hutc=360,12Hutc=720,1Dutc=1440,2Dutc=2880,3Dutc=4320,1Wutc=10080,1Mutc=M1,3Mutc=M3")).ToDictionary(p => p.Key, p => p.Value);
    static readonly Dictionary<string, Iv> HuobiIv = T("1min=1,5min=5,15min=15,30min=30,60min=60,4hour=240,1day=1440,1week=10080,1mon=M1,1year=M12", 28800);
    static readonly Dictionary<string, Iv> KucoinIv = T("1min=1,3min=3,5min=5,15min=15,30min=30,1hour=60,2hour=120,4hour=240,6hour=360,8hour=480,12hour=720,1day=1440,1week=10080,1month=M1");
    static readonly Dictionary<string, Iv> PoloIv = T("MINUTE_1=1,MINUTE_5=5,MINUTE_10=10,MINUTE_15=15,MINUTE_30=30,HOUR_1=60,HOUR_2=120,HOUR_4=240,HOUR_6=360,HOUR_12=720,DAY_1=1440,DAY_3=4320,WEEK_1=10080,MONTH_1=M1");
    static readonly Dictionary<string, Iv> KrakenIv = T("1=1,5=5,15=15,30=30,60=60,240=240,1440=1440,10080=10080,21600=21600");
    static readonly Dictionary<string, Iv> BybitIv = T("1=1,3=3,5=5,15=15,30=30,60=60,120=120,240=240,360=360,720=720,D=1440,W=10080,M=M1");

    static async Task<int> Main(string[] args)
    {
        var cfg = new ConfigurationBuilder().AddCommandLine(args).Build();
        if (cfg["generate"] is string gen) { Generate(gen, int.Parse(cfg["minutes"] ?? "3000")); return 0; }
        if (cfg["data"] is not string data) { Console.Error.WriteLine("usage: --data FILE [--port N | --urls http://127.0.0.1:N] | --generate FILE [--minutes N]"); return 2; }
        var urls = cfg["urls"] ?? $"http://127.0.0.1:{cfg["port"] ?? "0"}";
        if (urls.Split(';').Any(u => new Uri(u).Host != "127.0.0.1")) { Console.Error.WriteLine("only 127.0.0.1 may be bound"); return 2; }
        Load(data);
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions());
        builder.WebHost.UseUrls(urls);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var app = builder.Build();
        app.UseWebSockets();
        app.Map("/{ex}/{**path}", async (HttpContext ctx, string ex, string path) =>
        {
            if (!Prefixes.TryGetValue(ex.ToLowerInvariant(), out var kind)) { ctx.Response.StatusCode = 404; return; }
            if (ctx.WebSockets.IsWebSocketRequest) { await Socket(ctx, kind, ex); return; }
            var (code, body) = Rest(kind, (path ?? "").Trim('/'), ctx, ex);
            if (code != 200) Console.Error.WriteLine($"[{ex}] {code} {ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString}");
            ctx.Response.StatusCode = code;
            ctx.Response.ContentType = "application/json";
            await ctx.Response.WriteAsync(body is string s ? s : Js(body));
        });
        await app.StartAsync();
        Console.WriteLine("ExchangeStandIn listening on " + app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
        Console.Out.Flush();
        await app.WaitForShutdownAsync();
        return 0;
    }

    // ---- data ----
    static void Load(string file)
    {
        var by = new Dictionary<string, Sym>();
        foreach (var line in File.ReadLines(file))
        {
            var f = line.Split(',').Select(x => x.Trim()).ToArray();
            if (f.Length < 9 || line.StartsWith('#') || !long.TryParse(f[3], out var t)) continue;
            if (!by.TryGetValue(f[0], out var s)) by[f[0]] = s = new Sym { Name = f[0], B = f[1].ToUpperInvariant(), Q = f[2].ToUpperInvariant() };
            decimal D(int i) => decimal.Parse(f[i], NumberStyles.Float, CultureInfo.InvariantCulture);
            var (o, h, l, c, v) = (D(4), D(5), D(6), D(7), D(8));
            s.M.Add(new Bar(t - t % 60, t - t % 60 + 60, o, h, l, c, v, v * c, 1, 0));
            s.Ps = Math.Max(s.Ps, new[] { o, h, l, c }.Max(x => (int)x.Scale));
            s.Qs = Math.Max(s.Qs, v.Scale);
        }
        foreach (var s in by.Values)
        {
            s.M = s.M.GroupBy(b => b.T).Select(g => g.Last()).OrderBy(b => b.T).Select((b, i) => b with { I = i }).ToList();
            s.Tick = new decimal(1, 0, 0, false, (byte)s.Ps);
            s.Step = new decimal(1, 0, 0, false, (byte)s.Qs);
            s.MinNotional = Math.Max(s.Tick, Math.Round(s.Step * s.Last.C, s.Ps, MidpointRounding.AwayFromZero));
            s.MaxPrice = Math.Round(s.M.Max(b => b.H) * 100, s.Ps);
            s.MaxQty = Math.Max(s.Step, Math.Round(s.M.Sum(b => b.V), s.Qs));
            s.MaxQuote = Math.Round(s.MaxQty * s.Last.C, s.Ps);
        }
        Syms = by.Values.Where(s => s.M.Count > 0).ToList();
        Console.WriteLine($"ExchangeStandIn loaded {Syms.Count} symbols, {Syms.Sum(s => s.M.Count)} minutes from {file}");
    }

    static void Generate(string file, int minutes)
    {
        var rnd = new Random(12345);
        long end = DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 60 * 60, start = end - (minutes - 1) * 60L;
        var sb = new StringBuilder("symbol,base,quote,openTimeUnixSec,open,high,low,close,volume\n");
        foreach (var (sym, b, q, p0, ps) in new[] { ("BTCUSDT", "BTC", "USDT", 60000m, 2), ("ETHUSDT", "ETH", "USDT", 3000m, 2), ("ETHBTC", "ETH", "BTC", 0.05m, 6) })
        {
            var p = p0;
            for (long t = start; t <= end; t += 60)
            {
                decimal R(decimal x) => Math.Round(x, ps);
                var o = R(p); p = R(p * (1 + ((decimal)rnd.NextDouble() - 0.5m) * 0.004m));
                var h = Math.Max(o, p) + R(p * (decimal)rnd.NextDouble() * 0.001m); var l = Math.Min(o, p) - R(p * (decimal)rnd.NextDouble() * 0.001m);
                sb.Append(FormattableString.Invariant($"{sym},{b},{q},{t},{o},{h},{l},{p},{Math.Round((decimal)rnd.NextDouble() * 10, 4)}\n"));
            }
        }
        File.WriteAllText(file, sb.ToString());
    }

    static long Start(long t, Iv iv)
    {
        if (iv.Mon > 0)
        {
            var d = DateTimeOffset.FromUnixTimeSeconds(t + iv.Off); int k = (d.Year * 12 + d.Month - 1) / iv.Mon * iv.Mon;
            return new DateTimeOffset(k / 12, k % 12 + 1, 1, 0, 0, 0, TimeSpan.Zero).ToUnixTimeSeconds() - iv.Off;
        }
        long w = iv.Sec % 604800 == 0 ? 345600 : 0, x = t + iv.Off - w; // 1970-01-05 was a Monday
        return x - ((x % iv.Sec) + iv.Sec) % iv.Sec + w - iv.Off;
    }
    static long Next(long t, Iv iv) => iv.Mon > 0 ? DateTimeOffset.FromUnixTimeSeconds(t + iv.Off).AddMonths(iv.Mon).ToUnixTimeSeconds() - iv.Off : t + iv.Sec;

    // 1-minute candles aggregated to the interval (bars exist only where minutes exist).
    static List<Bar> Agg(Sym s, Iv iv) => s.Agg.GetOrAdd(iv, _ =>
    {
        var r = new List<Bar>(); Bar cur = null;
        foreach (var m in s.M)
        {
            var t = Start(m.T, iv);
            if (cur != null && cur.T == t) cur = cur with { H = Math.Max(cur.H, m.H), L = Math.Min(cur.L, m.L), C = m.C, V = cur.V + m.V, Q = cur.Q + m.Q, N = cur.N + 1 };
            else { if (cur != null) r.Add(cur); cur = m with { T = t, E = Next(t, iv) }; }
        }
        if (cur != null) r.Add(cur);
        return r;
    });
    static bool Closed(Sym s, Bar b) => b.E <= s.Last.E;

    // Bars with open time (ms) in [from, to]; with a start bound the oldest 'lim' (head), else the newest 'lim'.
    static List<Bar> Pick(List<Bar> a, long? from, long? to, int lim, bool head)
    {
        var q = a.Where(b => (from == null || b.T * 1000 >= from) && (to == null || b.T * 1000 <= to)).ToList();
        return head && from != null ? q.Take(lim).ToList() : q.Skip(Math.Max(0, q.Count - lim)).ToList();
    }

    // Ticker figures over the minutes since 'since' (the "24 h" window ends at the file's last minute for that symbol).
    static St Stats(Sym s, long since)
    {
        var w = s.M.Where(b => b.T >= since).ToList();
        if (w.Count == 0) w.Add(s.Last with { V = 0, Q = 0, O = s.Last.C, H = s.Last.C, L = s.Last.C });
        return new St(w[0].O, w[^1].C, w.Max(b => b.H), w.Min(b => b.L), w.Sum(b => b.V), w.Sum(b => b.Q), w.Count(b => b.V > 0), w[0].I, w[0].T, w[^1].E);
    }
    static St Day(Sym s) => Stats(s, s.Last.T - 86400 + 60);
    static St Today(Sym s, long off = 0) => Stats(s, Start(s.Last.T, new Iv(86400, 0, off)));

    static Sym Find(string key, Func<Sym, string> f, bool ci = false) => Syms.FirstOrDefault(s => string.Equals(f(s), key, ci ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal));
    static string S(decimal d) => d.ToString(CultureInfo.InvariantCulture);
    static string Pct(decimal f) => S(Math.Round(f, 4));
    static long Now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    static long? L(string s) => long.TryParse(s, out var v) ? v : null;
    static int Lim(string s, int def, int max) => Math.Clamp(int.TryParse(s, out var v) && v > 0 ? v : def, 1, max);
    static string Js(object o) => JsonSerializer.Serialize(o);

    // ---- REST ----
    static (int, object) Rest(string ex, string path, HttpContext ctx, string prefix)
    {
        string Q(string k) => ctx.Request.Query[k].ToString();
        IEnumerable<Sym> Only(string key, Func<Sym, string> f) => string.IsNullOrEmpty(key) ? Syms : Syms.Where(s => key.Split(',').Contains(f(s)));
        var none = (404, (object)new { code = 404, msg = $"Not found: {ctx.Request.Method} {path}" });
        switch (ex)
        {
            case "binance":
            {
                bool fut = path.StartsWith("fapi/v1/");
                if (!fut && !path.StartsWith("api/v3/")) return none;
                var p = path[(fut ? 8 : 7)..];
                object Err(int c, string m) => new { code = c, msg = m };
                object Tk(Sym s) { var d = Day(s); return new { symbol = s.B + s.Q, priceChange = S(d.Last - d.Open), priceChangePercent = S(Math.Round(d.Frac * 100, 3)), weightedAvgPrice = S(d.Vwap(s.Ps)), lastPrice = S(d.Last), lastQty = S(s.Last.V), openPrice = S(d.Open), highPrice = S(d.High), lowPrice = S(d.Low), volume = S(d.Vol), quoteVolume = S(d.QVol), openTime = d.OpenT * 1000, closeTime = d.CloseT * 1000 - 1, firstId = d.N == 0 ? -1 : d.First, lastId = d.N == 0 ? -1 : d.First + d.N - 1, count = d.N }; }
                switch (p)
                {
                    case "exchangeInfo":
                        // rateLimits and exchangeFilters are empty arrays here, whereas Binance
                        // lists its request and order limits in rateLimits.
                        return (200, new { timezone = "UTC", serverTime = Now, rateLimits = Array.Empty<object>(), exchangeFilters = Array.Empty<object>(), symbols = Syms.Select(s => fut
                            ? (object)new { symbol = s.B + s.Q, pair = s.B + s.Q, contractType = "PERPETUAL", status = "TRADING", baseAsset = s.B, quoteAsset = s.Q, marginAsset = s.Q, pricePrecision = s.Ps, quantityPrecision = s.Qs,
                                filters = new object[] { new { filterType = "PRICE_FILTER", minPrice = S(s.Tick), maxPrice = S(s.MaxPrice), tickSize = S(s.Tick) }, new { filterType = "LOT_SIZE", minQty = S(s.Step), maxQty = S(s.MaxQty), stepSize = S(s.Step) },
                                    new { filterType = "MARKET_LOT_SIZE", minQty = S(s.Step), maxQty = S(s.MaxQty), stepSize = S(s.Step) }, new { filterType = "MIN_NOTIONAL", notional = S(s.MinNotional) } } }
                            : new { symbol = s.B + s.Q, status = "TRADING", baseAsset = s.B, quoteAsset = s.Q, isSpotTradingAllowed = true,
                                filters = new object[] { new { filterType = "PRICE_FILTER", minPrice = S(s.Tick), maxPrice = S(s.MaxPrice), tickSize = S(s.Tick) }, new { filterType = "LOT_SIZE", minQty = S(s.Step), maxQty = S(s.MaxQty), stepSize = S(s.Step) },
                                    new { filterType = "MIN_NOTIONAL", minNotional = S(s.MinNotional) }, new { filterType = "MARKET_LOT_SIZE", minQty = S(s.Step), maxQty = S(s.MaxQty), stepSize = S(s.Step) } } }) });
                    case "ticker/24hr":
                        if (Q("symbol") == "") return (200, Syms.Select(Tk));
                        return Find(Q("symbol"), s => s.B + s.Q) is Sym one ? (200, Tk(one)) : (400, Err(-1121, "Invalid symbol."));
                    case "klines":
                    {
                        var s = Find(Q("symbol"), x => x.B + x.Q);
                        if (s == null) return (400, Err(-1121, "Invalid symbol."));
                        if (!BinIv.TryGetValue(Q("interval"), out var iv)) return (400, Err(-1120, "Invalid interval."));
                        var bars = Pick(Agg(s, iv), L(Q("startTime")), L(Q("endTime")), Lim(Q("limit"), 500, fut ? 1500 : 1000), true);
                        // The last three kline fields are a fixed "0" here. Binance fills the
                        // first two with taker buy base volume and taker buy quote volume, and
                        // leaves the third unused.
                        return (200, bars.Select(b => new object[] { b.T * 1000, S(b.O), S(b.H), S(b.L), S(b.C), S(b.V), b.E * 1000 - 1, S(b.Q), b.N, "0", "0", "0" }));
                    }
                }
                return none;
            }
            case "okx":
            {
                object Ok(object data) => new { code = "0", msg = "", data };
                object Err(string c, string m) => new { code = c, msg = m, data = Array.Empty<object>() };
                switch (path)
                {
                    case "api/v5/public/instruments":
                        if (Q("instType") == "") return (200, Err("50014", "Parameter instType can not be empty."));
                        // Only SPOT is served. Any other instType gives an empty data list here,
                        // where OKX would list its swap, futures or option instruments.
                        return (200, Ok(Q("instType") != "SPOT" ? Array.Empty<object>() : Only(Q("instId"), s => s.B + "-" + s.Q).Select(s => new { instType = "SPOT", instId = s.B + "-" + s.Q, baseCcy = s.B, quoteCcy = s.Q, settleCcy = "", tickSz = S(s.Tick), lotSz = S(s.Step), minSz = S(s.Step), maxLmtSz = S(s.MaxQty), maxMktSz = S(s.MaxQuote), listTime = (s.M[0].T * 1000).ToString(), state = "live" })));
                    case "api/v5/market/tickers":
                        if (Q("instType") == "") return (200, Err("50014", "Parameter instType can not be empty."));
                        return (200, Ok(Q("instType") != "SPOT" ? Array.Empty<object>() : Syms.Select(s => { var d = Day(s); return new { instType = "SPOT", instId = s.B + "-" + s.Q, last = S(d.Last), lastSz = S(s.Last.V), open24h = S(d.Open), high24h = S(d.High), low24h = S(d.Low), volCcy24h = S(d.QVol), vol24h = S(d.Vol), ts = (s.Last.E * 1000).ToString(), sodUtc0 = S(Today(s).Open), sodUtc8 = S(Today(s, 28800).Open) }; })));
                    case "api/v5/market/candles":
                    {
                        var s = Find(Q("instId"), x => x.B + "-" + x.Q);
                        if (s == null) return (200, Err("51001", "Instrument ID does not exist"));
                        if (!OkxIv.TryGetValue(Q("bar") == "" ? "1m" : Q("bar"), out var iv)) return (200, Err("51000", "Parameter bar error"));
                        long? after = L(Q("after")), before = L(Q("before"));
                        var bars = Pick(Agg(s, iv), before + 1, after - 1, Lim(Q("limit"), 100, 300), false);
                        return (200, Ok(bars.AsEnumerable().Reverse().Select(b => new[] { (b.T * 1000).ToString(), S(b.O), S(b.H), S(b.L), S(b.C), S(b.V), S(b.Q), S(b.Q), Closed(s, b) ? "1" : "0" })));
                    }
                }
                return none;
            }
            case "huobi":
            {
                object Err(string c, string m) => new Dictionary<string, object> { ["status"] = "error", ["err-code"] = c, ["err-msg"] = m, ["data"] = null };
                switch (path)
                {
                    case "v1/common/symbols":
                        return (200, new { status = "ok", data = Syms.Select(s => new Dictionary<string, object> { ["base-currency"] = s.B.ToLowerInvariant(), ["quote-currency"] = s.Q.ToLowerInvariant(), ["price-precision"] = s.Ps, ["amount-precision"] = s.Qs, ["symbol-partition"] = "main", ["symbol"] = (s.B + s.Q).ToLowerInvariant(), ["state"] = "online", ["value-precision"] = s.Ps, ["min-order-amt"] = s.Step, ["max-order-amt"] = s.MaxQty, ["min-order-value"] = s.MinNotional, ["api-trading"] = "enabled" }) });
                    case "market/tickers":
                        // Each ticker lacks the bid, ask, bidSize and askSize fields that Huobi's
                        // market/tickers returns, since there is no order book here.
                        return (200, new { status = "ok", ts = Now, data = Syms.Select(s => { var d = Day(s); return new { symbol = (s.B + s.Q).ToLowerInvariant(), open = d.Open, high = d.High, low = d.Low, close = d.Last, amount = d.Vol, vol = d.QVol, count = d.N }; }) });
                    case "market/history/kline":
                    {
                        var s = Find(Q("symbol"), x => (x.B + x.Q).ToLowerInvariant());
                        if (s == null) return (200, Err("invalid-parameter", "invalid symbol"));
                        if (!HuobiIv.TryGetValue(Q("period"), out var iv)) return (200, Err("invalid-parameter", "invalid period"));
                        var bars = Pick(Agg(s, iv), null, null, Lim(Q("size"), 150, 2000), false);
                        return (200, new { ch = $"market.{Q("symbol")}.kline.{Q("period")}", status = "ok", ts = Now, data = bars.AsEnumerable().Reverse().Select(b => new { id = b.T, open = b.O, close = b.C, low = b.L, high = b.H, amount = b.V, vol = b.Q, count = b.N }) });
                    }
                }
                return none;
            }
            case "kucoin":
            {
                object Ok(object data) => new { code = "200000", data };
                switch (path)
                {
                    case "api/v2/symbols":
                        return (200, Ok(Syms.Select(s => new { baseCurrency = s.B, quoteCurrency = s.Q, baseMinSize = S(s.Step), quoteMinSize = S(s.MinNotional), baseMaxSize = S(s.MaxQty), quoteMaxSize = S(s.MaxQuote), baseIncrement = S(s.Step), priceIncrement = S(s.Tick), enableTrading = true })));
                    case "api/v1/market/allTickers":
                        // buy and sell are both the last price here, while KuCoin reports the best
                        // bid and ask from its order book.
                        return (200, Ok(new { time = Now, ticker = Syms.Select(s => { var d = Day(s); return new { symbol = s.B + "-" + s.Q, symbolName = s.B + "-" + s.Q, buy = S(d.Last), sell = S(d.Last), changeRate = Pct(d.Frac), changePrice = S(d.Last - d.Open), high = S(d.High), low = S(d.Low), vol = S(d.Vol), volValue = S(d.QVol), last = S(d.Last), averagePrice = S(d.Vwap(s.Ps)) }; }) }));
                    case "api/v1/market/candles":
                    {
                        var s = Find(Q("symbol"), x => x.B + "-" + x.Q);
                        if (s == null) return (200, new { code = "400100", msg = "This pair is not provided at present" });
                        if (!KucoinIv.TryGetValue(Q("type"), out var iv)) return (200, new { code = "400100", msg = "type invalid" });
                        long? from = L(Q("startAt")) is long f && f > 0 ? f * 1000 : null, to = L(Q("endAt")) is long t && t > 0 ? t * 1000 : null;
                        var bars = Pick(Agg(s, iv), from, to, 1500, false);
                        return (200, Ok(bars.AsEnumerable().Reverse().Select(b => new[] { b.T.ToString(), S(b.O), S(b.C), S(b.H), S(b.L), S(b.V), S(b.Q) })));
                    }
                    case "api/v1/bullet-public":
                    {
                        if (ctx.Request.Method != "POST") return none;
                        var token = Guid.NewGuid().ToString("N"); Tokens[token] = true;
                        return (200, Ok(new { token, instanceServers = new[] { new { endpoint = $"ws://{ctx.Request.Host}/{prefix}/ws", encrypt = false, protocol = "websocket", pingInterval = 18000, pingTimeout = 10000 } } }));
                    }
                }
                return none;
            }
            case "poloniex":
            {
                object Err(int c, string m) => new { code = c, message = m };
                object Mk(Sym s) => new { symbol = s.B + "_" + s.Q, baseCurrencyName = s.B, quoteCurrencyName = s.Q, state = "NORMAL", visibleStartTime = s.M[0].T * 1000, symbolTradeLimit = new { priceScale = s.Ps, quantityScale = s.Qs, minQuantity = S(s.Step), minAmount = S(s.MinNotional) } };
                if (path == "markets") return (200, Syms.Select(Mk));
                if (path == "markets/ticker24h")
                    return (200, Syms.Select(s => { var d = Day(s); return new { symbol = s.B + "_" + s.Q, open = S(d.Open), low = S(d.Low), high = S(d.High), close = S(d.Last), quantity = S(d.Vol), amount = S(d.QVol), tradeCount = d.N, startTime = d.OpenT * 1000, closeTime = d.CloseT * 1000 - 1, displayName = s.B + "/" + s.Q, dailyChange = Pct(d.Frac), ts = Now, markPrice = S(d.Last) }; }));
                var m = Regex.Match(path, "^markets/([^/]+)(/candles)?$");
                if (!m.Success) return none;
                var sym = Find(m.Groups[1].Value, x => x.B + "_" + x.Q);
                if (sym == null) return (400, Err(21144, "Symbol does not exist"));
                if (!m.Groups[2].Success) return (200, new[] { Mk(sym) });
                if (!PoloIv.TryGetValue(Q("interval"), out var piv)) return (400, Err(24101, "Invalid interval"));
                var pb = Pick(Agg(sym, piv), L(Q("startTime")), L(Q("endTime")), Lim(Q("limit"), 100, 500), true);
                return (200, pb.Select(b => new object[] { S(b.L), S(b.H), S(b.O), S(b.C), S(b.Q), S(b.V), "0", "0", b.N, Math.Min(b.E, sym.Last.E) * 1000 - 1, S(b.V == 0 ? b.C : Math.Round(b.Q / b.V, sym.Ps)), Q("interval"), b.T * 1000, b.E * 1000 - 1 }));
            }
            case "kraken":
            {
                var p = path.StartsWith("0/public/") ? path[9..] : path;
                object Err(string m) => new { error = new[] { m } };
                object Ok(object result) => new { error = Array.Empty<string>(), result };
                // Pairs match only base+quote exactly as loaded, and results are keyed by that
                // name. Kraken also accepts its own asset codes and keys results by its own pair
                // names.
                var pairs = Q("pair") == "" ? Syms : Q("pair").Split(',').Select(k => Find(k, s => s.B + s.Q)).ToList();
                if (pairs.Any(x => x == null)) return (200, Err("EQuery:Unknown asset pair"));
                switch (p)
                {
                    case "AssetPairs":
                        return (200, Ok(pairs.ToDictionary(s => s.B + s.Q, s => new { altname = s.B + s.Q, wsname = s.B + "/" + s.Q, aclass_base = "currency", @base = s.B, aclass_quote = "currency", quote = s.Q, pair_decimals = s.Ps, cost_decimals = s.Ps, lot_decimals = s.Qs, lot_multiplier = 1, ordermin = S(s.Step), costmin = S(s.MinNotional), tick_size = S(s.Tick), status = "online" })));
                    case "Ticker":
                        return (200, Ok(pairs.ToDictionary(s => s.B + s.Q, s =>
                        {
                            St d = Day(s), t = Today(s);
                            // Only c, v, p, l and h are returned. Kraken's Ticker also carries a,
                            // b, t and o.
                            return new { c = new[] { S(d.Last), S(s.Last.V) }, v = new[] { S(t.Vol), S(d.Vol) }, p = new[] { S(t.Vwap(s.Ps)), S(d.Vwap(s.Ps)) }, l = new[] { S(t.Low), S(d.Low) }, h = new[] { S(t.High), S(d.High) } };
                        })));
                    case "OHLC":
                    {
                        if (Q("pair") == "") return (200, Err("EGeneral:Invalid arguments"));
                        if (!KrakenIv.TryGetValue(Q("interval") == "" ? "1" : Q("interval"), out var iv)) return (200, Err("EGeneral:Invalid arguments"));
                        var s = pairs[0]; var bars = Pick(Agg(s, iv), L(Q("since")) * 1000, null, 720, false);
                        var res = new Dictionary<string, object> { [s.B + s.Q] = bars.Select(b => new object[] { b.T, S(b.O), S(b.H), S(b.L), S(b.C), S(b.V == 0 ? b.C : Math.Round(b.Q / b.V, s.Ps)), S(b.V), b.N }), ["last"] = bars.Count > 1 ? bars[^2].T : bars.Count == 1 ? bars[0].T : 0 };
                        return (200, Ok(res));
                    }
                }
                return none;
            }
            case "bybit":
            {
                object Ok(object result) => new { retCode = 0, retMsg = "OK", result, retExtInfo = new { }, time = Now };
                object Err(string m) => new { retCode = 10001, retMsg = m, result = new { }, retExtInfo = new { }, time = Now };
                var cat = Q("category");
                if (path == "v5/market/kline" && cat == "") cat = "linear";
                // inverse is refused here, although Bybit's v5 kline, tickers and instruments-info
                // endpoints accept it.
                if (cat != "spot" && cat != "linear") return (200, Err("Illegal category"));
                bool spot = cat == "spot";
                switch (path)
                {
                    case "v5/market/instruments-info":
                        return (200, Ok(new { category = cat, nextPageCursor = "", list = Only(Q("symbol"), s => s.B + s.Q).Select(s => spot
                            ? (object)new { symbol = s.B + s.Q, baseCoin = s.B, quoteCoin = s.Q, innovation = "0", status = "Trading", marginTrading = "none", lotSizeFilter = new { basePrecision = S(s.Step), quotePrecision = S(s.Tick), minOrderQty = S(s.Step), maxOrderQty = S(s.MaxQty), minOrderAmt = S(s.MinNotional), maxOrderAmt = S(s.MaxQuote) }, priceFilter = new { tickSize = S(s.Tick) } }
                            : new { symbol = s.B + s.Q, contractType = "LinearPerpetual", status = "Trading", baseCoin = s.B, quoteCoin = s.Q, settleCoin = s.Q, priceScale = s.Ps.ToString(), priceFilter = new { minPrice = S(s.Tick), maxPrice = S(s.MaxPrice), tickSize = S(s.Tick) }, lotSizeFilter = new { maxOrderQty = S(s.MaxQty), minOrderQty = S(s.Step), qtyStep = S(s.Step), postOnlyMaxOrderQty = S(s.MaxQty) } }) }));
                    case "v5/market/tickers":
                        // bid1Price and ask1Price are both the last price, as there is no order
                        // book. Bybit reports the best bid and ask.
                        return (200, Ok(new { category = cat, list = Only(Q("symbol"), s => s.B + s.Q).Select(s => { var d = Day(s); return new { symbol = s.B + s.Q, bid1Price = S(d.Last), ask1Price = S(d.Last), lastPrice = S(d.Last), prevPrice24h = S(d.Open), price24hPcnt = Pct(d.Frac), highPrice24h = S(d.High), lowPrice24h = S(d.Low), turnover24h = S(d.QVol), volume24h = S(d.Vol) }; }) }));
                    case "v5/market/kline":
                    {
                        var s = Find(Q("symbol"), x => x.B + x.Q);
                        if (s == null) return (200, Err("Not supported symbols"));
                        if (!BybitIv.TryGetValue(Q("interval"), out var iv)) return (200, Err("Invalid period"));
                        var bars = Pick(Agg(s, iv), L(Q("start")), L(Q("end")), Lim(Q("limit"), 200, 1000), false);
                        return (200, Ok(new { symbol = s.B + s.Q, category = cat, list = bars.AsEnumerable().Reverse().Select(b => new[] { (b.T * 1000).ToString(), S(b.O), S(b.H), S(b.L), S(b.C), S(b.V), S(b.Q) }) }));
                    }
                }
                return none;
            }
        }
        return none;
    }

    // ---- websocket: each subscription answers with the exchange's ack, then one update of the last candle ----
    static async Task Socket(HttpContext ctx, string ex, string prefix)
    {
        if (ex == "kucoin" && !Tokens.ContainsKey(ctx.Request.Query["token"].ToString())) { ctx.Response.StatusCode = 401; return; }
        using var ws = await ctx.WebSockets.AcceptWebSocketAsync();
        var ct = ctx.RequestAborted; bool gz = ex == "huobi"; var conn = Guid.NewGuid().ToString("N")[..12];
        async Task Send(object o)
        {
            var b = Encoding.UTF8.GetBytes(o as string ?? Js(o));
            if (gz) { var ms = new MemoryStream(); using (var z = new GZipStream(ms, CompressionLevel.Fastest, true)) z.Write(b); b = ms.ToArray(); }
            await ws.SendAsync(b, gz ? WebSocketMessageType.Binary : WebSocketMessageType.Text, true, ct);
        }
        try
        {
            if (ex == "kucoin") await Send(new { id = conn, type = "welcome" });
            if (ex == "kraken") await Send(new { connectionID = conn, @event = "systemStatus", status = "online", version = "1.9.0" });
            // Only one ping is sent, at connect, and the client's pong is not checked. Huobi keeps
            // sending pings and closes connections that stop answering them.
            if (ex == "huobi") await Send(new { ping = Now });
            var buf = new byte[8192]; var acc = new MemoryStream();
            while (ws.State == WebSocketState.Open)
            {
                var r = await ws.ReceiveAsync(buf, ct);
                if (r.MessageType == WebSocketMessageType.Close) { await ws.CloseAsync(WebSocketCloseStatus.NormalClosure, "", ct); break; }
                acc.Write(buf, 0, r.Count);
                if (!r.EndOfMessage) continue;
                var text = Encoding.UTF8.GetString(acc.ToArray()); acc.SetLength(0);
                JsonNode n = null;
                try { n = JsonNode.Parse(text); } catch (JsonException) { }
                var replies = OnMessage(ex, text, n as JsonObject, conn).ToList();
                if (replies.Count == 0) Console.Error.WriteLine($"[{prefix} ws] no reply to: {text}");
                foreach (var o in replies) await Send(o);
            }
        }
        catch (Exception e) when (e is WebSocketException || e is OperationCanceledException) { }
    }

    static IEnumerable<object> OnMessage(string ex, string text, JsonObject n, string conn)
    {
        string V(string k) => n?[k]?.ToString() ?? "";
        var id = n?["id"]?.DeepClone();
        switch (ex)
        {
            case "binance":
            {
                if (V("method") is not ("SUBSCRIBE" or "UNSUBSCRIBE")) yield break;
                yield return new { result = (object)null, id };
                if (V("method") == "UNSUBSCRIBE") yield break;
                foreach (var p in n["params"]?.AsArray().Select(x => x.ToString()) ?? [])
                {
                    if (p == "!ticker@arr")
                    {
                        yield return Syms.Select(s => { var d = Day(s); return new Dictionary<string, object> { ["e"] = "24hrTicker", ["E"] = Now, ["s"] = s.B + s.Q, ["p"] = S(d.Last - d.Open), ["P"] = S(Math.Round(d.Frac * 100, 3)), ["w"] = S(d.Vwap(s.Ps)), ["c"] = S(d.Last), ["Q"] = S(s.Last.V), ["o"] = S(d.Open), ["h"] = S(d.High), ["l"] = S(d.Low), ["v"] = S(d.Vol), ["q"] = S(d.QVol), ["O"] = d.OpenT * 1000, ["C"] = d.CloseT * 1000 - 1, ["F"] = d.First, ["L"] = d.First + d.N - 1, ["n"] = d.N }; });
                        continue;
                    }
                    var m = Regex.Match(p, "^(.+)@kline_(.+)$");
                    if (!m.Success || Find(m.Groups[1].Value, s => (s.B + s.Q).ToLowerInvariant()) is not Sym sy || !BinIv.TryGetValue(m.Groups[2].Value, out var iv)) continue;
                    var b = Agg(sy, iv)[^1];
                    yield return new Dictionary<string, object> { ["e"] = "kline", ["E"] = Now, ["s"] = sy.B + sy.Q, ["k"] = new Dictionary<string, object> { ["t"] = b.T * 1000, ["T"] = b.E * 1000 - 1, ["s"] = sy.B + sy.Q, ["i"] = m.Groups[2].Value, ["f"] = b.I, ["L"] = b.I + b.N - 1, ["o"] = S(b.O), ["c"] = S(b.C), ["h"] = S(b.H), ["l"] = S(b.L), ["v"] = S(b.V), ["n"] = b.N, ["x"] = Closed(sy, b), ["q"] = S(b.Q), ["V"] = "0", ["Q"] = "0", ["B"] = "0" } };
                }
                yield break;
            }
            case "okx":
            {
                if (text == "ping") { yield return "pong"; yield break; }
                if (V("op") is not ("subscribe" or "unsubscribe")) yield break;
                foreach (var a in n["args"]?.AsArray() ?? [])
                {
                    string ch = a?["channel"]?.ToString() ?? "", inst = a?["instId"]?.ToString() ?? "";
                    var sy = Find(inst, s => s.B + "-" + s.Q);
                    if (!ch.StartsWith("candle") || sy == null || !OkxIv.TryGetValue(ch[6..], out var iv)) { yield return new { @event = "error", code = "60018", msg = $"Wrong URL or channel:{ch},instId:{inst} doesn't exist.", connId = conn }; continue; }
                    yield return new { @event = V("op"), arg = new { channel = ch, instId = inst }, connId = conn };
                    if (V("op") == "unsubscribe") continue;
                    var b = Agg(sy, iv)[^1];
                    yield return new { arg = new { channel = ch, instId = inst }, data = new[] { new[] { (b.T * 1000).ToString(), S(b.O), S(b.H), S(b.L), S(b.C), S(b.V), S(b.Q), S(b.Q), Closed(sy, b) ? "1" : "0" } } };
                }
                yield break;
            }
            case "huobi":
            {
                var topic = V("sub") != "" ? V("sub") : V("unsub");
                if (topic == "") yield break;
                var m = Regex.Match(topic, @"^market\.([a-z0-9]+)\.kline\.(\w+)$");
                if (!m.Success || Find(m.Groups[1].Value, s => (s.B + s.Q).ToLowerInvariant()) is not Sym sy || !HuobiIv.TryGetValue(m.Groups[2].Value, out var iv))
                { yield return new Dictionary<string, object> { ["id"] = id, ["status"] = "error", ["err-code"] = "bad-request", ["err-msg"] = "invalid topic " + topic, ["ts"] = Now }; yield break; }
                if (V("unsub") != "") { yield return new { id, status = "ok", unsubbed = topic, ts = Now }; yield break; }
                yield return new { id, status = "ok", subbed = topic, ts = Now };
                var b = Agg(sy, iv)[^1];
                yield return new { ch = topic, ts = Now, tick = new { id = b.T, open = b.O, close = b.C, low = b.L, high = b.H, amount = b.V, vol = b.Q, count = b.N } };
                yield break;
            }
            case "kucoin":
            {
                if (V("type") == "ping") { yield return new { id, type = "pong" }; yield break; }
                if (V("type") is not ("subscribe" or "unsubscribe")) yield break;
                var topic = V("topic");
                var found = new List<(Sym, Iv, string)>();
                foreach (var part in topic.StartsWith("/market/candles:") ? topic[16..].Split(',') : [])
                {
                    int u = part.LastIndexOf('_');
                    if (u > 0 && Find(part[..u], s => s.B + "-" + s.Q) is Sym sy && KucoinIv.TryGetValue(part[(u + 1)..], out var iv)) found.Add((sy, iv, part));
                }
                if (found.Count == 0) { yield return new { id, type = "error", code = 404, data = $"topic {topic} is not found" }; yield break; }
                yield return new { id, type = "ack" };
                if (V("type") == "unsubscribe") yield break;
                foreach (var (sy, iv, part) in found)
                {
                    var b = Agg(sy, iv)[^1];
                    yield return new { type = "message", topic = "/market/candles:" + part, subject = "trade.candles.update", data = new { symbol = sy.B + "-" + sy.Q, candles = new[] { b.T.ToString(), S(b.O), S(b.C), S(b.H), S(b.L), S(b.V), S(b.Q) }, time = Now * 1000000 } };
                }
                yield break;
            }
            case "poloniex":
            {
                if (V("event") == "ping") { yield return new { @event = "pong" }; yield break; }
                if (V("event") is not ("subscribe" or "unsubscribe")) yield break;
                var syms = n["symbols"]?.AsArray().Select(x => x.ToString()).ToList() ?? [];
                foreach (var ch in n["channel"]?.AsArray().Select(x => x.ToString()) ?? [])
                {
                    var m = Regex.Match(ch, "(minute|hour|day|week|month)_[0-9]+$");
                    var list = syms.Select(x => Find(x, s => s.B + "_" + s.Q, true)).ToList();
                    if (!ch.StartsWith("candles_") || !m.Success || !PoloIv.TryGetValue(m.Value.ToUpperInvariant(), out var iv) || list.Count == 0 || list.Any(x => x == null))
                    { yield return new { @event = "error", message = $"Subscription failed: channel {ch}, symbols {string.Join(",", syms)}" }; continue; }
                    yield return new { @event = V("event"), channel = ch, symbols = syms };
                    if (V("event") == "unsubscribe") continue;
                    foreach (var sy in list)
                    {
                        var b = Agg(sy, iv)[^1];
                        yield return new { channel = ch, data = new[] { new { symbol = sy.B + "_" + sy.Q, amount = S(b.Q), high = S(b.H), quantity = S(b.V), tradeCount = b.N, low = S(b.L), closeTime = b.E * 1000 - 1, startTime = b.T * 1000, close = S(b.C), open = S(b.O), ts = Now } } };
                    }
                }
                yield break;
            }
            case "kraken":
            {
                var reqid = n?["reqid"]?.DeepClone();
                if (V("event") == "ping") { yield return new { @event = "pong", reqid }; yield break; }
                if (V("event") is not ("subscribe" or "unsubscribe")) yield break;
                var sub = n["subscription"] as JsonObject;
                int ivn = int.TryParse(sub?["interval"]?.ToString(), out var x) ? x : 1;
                foreach (var pair in n["pair"]?.AsArray().Select(p => p.ToString()) ?? [])
                {
                    var sy = Find(pair, s => s.B + "/" + s.Q);
                    string err = sub?["name"]?.ToString() != "ohlc" ? "Subscription name invalid" : sy == null ? $"Currency pair not supported {pair}" : !KrakenIv.TryGetValue(ivn.ToString(), out _) ? "Subscription ohlc interval not supported" : null;
                    if (err != null) { yield return new { errorMessage = err, @event = "subscriptionStatus", pair, reqid, status = "error", subscription = sub?.DeepClone() }; continue; }
                    int chid = Syms.IndexOf(sy) * 100 + KrakenIv.Keys.ToList().IndexOf(ivn.ToString());
                    yield return new { channelID = chid, channelName = $"ohlc-{ivn}", @event = "subscriptionStatus", pair, reqid, status = V("event") == "subscribe" ? "subscribed" : "unsubscribed", subscription = new { interval = ivn, name = "ohlc" } };
                    if (V("event") == "unsubscribe") continue;
                    var b = Agg(sy, KrakenIv[ivn.ToString()])[^1];
                    yield return new object[] { chid, new object[] { $"{sy.M[b.I + b.N - 1].T + 59}.000000", $"{b.E}.000000", S(b.O), S(b.H), S(b.L), S(b.C), S(b.V == 0 ? b.C : Math.Round(b.Q / b.V, sy.Ps)), S(b.V), b.N }, $"ohlc-{ivn}", pair };
                }
                yield break;
            }
            case "bybit":
            {
                var req = n?["req_id"]?.DeepClone();
                if (V("op") == "ping") { yield return new { success = true, ret_msg = "pong", conn_id = conn, req_id = req, op = "ping" }; yield break; }
                if (V("op") is not ("subscribe" or "unsubscribe")) yield break;
                var topics = n["args"]?.AsArray().Select(a => a.ToString()).ToList() ?? [];
                var found = new List<(string, Sym, Iv)>(); var bad = new List<string>();
                foreach (var t in topics)
                {
                    var m = Regex.Match(t, @"^kline\.(\w+)\.(\w+)$");
                    if (m.Success && Find(m.Groups[2].Value, s => s.B + s.Q) is Sym sy && BybitIv.TryGetValue(m.Groups[1].Value, out var iv)) found.Add((t, sy, iv)); else bad.Add(t);
                }
                yield return new { success = bad.Count == 0, ret_msg = bad.Count == 0 ? "" : "error:handler not found,topic:" + string.Join(",", bad), conn_id = conn, req_id = req, op = V("op") };
                if (V("op") == "unsubscribe") yield break;
                foreach (var (t, sy, iv) in found)
                {
                    var b = Agg(sy, iv)[^1];
                    yield return new { topic = t, data = new[] { new { start = b.T * 1000, end = b.E * 1000 - 1, interval = t.Split('.')[1], open = S(b.O), close = S(b.C), high = S(b.H), low = S(b.L), volume = S(b.V), turnover = S(b.Q), confirm = Closed(sy, b), timestamp = Now } }, ts = Now, type = "snapshot" };
                }
                yield break;
            }
        }
    }
}
