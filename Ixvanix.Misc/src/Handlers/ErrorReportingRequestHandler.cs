/*
 * Handles the error report command by forwarding the report's description and log stream to the
 * error reporting service.
 */
namespace Ixvanix.Misc.Handlers
{
    using System.Threading;
    using System.Threading.Tasks;
    using Ixvanix.Common;
    using Ixvanix.Misc.Services;
    using Ixvanix.Requests.Models.ErrorReporting;
    using MediatR;
    using Microsoft.Extensions.Logging;

    public class ErrorReportingRequestHandler :
        BaseRequestHandler,
        IRequestHandler<SendErrorReportCommand>
    {
        private readonly IErrorReportingService errorReportingService;

        public ErrorReportingRequestHandler(IErrorReportingService errorReportingService, ILogger<ErrorReportingRequestHandler> logger)
            : base(logger)
        {
            this.errorReportingService = errorReportingService;
        }

        public async Task<Unit> Handle(SendErrorReportCommand request, CancellationToken cancellationToken)
        {
            // The log stream is passed on as is, and this handler neither reads nor disposes it.
            await this.errorReportingService.ReportError(request.Description, request.LogStream);
            // Unit.Value is returned only after the report call has finished without throwing.
            return Unit.Value;
        }
    }
}
