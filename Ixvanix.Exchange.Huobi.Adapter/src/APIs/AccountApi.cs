/*
 * Returns fixed listing details for the exchange; every link is a literal, no value comes from the
 * account, and nothing is fetched.
 */
using Ixvanix.Common.SDK;
using Ixvanix.Models.Models.Exchanges;
using System.Threading.Tasks;

namespace Ixvanix.Exchange.Huobi.APIs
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

        public async Task<ExchangeInfo> GetPublicInfo()
        {
            // Each slot in the market template carries a !lower suffix, which string.Format would
            // reject, so filling the template needs a formatter that reads that suffix.
            return await Task.FromResult(new ExchangeInfo
            {
                Name = "Huobi",
                SignupUrl = "https://www.huobi.com/en-us/register/",
                ApiManagementUrl = "https://www.huobi.com/en-us/apikey/",
                MarketUrlTemplate = "https://www.huobi.com/en-us/exchange/{0!lower}_{1!lower}"
            });
        }
    }
}
