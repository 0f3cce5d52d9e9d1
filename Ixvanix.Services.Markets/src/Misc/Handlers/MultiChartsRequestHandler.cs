/*
 * Routes MediatR multi-chart queries and commands to IMultiChartService. Each Handle method copies
 * fields from its request into a service call, except the content update, which picks one of two
 * calls. Queries hand back the service's task directly. Commands await the service and then return
 * Unit.Value, which MediatR's IRequestHandler<TRequest> requires in place of void. The injected
 * service is the only state the class keeps.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Ixvanix.Common;
using Ixvanix.Misc.Services;
using Ixvanix.Models.Models;
using Ixvanix.Requests.Models.MultiCharts;
using MediatR;
using Microsoft.Extensions.Logging;

namespace Ixvanix.Misc.Handlers
{
    /// <summary>
    /// This one class implements eight IRequestHandler interfaces, so MediatR resolves it for every
    /// request type listed here.
    /// </summary>
    public class MultiChartsRequestHandler : BaseRequestHandler,
        IRequestHandler<GetAllMultiChartItemsQuery, List<MultiChartItem>>,
        IRequestHandler<GetChartPresetsQuery, List<ChartsPreset>>,
        IRequestHandler<RemoveMultiChartItemCommand>,
        IRequestHandler<AddMultiChartItemCommand>,
        IRequestHandler<UpdateMultiChartItemIntervalCommand>,
        IRequestHandler<UpdateChartOrderCommand>,
        IRequestHandler<UpdateChartContentCommand>,
        IRequestHandler<AddMultiChartItemFromPresetCommand, int>

    {
        private readonly IMultiChartService _multiChartService;

        public MultiChartsRequestHandler(IMultiChartService multiChartService,
            ILogger<ScreenerRequestHandler> logger) : base(logger)
        {
            _multiChartService = multiChartService;
        }

        public Task<List<MultiChartItem>> Handle(GetAllMultiChartItemsQuery request, CancellationToken cancellationToken)

        {
            // The service task is returned without awaiting, so results and exceptions go straight
            // to the caller.
            return _multiChartService.Get(request.WorkspaceId);
        }


        public async Task<Unit> Handle(RemoveMultiChartItemCommand request,
            CancellationToken cancellationToken)
        {
            await _multiChartService.Remove(request.Id);
            return Unit.Value;
        }

        public async Task<Unit> Handle(AddMultiChartItemCommand request,
            CancellationToken cancellationToken)
        {
            // Add receives the exchange, market, workspace and resolution, and nothing it might
            // produce is passed back to the sender.
            await _multiChartService.Add(request.ExchangeId, request.MarketId, request.WorkspaceId, request.Resolution);
            return Unit.Value;
        }

        public async Task<Unit> Handle(UpdateMultiChartItemIntervalCommand request,
            CancellationToken cancellationToken)
        {
            await _multiChartService.UpdateInterval(request.Id, request.Interval);
            return Unit.Value;
        }

        public async Task<Unit> Handle(UpdateChartOrderCommand request,
            CancellationToken cancellationToken)
        {
            await _multiChartService.UpdateOrder(request.ChartId, request.Order);
            return Unit.Value;
        }

        public async Task<Unit> Handle(UpdateChartContentCommand request,
            CancellationToken cancellationToken)
        {
            // IsChartState picks the target: true sends Content to UpdateChartState and false
            // sends it to UpdateContent. Both calls carry ChartId and SenderId unchanged.
            if (request.IsChartState)
                await _multiChartService.UpdateChartState(request.ChartId, request.Content, request.SenderId);
            else
                await _multiChartService.UpdateContent(request.ChartId, request.Content, request.SenderId);
            return Unit.Value;
        }

        public Task<List<ChartsPreset>> Handle(GetChartPresetsQuery request, CancellationToken cancellationToken)
        {
            // Presets are looked up by exchange alone, while the item query above is scoped by
            // workspace.
            return _multiChartService.GetPresets(request.ExchangeId);
        }

        public async Task<int> Handle(AddMultiChartItemFromPresetCommand request, CancellationToken cancellationToken)

        {
            // The int from AddFromPreset is returned unchanged, matching the int result type
            // declared for this command in the interface list.
            return await _multiChartService.AddFromPreset(request.ExchangeId, request.PresetCode, request.WorkspaceId,
                request.Resolution);
        }
    }
}
