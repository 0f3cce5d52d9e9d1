/*
 * MediatR notification carrying only the Id of a workspace.
 */
using MediatR;

namespace Ixvanix.Requests.Notifications.Workspaces
{
    public class WorkspaceRemoved : INotification
    {
        public WorkspaceRemoved()
        {
        }

        public string Id { get; set; }
    }
}
