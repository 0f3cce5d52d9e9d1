/*
 * Registers the app's services with an Autofac container builder. Types marked SingleInstance are
 * shared for the container's lifetime, and the others use Autofac's default of a new instance per
 * resolve. Storage is layered: LiteDbStorageService is registered only under a name, and
 * CachedStorageService serves as the IStorageService, receiving that name as its storageKey
 * argument.
 */
using Ixvanix.Common;
using Ixvanix.Common.Storage;
using Autofac;
using Ixvanix.Common.Implementation;
using Ixvanix.Requests;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Ixvanix.App.Services;

public sealed partial class AppServicesRegistration : IServicesRegistration
{
    public AppServicesRegistration() {}

    public void Register(ContainerBuilder builder)
    {
        // CreateLoggerFactory runs on first resolve, and the factory it returns is shared from
        // then on.
        builder.Register<ILoggerFactory>(CreateLoggerFactory).As<ILoggerFactory>().SingleInstance();
        // Open generic mapping, so any ILogger<T> resolves to a Logger<T>, with one shared
        // instance per T.
        builder.RegisterGeneric(typeof(Logger<>)).As(typeof(ILogger<>)).SingleInstance();

        // The configuration is built here, during registration, and that one instance is handed
        // out afterwards.
        builder.RegisterInstance(CreateConfigurationBuilder().Build()).As<IConfiguration>();

        builder.RegisterType<SettingsStore>().As<IUpdateChecker>().SingleInstance();
        builder.RegisterType<EasyCachingCacheService>().As<ICacheService>().SingleInstance();
        builder.RegisterType<CacheLoader>().As<ICacheLoader>().SingleInstance();

        builder.RegisterType<NotificationSettingsHandler>().As<IPayloadHandler>();

        builder.RegisterType<ExchangeListViewModel>().As<IExchangeList>();
        builder.RegisterType<MarketPropsRepository>().As<IMarketProvider>();

        builder.RegisterInstance(AppInfoService.Create()).As<IAppInfoService>();

        builder.RegisterType<LiteDbStorageService>().Named<IStorageService>("liteDbStorage").SingleInstance();

        builder.RegisterType<CachedStorageService>()
            .As<IStorageService>()
            .WithParameter(new NamedParameter("storageKey", "liteDbStorage"))
            .SingleInstance();

        builder.RegisterType<SqliteStorageService>().As<IRelationalDbStorageService>().SingleInstance();

        builder.RegisterType<MarketsViewModel>().As<IMarketCatalog>();
        builder.RegisterType<QuickChartsCoordinator>().As<IQuickChartsHost>();

        builder.RegisterType<IssueReporter>().As<INotificationSender>();

        builder.RegisterType<AlertListViewModel>().As<IItemsPanel>();

        builder.RegisterModule<RequestsServiceModule>();
    }
}
