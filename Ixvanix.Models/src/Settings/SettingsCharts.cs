/*
 * Holds chart settings as properties that raise change notifications through OnPropertyChanged.
 * Several values sit in nullable fields so an unset value stays distinct from a chosen one. Where
 * a default exists, the getter writes it into the field on first read. Template lists are also
 * created lazily and are edited in place. Callers that add or remove templates must call the
 * matching Raise method, because mutating a list never passes through a setter.
 */
using Ixvanix.Models.Enums;
using Ixvanix.Models.Models;
using System.Collections.Generic;
using Ixvanix.Models.Models.Chart;

namespace Ixvanix.Models.Settings
{
    public class SettingsCharts : SettingsBase
    {
        /// <summary>
        /// Enum field with no lazy default, so it holds the enum's zero value until set.
        /// </summary>
        private TradingViewMode _tradingViewMode;
        private List<ChartTemplate> _chartTemplates;
        private List<StudiesTemplate> _studiesTemplates;
        private bool? _preserveTemplateStyleOnInitialLoad;
        private string _defaultIndicatorsTemplate;
        private int? _columns;
        private int? _rows;
        private string _layout;
        private string _defaultChartInterval;
        private string _lastOpenedWorkspaceId;
        private bool? _focusModeEnabled;
        private bool? _showTopToolbarInFocusMode;
        private int? _chartFontSize;
        private bool? _showIndicatorValuesOnScale;

        public TradingViewMode TradingViewMode
        {
            get => _tradingViewMode;
            set
            {
                _tradingViewMode = value;
                OnPropertyChanged(nameof(TradingViewMode));
            }
        }

        public List<ChartTemplate> ChartTemplates
        {
            // A read never returns null: if the list was never set or was set to null, a new empty
            // list replaces it and is kept in the field.
            get => _chartTemplates ?? (_chartTemplates = new List<ChartTemplate>());
            set
            {
                _chartTemplates = value;
                OnPropertyChanged(nameof(ChartTemplates));
            }
        }

        public List<StudiesTemplate> IndicatorTemplates
        {
            get => _studiesTemplates ?? (_studiesTemplates = new List<StudiesTemplate>());
            set
            {
                _studiesTemplates = value;
                OnPropertyChanged(nameof(IndicatorTemplates));
            }
        }

        public bool PreserveTemplateStyleOnInitialLoad
        {
            // Defaults to true, and the first read stores that true.
            get => _preserveTemplateStyleOnInitialLoad ?? (_preserveTemplateStyleOnInitialLoad = true).Value;
            set
            {
                // This compares a bool with the nullable field. While the field is still null,
                // setting true counts as a change and raises, because true == null is false.
                if (value == _preserveTemplateStyleOnInitialLoad) return;
                _preserveTemplateStyleOnInitialLoad = value;
                OnPropertyChanged(nameof(PreserveTemplateStyleOnInitialLoad));
            }
        }

        public string DefaultIndicatorTemplate
        {
            get => _defaultIndicatorsTemplate;
            set
            {
                if (value == _defaultIndicatorsTemplate) return;
                _defaultIndicatorsTemplate = value;
                OnPropertyChanged(nameof(DefaultIndicatorTemplate));
            }
        }

        public string DefaultChartInterval
        {
            // Defaults to the string "15", stored on first read. Assigning null stores null and
            // raises; the next read then restores "15" without raising.
            get => _defaultChartInterval ?? (_defaultChartInterval = "15");
            set
            {
                if (value == _defaultChartInterval) return;
                _defaultChartInterval = value;
                OnPropertyChanged(nameof(DefaultChartInterval));
            }
        }

        public int Columns
        {
            // Columns and Rows each default to 2, so an untouched grid reads as 2 by 2. Their
            // setters have no guard and raise even for an unchanged value.
            get => _columns ?? (_columns = 2).Value;
            set
            {
                _columns = value;
                OnPropertyChanged(nameof(Columns));
            }
        }

        public int Rows
        {
            get => _rows ?? (_rows = 2).Value;
            set
            {
                _rows = value;
                OnPropertyChanged(nameof(Rows));
            }
        }

        public string Layout
        {
            get => _layout;
            set
            {
                _layout = value;
                OnPropertyChanged(nameof(Layout));
            }
        }

        /// <summary>
        /// No default is supplied, so this reads null until a workspace id is assigned.
        /// </summary>
        public string LastOpenedWorkspaceId
        {
            get => _lastOpenedWorkspaceId ?? _lastOpenedWorkspaceId;
            set
            {
                _lastOpenedWorkspaceId = value;
                OnPropertyChanged(nameof(LastOpenedWorkspaceId));
            }
        }

        public bool FocusModeEnabled
        {
            // Focus mode and its top toolbar both default to false, stored on first read.
            get => _focusModeEnabled ?? (_focusModeEnabled = false).Value;
            set
            {
                _focusModeEnabled = value;
                OnPropertyChanged(nameof(FocusModeEnabled));
            }
        }

        public bool ShowTopToolbarInFocusMode
        {
            get => _showTopToolbarInFocusMode ?? (_showTopToolbarInFocusMode = false).Value;
            set
            {
                _showTopToolbarInFocusMode = value;
                OnPropertyChanged(nameof(ShowTopToolbarInFocusMode));
            }
        }

        public int ChartFontSize
        {
            // Defaults to 12 and stores it on first read. After that read, writing 12 again is
            // stopped by the guard and raises nothing.
            get => _chartFontSize ?? (_chartFontSize = 12).Value;
            set
            {
                if (value == _chartFontSize) return;
                _chartFontSize = value;
                OnPropertyChanged(nameof(ChartFontSize));
            }
        }

        public bool ShowIndicatorValuesOnScale
        {
            // Defaults to true, stored on first read.
            get => _showIndicatorValuesOnScale ?? (_showIndicatorValuesOnScale = true).Value;
            set
            {
                if (value == _showIndicatorValuesOnScale) return;
                _showIndicatorValuesOnScale = value;
                OnPropertyChanged(nameof(ShowIndicatorValuesOnScale));
            }
        }

        /// <summary>
        /// Announces edits made inside the ChartTemplates list, which its setter cannot see.
        /// </summary>
        public void RaiseChartTemplateUpdated()
        {
            OnPropertyChanged(nameof(ChartTemplates));
        }

        /// <summary>
        /// Same for the studies list, raised under the IndicatorTemplates name that wraps
        /// _studiesTemplates.
        /// </summary>
        public void RaiseStudiesTemplateUpdated()
        {
            OnPropertyChanged(nameof(IndicatorTemplates));
        }

    }
}
