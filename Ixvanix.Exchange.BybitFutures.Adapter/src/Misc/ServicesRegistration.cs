/*
 * Registers the futures account with Autofac under the shared account key, and its three API
 * implementations named by the account's full type name.
 */
using Ixvanix.Common;
using Ixvanix.Common.SDK;
using Ixvanix.Exchange.BybitFutures.APIs;
using Ixvanix.Models.Constants;
using Ixvanix.Models.Models.Exchanges;
using Autofac;

namespace Ixvanix.Exchange.BybitFutures.Misc
{
    public class ServicesRegistration : IServicesRegistration
    {
        /// <summary>
        /// Evaluates to "Ixvanix.Exchange.BybitFutures.Account"; callers resolving these APIs must
        /// use exactly this name.
        /// </summary>
        private readonly string key = typeof(Account).FullName;

        public ServicesRegistration()
        {
        }

        public void Register(ContainerBuilder builder)
        {
            builder.RegisterType<Account>().Keyed<ExchangeBase>(RegistrationKey.Account);

            builder.RegisterType<AccountApi>().Named<IAccountApi>(key);
            builder.RegisterType<ExchangeDataApi>().Named<IExchangeDataApi>(key);
            builder.RegisterType<MarketDataApi>().Named<IMarketDataApi>(key);
        }
    }
}
