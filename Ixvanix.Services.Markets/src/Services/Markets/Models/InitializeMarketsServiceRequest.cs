/*
 * Markets initialization request that implements IInitializeServiceRequest, is marked with
 * OrderPriority(100) and carries no data.
 */
using MediatR;

using Ixvanix.Models.Attributes;

using Ixvanix.Requests.Models;

using Ixvanix.Models.Models;


namespace Ixvanix.Services.Markets.Models
{
    [OrderPriority(100)]
    public class InitializeMarketsServiceRequest : IInitializeServiceRequest
    {
        public InitializeMarketsServiceRequest()
        {
        }



    }
}
