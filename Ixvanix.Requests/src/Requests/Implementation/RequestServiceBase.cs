/*
 * Holds the IMediator shared by each request service above, and subclasses reach it through the
 * protected Mediator property.
 */
using MediatR;

namespace Ixvanix.Requests.Requests.Implementation
{
    public abstract class RequestServiceBase
    {
        private readonly IMediator _mediator;

        protected RequestServiceBase(IMediator mediator)
        {
            _mediator = mediator;
        }

        protected IMediator Mediator => _mediator;
    }
}
