/*
 * Declares the alert operations: creating one for a market, listing all or by market, removing,
 * checking an exchange's alerts, reactivating one and clearing triggered ones.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixvanix.Models.Models.Alerts;

namespace Ixvanix.Services.Markets.Services
{
    public interface IAlertService
    {
        Task Create(string marketId, string exchangeId, Alert alert);
        Task<List<Alert>> GetAll();
        Task<List<Alert>> GetAll(string marketId);
        Task<Alert> Get(string alertId);
        Task Remove(string alertId);
        Task CheckAll(string exchangeId);
        Task Reactivate(string alertId);
        Task ClearTriggered();
    }
}
