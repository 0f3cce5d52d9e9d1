/*
 * Edits screener settings in a dialog through a cached SettingsScreener object that
 * SettingsService supplies on first access. Each property reads from and writes straight to that
 * object, and it raises a change notification only when the value actually differs. OnLoaded wraps
 * every minimum-volume entry in a MinVolumeEntryViewModel that gets this view model as its parent.
 * Nothing in this class writes the settings back through the service.
 */
using Ixvanix.Common;
using Ixvanix.Common.Localization;
using Ixvanix.Models.Models;
using Ixvanix.Models.Settings;
using EvtaRia.Controls;
using EvtaRia.ViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QualaFen.Views;

internal sealed class ScreenerSettingsViewModel : DialogViewModel<ScreenerSettingsView>
{
    private SettingsScreener _settings;

    public override object Icon => FlatIcon.Get("ScreenerIcon");

    public override string Title => Loc.Get("Settings.Screener.PageTitle");

    public ISettingService SettingsService { get; set; }

    /// <summary>
    /// The first read asks SettingsService once, and every later property access reuses the same
    /// instance, so all edits land on one shared object.
    /// </summary>
    public SettingsScreener Settings => _settings ?? (_settings = SettingsService.GetSettings<SettingsScreener>());

    public bool ExcludeZeroVolumeMarkets
    {
        get => Settings.ExcludeZeroVolumeMarkets;
        set
        {
            // The equality guard skips redundant writes and notifications, so setting the current
            // value again does nothing.
            if (value == Settings.ExcludeZeroVolumeMarkets) return;
            Settings.ExcludeZeroVolumeMarkets = value;
            RaisePropertyChanged(nameof(ExcludeZeroVolumeMarkets));
        }
    }

    /// <summary>
    /// No range check is made here, so zero or negative values are stored as given.
    /// </summary>
    public int MaxResults
    {
        get => Settings.MaxResults;
        set
        {
            if (value == Settings.MaxResults) return;
            Settings.MaxResults = value;
            RaisePropertyChanged(nameof(MaxResults));
        }
    }

    public bool PriceGreaterThanZero
    {
        get => Settings.PriceGreaterThanZero;
        set
        {
            if (value == Settings.PriceGreaterThanZero) return;
            Settings.PriceGreaterThanZero = value;
            RaisePropertyChanged(nameof(PriceGreaterThanZero));
        }
    }

    public bool EnableMinVolumesFilter
    {
        get => Settings.EnableMinVolumesFilter;
        set
        {
            if (value == Settings.EnableMinVolumesFilter) return;
            Settings.EnableMinVolumesFilter = value;
            RaisePropertyChanged(nameof(EnableMinVolumesFilter));
        }
    }

    public double TopGainersMinPercentChange
    {
        get => Settings.TopGainersMinPercentChange;
        set
        {
            // Uses Equals rather than == for doubles, so assigning NaN while NaN is already stored
            // counts as no change and raises nothing.
            if (value.Equals(Settings.TopGainersMinPercentChange)) return;
            Settings.TopGainersMinPercentChange = value;
            RaisePropertyChanged(nameof(TopGainersMinPercentChange));
        }
    }

    /// <summary>
    /// Follows the same write-through pattern, so the value goes straight onto the shared
    /// SettingsScreener without validation or clamping.
    /// </summary>
    public double TopLosersMaxPercentChange
    {
        get => Settings.TopLosersMaxPercentChange;
        set
        {
            if (value.Equals(Settings.TopLosersMaxPercentChange)) return;
            Settings.TopLosersMaxPercentChange = value;
            RaisePropertyChanged(nameof(TopLosersMaxPercentChange));
        }
    }

    public double ActiveMoversMinPercentChange
    {
        get => Settings.ActiveMoversMinPercentChange;
        set
        {
            if (value.Equals(Settings.ActiveMoversMinPercentChange)) return;
            Settings.ActiveMoversMinPercentChange = value;
            RaisePropertyChanged(nameof(ActiveMoversMinPercentChange));
        }
    }

    public double QuietAndLiquidMaxPercentChange
    {
        get => Settings.QuietAndLiquidMaxPercentChange;
        set
        {
            if (value.Equals(Settings.QuietAndLiquidMaxPercentChange)) return;
            Settings.QuietAndLiquidMaxPercentChange = value;
            RaisePropertyChanged(nameof(QuietAndLiquidMaxPercentChange));
        }
    }

    /// <summary>
    /// Every percent property that follows behaves the same way, and nothing here checks that
    /// minimum and maximum pairs stay in order.
    /// </summary>
    public double QuietAndLiquidMinRangePercent
    {
        get => Settings.QuietAndLiquidMinRangePercent;
        set
        {
            if (value.Equals(Settings.QuietAndLiquidMinRangePercent)) return;
            Settings.QuietAndLiquidMinRangePercent = value;
            RaisePropertyChanged(nameof(QuietAndLiquidMinRangePercent));
        }
    }

    public double MostVolatileThresholdPercent
    {
        get => Settings.MostVolatileThresholdPercent;
        set
        {
            if (value.Equals(Settings.MostVolatileThresholdPercent)) return;
            Settings.MostVolatileThresholdPercent = value;
            RaisePropertyChanged(nameof(MostVolatileThresholdPercent));
        }
    }

    public double NearHighDistancePercent
    {
        get => Settings.NearHighDistancePercent;
        set
        {
            if (value.Equals(Settings.NearHighDistancePercent)) return;
            Settings.NearHighDistancePercent = value;
            RaisePropertyChanged(nameof(NearHighDistancePercent));
        }
    }

    public double NearLowDistancePercent
    {
        get => Settings.NearLowDistancePercent;
        set
        {
            if (value.Equals(Settings.NearLowDistancePercent)) return;
            Settings.NearLowDistancePercent = value;
            RaisePropertyChanged(nameof(NearLowDistancePercent));
        }
    }

    public double NearLowMinRangePercent
    {
        get => Settings.NearLowMinRangePercent;
        set
        {
            if (value.Equals(Settings.NearLowMinRangePercent)) return;
            Settings.NearLowMinRangePercent = value;
            RaisePropertyChanged(nameof(NearLowMinRangePercent));
        }
    }

    public double NearHighMinRangePercent
    {
        get => Settings.NearHighMinRangePercent;
        set
        {
            if (value.Equals(Settings.NearHighMinRangePercent)) return;
            Settings.NearHighMinRangePercent = value;
            RaisePropertyChanged(nameof(NearHighMinRangePercent));
        }
    }

    /// <summary>
    /// Null until OnLoaded runs, and rebuilt from the settings each time OnLoaded runs.
    /// </summary>
    public List<MinVolumeEntryViewModel> MinVolumeEntryVms { get; set; }

    protected override Task OnLoaded()
    {
        // Keeps the order of Settings.MinVolumeEntries and wraps each entry together with this
        // view model.
        MinVolumeEntryVms = Settings.MinVolumeEntries
            .Select(entry => new MinVolumeEntryViewModel(this, entry))
            .ToList();
        // Notifies after the list is replaced so bindings pick up the new instance, since the
        // property setter raises nothing itself.
        RaisePropertyChanged(() => MinVolumeEntryVms);
        return base.OnLoaded();
    }
}
