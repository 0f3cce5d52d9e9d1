/*
 * Sends user feedback by passing the command's message and its three ratings to the feedback
 * service.
 */
namespace Ixvanix.Misc.Handlers
{
    using System.Threading;
    using System.Threading.Tasks;
    using Ixvanix.Common;
    using Ixvanix.Misc.Services;
    using Ixvanix.Requests.Models.UserFeedback;
    using MediatR;
    using Microsoft.Extensions.Logging;

    public class UserFeedbackRequestHandlers :
        BaseRequestHandler,
        IRequestHandler<SendUserFeedbackCommand>
    {
        private readonly IFeedbackService feedbackService;

        public UserFeedbackRequestHandlers(IFeedbackService feedbackService, ILogger<UserFeedbackRequestHandlers> logger) : base(logger)
        {
            this.feedbackService = feedbackService;
        }

        public async Task<Unit> Handle(SendUserFeedbackCommand request, CancellationToken cancellationToken)
        {
            // The arguments go in a fixed order: the message, then the design, performance and
            // functionality ratings. The handler does not check any of them.
            await this.feedbackService.SendFeedback(
                request.Message,
                request.RatingDesign,
                request.RatingPerformance,
                request.RatingFunctionality);

            // Reached only after the send completes, so an exception from the service reaches the
            // caller instead of Unit.
            return Unit.Value;
        }
    }
}
