/*
 * MediatR command with no reply carrying a chart item id and an interval string, both publicly
 * settable.
 */
using MediatR;

namespace Ixvanix.Requests.Models.MultiCharts;

public class UpdateMultiChartItemIntervalCommand : IRequest
{
	public string Id { get; set; }
	public string Interval { get; set; }

	public UpdateMultiChartItemIntervalCommand(string id, string interval)
	{
		Id = id;
		Interval = interval;
	}
}
