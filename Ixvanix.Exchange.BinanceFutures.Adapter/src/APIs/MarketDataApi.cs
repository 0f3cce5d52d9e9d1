/*
 * Market data API identical to the shared one, except that its REST and WebSocket hosts default to
 * the futures endpoints and can be overridden through environment variables.
 */
using System;
using Ixvanix.Exchange.Binance.APIs;

namespace Ixvanix.Exchange.BinanceFutures.APIs;

public class MarketDataApi : Binance.APIs.MarketDataApi
{
    public MarketDataApi(Ixvanix.Models.Models.Exchanges.ExchangeBase account) : base(account)
    {
    }

    protected override string Endpoint => Environment.GetEnvironmentVariable("QUALAFEN_ENDPOINT_BINANCEFUTURES") ?? "https://fapi.binance.com/fapi/v1/";
    protected override string SocketEndpoint => Environment.GetEnvironmentVariable("QUALAFEN_ENDPOINT_BINANCEFUTURES_WS") ?? "wss://fstream.binance.com/ws/";
}
