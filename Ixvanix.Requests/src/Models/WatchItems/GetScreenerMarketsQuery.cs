/*
 * MediatR query answered with a List of Market; ExchangeId, QuoteSymbol and PresetCode are plain
 * settable strings, each null until assigned.
 */
using System.Collections.Generic;
using Ixvanix.Models.Models;
using MediatR;

namespace Ixvanix.Requests.Models.WatchItems
{
    public class GetScreenerMarketsQuery : IRequest<List<Market>>
    {
        public GetScreenerMarketsQuery()
        {
        }

        public string ExchangeId { get; set; }
        public string QuoteSymbol { get; set; }
        public string PresetCode { get; set; }
    }
}
