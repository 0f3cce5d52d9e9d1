using System.Windows.Controls;

namespace QualaFen.Views
{
    /// <summary>The "add to quick charts" dialog: the market and the chart interval to watch it in.</summary>
    internal sealed partial class AddToChartsDialogView : UserControl
    {
        internal AddToChartsDialogView(AddToQuickChartsViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
