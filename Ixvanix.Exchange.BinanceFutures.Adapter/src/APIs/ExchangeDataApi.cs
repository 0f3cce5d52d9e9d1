/*
 * Reuses the shared exchange data API against the futures hosts, with the same
 * environment-variable overrides as the other APIs here, but refuses to open a WebSocket
 * connection.
 */
using System;
using System.Threading.Tasks;
using Ixvanix.Common.SDK;
using Ixvanix.Exchange.Binance.APIs;
using Ixvanix.Exchange.BinanceFutures.Misc;
using Ixvanix.Exchange.BinanceFutures.Models;
using Ixvanix.Models.Constants;
using Ixvanix.Models.Enums;
using Newtonsoft.Json;

namespace Ixvanix.Exchange.BinanceFutures.APIs;

public class ExchangeDataApi : Binance.APIs.ExchangeDataApi
{
    public ExchangeDataApi(Ixvanix.Models.Models.Exchanges.ExchangeBase account)
        : base(account)
    {
    }

    protected override string Endpoint => Environment.GetEnvironmentVariable("QUALAFEN_ENDPOINT_BINANCEFUTURES") ?? "https://fapi.binance.com/fapi/v1/";
    protected override string SocketEndpoint => Environment.GetEnvironmentVariable("QUALAFEN_ENDPOINT_BINANCEFUTURES_WS") ?? "wss://fstream.binance.com/ws/";
    
    /// <summary>
    /// Throws NotSupportedException whenever it is called, so this class never opens a streaming
    /// socket.
    /// </summary>
    protected override Task OpenWebSocketConnection()
    {
        throw new NotSupportedException();
    }
}
