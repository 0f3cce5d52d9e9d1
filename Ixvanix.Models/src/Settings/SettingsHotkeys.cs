/*
 * Holds hotkey overrides as a string-to-string map that is created empty on first read. Its setter
 * always raises, but edits made inside the map raise nothing.
 */
using System.Collections.Generic;
using Ixvanix.Models.Models;

namespace Ixvanix.Models.Settings
{
    public class SettingsHotkeys : SettingsBase
    {
        private Dictionary<string, string> _overrides;

        public Dictionary<string, string> Overrides
        {
            get => _overrides ?? (_overrides = new Dictionary<string, string>());
            set
            {
                _overrides = value;
                OnPropertyChanged(nameof(Overrides));
            }
        }
    }
}
