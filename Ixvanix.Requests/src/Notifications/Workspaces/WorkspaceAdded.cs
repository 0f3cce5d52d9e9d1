/*
 * MediatR notification carrying one Workspace object, null until set.
 */
using Ixvanix.Models.Models;
using MediatR;

namespace Ixvanix.Requests.Notifications.Workspaces
{
    public class WorkspaceAdded : INotification
    {
        public WorkspaceAdded()
        {
        }

        public Workspace Workspace { get; set; }
    }
}
