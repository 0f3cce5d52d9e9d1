/*
 * Keeps the fixed list of default hotkey entries and indexes it by action id, so callers can look
 * up an entry's defaults. Each entry pairs an id from HotkeyActions with a label key, a group key,
 * a flag and its default key combinations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixvanix.App.ViewModels.Controls.Hotkey;

/// <summary>
/// Static registry of all hotkey actions with default bindings.
/// </summary>
public static class HotKeyRegistry
{
    /// <summary>
    /// There are seventeen entries in four groups. Three of them pass an empty array and so have no
    /// default key combination.
    /// </summary>
    public static readonly IReadOnlyList<EntryGroup> bindings = new List<EntryGroup>
    {
        // ── Navigation ──
        new(HotkeyActions.Nav_GoToCharts, "Main.Charts", "Settings.HotKeys.Group.Navigation", true, "Ctrl+1"),
        new(HotkeyActions.Nav_GoToScreener, "Main.Screener", "Settings.HotKeys.Group.Navigation", true, "Ctrl+2"),
        new(HotkeyActions.Nav_GoToAlerts, "Alerts.Page.Title", "Settings.HotKeys.Group.Navigation", true, "Ctrl+3"),
        new(HotkeyActions.Nav_OpenSettings, "Settings.HotKeys.Action.OpenSettings", "Settings.HotKeys.Group.Navigation", true, "Ctrl+,"),
        new(HotkeyActions.Nav_Search, "Settings.HotKeys.Action.Search", "Settings.HotKeys.Group.Navigation", true, "Ctrl+F"),
        new(HotkeyActions.Nav_Escape, "Settings.HotKeys.Action.Escape", "Settings.HotKeys.Group.Navigation", false, "Esc"),
        
        // ── Charts ──
        new(HotkeyActions.Chart_Add, "Settings.HotKeys.Action.AddChart", "Settings.HotKeys.Group.Charts", true, "Ctrl+N"),
        new(HotkeyActions.Chart_Reload, "Settings.HotKeys.Action.ReloadChart", "Settings.HotKeys.Group.Charts", true, "F5"),
        new(HotkeyActions.Chart_ToggleFocusMode, "Settings.HotKeys.Action.ToggleFocusMode", "Settings.HotKeys.Group.Charts", true, "F11"),
        new(HotkeyActions.Chart_RemoveAll, "Settings.HotKeys.Action.RemoveAllCharts", "Settings.HotKeys.Group.Charts", true, Array.Empty<string>()),

        // ── Alerts ──
        new(HotkeyActions.Alert_Create, "Settings.HotKeys.Action.CreateAlert", "Settings.HotKeys.Group.Alerts", true, "Ctrl+Shift+A"),
        new(HotkeyActions.Alert_RemoveAll, "Settings.HotKeys.Action.RemoveAllAlerts", "Settings.HotKeys.Group.Alerts", true, Array.Empty<string>()),
        new(HotkeyActions.Alert_ClearTriggered, "Settings.HotKeys.Action.ClearTriggeredAlerts", "Settings.HotKeys.Group.Alerts", true, Array.Empty<string>()),

        // ── Window / Tabs ──
        new(HotkeyActions.Window_NewTab, "Settings.HotKeys.Action.NewTab", "Settings.HotKeys.Group.Window", false, "Ctrl+T"),
        new(HotkeyActions.Window_CloseTab, "Settings.HotKeys.Action.CloseTab", "Settings.HotKeys.Group.Window", false, "Ctrl+W"),
        new(HotkeyActions.Window_NextTab, "Settings.HotKeys.Action.NextTab", "Settings.HotKeys.Group.Window", false, "Ctrl+Tab"),
        new(HotkeyActions.Window_PreviousTab, "Settings.HotKeys.Action.PreviousTab", "Settings.HotKeys.Group.Window", false, "Ctrl+Shift+Tab")
    };

    /// <summary>
    /// This initializer reads bindings, so it must stay below it. Static field initializers run in
    /// textual order, and if this one were moved above, bindings would still be null. ToDictionary
    /// throws on a duplicate id, so every id in the list must be unique.
    /// </summary>
    private static readonly Dictionary<string, EntryGroup> DefaultActionById =
        bindings.ToDictionary(action => action.Id);

    /// <summary>
    /// Returns the default entry for an action id, or null when the id is not registered. A null id
    /// makes TryGetValue throw ArgumentNullException.
    /// </summary>
    public static EntryGroup Find(string id)
    {
        return DefaultActionById.TryGetValue(id, out var action) ? action : null;
    }
}
