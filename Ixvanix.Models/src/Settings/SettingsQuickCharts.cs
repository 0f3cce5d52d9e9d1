/*
 * Holds quick chart settings as change-notifying properties on SettingsBase. Each value sits in a
 * nullable or null field, and a getter that finds it null stores and returns a default. An unset
 * value therefore reads as the default without raising a change event. The two style sheets
 * default to embedded CSS text read through Utils.GetTextResource, and ResetStyles clears them so
 * the next read loads that text again. Setters store and notify, except the style setters, which
 * skip an unchanged value.
 */
using Newtonsoft.Json;
using Ixvanix.Models.Models;
using Ixvanix.Models.Utils;

namespace Ixvanix.Models.Settings
{
    public class SettingsQuickCharts : SettingsBase
    {
        private double? _width;
        private double? _height;
        private int? _smaLength;
        private bool? _showSma;
        private bool? _showVolume;
        private bool? _fillAreaBelowCandles;
        private string _darkThemeStyles;
        private string _lightThemeStyles;

        public SettingsQuickCharts()
        {
        }

        public double Width
        {
            // The first read stores 450 in the field and returns it; any later read, or one after
            // a set, returns the stored value.
            get { return _width ?? (double)(_width = 450); }
            set
            {
                _width = value;
                OnPropertyChanged();
            }
        }

        public double Height
        {
            get { return _height ?? (double)(_height = 180); }
            set
            {
                _height = value;
                OnPropertyChanged();
            }
        }

        public bool ShowVolume
        {
            get { return _showVolume ?? (bool)(_showVolume = true); }
            set
            {
                _showVolume = value;
                OnPropertyChanged();
            }
        }

        public bool ShowSma
        {
            get { return _showSma ?? (bool)(_showSma = false); }
            set
            {
                _showSma = value;
                OnPropertyChanged();
            }
        }

        public int SmaLength
        {
            get { return _smaLength ?? (int)(_smaLength = 10); }
            set
            {
                _smaLength = value;
                OnPropertyChanged();
            }
        }

        public bool FillAreaBelowCandles
        {
            get { return _fillAreaBelowCandles ?? (bool)(_fillAreaBelowCandles = true); }
            set
            {
                _fillAreaBelowCandles = value;
                OnPropertyChanged();
            }
        }

        public string LightThemeStyles
        {
            get
            {
                // GetTextResource searches the assembly holding Utils and returns null for a
                // missing resource; the field then stays null and each read tries again.
                return _lightThemeStyles ?? (_lightThemeStyles = Utils.Utils.GetTextResource("Ixvanix.Models.Styles.QuickChart.lightStyles.css"));
            }
            set
            {
                // Assigning the current text again raises no notification.
                if (_lightThemeStyles == value)
                    return;
                _lightThemeStyles = value;
                OnPropertyChanged();
            }
        }

        public string DarkThemeStyles
        {
            get
            {
                return _darkThemeStyles ?? (_darkThemeStyles = Utils.Utils.GetTextResource("Ixvanix.Models.Styles.QuickChart.darkStyles.css"));
            }
            set
            {
                if (_darkThemeStyles == value)
                    return;
                _darkThemeStyles = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Clearing both fields restores the embedded defaults lazily: nothing is read until a
        /// getter runs.
        /// </summary>
        public void ResetStyles()
        {
            _lightThemeStyles = null;
            _darkThemeStyles = null;
            // Listeners that re-read either property after these notifications get freshly loaded
            // resource text.
            OnPropertyChanged(nameof(DarkThemeStyles));
            OnPropertyChanged(nameof(LightThemeStyles));
        }
    }
}
