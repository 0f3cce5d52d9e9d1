/*
 * Registers the account type and its three API implementations with Autofac. Each API is named by
 * the Account type's full name, so resolving an interface under that name yields these classes.
 */
using Ixvanix.Common;
using Ixvanix.Common.SDK;
using Ixvanix.Models.Constants;
using Ixvanix.Models.Models.Exchanges;
using Autofac;

namespace Ixvanix.Exchange.Kraken.Misc
{
    public class ServicesRegistration : IServicesRegistration
    {
        private readonly string _typeName = typeof(Account).FullName;

        public ServicesRegistration()
        {
        }

        public void Register(ContainerBuilder builder)
        {
            builder.RegisterType<Account>().Keyed<ExchangeBase>(RegistrationKey.Account);
            builder.RegisterType<APIs.AccountApi>().Named<IAccountApi>(_typeName);
            builder.RegisterType<APIs.ExchangeDataApi>().Named<IExchangeDataApi>(_typeName);
            builder.RegisterType<APIs.MarketDataApi>().Named<IMarketDataApi>(_typeName);
        }
    }
}
