using System.Windows.Controls;

namespace QualaFen.Views
{
    /// <summary>The feedback dialog: three star ratings and a message.</summary>
    internal sealed partial class FeedbackDialogView : UserControl
    {
        internal FeedbackDialogView(FeedbackDialogViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
