// Stands in for the coin data API the asset-info part calls (CoinGecko; QUALAFEN_ENDPOINT_COINGECKO points the
// program here). Written from the program's calls: GET /coins/list?since=N gives the coins added after N with the
// newest "added" time as Timestamp; GET /coins/{id} gives the coin's details in CoinGecko's field names, with the
// market cap computed as price x circulating supply and the rank by market cap.
// Data file lines: id,symbol,name,slug,geckoId,addedUnixSec,priceUsd,totalSupply,circulatingSupply,genesisDate
// ('#' lines and blank lines skipped).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json;

namespace InfoStandIns
{
    public sealed class CoinGeckoStandIn : StandInServer
    {
        private sealed class Coin
        {
            public string Id, Symbol, Name, Slug, GeckoId, Genesis;
            public long Added;
            public decimal Price, Total, Circulating;
            public decimal MarketCap => Price * Circulating;
        }

        private readonly List<Coin> _coins;

        public CoinGeckoStandIn(string dataFile, int port = 0) : base(port)
        {
            var c = CultureInfo.InvariantCulture;
            _coins = File.ReadAllLines(dataFile).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#"))
                .Select(l => l.Split(',')).Select(f => new Coin
                {
                    Id = f[0], Symbol = f[1], Name = f[2], Slug = f[3], GeckoId = f[4], Added = long.Parse(f[5], c),
                    Price = decimal.Parse(f[6], c), Total = decimal.Parse(f[7], c), Circulating = decimal.Parse(f[8], c),
                    Genesis = f.Length > 9 && f[9].Length > 0 ? f[9] : null
                }).ToList();
        }

        protected override (int, string) Answer(HttpListenerRequest request, string body)
        {
            var path = request.Url.AbsolutePath.TrimEnd('/');
            if (path.EndsWith("/coins/list"))
            {
                var since = long.TryParse(request.QueryString["since"], out var s) ? s : 0;
                var items = _coins.Where(x => x.Added > since)
                    .Select(x => new { x.Id, x.Name, x.Symbol, x.Slug, x.GeckoId });
                return (200, JsonConvert.SerializeObject(new { Items = items, Timestamp = _coins.Count == 0 ? since : Math.Max(since, _coins.Max(x => x.Added)) }));
            }
            var at = path.LastIndexOf("/coins/", StringComparison.Ordinal);
            var coin = at < 0 ? null : _coins.FirstOrDefault(x => x.Id == path.Substring(at + 7));
            if (coin == null)
                return (404, "{\"error\":\"coin not found\"}");
            return (200, JsonConvert.SerializeObject(new
            {
                id = coin.GeckoId, symbol = coin.Symbol.ToLowerInvariant(), name = coin.Name, genesis_date = coin.Genesis,
                market_cap_rank = _coins.Count(x => x.MarketCap > coin.MarketCap) + 1,
                market_data = new
                {
                    current_price = new { usd = coin.Price }, market_cap = new { usd = coin.MarketCap },
                    total_supply = coin.Total, circulating_supply = coin.Circulating
                }
            }));
        }
    }
}
