/*
 * Carries the content of one pop-up notification: title, message, level, icon, sound, persistence
 * and an optional market link, alert id and timeout. Title, Type, message, persistence and sound
 * can only be set inside the class, so Create is the way to fill them. Icon, MarketUrl, AlertId
 * and Timeout stay settable afterwards.
 */
using System;
using QualaFen.Views;

internal sealed class NotificationMessage
{
    private string _message;
    private bool _isPersistent;
    private string _soundName;

    public NotificationMessage()
    {
    }

    public string Title { get; private set; }

    public string GetMessage()
    {
        return _message;
    }

    private void SetMessage(string message)
    {
        _message = message;
    }

    public NotificationLevel Type { get; private set; }

    public bool IsPersistent()
    {
        return _isPersistent;
    }

    private void SetPersistent(bool isPersistent)
    {
        _isPersistent = isPersistent;
    }

    public string GetSoundName()
    {
        return _soundName;
    }

    private void SetSoundName(string soundName)
    {
        _soundName = soundName;
    }

    public string Icon { get; set; }

    /// <summary>The level as the pop-up package names it (the same four in the same order).</summary>
    public Notifications.Wpf.NotificationType NotificationType => (Notifications.Wpf.NotificationType)Type;

    public string MarketUrl { get; set; }

    public string AlertId { get; set; }

    /// <summary>How long the pop-up stays; null leaves it to the pop-up manager.</summary>
    public TimeSpan? Timeout { get; set; }

    public static NotificationMessage Create(string title, string message, NotificationLevel type, string icon,
        bool isPersistent, string soundName, bool useDefaultIcon)
    {
        // A default icon is chosen only when none is given and the caller asks for one, and
        // otherwise the passed icon is kept as is, even when empty.
        if (string.IsNullOrEmpty(icon) && useDefaultIcon)
        {
            switch (type)
            {
                // Success and Error get no default here, so their icon stays null or empty.
                case NotificationLevel.Success:
                    break;
                case NotificationLevel.Error:
                    break;
                case NotificationLevel.Information:
                    icon = "InfoIcon2";
                    break;
                case NotificationLevel.Warning:
                    icon = "ExclamationMarkIcon";
                    break;
                // A level outside the four throws only on this path. With an icon given or
                // useDefaultIcon false, the same value passes through unchecked.
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        var notification = new NotificationMessage { Title = title };
        notification.SetMessage(message);
        notification.Type = type;
        notification.SetPersistent(isPersistent);
        notification.SetSoundName(soundName);
        notification.Icon = icon;
        return notification;
    }
}
