/*
 * Holds Telegram notification settings as change-notifying properties on SettingsBase. Enabled
 * defaults to false on first read and the string values start null. Only Enabled and ChatId skip
 * notifying when set to their current value.
 */
using Ixvanix.Models.Models;
using Newtonsoft.Json;

namespace Ixvanix.Models.Settings
{
    public class SettingsTelegram : SettingsBase
    {
        private bool? _enabled;
        private string _apiKey;
        private string _userId;
        private string _chatId;
        private string _userName;
        private string _firstName;

        public SettingsTelegram()
        {
        }

        public bool Enabled
        {
            get { return _enabled ?? (bool)(_enabled = false); }
            set
            {
                // Compares against the nullable field: before any read or set the field is null,
                // so setting false still differs, stores and notifies.
                if (value == _enabled)
                    return;
                _enabled = value;
                OnPropertyChanged();
            }
        }

        public string ChatId
        {
            get => _chatId;
            set
            {
                if (value == _chatId)
                    return;
                _chatId = value;
                OnPropertyChanged();
            }
        }

        public string ApiKey
        {
            get => _apiKey;
            set
            {
                // ApiKey and the properties below notify on every set, even when the value is
                // unchanged.
                _apiKey = value;
                OnPropertyChanged();
            }
        }

        public string UserId
        {
            get => _userId;
            set
            {
                _userId = value;
                OnPropertyChanged();
            }
        }

        public string FirstName
        {
            get => _firstName;
            set
            {
                _firstName = value;
                OnPropertyChanged();
            }
        }

        public string UserName
        {
            get => _userName;
            set
            {
                _userName = value;
                OnPropertyChanged();
            }
        }
    }
}
