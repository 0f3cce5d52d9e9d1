/*
 * MediatR command with no result value, carrying a workspace id and a Name that the constructor
 * takes and that stay settable afterwards.
 */
using MediatR;

namespace Ixvanix.Requests.Models.Workspaces
{
    public class RenameWorkspaceCommand : IRequest
    {
        public RenameWorkspaceCommand(string workspaceId, string name)
        {
            WorkspaceId = workspaceId;
            Name = name;
        }

        public string WorkspaceId { get; set; }
        public string Name { get; set; }
    }
}
