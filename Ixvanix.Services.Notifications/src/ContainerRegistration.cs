/*
 * Registers the five notification service implementations with an Autofac container builder, each
 * exposed only through its interface so handlers receive them by constructor injection. No
 * lifetime is set, so Autofac's default of a new instance per dependency applies.
 */
using Ixvanix.Common;
using Ixvanix.Services.Notifications.Services;
using Ixvanix.Services.Notifications.Services.Implementation;
using Autofac;

namespace Ixvanix.Services.Notifications
{
    public class ContainerRegistration : IServicesRegistration
    {
        public void Register(ContainerBuilder builder)
        {
            builder.RegisterType<ChromeNotificationService>()
                   .As<IChromeNotificationService>();
            builder.RegisterType<EmailService>()
                   .As<IEmailService>();
            builder.RegisterType<LocalAppService>()
                   .As<ILocalAppService>();
            builder.RegisterType<TelegramService>()
                   .As<ITelegramService>();
            builder.RegisterType<WebhookService>()
                   .As<IWebhookService>();
        }
    }
}
