/*
 * Manages the items of a multi-chart layout through MediatR. It lists items for a workspace, reads
 * presets for an exchange, adds charts one at a time or from a preset, changes a chart's interval,
 * content, state or order, and removes charts. Each method returns the task from the mediator
 * without awaiting it.
 */
using Ixvanix.Models.Models;
using Ixvanix.Requests.Models.MultiCharts;
using MediatR;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ixvanix.Requests.Requests.Implementation
{
    public class MultiChartsRequestsService : RequestServiceBase, IMultiChartsRequestsService
    {
        public MultiChartsRequestsService(IMediator mediator) : base(mediator)
        {

        }

        /// <summary>
        /// workspaceId defaults to null, and a null value is passed to the query unchanged.
        /// </summary>
        public Task<List<MultiChartItem>> Get(string workspaceId = null)
        {
            return Mediator.Send(new GetAllMultiChartItemsQuery(workspaceId));
        }

        public Task<List<ChartsPreset>> GetChartPresets(string exchangeId)
        {
            return Mediator.Send(new GetChartPresetsQuery(exchangeId));
        }

        /// <summary>
        /// When resolution is omitted, null is forwarded to the command.
        /// </summary>
        public Task Add(string exchangeId, string marketId, string workspaceId, string resolution = null)
        {
            return Mediator.Send(new AddMultiChartItemCommand(exchangeId, marketId, workspaceId, resolution));
        }

        /// <summary>
        /// AddFromPreset returns an int from its handler, while Add returns no value.
        /// </summary>
        public Task<int> AddFromPreset(string exchangeId, string presetCode, string workspaceId, string resolution = null)
        {
            return Mediator.Send(new AddMultiChartItemFromPresetCommand(exchangeId, presetCode, workspaceId, resolution));
        }

        public Task UpdateInterval(string chartId, string interval)
        {
            return Mediator.Send(new UpdateMultiChartItemIntervalCommand(chartId, interval));
        }

        public Task UpdateContent(string chartId, string content, string senderId)
        {
            // UpdateContent and UpdateChartState send the same UpdateChartContentCommand, with the
            // string in the same argument slot. Only the final flag differs: false here for
            // content and true in UpdateChartState for state.
            return Mediator.Send(new UpdateChartContentCommand(chartId, content, senderId, false));
        }

        public Task UpdateChartState(string chartId, string state, string senderId)
        {
            return Mediator.Send(new UpdateChartContentCommand(chartId, state, senderId, true));
        }

        public Task UpdateOrder(string chartId, int order)
        {
            return Mediator.Send(new UpdateChartOrderCommand(chartId, order));
        }

        public Task Remove(string chartId)
        {
            return Mediator.Send(new RemoveMultiChartItemCommand(chartId));
        }
    }
}
