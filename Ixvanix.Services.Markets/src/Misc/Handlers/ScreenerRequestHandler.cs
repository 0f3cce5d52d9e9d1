/*
 * Answers two screener queries by passing request fields to the injected screener service and
 * returning its task unchanged. The result is either a list of markets or a list of presets for an
 * exchange and quote symbol. Nothing is cached or transformed here.
 */
using Ixvanix.Common;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Ixvanix.Misc.Models;
using Ixvanix.Misc.Services;
using Ixvanix.Models.Models;
using Ixvanix.Requests.Models.WatchItems;
using Ixvanix.Services.Markets.Jobs;
using Ixvanix.Services.Markets.Services;
using MediatR;
using Microsoft.Extensions.Logging;

namespace Ixvanix.Misc.Handlers
{
    public class ScreenerRequestHandler: 
        BaseRequestHandler,
        IRequestHandler<GetScreenerMarketsQuery, List<Market>>,
        IRequestHandler<GetScreenerPresetsQuery, List<ScreenerPreset>>
    {
        private readonly IScreenerService screenerService;

        public ScreenerRequestHandler(IScreenerService screenerService, ILogger<ScreenerRequestHandler> logger) : base(logger)
        {
            this.screenerService = screenerService;
        }

        public Task<List<Market>> Handle(GetScreenerMarketsQuery request, CancellationToken cancellationToken)
        {
            // Arguments go in the order exchange id, quote symbol, then the preset code that sets
            // which markets are returned.
            return screenerService.Get(request.ExchangeId, request.QuoteSymbol, request.PresetCode);
        }

        public Task<List<ScreenerPreset>> Handle(GetScreenerPresetsQuery request, CancellationToken cancellationToken)
        {
            return screenerService.GetPresets(request.ExchangeId, request.QuoteSymbol);
        }
    }
}
