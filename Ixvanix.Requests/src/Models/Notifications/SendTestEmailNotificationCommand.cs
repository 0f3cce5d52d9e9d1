/*
 * Parameterless MediatR command whose handler replies with a string, unlike the other test
 * senders.
 */
using MediatR;

namespace Ixvanix.Requests.Models.Notifications;

public class SendTestEmailNotificationCommand : IRequest<string>
{
}
