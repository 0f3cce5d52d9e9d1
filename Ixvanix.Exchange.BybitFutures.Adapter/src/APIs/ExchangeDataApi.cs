/*
 * Bybit exchange-data API for linear contracts, inheriting all behaviour from the shared Bybit
 * class and changing only the category and WebSocket endpoint.
 */
using Ixvanix.Exchange.Bybit.APIs;
using Ixvanix.Models.Models.Exchanges;

namespace Ixvanix.Exchange.BybitFutures.APIs
{
    public class ExchangeDataApi : Bybit.APIs.ExchangeDataApi
    {
        public ExchangeDataApi(ExchangeBase account) : base(account) { }

        protected override string Category => "linear";
        protected override string WebSocketEndpoint => System.Environment.GetEnvironmentVariable("QUALAFEN_ENDPOINT_BYBITFUTURES_WS") ?? "wss://stream.bybit.com/v5/public/linear";
    }

}
