/*
 * Serves as the account-level adapter for one exchange account, handing the account to the shared
 * Api base and supplying fixed public details about the exchange.
 */
using Ixvanix.Common.SDK;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Exchanges;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

namespace Ixvanix.Exchange.Bybit.APIs
{
    public class AccountApi : Api, IAccountApi, IExchangeBaseApi
    {
        #region Constructors
        public AccountApi(Ixvanix.Models.Models.Exchanges.ExchangeBase account)
            : base(account)
        {
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Initialization has no work to do here and completes at once, so callers can await it
        /// before other calls without delay.
        /// </summary>
        public async Task Initialize()
        {
            await Task.CompletedTask;
        }
        #endregion

        /// <summary>
        /// Virtual so a subclass can replace the details; each call builds a new object from fixed
        /// values and makes no network request.
        /// </summary>
        public virtual async Task<ExchangeInfo> GetPublicInfo()
        {
            return await Task.FromResult(new ExchangeInfo
            {
                Name = "Bybit",
                SignupUrl = "https://www.bybit.com/invite?ref=NE9EJ",
                HowToConnectTutorialUrl = "https://www.youtube.com/watch?v=9HBrW1HK9cE",
                MarketUrlTemplate = "https://www.bybit.com/app/trade/[{baseAsset}]-[{quoteAsset}]",
                ApiManagementUrl = "https://www.bybit.com/app/user/api-management",
            });
        }
    }
}
