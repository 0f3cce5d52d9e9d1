/*
 * Declares the candle operations: reading by time range or by a count of the latest candles for a
 * market and resolution, handling web socket candle updates, and registering or unregistering a
 * market and resolution for those updates.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Chart;
using Ixvanix.Requests.Notifications.WebSocket;

namespace Ixvanix.Services.Markets.Services
{
    public interface ICandlesService
    {
        Task<List<CandleInfo>> GetCandles(Market market, long from, long to, string resolution);
        Task<List<CandleInfo>> GetLastNCandles(Market market, long count, string resolution);
        Task HandleWebSocketUpdate(CandlesWebsocketUpdate update);
        Task RegisterForUpdates(Market market, string resolution);
        Task UnregisterFromUpdates(Market market, string resolution);
    }
}
