/*
 * Shows a web page in a dialog through an embedded browser. Once the browser has initialised, it
 * shows ContentBorder, subscribes to title changes and loads the URL. The first title change
 * collapses the border and releases the browser's fixed height, and the dialog title then follows
 * the page title. Closing disposes the browser.
 */
using EvtaRia.Misc;
using EvtaRia.ViewModels;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using QualaFen.Views;

internal sealed class WebPageDialogViewModel : DialogViewModel<WebBrowserTabView>
{
    private readonly string _url;
    private string _title;

    public WebPageDialogViewModel(string url)
    {
        _url = url;
    }

    public override string Title => _title;

    protected override async Task OnLoaded()
    {
        // If initialisation reports failure, nothing loads and the border stays in its initial
        // state.
        if (!await Dialog.WebBrowser.GetInitializationTask())
            return;

        Dialog.ContentBorder.Visibility = Visibility.Visible;
        var browser = Dialog.WebBrowser.GetBrowser();
        browser.TitleChanged += OnTitleChanged;
        browser.Load(_url);
    }

    private void OnTitleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Hands ShowPage to GuiUtils.Invoke so the visibility and height changes go through that
        // helper rather than running directly in the event handler.
        GuiUtils.Invoke(ShowPage, true);
        _title = e.NewValue.ToString();
        RaisePropertyChanged(() => Title);
    }

    protected override Task OnClosing(CancelEventArgs e)
    {
        Dialog.WebBrowser.Dispose();
        return Task.CompletedTask;
    }

    private void ShowPage()
    {
        Dialog.ContentBorder.Visibility = Visibility.Collapsed;
        // Clearing the local Height value lets the browser size itself by layout again.
        Dialog.WebBrowser.SetValue(FrameworkElement.HeightProperty, DependencyProperty.UnsetValue);
    }
}
