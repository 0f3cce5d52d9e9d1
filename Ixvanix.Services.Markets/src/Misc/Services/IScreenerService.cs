/*
 * Declares the screener queries that ScreenerService implements: ranked markets for a preset, and
 * the presets offered for an exchange.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixvanix.Models.Models;

namespace Ixvanix.Misc.Services
{
    public interface IScreenerService
    {
        Task<List<Market>> Get(string exchangeId, string quoteSymbol, string presetCode);
        Task<List<ScreenerPreset>> GetPresets(string exchangeId, string quoteSymbol);
    }
}
