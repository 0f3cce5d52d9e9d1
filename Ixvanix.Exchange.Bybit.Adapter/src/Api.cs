using System;
using System.Threading.Tasks;
using Ixvanix.Common.SDK;
using Ixvanix.Exchange.Bybit.Misc;
using Ixvanix.Models.Models.Exchanges;
using Ixvanix.Models.Models.Misc;
using RalroRel;

namespace Ixvanix.Exchange.Bybit
{
    /// <summary>
    /// Base for the v5 APIs: REST endpoint, product category ("spot"; the futures plug-in uses "linear") and the
    /// public websocket of that category. Only public market data is called, so nothing is signed.
    /// </summary>
    public abstract class Api : ApiBase
    {
        protected Api(ExchangeBase account) : base(account) => Account = (Account)account;

        protected Account Account { get; }
        protected static string Endpoint => Environment.GetEnvironmentVariable("QUALAFEN_ENDPOINT_BYBIT") ?? "https://api.bybit.com/";
        protected virtual string Category => "spot";
        protected virtual string WebSocketEndpoint => Environment.GetEnvironmentVariable("QUALAFEN_ENDPOINT_BYBIT_WS") ?? "wss://stream.bybit.com/v5/public/spot";

        public override void SignRequest(HttpClient client) => throw new NotSupportedException();

        // Bybit drops a connection that sends no ping for a while; the handler builds the ping every 20 s.
        protected override Task OpenWebSocketConnection() => WebSocketService.Open(Account, WebSocketEndpoint, new WebsocketOptions(WebSocketMessageHandler.Handle) { PingInterval = 20000 });
    }

    /// <summary>
    /// HTTP verbs for RalroRel.HttpClient's method argument.
    /// </summary>
    public static class HttpMethods
    {
        public const string GET = "GET";
    }
}
