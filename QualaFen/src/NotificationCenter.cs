using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows.Input;
using EvtaRia.Misc;
using GalaSoft.MvvmLight;
using Ixvanix.Common;
using Ixvanix.Requests.Notifications.ChromeNotifications;
using MediatR;
using Notifications.Wpf;
using QualaFen.Views;

/// <summary>
/// The in-app notifications: the list behind the chrome's bell (ChromeNotificationAdded, newest first) and the
/// toasts other code shows (MainWindowViewModel.NotificationService).
/// </summary>
public sealed class NotificationCenter : ViewModelBase, IBuildUpInitialize
{
    public static NotificationCenter Current { get; private set; }

    public ITriggerService TriggerService { get; set; }

    public ObservableCollection<ChromeNotificationViewModel> Items { get; } = new ObservableCollection<ChromeNotificationViewModel>();

    public bool HasItems => Items.Count > 0;

    public ICommand ClearCommand => new DelegateCommand(() => { Items.Clear(); RaisePropertyChanged(nameof(HasItems)); });

    public void OnBuiltUp()
    {
        Current = this;
        TriggerService.Subscribe<ChromeNotificationAdded>(this, n => GuiUtils.Invoke(() =>
        {
            Items.Insert(0, new ChromeNotificationViewModel(n.Notification));
            RaisePropertyChanged(nameof(HasItems));
        }, true));
    }

    /// <summary>A toast in the window; the action is kept with it.</summary>
    public void ShowNotification(string text, AWUISimpleCommand action = null) =>
        new NotificationManager().Show(new NotificationContent { Message = text, UserData = action, CloseOnClickingArea = true }, "WindowArea");

    public void ShowErrorNotification(string text) =>
        new NotificationManager().Show(new NotificationContent { Message = text, Type = NotificationType.Error, CloseOnClickingArea = true }, "WindowArea");
}

/// <summary>An action offered with a notification.</summary>
public sealed class AWUISimpleCommand
{
    public System.Action Command { get; set; }
}

internal static class ExplorerUtils
{
    /// <summary>Opens Explorer on the file's folder with the file selected.</summary>
    public static void OpenFolder(string path) => Process.Start("explorer.exe", "/select,\"" + path + "\"");
}

/// <summary>A message that opens the settings tab, at the page of TargetType when one is set.</summary>
internal sealed class NavigateMessage : INotification
{
    private System.Type _targetType;

    public void SetTargetType(System.Type type) => _targetType = type;

    public System.Type TargetType() => _targetType;
}

/// <summary>What the window chrome (AdditionalChromeContent) shows: the notifications.</summary>
internal interface ChromeViewModel
{
    NotificationCenter Notifications { get; }
}

/// <summary>Translations by key that raise PropertyChanged when the language changes.</summary>
internal interface ILocalizationProvider
{
    string this[string key] { get; }
}
