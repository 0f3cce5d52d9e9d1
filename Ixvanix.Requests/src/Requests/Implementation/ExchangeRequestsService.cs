/*
 * Routes exchange-account operations to MediatR handlers. These cover adding, reading, listing,
 * renaming, updating and removing configured exchanges, and listing the exchange plugins the
 * application supports. Each method builds one request object and returns the task from
 * Mediator.Send directly, so nothing runs here after the handler completes. Lookups take an
 * exchange id, while Add, Remove and UpdateExchange take the whole ExchangeBase.
 */
using Ixvanix.Models.Models.Exchanges;
using Ixvanix.Models.Models;
using Ixvanix.Requests.Models.Exchanges;
using MediatR;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ixvanix.Requests.Requests.Implementation
{
    public class ExchangeRequestsService : RequestServiceBase, IExchangeRequestsService
    {
        public ExchangeRequestsService(IMediator mediator) : base(mediator)
        {
        }

        /// <summary>
        /// Add yields the string result of its handler and is sent as a query object, even though
        /// it adds data.
        /// </summary>
        public Task<string> Add(ExchangeBase account)
        {
            return Mediator.Send(new AddExchangeQuery(account));
        }

        public Task<ExchangeBase> Get(string exchangeId)
        {
            return Mediator.Send(new GetExchangeQuery(exchangeId));
        }

        public Task<ExchangeProps> GetProps(string exchangeId)
        {
            return Mediator.Send(new GetExchangePropsQuery(exchangeId));
        }

        public Task<List<ExchangeBase>> GetExchanges()
        {
            return Mediator.Send(new GetExchangesQuery());
        }

        public Task<List<ExchangePluginInfo>> GetSupportedExchanges()
        {
            return Mediator.Send(new GetSupportedExchangesQuery());
        }

        public Task<ExchangeInfo> GetInfo(string exchangeId)
        {
            // GetInfo sets ExchangeId through an object initializer, while the other lookups pass
            // the id to a constructor.
            return Mediator.Send(new GetExchangeInfoQuery
            {
                ExchangeId = exchangeId
            });
        }

        public Task Remove(ExchangeBase exchange)
        {
            return Mediator.Send(new RemoveExchangeCommand(exchange));
        }

        public Task Rename(string exchangeId, string newName)
        {
            return Mediator.Send(new RenameExchangeCommand(exchangeId, newName));
        }

        public Task UpdateExchange(ExchangeBase account)
        {
            return Mediator.Send(new UpdateExchangeCommand(account));
        }
    }
}
