/*
 * Routes two cleanup commands to the data clean-up service: one resets all data, and the other
 * resets only the cache.
 */
namespace Ixvanix.Misc.Handlers
{
    using System.Threading;
    using System.Threading.Tasks;
    using Ixvanix.Common;
    using Ixvanix.Misc.Services;
    using Ixvanix.Requests.Models.DataCleanup;
    using MediatR;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// One class implements both handler interfaces, and MediatR picks the matching Handle overload
    /// by the command type.
    /// </summary>
    public class DataCleanupRequestsHandlers :
        BaseRequestHandler,
        IRequestHandler<CleanAllDataCommand>,
        IRequestHandler<CleanCacheCommand>
    {
        private readonly IDataCleanUpService dataCleanUpService;

        public DataCleanupRequestsHandlers(ILogger<DataCleanupRequestsHandlers> logger, IDataCleanUpService dataCleanUpService)
            : base(logger)
        {
            this.dataCleanUpService = dataCleanUpService;
        }

        public async Task<Unit> Handle(CleanAllDataCommand request, CancellationToken cancellationToken)
        {
            await this.dataCleanUpService.ResetAllData();
            // These commands have no result, so MediatR's Unit.Value is returned once the reset
            // has finished.
            return Unit.Value;
        }

        public async Task<Unit> Handle(CleanCacheCommand request, CancellationToken cancellationToken)
        {
            await this.dataCleanUpService.ResetCache();
            return Unit.Value;
        }
    }
}
