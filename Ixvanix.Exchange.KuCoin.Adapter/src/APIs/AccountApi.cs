/*
 * Supplies the exchange plug-in's fixed public details: its display name and its sign-up,
 * market-page and API-key links. Initialize has no setup to do, so it returns a completed task.
 */
using System.Threading.Tasks;
using Ixvanix.Common.SDK;
using Ixvanix.Models.Models.Exchanges;

namespace Ixvanix.Exchange.KuCoin.APIs
{
    public class AccountApi : Api, IAccountApi
    {
        public AccountApi(ExchangeBase account) : base(account)
        {
        }

        public Task Initialize() => Task.CompletedTask;

        /// <summary>
        /// Each call builds a new ExchangeInfo and returns it as an already completed task.
        /// </summary>
        public Task<ExchangeInfo> GetPublicInfo() => Task.FromResult(new ExchangeInfo
        {
            Name = "KuCoin",
            SignupUrl = "https://www.kucoin.com/ucenter/signup",
            MarketUrlTemplate = "https://www.kucoin.com/trade/{0}-{1}",
            ApiManagementUrl = "https://www.kucoin.com/account/api",
        });
    }
}
