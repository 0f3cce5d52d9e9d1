using System.Threading.Tasks;

public interface INotificationSender
{
    /// <summary>
    /// isPersistent marks a notification that stays until dismissed by id.
    /// </summary>
    Task SendNotificationAsync(string message, bool isPersistent, string title);
    Task DismissNotificationAsync(string notificationId);
}
