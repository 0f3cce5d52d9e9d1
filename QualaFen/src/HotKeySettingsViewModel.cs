/*
 * Builds a hot key settings dialog whose hot key bindings from HotKeyRegistry are grouped by
 * category. Each binding becomes a HotKeyItemViewModel holding a back reference to this view
 * model. While the dialog is loaded, it listens for localization changes and refreshes item text.
 * RefreshOverrides re-checks conflicts on every item and then re-evaluates HasOverrides, which
 * also gates the reset command.
 */
using Ixvanix.Common.Localization;
using EvtaRia.Misc;
using EvtaRia.ViewModels;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using QualaFen.Views;

internal sealed class HotKeySettingsViewModel : DialogViewModel<HotkeysSettingsView>
{
    readonly ObservableCollection<GroupViewModel> _Groups;

    public HotKeySettingsViewModel()
    {
        // Groups are built once; GroupBy keeps categories in the order they first appear in the
        // bindings.
        _Groups = new ObservableCollection<GroupViewModel>(HotKeyRegistry.bindings
            .GroupBy(h => h.GetCategory())
            .Select(CreateGroup));
    }

    public override object Icon => EvtaRia.Controls.FlatIcon.Get("HotKeyIcon");

    public override string Title => Loc.Get("Settings.HotKeys.Title");

    public ObservableCollection<GroupViewModel> Groups => _Groups;

    /// <summary>
    /// A new command object is created each time this getter is read.
    /// </summary>
    public ICommand ResetAllCommand => new DelegateCommand(ResetAll, CanResetAll);

    public bool HasOverrides => Groups.SelectMany(g => g.Items).Any(s => s.IsOverridden);

    private void ResetAll()
    {
        // Stored overrides are cleared first so that the item refresh and conflict check that
        // follow see the default bindings.
        HotkeyOverrides.ClearOverrides();
        foreach (var sc in Groups.SelectMany(g => g.Items))
            sc.RefreshAll();
        RefreshOverrides();
    }

    protected override Task OnLoaded()
    {
        Loc.Current.PropertyChanged += OnLocalizationChanged;
        RefreshOverrides();
        return base.OnLoaded();
    }

    protected override Task OnClosing(CancelEventArgs e)
    {
        // Detaching here pairs with the subscription in OnLoaded, so a closed dialog stops
        // reacting to language changes.
        Loc.Current.PropertyChanged -= OnLocalizationChanged;
        return base.OnClosing(e);
    }

    private void OnLocalizationChanged(object sender, PropertyChangedEventArgs e)
    {
        // "Item[]" is the name raised when indexer values change, which is how changed localized
        // strings are signalled.
        if (e.PropertyName != "Item[]")
            return;

        foreach (var vm in Groups)
            vm.RefreshItems();
        RefreshOverrides();
    }

    internal void RefreshOverrides()
    {
        foreach (var sc in Groups.SelectMany(g => g.Items))
            sc.ValidateConflicts();
        RaisePropertyChanged(() => HasOverrides);
    }

    private GroupViewModel CreateGroup(IGrouping<string, EntryGroup> g)
    {
        return new GroupViewModel(g.Key, g.Select(CreateItem));
    }

    private HotKeyItemViewModel CreateItem(EntryGroup h)
    {
        return new HotKeyItemViewModel(h, this);
    }

    private bool CanResetAll()
    {
        return HasOverrides;
    }
}
