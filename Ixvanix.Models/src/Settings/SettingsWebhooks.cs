/*
 * Holds the webhook switch and list. Enabled defaults to false, and an empty list is created on
 * first read.
 */
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Services;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Ixvanix.Models.Settings
{
    public class SettingsWebhooks : SettingsBase
    {
        private bool? _enabled;
        private List<WebhookEntry> _webhooks;

        public SettingsWebhooks()
        {
        }

        public bool Enabled
        {
            get { return _enabled ?? (bool)(_enabled = false); }
            set
            {
                if (value == _enabled)
                    return;
                _enabled = value;
                OnPropertyChanged();
            }
        }

        public List<WebhookEntry> Webhooks
        {
            get => _webhooks ?? (_webhooks = new List<WebhookEntry>());
            set
            {
                _webhooks = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Adds in place, so duplicates are kept, then raises a notification for Webhooks, since a
        /// List does not report its own changes.
        /// </summary>
        public void AddEntry(WebhookEntry model)
        {
            Webhooks.Add(model);
            RaisePropertyChanged(nameof(Webhooks));
        }

        public void RemoveEntry(WebhookEntry model)
        {
            // Notifies even when the entry was absent and Remove found nothing.
            Webhooks.Remove(model);
            RaisePropertyChanged(nameof(Webhooks));
        }
    }
}
