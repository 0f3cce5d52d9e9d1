/*
 * Empty service-initialization request, tagged with order priority 60.
 */
using Ixvanix.Models.Attributes;
using Ixvanix.Requests.Models;

namespace Ixvanix.Services.Exchanges.Models
{
    [OrderPriority(60)]
    public class InitializeExchangeServiceRequest : IInitializeServiceRequest
    {
    }
}
