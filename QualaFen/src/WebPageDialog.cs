/*
 * Shows one URL in an embedded Chromium browser inside a dialog. OnLoaded focuses the dialog,
 * waits for the browser control to initialize, then shows a frame border and loads the URL. Each
 * page title change hides the border again and publishes the page title as the dialog Title.
 * Commands reload the page, copy the URL, open it through the OS shell, or close the dialog, and
 * closing disposes the browser control.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CefSharp;
using CefSharp.Wpf;
using GalaSoft.MvvmLight.Command;
using EvtaRia.Misc;
using EvtaRia.ViewModels;
using QualaFen.Views;

internal sealed class WebPageDialog : DialogViewModel<WebBrowserView>
{
    private readonly string url;
    /// <summary>
    /// Stays null until the page reports a title.
    /// </summary>
    private string title;

    /// <summary>
    /// Set only after initialization succeeds, so a Reload before then does nothing.
    /// </summary>
    private ChromiumWebBrowser browser;

    public WebPageDialog(string url)
    {
        this.url = url;
    }

    public override string Title
    {
        get { return title; }
    }

    public ICommand CloseCommand
    {
        get { return new RelayCommand<RoutedEventArgs>(CloseFromCommand, false); }
    }

    protected override ICommand EscCommand
    {
        get { return new RelayCommand(CloseOnEscape, false); }
    }

    protected override bool IsFocused()
    {
        return Dialog.IsKeyboardFocusWithin;
    }

    public ICommand CopyCommand
    {
        get { return new RelayCommand(CopyUrl, false); }
    }

    public ICommand RefreshCommand
    {
        get { return new RelayCommand(Reload, false); }
    }

    private void Reload()
    {
        browser?.Load(url);
    }

    public ICommand OpenExternallyCommand
    {
        get { return new RelayCommand(OpenExternally, false); }
    }

    private void CloseFromCommand(RoutedEventArgs args)
    {
        CloseDialog(true);
    }

    /// <summary>
    /// Focus is requested first so Escape works while the page is still loading; the browser is
    /// only loaded once its initialization reports success.
    /// </summary>
    protected override async Task OnLoaded()
    {
        GuiUtils.Invoke(FocusDialog, true);
        // If initialization reports failure, no URL is loaded and no title handler is attached.
        if (await Dialog.WebBrowser.GetInitializationTask())
        {
            Dialog.FrameBorder.Visibility = Visibility.Visible;

            browser = Dialog.WebBrowser.GetBrowser();
            browser.TitleChanged += OnBrowserTitleChanged;
            browser.Load(url);
        }
    }

    private void OnBrowserTitleChanged(object sender, DependencyPropertyChangedEventArgs args)
    {
        GuiUtils.Invoke(HideFrameBorder, true);
        title = args.NewValue.ToString();
        RaisePropertyChanged(() => Title);
    }

    protected override Task OnClosing(CancelEventArgs e)
    {
        Dialog.WebBrowser.Dispose();
        return Task.CompletedTask;
    }

    private void OpenExternally()
    {
        // An empty or null URL is never passed to Process.Start.
        if (!string.IsNullOrEmpty(url))
        {
            System.Diagnostics.Process.Start(url);
        }
    }

    private void CopyUrl()
    {
        Clipboard.SetText(url);
    }

    private void CloseOnEscape()
    {
        CloseDialog(true);
    }

    private void FocusDialog()
    {
        Dialog.Focusable = true;
        Dialog.Focus();
    }

    private void HideFrameBorder()
    {
        Dialog.FrameBorder.Visibility = Visibility.Collapsed;
        // Clearing any local Height value lets layout decide the browser's height.
        Dialog.WebBrowser.SetValue(FrameworkElement.HeightProperty, DependencyProperty.UnsetValue);
    }
}
