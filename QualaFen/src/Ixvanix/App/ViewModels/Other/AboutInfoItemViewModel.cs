/*
 * Holds one name and value pair for display and raises a property change on each assignment. The
 * constructor goes through the setters, so the initial values also raise notifications.
 */
using GalaSoft.MvvmLight;

namespace Ixvanix.App.ViewModels.Other
{
    public class AboutInfoItemViewModel : ViewModelBase
    {
        private string _name;
        private string _value;

        #region public properties
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        public string Value
        {
            get => _value;
            set
            {
                _value = value;
                RaisePropertyChanged(() => Value);
            }
        }
        #endregion

        #region public methods
        public AboutInfoItemViewModel(string name, string value)
        {
            Name = name;
            Value = value;
        }
        #endregion
    }
}
