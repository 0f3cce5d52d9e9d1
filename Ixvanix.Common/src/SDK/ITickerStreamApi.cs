using System.Threading.Tasks;

namespace Ixvanix.Common.SDK
{
    /// <summary>
    /// Provides market data via sockets.
    /// </summary>
    public interface ITickerStreamApi : IExchangeBaseApi
    {
        /// <summary>
        /// Subscribes for ticker stream.
        /// </summary>
        Task SubscribeForTickerStream();

        /// <summary>
        /// Unsubscribes from ticker stream.
        /// </summary>
        Task UnsubscribeFromTickerStream();
    }
}
