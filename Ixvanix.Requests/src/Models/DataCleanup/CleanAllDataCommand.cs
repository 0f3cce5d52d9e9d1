/*
 * Empty MediatR command; sending it is the whole signal, with no result.
 */
using MediatR;

namespace Ixvanix.Requests.Models.DataCleanup;

public class CleanAllDataCommand : IRequest
{
}
