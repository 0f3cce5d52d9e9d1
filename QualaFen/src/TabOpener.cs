using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Autofac;
using EvtaRia.Controls.TabsControl;
using EvtaRia.ViewModels;
using Ixvanix.App.ViewModels.Markets;
using Ixvanix.Common.Helpers;
using Ixvanix.Common.Implementation;
using Ixvanix.Common.Localization;

/// <summary>Opens the tabs that closed-tab entries and other windows ask for.</summary>
internal static class TabOpener
{
    public static void OpenWorkspace(string workspaceId) =>
        TabsControlManager.Instance.Open(new MultiChartDialogViewModel(workspaceId).BuildUp());
}

internal sealed partial class MultiChartDialogViewModel
{
    /// <summary>A new charts tab on the last opened workspace (the window's "+" button).</summary>
    public static void OpenEmptyPage() => TabOpener.OpenWorkspace(null);

    /// <summary>The workspace page loads its charts from the handler's routes once it (re)loads.</summary>
    private Task InitializeCharts()
    {
        _chartHandler.Reload();
        return Task.CompletedTask;
    }
}

internal sealed partial class TradingPageViewModel
{
    private sealed partial class ReopenContext
    {
        /// <summary>The closed tab's icon: the coin image.</summary>
        public object Icon() => smallImageUrl;

        public void Reopen() => TabsControlManager.Instance.Open(new TradingPageViewModel(marketViewModel, multiChartItem).BuildUp());
    }
}

/// <summary>The main window as other parts reach it (Factory.CreateAndGet).</summary>
internal interface IMainWindowViewModel
{
    void AddNewTradingDialog(MarketViewModel market);
}

public sealed partial class MainWindowViewModel : IMainWindowViewModel
{
    void IMainWindowViewModel.AddNewTradingDialog(MarketViewModel market) =>
        TabsControlManager.Instance.Open(new TradingPageViewModel(market).BuildUp());

    private void OpenScreenerClicked() => OpenTab(typeof(ScreenerDialogViewModel));

    private void OpenAppWebPage(string url) => Process.Start(url);
}

internal static class Factory
{
    /// <summary>Hands the caller the object of that type: the main window's view model, or else one from the container.</summary>
    public static void CreateAndGet(Type type, Action<object> use)
    {
        var context = Application.Current?.MainWindow?.DataContext;
        use(context != null && type.IsInstanceOfType(context) ? context : ContainerService.GetContainer().ResolveOptional(type));
    }
}

internal static class MessageDialogFactory
{
    public static DialogViewModel Error(string text = null) =>
        new TextMessageDialogViewModel(text ?? Loc.Get("Common.Error"), MessageBoxButton.OK, MessageBoxImage.Error);
}

internal static class ApplicationExtensions
{
    /// <summary>The window title follows the selected tab: "QualaFen - tab".</summary>
    public static void UpdateWindowTitle(this Application application)
    {
        if (!(application?.MainWindow?.DataContext is TabbedWindowViewModel vm)) return;
        var title = ((vm.TabControl?.SelectedItem as ChromeTabItem)?.ViewModel)?.Title;
        application.MainWindow.Title = string.IsNullOrEmpty(title) ? vm.AppName : vm.AppName + " - " + title;
    }
}
