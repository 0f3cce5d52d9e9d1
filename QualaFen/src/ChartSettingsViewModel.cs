/*
 * Exposes the chart settings to a dialog view as bindable properties that read and write straight
 * through to one SettingsCharts object. That object is fetched lazily from SettingService on first
 * use, so SettingService must be assigned before any property is read. Each setter returns early
 * when the value is unchanged; otherwise it writes the setting and raises a change notification
 * for its own property only.
 */
using System.Collections.Generic;
using Ixvanix.Common;
using Ixvanix.Common.Localization;
using Ixvanix.Models.Models.Chart;
using Ixvanix.Models.Settings;
using EvtaRia.Controls;
using EvtaRia.ViewModels;
using QualaFen.Views;

internal sealed class ChartSettingsViewModel : DialogViewModel<ChartsSettingsView>
{
    private SettingsCharts _Settings;
    private ISettingService _SettingService;
    private Microsoft.Extensions.Logging.ILogger<ChartSettingsViewModel> _Logger;

    public ChartSettingsViewModel()
    {
    }

    public ISettingService SettingService
    {
        get => _SettingService;
        set => _SettingService = value;
    }

    /// <summary>
    /// The first fetched object is cached, so assigning a different SettingService later does not
    /// replace it.
    /// </summary>
    public SettingsCharts Settings => _Settings ?? (_Settings = SettingService.GetSettings<SettingsCharts>());

    public Microsoft.Extensions.Logging.ILogger<ChartSettingsViewModel> Logger
    {
        get => _Logger;
        set => _Logger = value;
    }

    public override object Icon => FlatIcon.Get("MultiChartsIcon");

    public override string Title => Loc.Get("Settings.Charts.Title");

    public string DefaultIndicatorTemplate
    {
        // Null is shown as an empty string so the blank entry in IndicatorTemplates is selected
        // when no default is set.
        get => Settings.DefaultIndicatorTemplate ?? "";
        set
        {
            // Mapping an empty string back to null keeps a single stored form for "no template",
            // so choosing the blank entry clears the setting instead of storing "".
            value = string.IsNullOrEmpty(value) ? null : value;

            if (value == Settings.DefaultIndicatorTemplate)
                return;

            Settings.DefaultIndicatorTemplate = value;
            RaisePropertyChanged(nameof(DefaultIndicatorTemplate));
        }
    }

    public string DefaultChartInterval
    {
        get => Settings.DefaultChartInterval;
        set
        {
            if (value == Settings.DefaultChartInterval)
                return;

            Settings.DefaultChartInterval = value;
            RaisePropertyChanged(nameof(DefaultChartInterval));
        }
    }

    public bool ShowTopToolbarInFocusMode
    {
        get => Settings.ShowTopToolbarInFocusMode;
        set
        {
            if (value == Settings.ShowTopToolbarInFocusMode)
                return;

            Settings.ShowTopToolbarInFocusMode = value;
            RaisePropertyChanged(nameof(ShowTopToolbarInFocusMode));
        }
    }

    public ChartLayoutChoice LayoutChoice
    {
        // A new ChartLayoutChoice is built on every read, so the setter's comparison depends on
        // Equals, not on reference identity.
        get => new ChartLayoutChoice(Settings.Layout, Settings.Rows, Settings.Columns);
        set
        {
            // A null value is ignored, so a binding that clears its selection leaves the stored
            // layout as it was.
            if (value == null || value.Equals(LayoutChoice))
                return;

            Settings.Rows = value.Rows;
            Settings.Columns = value.Columns;
            Settings.Layout = value.LayoutId;
            RaisePropertyChanged(nameof(LayoutChoice));
        }
    }

    public int ChartFontSize
    {
        get => Settings.ChartFontSize;
        set
        {
            if (value == Settings.ChartFontSize)
                return;

            Settings.ChartFontSize = value;
            RaisePropertyChanged(nameof(ChartFontSize));
        }
    }

    public bool ShowIndicatorValuesOnScale
    {
        get => Settings.ShowIndicatorValuesOnScale;
        set
        {
            if (value == Settings.ShowIndicatorValuesOnScale)
                return;

            Settings.ShowIndicatorValuesOnScale = value;
            RaisePropertyChanged(nameof(ShowIndicatorValuesOnScale));
        }
    }

    public List<StudiesTemplate> IndicatorTemplates
    {
        get
        {
            // The blank-named first entry is the "no default template" choice. Each read builds a
            // new list.
            var result = new List<StudiesTemplate> { new StudiesTemplate { Name = "" } };
            result.AddRange(Settings.IndicatorTemplates);
            return result;
        }
    }
}
