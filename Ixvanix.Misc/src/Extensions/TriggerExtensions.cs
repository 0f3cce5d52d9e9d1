/*
 * Turns workspace and chart changes into notification objects and pushes them through the trigger
 * service. Each push is awaited, so the caller continues only after it completes.
 */
namespace Ixvanix.Misc.Extensions
{
    using System;
    using System.Threading.Tasks;
    using Ixvanix.Common;
    using Ixvanix.Models.Models;
    using Ixvanix.Requests.Notifications.MultiCharts;
    using Ixvanix.Requests.Notifications.Workspaces;

    public static class TriggerExtensions
    {
        public static async Task SendWorkspaceAdded(this ITriggerService triggerService, Workspace workspace)
        {
            await triggerService.Push(new WorkspaceAdded { Workspace = workspace });
        }

        public static async Task SendWorkspaceRemoved(this ITriggerService triggerService, string id)
        {
            await triggerService.Push(new WorkspaceRemoved {Id = id});
        }

        public static async Task SendWorkspaceUpdated(this ITriggerService triggerService, Workspace workspace)
        {
            // The id is read from the workspace itself, so a null workspace throws here before
            // anything is pushed. The id and the full workspace are sent together.
            await triggerService.Push(new WorkspaceUpdated{Id = workspace.Id, Workspace = workspace});
        }

        public static async Task SendAllChartsRemoved(this ITriggerService triggerService, string workspaceId)
        {
            await triggerService.Push(new AllChartsRemoved{WorkspaceId = workspaceId});
        }
    }
}
