/*
 * MediatR command with no result value; the workspace id comes in through the constructor.
 */
using MediatR;

namespace Ixvanix.Requests.Models.Workspaces
{
    public class RemoveAllChartsFromWorkspaceCommand : IRequest
    {
        public RemoveAllChartsFromWorkspaceCommand(string workspaceId)
        {
            WorkspaceId = workspaceId;
        }

        public string WorkspaceId { get; set; }
    }
}
