using System.Windows.Controls;

namespace QualaFen.Views
{
    /// <summary>The hotkeys settings page: shortcut rows grouped by group.</summary>
    internal sealed partial class HotkeysSettingsView : UserControl
    {
        internal HotkeysSettingsView(HotKeySettingsViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
