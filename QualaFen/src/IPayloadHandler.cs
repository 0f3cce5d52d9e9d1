/*
 * Handles one notification message per call, asynchronously, returning an awaitable task.
 */
using System.Threading.Tasks;

internal interface IPayloadHandler
{
    Task HandlePayloadAsync(NotificationMessage message);
}
