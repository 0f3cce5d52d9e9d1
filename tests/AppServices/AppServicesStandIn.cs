using System.Collections.Generic;
using Autofac;
using Ixvanix.Common;
using Ixvanix.Common.Implementation;
using Ixvanix.Common.Misc;
using Ixvanix.Common.Storage;
using Ixvanix.Requests;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Ixvanix.Tests.AppServices
{
    /// <summary>
    /// What the app registers itself (009 AppServicesRegistration: loggers, configuration, cache, storage, request
    /// facades), for a container that ContainerService builds in the tests; the data go to a new temp folder.
    /// </summary>
    public class AppServicesStandIn : IServicesRegistration
    {
        public void Register(ContainerBuilder builder)
        {
            Global.SimulateFirstLaunch = true; // AppInfoService then keeps its data in a new temp folder
            var appInfo = AppInfoService.Create();
            var dataDir = appInfo.DataDir;
            Global.SimulateFirstLaunch = false;

            builder.RegisterGeneric(typeof(NullLogger<>)).As(typeof(ILogger<>)).SingleInstance();
            builder.RegisterInstance(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string> { ["DataDir"] = dataDir }).Build()).As<IConfiguration>();
            builder.RegisterType<EasyCachingCacheService>().As<ICacheService>().SingleInstance();
            builder.RegisterInstance(appInfo).As<IAppInfoService>();
            builder.RegisterType<LiteDbStorageService>().Named<IStorageService>("liteDbStorage").SingleInstance();
            builder.RegisterType<CachedStorageService>().As<IStorageService>().WithParameter(new NamedParameter("storageKey", "liteDbStorage")).SingleInstance();
            builder.RegisterType<SqliteStorageService>().As<IRelationalDbStorageService>().SingleInstance();
            builder.RegisterModule<RequestsServiceModule>();
        }
    }
}
