/*
 * Autofac helpers for three jobs: property injection into existing objects from the shared
 * container, lookups of concrete types behind keyed registrations, and bulk registration of
 * MediatR handlers and Quartz jobs from an assembly. RegisterMediatorHandlers scans types through
 * GetLoadableTypes, which drops types that fail to load rather than letting the whole scan throw.
 * The registration helpers act on a ContainerBuilder and the lookups on a built IContainer, so the
 * first belong before Build and the second after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ixvanix.Common.Implementation;
using Autofac;
using Autofac.Core;
using Autofac.Extras.Quartz;
using MediatR;
using MediatR.Pipeline;

namespace Ixvanix.Common.Helpers
{
    public static class ContainerExtensions
    {
        public static T BuildUp<T>(this T obj, bool forceObjectType = false)
        {
            // Injects into obj from the container held by ContainerService, which must already be
            // built. OnBuiltUp is called only after injection, so it can use the injected
            // properties.
            IContainer container = ContainerService.GetContainer();
            T result = default(T);
            if (forceObjectType)
            {
                result = container.InjectProperties(obj);
            }

            result = container.InjectProperties(obj);
            if (result is IBuildUpInitialize initialize)
            {
                initialize.OnBuiltUp();
            }

            return result;
        }

        public static List<Type> GetTypesAssignableByType(this IContainer container, Type type)
        {
            // Only keyed services are examined. A registration counts when any of its keyed
            // service types can be assigned to type, and its concrete LimitType is returned, so
            // unkeyed registrations never appear.
            return container.ComponentRegistry.Registrations
                .Where(registration => registration.Services.OfType<KeyedService>().Any(service => type.IsAssignableFrom(service.ServiceType)))
                .ToList()
                .Select(registration => registration.Activator.LimitType)
                .ToList();
        }

        public static List<Type> GetTypesByKey(this IContainer container, string key)
        {
            // Compares each keyed service's key to the string with object Equals, so a key of
            // another type never matches.
            return container.ComponentRegistry.Registrations
                .Where(registration => registration.Services.OfType<KeyedService>().Any(service => Equals(service.ServiceKey, key)))
                .ToList()
                .Select(registration => registration.Activator.LimitType)
                .ToList();
        }

        public static void RegisterMediatorHandlers(this ContainerBuilder builder, Assembly assembly)
        {
            Type[] handlerTypes =
            {
                typeof(IRequestHandler<,>),
                typeof(IRequestExceptionHandler<,,>),
                typeof(IRequestExceptionAction<,>),
                typeof(INotificationHandler<>)
            };

            // Each of the four open handler interfaces gets its own scan. AsClosedTypesOf keeps
            // only the types that close that interface, and those are then registered as all their
            // implemented interfaces.
            foreach (Type handlerType in handlerTypes)
            {
                builder.RegisterTypes(assembly.GetLoadableTypes())
                    .AsClosedTypesOf(handlerType)
                    .AsImplementedInterfaces();
            }
        }

        /// <summary>
        /// The assembly's types less those that cannot be loaded: under Mono, the ones of WPF, which it lacks, or
        /// with fields of it (they fail once used).
        /// </summary>
        public static Type[] GetLoadableTypes(this Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // The exception's Types array holds null for types that failed to load. Those
                // nulls, and types that fail CanLoad, are dropped.
                return e.Types.Where(t => t != null && CanLoad(t)).ToArray();
            }
        }

        private static bool CanLoad(Type type)
        {
            try
            {
                // Reading the type's interfaces loads it, or throws when a type it needs is missing.
                typeof(IDisposable).IsAssignableFrom(type);
                return true;
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        public static void RegisterJobHandlers(this ContainerBuilder builder, Assembly assembly)
        {
            // QuartzAutofacJobsModule registers the assembly's job types so Quartz can resolve
            // jobs from the container.
            builder.RegisterModule(new QuartzAutofacJobsModule(assembly));
        }
    }
}
