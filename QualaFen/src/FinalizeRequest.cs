/*
 * Empty type implementing IFinalizeServiceRequest; it carries no data of its own.
 */
using Ixvanix.Requests.Models;

public sealed class FinalizeRequest : IFinalizeServiceRequest {
}
