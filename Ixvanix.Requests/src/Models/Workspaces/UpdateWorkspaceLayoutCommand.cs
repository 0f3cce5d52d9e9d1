/*
 * MediatR command with no result value carrying a workspace id, integer Rows and Columns, and a
 * Layout string. The constructor copies all four as given, so zero or negative counts and any
 * Layout text pass through unchanged.
 */
using MediatR;

namespace Ixvanix.Requests.Models.Workspaces
{
    public class UpdateWorkspaceLayoutCommand : IRequest
    {
        public UpdateWorkspaceLayoutCommand(string workspaceId, int rows, int columns, string layout)
        {
            WorkspaceId = workspaceId;
            Rows = rows;
            Columns = columns;
            Layout = layout;
        }

        public string WorkspaceId { get; set; }
        public int Rows { get; set; }
        public int Columns { get; set; }
        public string Layout { get; set; }
    }
}
