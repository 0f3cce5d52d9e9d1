/*
 * Candle initialization request that implements IInitializeServiceRequest and carries no data or
 * attributes.
 */
using MediatR;

using Ixvanix.Models.Attributes;

using Ixvanix.Requests.Models;


namespace Ixvanix.Services.Markets.Models
{
    public class InitializeCandlesServiceRequest : IInitializeServiceRequest
    {
        public InitializeCandlesServiceRequest()
        {
            
        }
    }
}
