/*
 * MediatR command with no result value that names a workspace by the id given to its constructor.
 */
using MediatR;

namespace Ixvanix.Requests.Models.Workspaces
{
    public class RemoveWorkspaceCommand : IRequest
    {
        public RemoveWorkspaceCommand(string workspaceId)
        {
            WorkspaceId = workspaceId;
        }

        public string WorkspaceId { get; set; }
    }
}
