using System.Windows.Controls;

namespace QualaFen.Views
{
    /// <summary>The create-alert dialog; RootGrid hosts the sub-dialog of the chosen alert type.</summary>
    internal sealed partial class CreateAlertDialogView : UserControl
    {
        internal CreateAlertDialogView(CreateAlertDialogViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
