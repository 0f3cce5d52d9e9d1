// Stand-in for the Autofac.Extras.Quartz package (not served by the registry at a version for Autofac 6 /
// Quartz 3): working Autofac modules written from their callers in Ixvanix.Common (ContainerService,
// ContainerExtensions, SchedulerService).
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Reflection;
using Autofac.Features.ResolveAnything;
using Quartz;
using Quartz.Impl;
using Quartz.Spi;

namespace Autofac.Extras.Quartz
{
    /// <summary>
    /// Registers one ISchedulerFactory and one IScheduler built from ConfigurationProvider's properties; the
    /// scheduler resolves each job from the container in a lifetime scope that lives as long as the job runs.
    /// </summary>
    public class QuartzAutofacFactoryModule : Module
    {
        public Func<IComponentContext, NameValueCollection> ConfigurationProvider { get; set; }

        protected override void Load(ContainerBuilder builder)
        {
            builder.Register(c => new AutofacJobFactory(c.Resolve<ILifetimeScope>())).SingleInstance();
            builder.Register(c => ConfigurationProvider?.Invoke(c) is { } config ? new StdSchedulerFactory(config) : new StdSchedulerFactory())
                .As<ISchedulerFactory>().SingleInstance();
            builder.Register(c =>
            {
                var scheduler = c.Resolve<ISchedulerFactory>().GetScheduler().GetAwaiter().GetResult();
                scheduler.JobFactory = c.Resolve<AutofacJobFactory>();
                return scheduler;
            }).As<IScheduler>().SingleInstance();
        }

        private sealed class AutofacJobFactory(ILifetimeScope root) : IJobFactory
        {
            private readonly ConcurrentDictionary<IJob, ILifetimeScope> _scopes = new();

            public IJob NewJob(TriggerFiredBundle bundle, IScheduler scheduler)
            {
                var scope = root.BeginLifetimeScope();
                try
                {
                    var job = (IJob)scope.Resolve(bundle.JobDetail.JobType);
                    _scopes[job] = scope;
                    return job;
                }
                catch
                {
                    scope.Dispose();
                    throw;
                }
            }

            // Quartz calls this when the job's run has ended.
            public void ReturnJob(IJob job)
            {
                if (_scopes.TryRemove(job, out var scope)) scope.Dispose();
            }
        }
    }

    /// <summary>Registers every concrete IJob type of the given assemblies, a new instance per resolve.</summary>
    public class QuartzAutofacJobsModule(params Assembly[] assemblies) : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // Resolved on demand rather than scanned, so an assembly with types that cannot be loaded (WPF under Mono) is fine.
            builder.RegisterSource(new AnyConcreteTypeNotAlreadyRegisteredSource(t => typeof(IJob).IsAssignableFrom(t) && Array.IndexOf(assemblies, t.Assembly) >= 0));
        }
    }
}
