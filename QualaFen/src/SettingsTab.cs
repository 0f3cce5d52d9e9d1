/*
 * The application's settings tab. It fills the page with settings dialogs, grouping the five
 * notification dialogs under one parent, and adds a debug dialog only in test mode. It then
 * computes header indents. It can also describe itself for reopening and select a dialog by its
 * type.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Ixvanix.Common;
using Ixvanix.Common.Helpers;
using Ixvanix.Common.Localization;
using Ixvanix.Common.Misc;
using EvtaRia.Controls;
using EvtaRia.Controls.TabsControl;
using EvtaRia.Misc;
using EvtaRia.ViewModels;

internal sealed class SettingsTab : EvtaRia.ViewModels.SettingsPageViewModel, IReopenableTab
{
    public SettingsTab()
    {
        // The notification group's children are nested, so they appear inside one tab rather than
        // as separate tabs.
        Items = new ObservableCollection<DialogViewModel>
        {
            new CommonSettingsViewModel().BuildUp(),
            new HotKeySettingsViewModel().BuildUp(),
            new ChartSettingsViewModel().BuildUp(),
            new ScreenerSettingsViewModel().BuildUp(),
            new QuickChartsSettingsViewModel().BuildUp(),
            new ParentSettingsDialogViewModel(
                Loc.Get("Settings.Notifications.Title"),
                new ObservableCollection<DialogViewModel>()
                {
                    new PopupNotificationSettingsViewModel().BuildUp(),
                    new TelegramSettingsViewModel().BuildUp(),
                    new EmailSettingsViewModel().BuildUp(),
                    new WebhookSettingsViewModel().BuildUp(),
                    new LocalAppsSettingsViewModel().BuildUp()
                }).BuildUp(),
            new AssistantViewModel().BuildUp()
        };

        if (Global.IsTestMode)
        {
            Items.Add(new DebugSettingsViewModel().BuildUp());
        }

        // Runs after the list is final, so each child of the notification group gets its 12
        // indent.
        RefreshMarginsMap(Items);
    }

    /// <summary>
    /// Reopening builds a new SettingsTab instead of restoring this one.
    /// </summary>
    public ClosedTab DescribeForReopen() => new(
        Title, () => new SettingsTab(), () => { }, "settings");

    public override object Icon => FlatIcon.Get("SettingsIcon");

    public override string Title => Loc.Get("Settings.Title");

    /// <summary>
    /// Selects the tab whose dialog has exactly type dialogType; a dialog nested in a parent tab selects
    /// that parent. Does nothing if the tab control is missing or no dialog matches.
    /// </summary>
    public void NavigateToDialog(Type dialogType)
    {
        if (Dialog.TabControl == null)
        {
            return;
        }

        // The control's items are the dialog view models, because Items is its ItemsSource.
        var dialogs = Dialog.TabControl.Items.OfType<DialogViewModel>().ToList();
        // Exact type match, so a subclass of dialogType does not match.
        var dialog = dialogs.FirstOrDefault(x => x.GetType() == dialogType);

        if (dialog == null)
        {
            // Searches one level of groups only; the first group that holds a match is the one
            // selected.
            foreach (var parentSettings in dialogs.OfType<ParentSettingsDialogViewModel>())
            {
                dialog = parentSettings.Items.FirstOrDefault(x => x.GetType() == dialogType);

                if (dialog != null)
                {
                    dialog = parentSettings;
                    break;
                }
            }
        }

        if (dialog != null)
        {
            // A child dialog has no tab of its own, so the group's index in the control is
            // selected.
            Dialog.TabControl.SelectedIndex = Dialog.TabControl.Items.IndexOf(dialog);
        }
    }
}
