/*
 * Keeps workspaces in storage and tells the trigger service about each change only after the
 * storage call. Listeners therefore hear of changes that storage has already taken. Rename and
 * UpdateLayout share one private helper that loads, edits, saves and announces, and it does
 * nothing for an unknown id. Remove and RemoveAllCharts send their notice even when nothing
 * matched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixvanix.Common;
using Ixvanix.Common.Storage;
using Ixvanix.Misc.Extensions;
using Ixvanix.Models.Models;

namespace Ixvanix.Misc.Services.Implementation
{
    /// <summary>
    /// Workspaces and their charts in storage; every change is announced through the trigger service.
    /// </summary>
    public class WorkspaceService : IWorkspaceService
    {
        private readonly IStorageService storageService;
        private readonly ITriggerService triggerService;

        public WorkspaceService(IStorageService storageService, ITriggerService triggerService)
        {
            this.storageService = storageService;
            this.triggerService = triggerService;
        }

        /// <summary>
        /// Wraps a synchronous storage read in a completed task.
        /// </summary>
        public Task<List<Workspace>> GetAll() => Task.FromResult(storageService.GetWorkspaces());

        public async Task<string> Add(string name)
        {
            // The id is a fresh GUID string, and Added is taken in local time, not UTC.
            var workspace = new Workspace { Id = Guid.NewGuid().ToString(), Name = name, Added = DateTime.Now };
            storageService.AddWorkspace(workspace);
            await triggerService.SendWorkspaceAdded(workspace);
            return workspace.Id;
        }

        public Task Rename(string workspaceId, string name) => Update(workspaceId, w => w.Name = name);

        public Task UpdateLayout(string workspaceId, int rows, int columns, string layout) =>
            Update(workspaceId, w => { w.Rows = rows; w.Columns = columns; w.Layout = layout; });

        public async Task Remove(string workspaceId)
        {
            storageService.RemoveWorkspace(workspaceId);
            await triggerService.SendWorkspaceRemoved(workspaceId);
        }

        public async Task RemoveAllCharts(string workspaceId)
        {
            // Matches charts by WorkspaceId and removes them one at a time; the notice is sent
            // once, after the loop.
            foreach (var chart in storageService.GetMultiChartItems().Where(x => x.WorkspaceId == workspaceId))
                storageService.RemoveFromMultiCharts(chart.Id);
            await triggerService.SendAllChartsRemoved(workspaceId);
        }

        private async Task Update(string workspaceId, Action<Workspace> change)
        {
            var workspace = storageService.GetWorkspace(workspaceId);
            // For an unknown id, nothing is written and nothing is sent, yet the caller still sees
            // a completed task.
            if (workspace == null)
                return;
            // The change edits the loaded object in place, and the whole object is then written
            // back by UpdateWorkspace.
            change(workspace);
            storageService.UpdateWorkspace(workspace);
            await triggerService.SendWorkspaceUpdated(workspace);
        }
    }
}
