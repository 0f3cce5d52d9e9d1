using System.ComponentModel;

namespace Ixvanix.Models.Models
{
    public class SettingsBase : INotifyPropertyChanged
    {
        private string _id;

        protected SettingsBase()
        {
            // The full type name is the default Id, so each settings class has one record unless
            // Id is changed.
            Id = GetType().FullName;
        }

        public string Id
        {
            get => _id;
            set => _id = value;
        }

        /// <summary>
        /// Besides real property names, it also carries the marker "SaveSettings", raised by Save.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Invokes PropertyChanged event with specified property name
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// In some dialogs, settings binds to controls, but it doesn't save to DB until
        /// SaveSettings is called. This method helps to overcome this limitation for some type
        /// of dialogs like AlertNotificatorCard
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        public void Save()
        {
            // Saving is not done here: it only raises the "SaveSettings" name, and a subscriber
            // has to do the actual write.
            OnPropertyChanged("SaveSettings");
        }
    }
}
