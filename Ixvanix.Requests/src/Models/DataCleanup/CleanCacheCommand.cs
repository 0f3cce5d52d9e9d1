/*
 * Data-free MediatR command with no reply; only its type carries meaning.
 */
using MediatR;

namespace Ixvanix.Requests.Models.DataCleanup;

public class CleanCacheCommand : IRequest
{
}
