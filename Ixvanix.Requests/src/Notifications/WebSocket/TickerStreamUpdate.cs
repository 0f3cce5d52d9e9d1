/*
 * Websocket notification that wraps a StreamTicker list, which Tickers returns without copying,
 * and counts constructed instances across all threads.
 */
using System.Collections.Generic;
using System.Threading;

namespace Ixvanix.Requests.Notifications.WebSocket
{
    public class TickerStreamUpdate : WebsocketNotification
    {
        /// <summary>
        /// Shared by all instances; Interlocked keeps each increment and each 64-bit read atomic.
        /// </summary>
        private static long receivedCount = 0;

        private readonly List<StreamTicker> tickers;

        public TickerStreamUpdate(List<StreamTicker> tickers)
        {
            this.tickers = tickers;
            Interlocked.Increment(ref receivedCount);
        }

        public List<StreamTicker> Tickers => tickers;

        public static long Received => Interlocked.Read(ref receivedCount);
    }
}
