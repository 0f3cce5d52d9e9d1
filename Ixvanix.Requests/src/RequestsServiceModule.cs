using Autofac;
using Ixvanix.Requests.Requests.Implementation;

namespace Ixvanix.Requests
{
    /// <summary>
    /// Registers every request facade of this assembly as the interfaces it implements.
    /// </summary>
    public class RequestsServiceModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterAssemblyTypes(ThisAssembly)
                .Where(t => t.IsSubclassOf(typeof(RequestServiceBase)))
                .AsImplementedInterfaces();
        }
    }
}
