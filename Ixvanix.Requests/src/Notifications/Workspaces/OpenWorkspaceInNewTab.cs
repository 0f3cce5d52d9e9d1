/*
 * MediatR notification carrying only the Id of one workspace.
 */
using MediatR;

namespace Ixvanix.Requests.Notifications.Workspaces
{
    public class OpenWorkspaceInNewTab : INotification
    {
        public OpenWorkspaceInNewTab()
        {
        }

        public string Id { get; set; }
    }
}
