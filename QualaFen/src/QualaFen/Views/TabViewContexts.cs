/*
 * Binds page hotkeys to view-model commands while a page is loaded. On Loaded, any earlier
 * bindings on the page are disposed, and a fresh set is built and refreshed. On Unloaded, they are
 * disposed, so the keys act only while the page is on screen.
 */
using System.Windows;
using Ixvanix.App.ViewModels.Controls.Hotkey;

namespace QualaFen.Views
{
    internal sealed partial class MultiChartsDialog
    {
        /// <summary>While the page is on screen its chart hotkeys are bound on it.</summary>
        private sealed partial class MultiChartsDialogContext
        {
            public void OnLoaded(object sender, RoutedEventArgs e)
            {
                // Disposing the old set first means a repeated Loaded replaces the bindings
                // instead of adding a second set.
                Owner._commandBindings?.Dispose();
                Owner._commandBindings = new CommandBindingsManager(Owner)
                    .Bind(HotkeyActions.Chart_Add, ViewModel.AddChartCommand)
                    .Bind(HotkeyActions.Chart_Reload, ViewModel.ReloadPageCommand)
                    .Bind(HotkeyActions.Chart_ToggleFocusMode, ViewModel.ToggleFocusModeCommand)
                    .Bind(HotkeyActions.Chart_RemoveAll, ViewModel.RemoveAllChartsCommand);
                // RefreshBindings runs once, after all four Bind calls have completed the set.
                Owner._commandBindings.RefreshBindings();
            }

            public void OnUnloaded(object sender, RoutedEventArgs e) => Owner._commandBindings?.Dispose();
        }
    }

    internal sealed partial class AlertsPageDialog
    {
        /// <summary>While the page is on screen its alert hotkeys and search are bound on it.</summary>
        private sealed partial class AlertsPageContext
        {
            public void OnLoaded(object sender, RoutedEventArgs e)
            {
                // Same dispose, build and refresh order as the charts page; here the bindings are
                // kept on View rather than Owner.
                View._commandBindings?.Dispose();
                View._commandBindings = new CommandBindingsManager(View)
                    .Bind(HotkeyActions.Nav_Search, ViewModel.ToggleSearchCommand)
                    .Bind(HotkeyActions.Alert_Create, ViewModel.CreateAlertCommand)
                    .Bind(HotkeyActions.Alert_RemoveAll, ViewModel.RemoveAllCommand)
                    .Bind(HotkeyActions.Alert_ClearTriggered, ViewModel.ClearTriggeredCommand);
                View._commandBindings.RefreshBindings();
            }

            public void OnUnloaded(object sender, RoutedEventArgs e) => View._commandBindings?.Dispose();
        }
    }
}
