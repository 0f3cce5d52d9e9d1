/*
 * Maps each service interface of this module to its implementation in the Autofac builder, so the
 * request handlers here can receive these services through their constructors.
 */
namespace Ixvanix.Misc
{
    using Ixvanix.Common;
    using Ixvanix.Misc.Services;
    using Ixvanix.Misc.Services.Implementation;
    using Autofac;

    public class ContainerRegistration : IServicesRegistration
    {
        public void Register(ContainerBuilder builder)
        {
            // No lifetime is given, so Autofac creates a new instance each time the service is
            // resolved.
            builder.RegisterType<ChartService>().As<IChartService>();
            builder.RegisterType<FeedbackService>().As<IFeedbackService>();
            builder.RegisterType<WorkspaceService>().As<IWorkspaceService>();
            builder.RegisterType<ErrorReportingService>().As<IErrorReportingService>();
            builder.RegisterType<DataCleanUpService>().As<IDataCleanUpService>();
        }
    }
}
