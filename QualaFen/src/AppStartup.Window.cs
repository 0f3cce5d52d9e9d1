using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CefSharp;
using CefSharp.Wpf;
using EvtaRia.ViewModels;
using EvtaRia.Views;
using Ixvanix.App.Models;
using Ixvanix.App.ViewModels;
using Ixvanix.Common.Helpers;
using Ixvanix.Common.Implementation;
using Ixvanix.Common.Misc;

public sealed partial class AppStartup
{
    /// <summary>
    /// Starts the browser of the chart pages, then opens the main window, whose "WindowArea" holds the in-app pop-ups;
    /// with --settings-page, that settings page alone in the start-up dialog, and the app ends when it or the window
    /// is closed.
    /// </summary>
    partial void ShowWindow(BrowseVerb verb)
    {
        StartBrowser();
        var window = new TabbedWindow();
        window.DialogsControl.Children.Add(new Notifications.Wpf.NotificationArea
            { Name = "WindowArea", HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Bottom });
        Application.Current.MainWindow = window;
        if (Global.IsMainMode)
        {
            window.DataContext = new MainWindowViewModel(verb, window).BuildUp();
        }
        else
        {
            verb.PageToOpen = SettingsPage(verb.SettingsPageToOpen);
            var dialog = new InitializationDialogViewModel(() => verb.PageToOpen);
            dialog.Closed += (_, _) => Application.Current.Shutdown();
            window.Closed += (_, _) => Application.Current.Shutdown();
            window.Loaded += (_, _) => window.SubDialogOverlay.ShowStaticDialog(dialog, true);
        }
        window.Show();
    }

    /// <summary>
    /// The settings page named on the command line: its view model's name, with or without "ViewModel".
    /// </summary>
    private static DialogViewModel SettingsPage(string name)
    {
        var type = typeof(AppStartup).Assembly.GetTypes().First(t => typeof(DialogViewModel).IsAssignableFrom(t) && !t.IsAbstract
            && (t.Name.Equals(name, StringComparison.OrdinalIgnoreCase) || t.Name.Equals(name + "ViewModel", StringComparison.OrdinalIgnoreCase)));
        return ((DialogViewModel)Activator.CreateInstance(type, true)).BuildUp();
    }

    /// <summary>
    /// CEF is started on the UI thread; without its binaries (x64/x86 folders) the pages stay blank (CefNotFound).
    /// </summary>
    private static void StartBrowser()
    {
        try
        {
            Global.CefInitialized = Cef.IsInitialized || Cef.Initialize(new CefSettings { CachePath = Path.Combine(AppInfoProvider.Instance.DataDir, "cef-cache") });
        }
        catch (FileNotFoundException)
        {
            Global.CefNotFound = true;
        }
        Global.CefInitialization = Task.FromResult(Global.CefInitialized);
    }
}
