/*
 * Holds outgoing mail settings: an on/off switch, a provider name, server host, port and SSL flag,
 * credentials, sender identity and a recipient list. Provider defaults to the Gmail preset's name.
 * Nothing here copies a preset's Host, Port or SSL flag into these fields: Host stays null and
 * Port has its own default.
 */
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Services;
using System.Collections.Generic;

namespace Ixvanix.Models.Settings
{
    public class SettingsEmail : SettingsBase
    {
        private bool? _enabled;
        private string _provider;
        private string _host;
        private bool? _enableSsl;
        private int? _port;
        private string _username;
        private string _password;
        private string _senderEmail;
        private string _senderDisplayName;
        private List<EmailRecipientEntry> _recipients;
        
        public bool Enabled
        {
            // Guards compare against the raw nullable field. Before any read, the field is null,
            // so assigning the default false still raises once.
            get => _enabled ?? (_enabled = false).Value;
            set
            {
                if (value == _enabled) return;
                _enabled = value;
                OnPropertyChanged(nameof(Enabled));
            }
        }

        public string Provider
        {
            // Defaults to the Gmail preset name and stores it on first read.
            get => _provider ?? (_provider = Settings.EmailProviderPresets.Gmail);
            set
            {
                if (value == _provider) return;
                _provider = value;
                OnPropertyChanged(nameof(Provider));
            }
        }

        public string Host
        {
            get => _host;
            set
            {
                if (value == _host) return;
                _host = value;
                OnPropertyChanged(nameof(Host));
            }
        }

        public bool EnableSsl
        {
            // Defaults to true and stores it on first read.
            get => _enableSsl ?? (_enableSsl = true).Value;
            set
            {
                if (value == _enableSsl) return;
                _enableSsl = value;
                OnPropertyChanged(nameof(EnableSsl));
            }
        }

        public int Port
        {
            // Defaults to 25 and stores it on first read. This is independent of the 587 listed in
            // the presets.
            get => _port ?? (_port = 25).Value;
            set
            {
                if (value == _port) return;
                _port = value;
                OnPropertyChanged(nameof(Port));
            }
        }

        public string Username
        {
            get => _username;
            set
            {
                if (value == _username) return;
                _username = value;
                OnPropertyChanged(nameof(Username));
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                if (value == _password) return;
                _password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        public List<EmailRecipientEntry> Recipients
        {
            get => _recipients ?? (_recipients = new List<EmailRecipientEntry>());
            set
            {
                // Equals on two lists compares references. Reassigning the same instance raises
                // nothing, and a different list replaces it and raises even if its contents are
                // equal.
                if (Equals(value, _recipients)) return;

                _recipients = value;
                OnPropertyChanged(nameof(Recipients));
            }
        }

        public string SenderEmail
        {
            get => _senderEmail;
            set
            {
                if (value == _senderEmail) return;
                _senderEmail = value;
                // Raises through RaisePropertyChanged rather than OnPropertyChanged, as the Add
                // and Remove helpers below do.
                RaisePropertyChanged(nameof(SenderEmail));
            }
        }

        public string SenderDisplayName
        {
            // Falls back to a fixed display name, stored on first read.
            get => _senderDisplayName ?? (_senderDisplayName = "Algo-Chan");
            set
            {
                if (value == _senderDisplayName) return;
                _senderDisplayName = value;
                OnPropertyChanged(nameof(SenderDisplayName));
            }
        }
        /// <summary>
        /// Adds in place and then raises Recipients, since mutating the list bypasses the setter.
        /// The entry is added even if it is already present.
        /// </summary>
        public void AddRecipient(EmailRecipientEntry model)
        {
            Recipients.Add(model);
            RaisePropertyChanged(nameof(Recipients));
        }
        /// <summary>
        /// Remove drops the first equal entry. The change is raised even when nothing matched.
        /// </summary>
        public void RemoveRecipient(EmailRecipientEntry model)
        {
            Recipients.Remove(model);
            RaisePropertyChanged(nameof(Recipients));
        }
    }
}
