/*
 * MediatR query answered with a List of ScreenerPreset for the given ExchangeId and QuoteSymbol,
 * both null until set.
 */
using System.Collections.Generic;
using Ixvanix.Models.Models;
using MediatR;

namespace Ixvanix.Requests.Models.WatchItems
{
    public class GetScreenerPresetsQuery : IRequest<List<ScreenerPreset>>
    {
        public GetScreenerPresetsQuery()
        {
        }

        public string ExchangeId { get; set; }
        public string QuoteSymbol { get; set; }
    }
}
