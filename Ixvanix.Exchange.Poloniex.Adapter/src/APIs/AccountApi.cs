/*
 * Supplies the exchange plug-in's fixed public details: its display name and its sign-up,
 * market-page and API-key links. Initialize has no setup to do, so it returns a completed task.
 */
using System.Threading.Tasks;
using Ixvanix.Common.SDK;
using Ixvanix.Models.Models.Exchanges;

namespace Ixvanix.Exchange.Poloniex.APIs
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
            Name = "Poloniex",
            SignupUrl = "https://poloniex.com/signup",
            MarketUrlTemplate = "https://poloniex.com/trade/{0}_{1}",
            ApiManagementUrl = "https://poloniex.com/apikeys",
        });
    }
}
