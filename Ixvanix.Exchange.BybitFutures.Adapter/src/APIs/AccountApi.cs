/*
 * Bybit linear-contract account API. It reuses the shared Bybit account implementation, overrides
 * only the category value and the WebSocket endpoint, and returns fixed descriptive metadata for
 * this exchange.
 */
using System.Threading.Tasks;
using Ixvanix.Exchange.Bybit.APIs;
using Ixvanix.Models.Models.Exchanges;

namespace Ixvanix.Exchange.BybitFutures.APIs
{
    public class AccountApi : Bybit.APIs.AccountApi
    {
        public AccountApi(ExchangeBase account) : base(account) { }

        protected override string Category => "linear";
        /// <summary>
        /// When the environment variable is set, it replaces the default public linear stream; the
        /// variable is read on every access to this property.
        /// </summary>
        protected override string WebSocketEndpoint => System.Environment.GetEnvironmentVariable("QUALAFEN_ENDPOINT_BYBITFUTURES_WS") ?? "wss://stream.bybit.com/v5/public/linear";

        public override async Task<ExchangeInfo> GetPublicInfo()
        {
            return await Task.FromResult(new ExchangeInfo
            {
                Name = "BYBIT FUTURES",
                SignupUrl = "https://www.bybit.com",
                HowToConnectTutorialUrl = "https://docs.bybit.com",
                MarketUrlTemplate = "https://www.bybit.com/en/trade/futures/{0}",
                ApiManagementUrl = "https://www.bybit.com/app/user/api-management"
            });
        }
    }

}
