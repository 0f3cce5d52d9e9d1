/*
 * Builds the screener dialog's context menu from two view-mode entries, compact and relaxed. Both
 * are created with the same ChangeViewModeCommand, passing their own mode, and each is checked
 * only when it matches the current ViewMode.
 */
using System.Collections;
using Ixvanix.Common.Localization;
using Ixvanix.Models.Models;
using EvtaRia.Controls;
using EvtaRia.Controls.TabsControl;
using EvtaRia.Misc;
using EvtaRia.ViewModels;
using QualaFen.Views;

/// <summary>
///     View model of the screener dialog.
/// </summary>
internal sealed partial class ScreenerDialogViewModel : DialogViewModel<ScreenerDialogView>, IReopenableTab
{
    /// <summary>
    ///     Gets the context menu.
    /// </summary>
    /// <value>The context menu.</value>
    public IEnumerable ContextMenu
    {
        // This getter is an iterator, so each enumeration creates new menu items and reads
        // ViewMode again to set their checked state.
        get
        {
            var compactItem = MenuItemFactory.Create(Loc.Get("Screener.ViewCompact"), ChangeViewModeCommand,
                FlatIcon.Get("ViewModeCompactIcon"),
                ScreenerViewMode.Compact);
            compactItem.IsChecked = ViewMode == ScreenerViewMode.Compact;
            yield return compactItem;
            var relaxedItem = MenuItemFactory.Create(Loc.Get("Screener.ViewRelaxed"), ChangeViewModeCommand,
                FlatIcon.Get("ViewModeRelaxedIcon"),
                ScreenerViewMode.Relaxed);
            relaxedItem.IsChecked =
      ViewMode == ScreenerViewMode.Relaxed;
            yield return relaxedItem;
        }
    }
}
