using Autofac;

namespace Ixvanix.Common
{
    /// <summary>
    /// Manages all program dependencies.
    /// </summary>
    public interface IServicesRegistration
    {
        /// <summary>
        /// Registers the specified application.
        /// </summary>
        /// <param name="builder">The application.</param>
        void Register(ContainerBuilder builder);
    }
}
