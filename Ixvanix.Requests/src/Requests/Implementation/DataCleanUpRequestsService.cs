/*
 * Exposes two reset operations, and each one sends a parameterless command through the mediator.
 */
using Ixvanix.Requests.Models.DataCleanup;
using MediatR;
using System.Threading.Tasks;

namespace Ixvanix.Requests.Requests.Implementation
{
    public class DataCleanUpRequestsService : RequestServiceBase, IDataCleanUpRequestsService
    {
        public DataCleanUpRequestsService(IMediator mediator) : base(mediator)
        {
        }

        public Task ResetCache()
        {
            return Mediator.Send(new CleanCacheCommand());
        }

        /// <summary>
        /// This sends CleanAllDataCommand, so that command's handler decides what is cleared.
        /// </summary>
        public Task ResetSettings()
        {
            return Mediator.Send(new CleanAllDataCommand());
        }
    }
}
