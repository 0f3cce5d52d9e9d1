/*
 * Parameterless MediatR command with no reply; its type alone selects the handler.
 */
using MediatR;

namespace Ixvanix.Requests.Models.Notifications;

public class SendTestLocalAppNotificationCommand : IRequest
{
}
