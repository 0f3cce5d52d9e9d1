/*
 * MediatR command with no reply pairing a chart id with an int order value.
 */
using MediatR;

namespace Ixvanix.Requests.Models.MultiCharts;

public class UpdateChartOrderCommand : IRequest
{
	public string ChartId { get; }
	public int Order { get; }

	public UpdateChartOrderCommand(string chartId, int order)
	{
		ChartId = chartId;
		Order = order;
	}
}
