/*
 * MediatR notification carrying a workspace Id and a Workspace object; nothing here ties the two
 * together.
 */
using Ixvanix.Models.Models;
using MediatR;

namespace Ixvanix.Requests.Notifications.Workspaces
{
    public class WorkspaceUpdated : INotification
    {
        public WorkspaceUpdated()
        {
        }

        public string Id { get; set; }
        public Workspace Workspace { get; set; }
    }
}
