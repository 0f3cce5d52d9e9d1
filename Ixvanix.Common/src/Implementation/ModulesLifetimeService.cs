/*
 * Runs module startup and shutdown by creating a request object from each type and sending it
 * through MediatR, one type at a time in the order given by GetOrder. Initialization takes its
 * types from ContainerService or from the caller, while finalization takes them only from
 * ContainerService. A failure for one type is logged and the loop goes on to the next.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Linq;

namespace Ixvanix.Common.Implementation
{
    public partial class ModulesLifetimeService : IModulesLifetimeService
    {
        readonly IMediator mediator;
        readonly ILogger<ModulesLifetimeService> logger;

        public ModulesLifetimeService(
            IMediator mediator,
            ILogger<ModulesLifetimeService> logger)
        {
            this.mediator = mediator;

            this.logger = logger;
        }

        public async Task InitializeServices()
        {
            var types = ContainerService.GetInitializationTypes();

            await InitializeServices(types.ToList());
        }

        /// <summary>
        /// Lets a caller run a chosen set of types instead of the registered ones; an empty array
        /// runs nothing.
        /// </summary>
        public async Task InitializeServices(params Type[] types)
        {
            await InitializeServices(types.ToList());
        }

        private async Task InitializeServices(List<Type> types)
        {
            var timings = new List<(Type Type, TimeSpan Time)>();

            // The order is fixed once before the loop, and each request is awaited before the next
            // starts, so lower-ordered types finish first.
            foreach (var type in types.OrderBy(GetOrder).ToList())
            {
                var sw = Stopwatch.StartNew();

                try
                {
                    // Each type needs a public parameterless constructor; if it has none, the
                    // exception is caught and logged like a handler failure.
                    var instance = Activator.CreateInstance(type);

                    await mediator.Send(instance);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "An error occured while initializing service {Service}", type.FullName);
                }
                finally
                {
                    // This sits in finally so that a type that failed still has its elapsed time
                    // recorded.
                    sw.Stop();

                    timings.Add((type, sw.Elapsed));
                }
            }

            timings.OrderByDescending(t => t.Time).ToList();
        }

        public async Task FinalizeServices()
        {
            var types = ContainerService.GetFinalizationTypes();

            foreach (var type in types.OrderBy(GetOrder).ToList())
            {
                try
                {
                    var instance = Activator.CreateInstance(type);

                    await mediator.Send(instance);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "An error occured while finalizing service {Service}", type.FullName);
                }
            }
        }
    }
}
