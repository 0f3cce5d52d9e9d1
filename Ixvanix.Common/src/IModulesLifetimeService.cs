using System;
using System.Threading.Tasks;

namespace Ixvanix.Common
{
    /// <summary>
    /// Produces all services, that they can be available when application
    /// is up and running.
    /// </summary>
    public interface IModulesLifetimeService
    {
        /// <summary>
        /// Services the initialization.
        /// </summary>
        Task InitializeServices();

        /// <summary>
        /// Initializes the specified types.
        /// </summary>
        /// <param name="types">The types.</param>
        Task InitializeServices(params Type[] types);

        /// <summary>
        /// Services the finalize.
        /// </summary>
        Task FinalizeServices();
    }
}
