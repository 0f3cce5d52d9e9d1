using System.Threading.Tasks;
using Ixvanix.Models.Models.Exchanges;
using Ixvanix.Models.Models.Misc;

namespace Ixvanix.Common
{
    /// <summary>
    /// Keeps one websocket connection per account. Subscriptions are tracked by id so the service
    /// can subscribe them again after a reconnect. Open must be called before Subscribe; ApiBase
    /// calls it through OpenWebSocketConnection when IsConnectionExist returns false.
    /// </summary>
    public interface IWebSocketService
    {
        /// <summary>
        /// Whether account websocket is connected or not
        /// </summary>
        Task<bool> IsConnectionExist(ExchangeBase account);
        /// <summary>
        /// Creates a new websocket connection.
        /// </summary>
        Task Open(ExchangeBase account, string url, WebsocketOptions options);
        /// <summary>
        /// Subscribes the specified channel.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="subscriptionId">Based on this subscription Id, websocket connection will be bonded to subscription and if anytime connection break then websocket service can reconnect and subscribe it again</param>
        Task Subscribe(ExchangeBase account, object command, string subscriptionId);

        /// <summary>
        /// Unsubscribes the specified channel.
        /// </summary>
        /// <param name="account">The account.</param>
        /// <param name="command">The channel.</param>
        /// <param name="subscriptionId">The logic identifier.</param>
        Task Unsubscribe(ExchangeBase account, object command, string subscriptionId);

        /// <summary>
        /// Sends text.
        /// </summary>
        Task Send(ExchangeBase account, string command);
        /// <summary>
        /// Reconnects this instance.
        /// </summary>
        Task Reconnect(ExchangeBase account);

        /// <summary>
        /// Determines whether [has any subscriptions] [the specified logic identifier].
        /// </summary>
        /// <param name="account">The account.</param>
        /// <returns>
        ///   <c>true</c> if [has any subscriptions] [the specified account]; otherwise, <c>false</c>.
        /// </returns>
        bool HasAnySubscriptions(ExchangeBase account);

        /// <summary>
        /// Closes the specified network.
        /// </summary>
        Task Close(ExchangeBase account);
    }
}
