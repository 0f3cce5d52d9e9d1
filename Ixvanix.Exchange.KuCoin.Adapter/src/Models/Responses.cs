/*
 * Json.NET shapes for REST replies: the symbol list, all-market tickers, candles, and the
 * websocket bullet. Each reply holds a code string and a data payload. Numeric fields are mostly
 * kept as strings, so readers parse them themselves. Only the ticker list carries an attribute;
 * every other property binds to its JSON key through Json.NET's case-insensitive name match.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Ixvanix.Exchange.KuCoin.Models
{
    /// <summary>
    /// GET /api/v2/symbols.
    /// </summary>
    public class SymbolsResponse
    {
        /// <summary>
        /// Status code kept as text; nothing in this type checks it.
        /// </summary>
        public string Code { get; set; }
        public List<SymbolInfo> Data { get; set; }
    }

    public class SymbolInfo
    {
        public string BaseCurrency { get; set; }
        public string QuoteCurrency { get; set; }
        public bool EnableTrading { get; set; }
        /// <summary>
        /// Size, funds and increment limits stay strings, keeping their exact text until parsed.
        /// </summary>
        public string BaseMinSize { get; set; }
        public string BaseMaxSize { get; set; }
        public string QuoteMinSize { get; set; }
        public string QuoteMaxSize { get; set; }
        public string PriceIncrement { get; set; }
        public string BaseIncrement { get; set; }
    }

    /// <summary>
    /// GET /api/v1/market/allTickers: {"data":{"ticker":[...]}}.
    /// </summary>
    public class TickersResponse
    {
        public string Code { get; set; }
        public TickersData Data { get; set; }
    }

    public class TickersData
    {
        /// <summary>
        /// Needs the attribute because the JSON key, ticker, differs from the property name.
        /// </summary>
        [JsonProperty("ticker")] public List<TickerInfo> Tickers { get; set; }
    }

    public class TickerInfo
    {
        public string Symbol { get; set; }
        public string VolValue { get; set; }
        public string ChangeRate { get; set; }
        public string Last { get; set; }
        public string Low { get; set; }
        public string High { get; set; }
    }

    /// <summary>
    /// Candles: rows of [start s, open, close, high, low, volume, turnover].
    /// </summary>
    public class CandlesResponse
    {
        public string Code { get; set; }
        /// <summary>
        /// Every value in a row is a string, so timestamps and prices both need parsing before use.
        /// </summary>
        public List<List<string>> Data { get; set; }
    }

    /// <summary>
    /// Websocket bullet: token and instance servers (endpoint, ping interval in ms).
    /// </summary>
    public class GetWebSocketEndpointResponse
    {
        public string Code { get; set; }
        public WebSocketEndpointData Data { get; set; }
    }

    public class WebSocketEndpointData
    {
        public string Token { get; set; }
        /// <summary>
        /// A list, so a reply may offer more than one server, each with its own endpoint.
        /// </summary>
        public List<InstanceServer> InstanceServers { get; set; }
    }

    public class InstanceServer
    {
        public string Endpoint { get; set; }
        /// <summary>
        /// Nullable, so a server without a ping interval leaves this null rather than 0.
        /// </summary>
        public int? PingInterval { get; set; }
    }
}
