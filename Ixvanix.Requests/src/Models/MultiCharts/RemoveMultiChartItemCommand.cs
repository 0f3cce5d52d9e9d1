/*
 * MediatR command with no reply carrying one chart item id.
 */
using MediatR;

namespace Ixvanix.Requests.Models.MultiCharts;

public class RemoveMultiChartItemCommand : IRequest
{
	public string Id { get; set; }

	public RemoveMultiChartItemCommand(string id)
	{
		Id = id;
	}
}
