/*
 * MediatR command with no reply carrying new content for one chart; all four values are read-only
 * once built.
 */
using MediatR;

namespace Ixvanix.Requests.Models.MultiCharts
{
	public class UpdateChartContentCommand : IRequest
	{
		public string ChartId { get; }
		public string Content { get; }
		public string SenderId { get; }
		public bool IsChartState { get; }

		/// <summary>
		/// SenderId defaults to null and IsChartState to false when the caller passes only chart id
		/// and content.
		/// </summary>
		public UpdateChartContentCommand(string chartId,
			string content, string senderId = null, bool isChartState = false)
		{
			ChartId = chartId;
			Content = content;
			SenderId = senderId;
			IsChartState = isChartState;
		}
	}
}
