/*
 * Handles MediatR AlertPriceReached notifications by building an information-level notification
 * from the trigger's title and description and passing it to the payload handler. Notifications
 * without a trigger are dropped.
 */
using Ixvanix.Common;
using Ixvanix.Common.Extensions;
using Ixvanix.Common.SDK;
using Ixvanix.Requests.Notifications.Alerts;
using MediatR;
using System.Threading;
using System.Threading.Tasks;

internal sealed class AlertPriceReachedHandler(IPayloadHandler notificationService)
    : INotificationHandler<AlertPriceReached>
{
    public async Task Handle(AlertPriceReached notification, CancellationToken cancellationToken)
    {
        if (notification.Trigger == null)
        {
            return;
        }

        var notificationModel = NotificationMessage.Create(
            notification.Trigger.GetTitle(),
            notification.Trigger.GetDescription(),
            QualaFen.Views.NotificationLevel.Information,
            null,
            true,
            "Generic2",
            true);

        // The call is awaited, so a failure in the payload handler surfaces from Handle.
        await notificationService.HandlePayloadAsync(notificationModel);
    }
}
