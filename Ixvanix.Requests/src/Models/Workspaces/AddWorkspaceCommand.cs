/*
 * MediatR command carrying a Name, whose handler answers with a string.
 */
using MediatR;

namespace Ixvanix.Requests.Models.Workspaces
{
    public class AddWorkspaceCommand : IRequest<string>
    {
        public AddWorkspaceCommand(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }
}
