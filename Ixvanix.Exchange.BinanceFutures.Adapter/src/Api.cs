/*
 * Market data API that overrides only the WebSocket host; its REST endpoint is whatever the shared
 * base class provides.
 */
using System;

namespace Ixvanix.Exchange.BinanceFutures;

public class Api:Binance.APIs.MarketDataApi
{
    public Api(Ixvanix.Models.Models.Exchanges.ExchangeBase account) : base(account)
    {
    }
    
    protected override string SocketEndpoint => Environment.GetEnvironmentVariable("QUALAFEN_ENDPOINT_BINANCEFUTURES_WS") ?? "wss://fstream.binance.com/ws/";
}
