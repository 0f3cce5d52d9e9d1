using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight;
using MenuItem = EvtaRia.Misc.MenuItem;

namespace EvtaRia.ViewModels
{
    /// <summary>What the header dropdown shows: app name and icon (a click goes home) and two groups of entries.</summary>
    public class DropdownMenuModel : ViewModelBase
    {
        private List<MenuItem> _primaryItems;
        private List<MenuItem> _secondaryItems;

        public string AppName { get; set; }
        public ImageSource AppIcon { get; set; }
        public ICommand HomeCommand { get; set; }
        public bool ShowTabs { get; set; }

        public List<MenuItem> PrimaryItems
        {
            get => _primaryItems;
            set => Set(ref _primaryItems, value);
        }

        public List<MenuItem> SecondaryItems
        {
            get => _secondaryItems;
            set => Set(ref _secondaryItems, value);
        }
    }
}
