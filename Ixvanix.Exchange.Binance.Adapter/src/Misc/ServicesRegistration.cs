/*
 * Registers the account type in Autofac, keyed by RegistrationKey.Account. The API classes are
 * named by the account type's full name. MarketDataApi is registered once per interface, so it
 * resolves under that name as either interface.
 */
using Ixvanix.Common;
using Ixvanix.Common.SDK;
using Ixvanix.Models.Constants;
using Ixvanix.Models.Models.Exchanges;
using Autofac;
using Account = Ixvanix.Exchange.Binance.Account;

namespace Ixvanix.Exchange.Binance.Misc
{
    public class ServicesRegistration : IServicesRegistration
    {
        /// <summary>
        /// The alias makes this the full name of this adapter's Account type.
        /// </summary>
        readonly string key = typeof(Account).FullName;

        public void Register(ContainerBuilder builder)
        {
            builder.RegisterType<Ixvanix.Exchange.Binance.Account>().Keyed<ExchangeBase>(RegistrationKey.Account);
            builder.RegisterType<APIs.AccountApi>().Named<IAccountApi>(key);
            builder.RegisterType<APIs.ExchangeDataApi>().Named<IExchangeDataApi>(key);
            builder.RegisterType<APIs.MarketDataApi>().Named<IMarketDataApi>(key);
            builder.RegisterType<APIs.MarketDataApi>().Named<ITickerStreamApi>(key);
        }
    }
}
