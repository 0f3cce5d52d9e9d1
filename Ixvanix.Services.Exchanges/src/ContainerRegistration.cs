/*
 * Binds the exchange and ticker service implementations to their interfaces in an Autofac
 * container builder, so dependents receive them by interface.
 */
using Autofac;
using Ixvanix.Common;
using Ixvanix.Services.Exchanges.Services;
using Ixvanix.Services.Exchanges.Services.Implementation;

namespace Ixvanix.Services.Exchanges
{
    public class ContainerRegistration : IServicesRegistration
    {
        public void Register(ContainerBuilder builder)
        {
            builder.RegisterType<ExchangeService>()
                .As<IExchangeService>();

            builder.RegisterType<TickerService>()
                .As<ITickerService>();
        }
    }
}
