/*
 * Defines the string ids of hotkey actions as constants. Each id is a group prefix and an action
 * name joined by a dot.
 */
namespace Ixvanix.App.ViewModels.Controls.Hotkey;

/// <summary>
/// HotKeyRegistry uses these values as the keys of its lookup, so every value must stay unique
/// across the class. Changing one changes the id that Find expects for that action.
/// </summary>
public static class HotkeyActions
{
    // Navigation
    public const string Nav_GoToCharts = "Nav.GoToCharts";
    public const string Nav_GoToScreener = "Nav.GoToScreener";
    public const string Nav_GoToAlerts = "Nav.GoToAlerts";
    public const string Nav_OpenSettings = "Nav.OpenSettings";
    public const string Nav_Search = "Nav.Search";
    public const string Nav_Escape = "Nav.Escape";

    // Chart Window
    public const string Chart_Add = "Chart.Add";
    public const string Chart_Reload = "Chart.Reload";
    public const string Chart_ToggleFocusMode = "Chart.ToggleFocusMode";
    public const string Chart_RemoveAll = "Chart.RemoveAll";

    // Alerts
    public const string Alert_Create = "Alert.Create";
    public const string Alert_RemoveAll = "Alert.RemoveAll";
    public const string Alert_ClearTriggered = "Alert.ClearTriggered";

    // Window
    public const string Window_NewTab = "Window.NewTab";
    public const string Window_CloseTab = "Window.CloseTab";
    public const string Window_NextTab = "Window.NextTab";
    public const string Window_PreviousTab = "Window.PreviousTab";
}
