/*
 * Sends user feedback as JSON to a path under the configured base address, built the same way as
 * in ErrorReportingService.
 */
using Ixvanix.Common;
using Ixvanix.Common.Helpers;
using Ixvanix.Misc.Models;
using Microsoft.Extensions.Configuration;
using RalroRel;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace Ixvanix.Misc.Services.Implementation
{
    public class FeedbackService : IFeedbackService
    {
        private readonly string baseUrl;

        public FeedbackService(IConfiguration configuration)
        {
            baseUrl = configuration[StringLookup.bb(1484296692)];
        }

        /// <summary>
        /// Each rating may be null and is passed through unchanged, with no range check here.
        /// </summary>
        public async Task SendFeedback(
            string message,
            int? ratingDesign,
            int? ratingPerformance,
            int? ratingFunctionality
        )
        {
            var model = new SendFeedbackRequestModel();
            model.SetMessage(message);
            model.SetDesign(ratingDesign);
            // The performance rating is stored in the Stability property, so it appears under that
            // name in the model.
            model.SetStability(ratingPerformance);
            model.SetFunctionality(ratingFunctionality);

            // The model is serialized with Formatting.None, so without indentation, before the
            // request is built and awaited.
            await new HttpClient(
                $"{baseUrl}{StringLookup.bb(1484296678)}",
                StringLookup.bb(1484296594),
                Utils.ToJsonString(model, Formatting.None),
                StringLookup.bb(1484296605)
            )
            .GetResponseAsync(true);
        }
    }
}
