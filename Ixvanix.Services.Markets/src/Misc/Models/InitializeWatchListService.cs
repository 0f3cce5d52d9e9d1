/*
 * Empty marker request, answered in QuickChartsRequestHandler by loading the quick-chart cache.
 */
using Ixvanix.Services.Markets.Jobs;
using Ixvanix.Services.Markets.Services;
using Ixvanix.Requests.Models;
using MediatR;

namespace Ixvanix.Misc.Models
{
    public class InitializeWatchListService: IInitializeServiceRequest
    {
    }
}
