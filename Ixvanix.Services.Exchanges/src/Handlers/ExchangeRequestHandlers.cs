/*
 * Answers MediatR exchange requests by forwarding each one to the injected exchange service and
 * returning its result. Commands without a natural result await the service call and then return
 * Unit.Value. Queries either await the service or pass its task straight through. The initialize
 * request loads exchanges into the service's cache. The class holds no state beyond the service
 * reference.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

using MediatR;
using Microsoft.Extensions.Logging;

using Ixvanix.Services.Exchanges.Services;
using Ixvanix.Common;
using Ixvanix.Requests.Models.Exchanges;
using Ixvanix.Services.Exchanges.Models;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Exchanges;

namespace Ixvanix.Services.Exchanges.Handlers
{
    public class ExchangeRequestHandlers : BaseRequestHandler,
        IRequestHandler<AddExchangeQuery, string>,
        IRequestHandler<UpdateExchangeCommand>,
        IRequestHandler<GetExchangesQuery, List<ExchangeBase>>,
        IRequestHandler<GetExchangeQuery, ExchangeBase>,
        IRequestHandler<RemoveExchangeCommand>,
        IRequestHandler<GetExchangePropsQuery, ExchangeProps>,
        IRequestHandler<GetExchangeInfoQuery, ExchangeInfo>,
        IRequestHandler<RenameExchangeCommand>,
        IRequestHandler<InitializeExchangeServiceRequest>,
        IRequestHandler<GetSupportedExchangesQuery, List<ExchangePluginInfo>>
    {
        /// <summary>
        /// The only dependency the handlers use; the injected logger is passed to the base class.
        /// </summary>
        private readonly IExchangeService exchangeService;

        public ExchangeRequestHandlers(IExchangeService exchangeService, ILogger<ExchangeRequestHandlers> logger) : base(logger)
        {
            this.exchangeService = exchangeService;
        }

        /// <summary>
        /// Starts the service's cache load and returns Unit once the load completes; the handler
        /// adds no work of its own.
        /// </summary>
        public async Task<Unit> Handle(InitializeExchangeServiceRequest request, CancellationToken cancellationToken)
        {
            await exchangeService.LoadToCache();
            return Unit.Value;
        }

        /// <summary>
        /// Despite the Query name, this adds an exchange and returns whatever string the service
        /// produces for it.
        /// </summary>
        public async Task<string> Handle(AddExchangeQuery request, CancellationToken cancellationToken)
        {
            return await exchangeService.Add(request.Exchange);
        }

        public async Task<Unit> Handle(UpdateExchangeCommand request, CancellationToken cancellationToken)
        {
            await exchangeService.Update(request.Exchange);
            return Unit.Value;
        }

        /// <summary>
        /// Returns the service's task directly instead of awaiting it, so no async state machine is
        /// created here.
        /// </summary>
        public Task<List<ExchangeBase>> Handle(GetExchangesQuery request, CancellationToken cancellationToken)
        {
            return exchangeService.GetExchanges();
        }

        public Task<ExchangeBase> Handle(GetExchangeQuery request, CancellationToken cancellationToken)
        {
            return exchangeService.Get(request.ExchangeId);
        }

        /// <summary>
        /// Hands the service the whole exchange object from the request, not just an id.
        /// </summary>
        public async Task<Unit> Handle(RemoveExchangeCommand request, CancellationToken cancellationToken)
        {
            await exchangeService.Remove(request.Exchange);
            return Unit.Value;
        }

        public async Task<ExchangeProps> Handle(GetExchangePropsQuery request, CancellationToken cancellationToken)
        {
            return await exchangeService.GetProps(request.ExchangeId);
        }

        public Task<List<ExchangePluginInfo>> Handle(GetSupportedExchangesQuery request, CancellationToken cancellationToken)
        {
            return exchangeService.GetSupportedExchanges();
        }

        public Task<ExchangeInfo> Handle(GetExchangeInfoQuery request, CancellationToken cancellationToken)
        {
            return exchangeService.GetInfo(request.ExchangeId);
        }

        /// <summary>
        /// Forwards both the exchange id and the new name; Unit marks completion because renaming
        /// has no result.
        /// </summary>
        public async Task<Unit> Handle(RenameExchangeCommand request, CancellationToken cancellationToken)
        {
            await exchangeService.Rename(request.ExchangeId, request.Name);
            return Unit.Value;
        }
    }
}
