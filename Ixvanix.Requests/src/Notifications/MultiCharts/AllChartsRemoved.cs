/*
 * MediatR notification carrying only the id of one workspace.
 */
using MediatR;

namespace Ixvanix.Requests.Notifications.MultiCharts
{
    public class AllChartsRemoved : INotification
    {
        public AllChartsRemoved()
        {
        }

        public string WorkspaceId { get; set; }
    }
}
