/*
 * Builds the screener's compact and relaxed view-mode menu entries, each wired to
 * ChangeViewModeCommand with its mode as parameter and checked when it matches ViewMode.
 */
using System.Collections.Generic;
using Ixvanix.Common.Localization;
using Ixvanix.Models.Models;
using EvtaRia.Controls;
using EvtaRia.Misc;
using EvtaRia.ViewModels;

internal sealed partial class ViewModeMenuViewModel : DialogViewModel<ScreenerViewModel>
{
    /// <summary>
    /// As an iterator, it sets the check marks from ViewMode at enumeration time, not when called.
    /// </summary>
    private IEnumerable<object> GetViewModeMenuItems()
    {
        var compactItem = MenuItemFactory.Create(Loc.Get("Screener.ViewCompact"), ChangeViewModeCommand, FlatIcon.Get("ViewModeCompactIcon"), ScreenerViewMode.Compact);
        compactItem.IsChecked = ViewMode == ScreenerViewMode.Compact;
        yield return compactItem;
        var relaxedItem = MenuItemFactory.Create(Loc.Get("Screener.ViewRelaxed"), ChangeViewModeCommand, FlatIcon.Get("ViewModeRelaxedIcon"), ScreenerViewMode.Relaxed);
        relaxedItem.IsChecked = ViewMode == ScreenerViewMode.Relaxed;
        yield return relaxedItem;
    }
}
