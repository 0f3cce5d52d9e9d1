/*
 * Holds general application settings: time zone id, skin, language, tray and update options, main
 * window placement, notification switches, error report consent and the last used version. Setters
 * store the value and raise through OnPropertyChanged; only IsInitialized and LastUsedVersion skip
 * unchanged values. Defaults come in two styles. Non-nullable properties write their default into
 * the field on first read. The bool? properties answer with a default but leave the field null, so
 * through them an explicit choice cannot be told apart from an unset one.
 */
using Ixvanix.Models.Models;

namespace Ixvanix.Models.Settings
{
    public class SettingsCommon : SettingsBase
    {
        private string _tradingViewTimezoneId;
        private bool? _minimizeToTray;
        private bool? _autoUpdates;
        private double? _mainWindowLeft;
        private double? _mainWindowTop;
        private double? _mainWindowWidth;
        private double? _mainWindowHeight;
        private string _lastUsedExchangeId;
        private string _lastUsedVersion;
        private bool? _mainWindowIsMaximized;
        private bool? _popupNotificationsEnabled;
        private bool? _soundForPopupNotificationsEnabled;
        private bool? _popupNotificationsShowInApp;
        private bool? _telegramNotificationsEnabled;
        private string _skin;
        private string _language;
        private bool _isInitialized;
        private bool? _showUpdateDetails;

        public string TradingViewTimeZoneId
        {
            // No default: this stays null until a time zone id is assigned.
            get => _tradingViewTimezoneId;
            set
            {
                _tradingViewTimezoneId = value;
                OnPropertyChanged(nameof(TradingViewTimeZoneId));
            }
        }

        public string Skin
        {
            // Falls back to a fixed skin name, stored on first read so later reads return the same
            // value.
            get => _skin ?? (_skin = "Claude Light - Founders Edition");
            set
            {
                _skin = value;
                OnPropertyChanged(nameof(Skin));
            }
        }

        public string Language
        {
            // Falls back to the language code "en", stored on first read.
            get => _language ?? (_language = "en");
            set
            {
                _language = value;
                OnPropertyChanged(nameof(Language));
            }
        }

        public bool? MinimizeToTray
        {
            // Typed bool? but never null on read: a null field reads as false and is not stored.
            // Assigning null therefore reads back as false.
            get => _minimizeToTray ?? false;
            set
            {
                _minimizeToTray = value;
                OnPropertyChanged(nameof(MinimizeToTray));
            }
        }

        public bool AutoUpdates
        {
            // Defaults to true and stores it on first read.
            get => _autoUpdates ?? (_autoUpdates = true).Value;
            set
            {
                _autoUpdates = value;
                OnPropertyChanged(nameof(AutoUpdates));
            }
        }

        /// <summary>
        /// Window position and size have no defaults. Null means no saved value, and each of the
        /// four can be null independently of the others.
        /// </summary>
        public double? MainWindowLeft
        {
            get => _mainWindowLeft;
            set
            {
                _mainWindowLeft = value;
                OnPropertyChanged(nameof(MainWindowLeft));
            }
        }

        public double? MainWindowTop
        {
            get => _mainWindowTop;
            set
            {
                _mainWindowTop = value;
                OnPropertyChanged(nameof(MainWindowTop));
            }
        }

        public double? MainWindowWidth
        {
            get => _mainWindowWidth;
            set
            {
                _mainWindowWidth = value;
                OnPropertyChanged(nameof(MainWindowWidth));
            }
        }

        public string LastUsedExchangeId
        {
            get => _lastUsedExchangeId;
            set
            {
                _lastUsedExchangeId = value;
                OnPropertyChanged(nameof(LastUsedExchangeId));
            }
        }

        public double? MainWindowHeight
        {
            get => _mainWindowHeight;
            set
            {
                _mainWindowHeight = value;
                OnPropertyChanged(nameof(MainWindowHeight));
            }
        }

        public bool? MainWindowIsMaximized
        {
            // An unset field reads as true, so a fresh settings object reports the window as
            // maximized.
            get => _mainWindowIsMaximized ?? true;
            set
            {
                _mainWindowIsMaximized = value;
                OnPropertyChanged(nameof(MainWindowIsMaximized));
            }
        }

        public bool? PopupNotificationsEnabled
        {
            // Popup notifications read as enabled while unset, without storing that default.
            get => _popupNotificationsEnabled ?? true;
            set
            {
                _popupNotificationsEnabled = value;
                OnPropertyChanged(nameof(PopupNotificationsEnabled));
            }
        }

        public bool ShowUpdateDetails
        {
            // Defaults to true and stores it on first read.
            get => _showUpdateDetails ?? (_showUpdateDetails = true).Value;
            set
            {
                _showUpdateDetails = value;
                OnPropertyChanged(nameof(ShowUpdateDetails));
            }
        }

        public bool PopupNotificationsShowInApp
        {
            // Defaults to false and stores it on first read.
            get => _popupNotificationsShowInApp ?? (_popupNotificationsShowInApp = false).Value;
            set
            {
                _popupNotificationsShowInApp = value;
                OnPropertyChanged(nameof(PopupNotificationsShowInApp));
            }
        }

        public bool? SoundForPopupNotificationsEnabled
        {
            // Popup sound reads as enabled while unset.
            get => _soundForPopupNotificationsEnabled ?? true;
            set
            {
                _soundForPopupNotificationsEnabled = value;
                OnPropertyChanged(nameof(SoundForPopupNotificationsEnabled));
            }
        }

        public bool? TelegramNotificationsEnabled
        {
            // Reads false while unset, and the default is not stored.
            get => _telegramNotificationsEnabled ?? false;
            set
            {
                _telegramNotificationsEnabled = value;
                OnPropertyChanged(nameof(TelegramNotificationsEnabled));
            }
        }

        public bool IsInitialized
        {
            get => _isInitialized;
            set
            {
                // Plain bool with an equality guard, so assigning the value it already holds
                // raises nothing.
                if (value == _isInitialized) return;
                _isInitialized = value;
                OnPropertyChanged(nameof(IsInitialized));
            }
        }

        /// <summary>
        /// Consent fields have no defaults: SendErrorReports starts false, and the time and source
        /// start null.
        /// </summary>
        private bool _sendErrorReports;
        private System.DateTime? _errorReportsConsentAt;
        private string _errorReportsConsentSource;

        /// <summary>The user's choice on sending error reports, with when and where it was last made.</summary>
        public bool SendErrorReports { get => _sendErrorReports; set { _sendErrorReports = value; OnPropertyChanged(nameof(SendErrorReports)); } }
        /// <summary>
        /// Like SendErrorReports, these setters raise even when the value is unchanged.
        /// </summary>
        public System.DateTime? ErrorReportsConsentAt { get => _errorReportsConsentAt; set { _errorReportsConsentAt = value; OnPropertyChanged(nameof(ErrorReportsConsentAt)); } }
        public string ErrorReportsConsentSource { get => _errorReportsConsentSource; set { _errorReportsConsentSource = value; OnPropertyChanged(nameof(ErrorReportsConsentSource)); } }

        public string LastUsedVersion
        {
            get => _lastUsedVersion;
            set
            {
                // String equality guard: assigning the same version text, or null while unset,
                // raises nothing.
                if (_lastUsedVersion == value) return;
                _lastUsedVersion = value;
                OnPropertyChanged(nameof(LastUsedVersion));
            }
        }
    }
}
