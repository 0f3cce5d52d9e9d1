/*
 * Builds the process-wide Autofac container by scanning assemblies: first those already loaded
 * whose names match the markers, then adapter DLLs found under each submodule path. For every
 * assembly it registers job and mediator handlers, records start-up and shut-down request types,
 * and runs the first IServicesRegistration class it finds. It then adds the in-memory Quartz
 * scheduler and the MediatR pipeline before building. Initialize must run before GetContainer,
 * which returns null until then. The recorded type lists are static and are never cleared, so a
 * second Initialize appends duplicates.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Ixvanix.Common.Helpers;
using Ixvanix.Common.Misc;
using Ixvanix.Common.Storage;
using Autofac;
using Autofac.Extras.Quartz;
using MediatR;
using MediatR.Pipeline;
using EvtaRia.Misc;
using Quartz;

namespace Ixvanix.Common.Implementation;

public static class ContainerService
{
    private static IContainer _container;

    private static readonly List<Type> _initializationTypes = new();
    private static readonly List<Type> _finalizationTypes = new();

    public static void Initialize(params string[] submodulesPath)
    {
        var builder = new ContainerBuilder();
        RegisterAssemblies(builder);

        foreach (var subPath in submodulesPath)
        {
            RegisterAssemblies(builder, subPath);
        }

        RegisterQuartzScheduler(builder);
        RegisterMediator(builder);
        
        _container = builder.Build();
    }

    public static IContainer GetContainer()
    {
        return _container;
    }

    public static IEnumerable<Type> GetInitializationTypes()
    {
        return _initializationTypes;
    }

    public static IEnumerable<Type> GetFinalizationTypes()
    {
        return _finalizationTypes;
    }

    private static void RegisterAssemblies(ContainerBuilder builder, string directoryPath)
    {
        if (string.IsNullOrEmpty(directoryPath))
        {
            throw new Exception("DirectoryPath cannot be empty");
        }

        // Matches "Ixvanix.*.Adapter*.dll" in every subdirectory, skipping any path that contains
        // "Ixvanix.Models". An empty path throws before the scan.
        var allAssembliesInDirectory =
                Directory.EnumerateFiles(directoryPath, "Ixvanix.*.Adapter*.dll", SearchOption.AllDirectories)
                    .Where(path => !path.Contains("Ixvanix.Models"))
                    .ToList();

        var relevantAssemblies = new List<Assembly>();
        foreach (var ixvanixExchangeServicePath in allAssembliesInDirectory)
        {
            var pluginFileInfo = new FileInfo(ixvanixExchangeServicePath);
            if (pluginFileInfo.Directory != null)
            {
                var parentDirectoryName = pluginFileInfo.Directory.Name; 
                var filename = pluginFileInfo.Name; 
                // A DLL is taken only when its file name equals its folder name plus ".dll", for
                // example folder Ixvanix.X.Adapter holding Ixvanix.X.Adapter.dll. Other adapter
                // DLLs copied into that folder are skipped.
                if (parentDirectoryName + ".dll" != filename)
                {
                    continue;
                }
            }
            var assembly = Assembly.LoadFrom(ixvanixExchangeServicePath);

            // Duplicates are skipped by full name, but only within this one directory scan.
            if (relevantAssemblies.Any(r => r.FullName == assembly.FullName))
            {
                continue;
            }

            // Embedded resources are loaded only for assemblies whose file version company name
            // starts with "EvtaRia". Any failure is discarded, so the assembly is still
            // registered.
            try
            {
                var version = FileVersionInfo.GetVersionInfo(assembly.Location);
                if (version.CompanyName?.StartsWith("EvtaRia") ?? false)
                {
                    ResourceLoader.LoadAssemblyResources(assembly);
                }
            }
            catch (Exception)
            {
                
            }
            
            relevantAssemblies.Add(assembly);
            AppDomain.CurrentDomain.Load(assembly.GetName());
        }

        RegisterAssemblies(builder, relevantAssemblies);
    }
    
    private static void RegisterAssemblies(ContainerBuilder builder)
    {
        // Assemblies already in the domain whose names contain either marker, and the app itself (QualaFen); one
        // containing both markers is listed twice.
        var relevantAssemblies = AppDomain.CurrentDomain.GetAssemblies().Where(r => r.FullName.Contains("Ixvanix")).ToList();
        relevantAssemblies.AddRange(AppDomain.CurrentDomain.GetAssemblies().Where(r => r.FullName.Contains("Pix") || r.GetName().Name == "QualaFen").ToList());

        RegisterAssemblies(builder, relevantAssemblies);
    }
    
    private static void RegisterAssemblies(ContainerBuilder builder, List<Assembly> assemblies)
    {
        foreach (var assembly in assemblies)
        {
            // Only visible types count when looking for request types and registration classes.
            var exportedTypes = assembly.GetLoadableTypes().Where(t => t.IsVisible).ToArray();
            
            builder.RegisterJobHandlers(assembly);
            builder.RegisterMediatorHandlers(assembly);
            
            // Start-up and shut-down requests are the classes implementing the marker request interfaces.
            _initializationTypes.AddRange(exportedTypes.Where(r => r.IsClass && typeof(Ixvanix.Requests.Models.IInitializeServiceRequest).IsAssignableFrom(r)).ToList());
            _finalizationTypes.AddRange(exportedTypes.Where(r => r.IsClass && typeof(Ixvanix.Requests.Models.IFinalizeServiceRequest).IsAssignableFrom(r)).ToList());

            // Only the first matching class per assembly is used, and Activator.CreateInstance
            // needs a public parameterless constructor for it.
            var registrationType = exportedTypes.FirstOrDefault(r => r.IsClass && typeof(IServicesRegistration).IsAssignableFrom(r));
            if (registrationType != null)
            {
                var registrationInstance = (IServicesRegistration)Activator.CreateInstance(registrationType);
                registrationInstance.Register(builder);
            }
        }
    }

    private static void RegisterQuartzScheduler(ContainerBuilder builder)
    {
        var config = new NameValueCollection
        {
            { "quartz.scheduler.interruptJobsOnShutdownWithWait", "true" },
            { "quartz.jobStore.type", "Quartz.Simpl.RAMJobStore, Quartz" }
        };
        builder.RegisterModule(new QuartzAutofacFactoryModule
        {
            ConfigurationProvider = ctx => config
        });
        builder.RegisterType<SchedulerService>().As<ISchedulerService>();
    }
   
    private static void RegisterMediator(ContainerBuilder builder)
    {
        // Registers every type in the MediatR library under all of its interfaces.
        builder.RegisterAssemblyTypes(typeof(IMediator).GetTypeInfo().Assembly).AsImplementedInterfaces();
        
        // Both behaviors are registered as open generics, so every request passes through logging
        // and exception processing.
        builder.RegisterGeneric(typeof(LoggingBehavior<,>)).As(typeof(IPipelineBehavior<,>));
        builder.RegisterGeneric(typeof(RequestExceptionProcessorBehavior<,>)).As(typeof(IPipelineBehavior<,>));
        
        // The lambda's context c is only valid during this resolve, so IComponentContext is
        // resolved for later calls. Unregistered types give null instead of throwing.
        builder.Register<ServiceFactory>(c =>
        {
            var context = c.Resolve<IComponentContext>();
            return t => context.TryResolve(t, out var o) ? o : null;
        });
    }
}
