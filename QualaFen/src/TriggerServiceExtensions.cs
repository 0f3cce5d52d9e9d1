/*
 * Extension helpers that wrap a text, a navigation target type or a selected type in its own
 * notification object and push it through the trigger service. Each completes when the push
 * completes.
 */
using System;
using System.Threading.Tasks;
using Ixvanix.Common;

internal static class TriggerServiceExtensions
{
    public static async Task PushTextAsync(this ITriggerService trigger, string text)
    {
        var notification = new TextNotification2();
        notification.SetText(text);
        await trigger.Push(notification);
    }

    public static async Task PushTypeAsync(this ITriggerService trigger, Type requestType)
    {
        var message = new NavigateMessage();
        message.SetTargetType(requestType);
        await trigger.Push(message);
    }

    public static async Task PushTypeInfoAsync(this ITriggerService trigger, Type typeInfo)
    {
        await trigger.Push(new TypeSelectedNotification { EventType = typeInfo });
    }
}
