/*
 * Registers the coin info service and its default provider with Autofac, each as one shared
 * instance. This means the service's semaphore is shared by every consumer.
 */
using Ixvanix.Common;
using Ixvanix.Services.AssetInfo.Services;
using Ixvanix.Services.AssetInfo.Services.Implementation;
using Autofac;

namespace Ixvanix.Services.AssetInfo
{
    public class ServicesRegistration : IServicesRegistration
    {
        public void Register(ContainerBuilder builder)
        {
            builder.RegisterType<CoinInfoService>().As<ICoinInfoService>().SingleInstance();
            builder.RegisterType<DefaultCoinInfoProvider>().As<ICoinInfoProvider>().SingleInstance();
        }
    }
}
