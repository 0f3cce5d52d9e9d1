/*
 * Declares the exchange operations. TickerService uses Get to find an exchange by id and treats a
 * null result as an unknown exchange.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Exchanges;

namespace Ixvanix.Services.Exchanges.Services
{
    public interface IExchangeService
    {
        Task<string> Add(ExchangeBase exchange);
        Task Update(ExchangeBase account);
        Task<ExchangeProps> GetProps(string exchangeId);
        Task<ExchangeBase> Get(string id);
        Task<List<ExchangeBase>> GetExchanges();
        /// <summary>
        /// Takes the exchange itself, while Rename, GetProps and GetInfo take its id.
        /// </summary>
        Task Remove(ExchangeBase exchange);
        Task LoadToCache();
        Task<List<ExchangePluginInfo>> GetSupportedExchanges();
        Task<ExchangeInfo> GetInfo(string exchangeId);
        Task Rename(string exchangeId, string newName);
    }
}
