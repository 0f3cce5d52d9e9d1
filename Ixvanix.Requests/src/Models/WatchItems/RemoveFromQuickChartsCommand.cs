/*
 * MediatR command with no result value that names one TickerId to remove.
 */
using MediatR;

namespace Ixvanix.Requests.Models.WatchItems
{
    public class RemoveFromQuickChartsCommand : IRequest
    {
        public RemoveFromQuickChartsCommand()
        {
        }

        public string TickerId { get; set; }
    }
}
