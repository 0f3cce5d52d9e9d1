/*
 * Holds an on/off switch and a list of LocalAppEntry items. Helpers edit the list in place and
 * then raise LocalApps themselves, because in-place edits never reach the setter.
 */
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Services;
using System.Collections.Generic;

namespace Ixvanix.Models.Settings
{
    public class SettingsLocalApps : SettingsBase
    {
        private bool? _enabled;
        
        private List<LocalAppEntry> _localApps;

        public bool Enabled
        {
            // Defaults to false and stores it on first read.
            get => _enabled ?? (_enabled = false).Value;
            set
            {
                if (value == _enabled) return;
                _enabled = value;
                OnPropertyChanged(nameof(Enabled));
            }
        }

        public List<LocalAppEntry> LocalApps
        {
            get => _localApps ?? (_localApps = new List<LocalAppEntry>());
            set
            {
                // Reference comparison: the same list instance is ignored, while any other list,
                // even one with equal contents, replaces it and raises.
                if (Equals(value, _localApps)) return;
                
                _localApps = value;
                OnPropertyChanged(nameof(LocalApps));
            }
        }

        public void AddApp(LocalAppEntry model)
        {
            LocalApps.Add(model);
            RaisePropertyChanged(nameof(LocalApps));
        }

        public void RemoveApp(LocalAppEntry model)
        {
            // Raises even if the entry was not in the list.
            LocalApps.Remove(model);
            RaisePropertyChanged(nameof(LocalApps));
        }
    }
}
