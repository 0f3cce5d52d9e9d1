/*
 * Code-behind for a dialog view that takes its view model through the constructor and uses it as
 * the data context.
 */
using Ixvanix.Common;
using Ixvanix.Common.Localization;
using System.Windows.Controls;

namespace QualaFen.Views
{
    internal sealed partial class AddToMultiChartDialog : UserControl
    {
        public AddToMultiChartDialog(AddToMultiChartViewModel viewModel)
        { 
            DataContext = viewModel;
            this.InitializeComponent();
        }
    }
}
