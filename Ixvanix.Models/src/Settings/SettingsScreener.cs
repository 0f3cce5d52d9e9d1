/*
 * Holds the market screener's settings as change-notifying properties on SettingsBase. Most values
 * live in plain fields with initializers. The view mode, the filter switch and the minimum-volume
 * list are nullable or null and get their default on first read. Every setter stores the value and
 * notifies even when it is unchanged, and none checks ranges or signs. BaseCurrency is an
 * auto-property and so raises no notification.
 */
using Ixvanix.Models.Models;
using Newtonsoft.Json;
using System.Collections.Generic;
using Ixvanix.Models.Utils;

namespace Ixvanix.Models.Settings
{
    public class SettingsScreener : SettingsBase
    {
        private ScreenerViewMode? _viewMode;
        private string _lastUsedExchangeId;
        private string _lastUsedQuoteSymbol;
        private string _lastUsedPreset;
        /// <summary>
        /// Null until first read; MinVolumeEntries then fills it from InitMinVolumes.
        /// </summary>
        private List<MinVolumeEntry> _minVolumes;
        /// <summary>
        /// Unlike the nullable fields, these hold their values from construction, so a fresh
        /// instance already carries them.
        /// </summary>
        private bool _excludeZeroVolumeMarkets = true;
        private int _maxResults = 50;
        private bool _priceGreaterThanZero = true;
        /// <summary>
        /// Nullable yet initialized to true, so the getter's fallback to true applies only if the
        /// field becomes null.
        /// </summary>
        private bool? _enableMinVolumesFilter = true;
        /// <summary>
        /// Gainers use a positive floor (5.0) and losers a negative ceiling (-5.0). The setters
        /// accept any number for either, so the two signs are not enforced.
        /// </summary>
        private double _topGainersMinPercentChange = 5.0;
        private double _topLosersMaxPercentChange = -5.0;
        private double _activeMoversMinPercentChange = 2.0;
        private double _quietAndLiquidMaxPercentChange = 1.0;
        private double _mostVolatileThresholdPercent = 6.5;
        private double _nearHighDistancePercent = 2.0;
        private double _nearLowDistancePercent = 2.0;
        private double _nearLowMinRangePercent = 1.0;
        private double _nearHighMinRangePercent = 1.0;
        private double _quietAndLiquidMinRangePercent = 0.8;

        public SettingsScreener()
        {
        }

        /// <summary>
        /// Null until assigned; there is no default exchange.
        /// </summary>
        public string LastUsedExchangeId
        {
            get => _lastUsedExchangeId;
            set
            {
                _lastUsedExchangeId = value;
                OnPropertyChanged();
            }
        }

