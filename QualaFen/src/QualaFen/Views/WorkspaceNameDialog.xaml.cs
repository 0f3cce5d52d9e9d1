/*
 * Hosts the workspace name dialog, bound to the view model passed to its constructor.
 */
namespace QualaFen.Views
{
    internal sealed partial class WorkspaceNameDialog
    {
        internal WorkspaceNameDialog(WorkspaceNameDialogViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
