/*
 * Code-behind that sets the given QuickChartsSettingsViewModel as DataContext, then loads the
 * markup.
 */
using System.Windows.Controls;

namespace QualaFen.Views;

internal sealed partial class QuickChartsSettingsView : UserControl
{
    internal QuickChartsSettingsView(QuickChartsSettingsViewModel vm)
    {
        DataContext = vm;
        InitializeComponent();
    }
}
