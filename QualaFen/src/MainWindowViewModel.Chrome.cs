/// <summary>The main window is the chrome's view model; its notification center shows app-wide toasts.</summary>
public sealed partial class MainWindowViewModel : ChromeViewModel
{
    internal static NotificationCenter NotificationService => NotificationCenter.Current;
}
