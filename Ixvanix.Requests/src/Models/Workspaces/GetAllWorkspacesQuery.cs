/*
 * MediatR query with no inputs, answered with a List of Workspace.
 */
using System.Collections.Generic;
using Ixvanix.Models.Models;
using MediatR;

namespace Ixvanix.Requests.Models.Workspaces
{
    public class GetAllWorkspacesQuery : IRequest<List<Workspace>>
    {
        public GetAllWorkspacesQuery()
        {
        }
    }
}
