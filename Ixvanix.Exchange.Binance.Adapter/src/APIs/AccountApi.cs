/*
 * Returns fixed listing details for the exchange; the signup link is the only value taken from the
 * account, and nothing is fetched over the network.
 */
using System.Threading.Tasks;
using Ixvanix.Common.SDK;
using Ixvanix.Models.Models.Exchanges;

namespace Ixvanix.Exchange.Binance.APIs
{
    /// <summary>
    /// Supplies the exchange's public listing details; Initialize does no setup.
    /// </summary>
    public class AccountApi : Api, IAccountApi
    {
        public AccountApi(ExchangeBase account) : base(account)
        {
        }

        public async Task Initialize()
        {
            await Task.CompletedTask;
        }

        /// <summary>
        /// Virtual, so a subclass can replace these details.
        /// </summary>
        public virtual async Task<ExchangeInfo> GetPublicInfo()
        {
            // Task.FromResult wraps an object that is already built, so the await completes at
            // once. The market template has two format slots, {0} and {1}.
            return await Task.FromResult(new ExchangeInfo
            {
                Name = "Binance",
                SignupUrl = Account.SignupUrl,
                HowToConnectTutorialUrl = "https://docs.ixvanix.co/sdk/working-with-exchanges/supported-exchanges#howtoconnect-binance",
                IpWhiteListingRequired = true,
                ApiManagementUrl = "https://www.binance.com/en/my/settings/api-management",
                MarketUrlTemplate = "https://www.binance.com/en/trade/{0}_{1}"
            });
        }
    }
}
