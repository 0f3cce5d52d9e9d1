/*
 * Sends an error report through the mediator, carrying a free-text description and an in-memory
 * log stream.
 */
using Ixvanix.Requests.Models.ErrorReporting;
using MediatR;
using System.IO;
using System.Threading.Tasks;

namespace Ixvanix.Requests.Requests.Implementation
{
    public class ErrorReportingRequestsService : RequestServiceBase, IErrorReportingRequestsService
    {
        public ErrorReportingRequestsService(IMediator mediator) : base(mediator)
        {
        }

        /// <summary>
        /// The stream is placed on the command as given. It is neither rewound nor disposed here.
        /// </summary>
        public Task ReportError(string description, MemoryStream logStream)
        {
            return Mediator.Send(new SendErrorReportCommand
            {
                Description = description,
                LogStream = logStream
            });
        }
    }
}
