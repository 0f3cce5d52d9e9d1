/*
 * Binds the library's service interfaces to their implementations in an Autofac container builder.
 * The settings, web socket and Publisher registrations are single instances shared by every
 * resolver. The other registrations follow Autofac's default of a new instance per resolution.
 */
using Ixvanix.Common.Implementation;
using Ixvanix.Common.Misc;
using Autofac;

namespace Ixvanix.Common
{
    public class ContainerRegistration : IServicesRegistration
    {
        public ContainerRegistration()
        {
        }

        public void Register(ContainerBuilder builder)
        {
            builder.RegisterType<SettingsService>().As<ISettingService>().SingleInstance();
            builder.RegisterType<ApiProvider>().As<IApiProvider>();
            builder.RegisterType<WebSocketService>().As<IWebSocketService>().SingleInstance();
            builder.RegisterType<SchedulerService>().As<ISchedulerService>();
            builder.RegisterType<TriggerService>().As<ITriggerService>();
            builder.RegisterType<ModulesLifetimeService>().As<IModulesLifetimeService>();
            builder.RegisterType<Publisher>().SingleInstance();
        }
    }
}
