/*
 * Hosts the charts settings page, bound to the view model handed to its constructor.
 */
using System.Windows.Controls;

namespace QualaFen.Views
{
    /// <summary>The charts settings page.</summary>
    internal sealed partial class ChartsSettingsView : UserControl
    {
        internal ChartsSettingsView(ChartSettingsViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
