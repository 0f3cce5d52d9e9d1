/*
 * Workspace requests sent through MediatR, with the same operations as IWorkspaceService. Each
 * method builds one command or query from its arguments and returns the mediator's task.
 */
using Ixvanix.Models.Models;
using Ixvanix.Requests.Models.Workspaces;
using MediatR;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ixvanix.Requests.Requests.Implementation
{
    public class WorkspaceRequestService : RequestServiceBase, IWorkspaceRequestService
    {
        public WorkspaceRequestService(IMediator mediator) : base(mediator)
        {
        }

        public Task<List<Workspace>> GetAll() => Mediator.Send(new GetAllWorkspacesQuery());

        /// <summary>
        /// The task's result is the string the handler returns for the new workspace.
        /// </summary>
        public Task<string> Add(string name) => Mediator.Send(new AddWorkspaceCommand(name));

        public Task Rename(string workspaceId, string name) => Mediator.Send(new RenameWorkspaceCommand(workspaceId, name));

        public Task Remove(string workspaceId) => Mediator.Send(new RemoveWorkspaceCommand(workspaceId));

        public Task RemoveAllCharts(string workspaceId) => Mediator.Send(new RemoveAllChartsFromWorkspaceCommand(workspaceId));

        /// <summary>
        /// Rows, columns and the layout text travel together in a single command.
        /// </summary>
        public Task UpdateLayout(string workspaceId, int rows, int columns, string layout) =>
            Mediator.Send(new UpdateWorkspaceLayoutCommand(workspaceId, rows, columns, layout));
    }
}
