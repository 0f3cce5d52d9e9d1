/*
 * Base MediatR notification for websocket updates, giving every subclass an ExchangeId.
 */
using MediatR;

namespace Ixvanix.Requests.Notifications.WebSocket
{
    public class WebsocketNotification : INotification
    {
        public WebsocketNotification()
        {
        }

        public string ExchangeId { get; set; }
    }
}
