/*
 * Holds three switches, each false by default and stored on first read. No check here ties them
 * together, so WriteEnabled or AutomationEnabled can be true while Enabled is false.
 */
using Ixvanix.Models.Models;

namespace Ixvanix.Models.Settings
{
    public class SettingsMcp : SettingsBase
    {
        private bool? _enabled;
        private bool? _writeEnabled;
        private bool? _automationEnabled;

        public bool Enabled
        {
            get => _enabled ?? (_enabled = false).Value;
            set
            {
                // Guards compare with the nullable field, so before any read, the first assignment
                // of false still raises.
                if (value == _enabled) return;
                _enabled = value;
                OnPropertyChanged(nameof(Enabled));
            }
        }

        public bool WriteEnabled
        {
            get => _writeEnabled ?? (_writeEnabled = false).Value;
            set
            {
                if (value == _writeEnabled) return;
                _writeEnabled = value;
                OnPropertyChanged(nameof(WriteEnabled));
            }
        }

        public bool AutomationEnabled
        {
            get => _automationEnabled ?? (_automationEnabled = false).Value;
            set
            {
                if (value == _automationEnabled) return;
                _automationEnabled = value;
                OnPropertyChanged(nameof(AutomationEnabled));
            }
        }
    }
}
