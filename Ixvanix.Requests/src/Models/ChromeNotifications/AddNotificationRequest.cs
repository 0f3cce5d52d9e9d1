/*
 * MediatR request with no reply holding a notification's type, title and content, all publicly
 * settable.
 */
using MediatR;
using Ixvanix.Models.Enums;

namespace Ixvanix.Requests.Models.ChromeNotifications;

public class AddNotificationRequest : IRequest
{
	public ChromeNotificationType Type { get; set; }
	public string Title { get; set; }
	public string Content { get; set; }
}
