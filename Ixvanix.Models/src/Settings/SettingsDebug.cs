/*
 * Holds debug settings: a SeqEndpoint address and two flags. Every setter raises a change
 * notification on each assignment.
 */
using Ixvanix.Models.Models;

namespace Ixvanix.Models.Settings
{
    public class SettingsDebug : SettingsBase
    {
        private string _seqEndpoint;
        private bool? _addLogsButtonToMainMenu;
        private bool? _isSeqConnected;

        public string SeqEndpoint
        {
            // A null field reads as a fixed local address without storing it, so assigning null
            // restores that default.
            get => _seqEndpoint ?? "http://localhost:5341/";
            set
            {
                _seqEndpoint = value;
                OnPropertyChanged(nameof(SeqEndpoint));
            }
        }

        public bool? AddLogsButtonToMainMenu
        {
            // Both flags read false while unset, even though they are typed bool?.
            get => _addLogsButtonToMainMenu ?? false;
            set
            {
                _addLogsButtonToMainMenu = value;
                OnPropertyChanged(nameof(AddLogsButtonToMainMenu));
            }
        }

        public bool? IsSeqConnected
        {
            get => _isSeqConnected ?? false;
            set
            {
                _isSeqConnected = value;
                OnPropertyChanged(nameof(IsSeqConnected));
            }
        }
    }
}