        public string LastUsedQuoteSymbol
        {
            get => _lastUsedQuoteSymbol;
            set
            {
                _lastUsedQuoteSymbol = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The home currency the screener presets leave out; USD, the one they single out, unless set.
        /// </summary>
        public string BaseCurrency { get; set; } = "USD";

        public string LastUsedPreset
        {
            get => _lastUsedPreset;
            set
            {
                _lastUsedPreset = value;
                OnPropertyChanged();
            }
        }

        public ScreenerViewMode ScreenerViewMode
        {
            get
            {
                // Inside this property, ScreenerViewMode.Relaxed names the enum member, since the
                // type and the property share a name. The first read stores Relaxed rather than
                // the enum's zero value Compact.
                return _viewMode ?? (_viewMode = ScreenerViewMode.Relaxed).Value;
            }
            set
            {
                _viewMode = value;
                OnPropertyChanged();
            }
        }

        public bool ExcludeZeroVolumeMarkets
        {
            get => _excludeZeroVolumeMarkets;
            set
            {
                _excludeZeroVolumeMarkets = value;
                OnPropertyChanged();
            }
        }

        public bool EnableMinVolumesFilter
        {
            get { return _enableMinVolumesFilter ?? (bool)(_enableMinVolumesFilter = true); }
            set
            {
                _enableMinVolumesFilter = value;
                OnPropertyChanged();
            }
        }

        public List<MinVolumeEntry> MinVolumeEntries
        {
            get
            {
                // The getter hands out the stored list itself, so adding to or editing it changes
                // the settings without any notification; only assigning a new list notifies.
                // Assigning null makes the next read rebuild the defaults.
                return _minVolumes ?? (_minVolumes = InitMinVolumes());
            }
            set
            {
                _minVolumes = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Builds a new list of 20 symbol thresholds on each call, so every fresh settings object
        /// gets its own copy. Values differ widely by symbol, for example 10 for ETH, 100000 for
        /// USDT and 1000000 for SATS.
        /// </summary>
        private List<MinVolumeEntry> InitMinVolumes()
        {
            return new List<MinVolumeEntry>
            {
                new MinVolumeEntry{Symbol = "USDT", MinVolume = 100000},
                new MinVolumeEntry{Symbol = "USDC", MinVolume = 50000},
                new MinVolumeEntry{Symbol = "BTC", MinVolume = 50000},
                new MinVolumeEntry{Symbol = "USD", MinVolume = 25000},
                new MinVolumeEntry{Symbol = "EUR", MinVolume = 25000},
                new MinVolumeEntry{Symbol = "TRY", MinVolume = 25000},
                new MinVolumeEntry{Symbol = "ETH", MinVolume = 10},
                new MinVolumeEntry{Symbol = "BNB", MinVolume = 100},
                new MinVolumeEntry{Symbol = "DAI", MinVolume = 10000},
                new MinVolumeEntry{Symbol = "UST", MinVolume = 10000},
                new MinVolumeEntry{Symbol = "BUSD", MinVolume = 10000},
                new MinVolumeEntry{Symbol = "ZUSD", MinVolume = 10000},
                new MinVolumeEntry{Symbol = "KRW", MinVolume = 10000},
                new MinVolumeEntry{Symbol = "CAD", MinVolume = 10000},
                new MinVolumeEntry{Symbol = "EXC", MinVolume = 25000},
                new MinVolumeEntry{Symbol = "GBP", MinVolume = 10000},
                new MinVolumeEntry{Symbol = "AUD", MinVolume = 10000},
                new MinVolumeEntry{Symbol = "SATS", MinVolume = 1000000},
                new MinVolumeEntry{Symbol = "XBT", MinVolume = 10000},
                new MinVolumeEntry{Symbol = "XXBT", MinVolume = 10000},
            };
        }

        /// <summary>
        /// Stored without bounds, so zero or a negative count is kept as given.
        /// </summary>
        public int MaxResults
        {
            get => _maxResults;
            set
            {
                _maxResults = value;
                OnPropertyChanged();
            }
        }

        public bool PriceGreaterThanZero
        {
            get => _priceGreaterThanZero;
            set
            {
                _priceGreaterThanZero = value;
                OnPropertyChanged();
            }
        }

        public double TopGainersMinPercentChange
        {
            get => _topGainersMinPercentChange;
            set
            {
                _topGainersMinPercentChange = value;
                OnPropertyChanged();
            }
        }

        public double TopLosersMaxPercentChange
        {
            get => _topLosersMaxPercentChange;
            set
            {
                _topLosersMaxPercentChange = value;
                OnPropertyChanged();
            }
        }

        public double ActiveMoversMinPercentChange
        {
            get => _activeMoversMinPercentChange;
            set
            {
                _activeMoversMinPercentChange = value;
                OnPropertyChanged();
            }
        }

        public double QuietAndLiquidMaxPercentChange
        {
            get => _quietAndLiquidMaxPercentChange;
            set
            {
                _quietAndLiquidMaxPercentChange = value;
                OnPropertyChanged();
            }
        }

        public double MostVolatileThresholdPercent
        {
            get => _mostVolatileThresholdPercent;
            set
            {
                _mostVolatileThresholdPercent = value;
                OnPropertyChanged();
            }
        }

        public double NearHighDistancePercent
        {
            get => _nearHighDistancePercent;
            set
            {
                _nearHighDistancePercent = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Near-low and near-high each have their own distance and range fields, so changing one
        /// side leaves the other untouched.
        /// </summary>
        public double NearLowDistancePercent
        {
            get => _nearLowDistancePercent;
            set
            {
                _nearLowDistancePercent = value;
                OnPropertyChanged();
            }
        }

        public double NearLowMinRangePercent
        {
            get => _nearLowMinRangePercent;
            set
            {
                _nearLowMinRangePercent = value;
                OnPropertyChanged();
            }
        }

        public double NearHighMinRangePercent
        {
            get => _nearHighMinRangePercent;
            set
            {
                _nearHighMinRangePercent = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Defaults to 0.8, below the 1.0 used for the near-high and near-low ranges.
        /// </summary>
        public double QuietAndLiquidMinRangePercent
        {
            get => _quietAndLiquidMinRangePercent;
            set
            {
                _quietAndLiquidMinRangePercent = value;
                OnPropertyChanged();
            }
        }
    }
}
