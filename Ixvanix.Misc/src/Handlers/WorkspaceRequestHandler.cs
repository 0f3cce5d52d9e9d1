/*
 * Routes workspace queries and commands sent through MediatR to IWorkspaceService, with one Handle
 * method for each request type. Each handler passes the request's fields to a single service call
 * and awaits it. Commands that have no result return Unit.Value, so the mediator still gets a
 * value to complete with. The class holds no state besides the injected service.
 */
using Ixvanix.Common;
using Ixvanix.Misc.Services;
using Ixvanix.Models.Models;
using Ixvanix.Requests.Models.Workspaces;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Microsoft.Extensions.Logging;

namespace Ixvanix.Misc.Handlers
{
    /// <summary>
    /// Each command without a result is listed both with and without Unit, and the single Handle
    /// method returning Task&lt;Unit&gt; satisfies both forms.
    /// </summary>
    public class WorkspaceRequestHandler :
        BaseRequestHandler,
        IRequestHandler<GetAllWorkspacesQuery, List<Workspace>>,
        IRequestHandler<AddWorkspaceCommand, string>,
        IRequestHandler<RenameWorkspaceCommand>,
        IRequestHandler<RenameWorkspaceCommand, Unit>,
        IRequestHandler<RemoveAllChartsFromWorkspaceCommand>,
        IRequestHandler<RemoveAllChartsFromWorkspaceCommand, Unit>,
        IRequestHandler<UpdateWorkspaceLayoutCommand>,
        IRequestHandler<UpdateWorkspaceLayoutCommand, Unit>,
        IRequestHandler<RemoveWorkspaceCommand>,
        IRequestHandler<RemoveWorkspaceCommand, Unit>
    {
        private readonly IWorkspaceService workspaceService;

        public WorkspaceRequestHandler(
            IWorkspaceService workspaceService,
            ILogger<WorkspaceRequestHandler> logger
        ) : base(logger)
        {
            this.workspaceService = workspaceService;
        }

        /// <summary>
        /// The service task is returned without being awaited, so its result or exception reaches
        /// the caller unchanged.
        /// </summary>
        public Task<List<Workspace>> Handle(GetAllWorkspacesQuery request, CancellationToken cancellationToken) =>
            workspaceService.GetAll();

        public async Task<string> Handle(AddWorkspaceCommand request, CancellationToken cancellationToken)
        {
            // Returns the string that the service produces for the new workspace name.
            return await workspaceService.Add(request.Name);
        }

        public async Task<Unit> Handle(RenameWorkspaceCommand request, CancellationToken cancellationToken)
        {
            await workspaceService.Rename(request.WorkspaceId, request.Name);

            return Unit.Value;
        }

        public async Task<Unit> Handle(UpdateWorkspaceLayoutCommand request, CancellationToken cancellationToken)
        {
            // Rows, Columns and Layout go to the service together in one call.
            await workspaceService.UpdateLayout(request.WorkspaceId, request.Rows, request.Columns, request.Layout);

            return Unit.Value;
        }

        public async Task<Unit> Handle(RemoveWorkspaceCommand request, CancellationToken cancellationToken)
        {
            await workspaceService.Remove(request.WorkspaceId);

            return Unit.Value;
        }

        public async Task<Unit> Handle(RemoveAllChartsFromWorkspaceCommand request, CancellationToken cancellationToken)
        {
            await workspaceService.RemoveAllCharts(request.WorkspaceId);

            return Unit.Value;
        }
    }
}
