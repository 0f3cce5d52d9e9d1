/*
 * Code-behind that sets the given NotificationTestDialogViewModel as DataContext before loading
 * the markup.
 */
using System.Windows.Controls;

namespace QualaFen.Views;

internal sealed partial class InternalTestingToolDialog : UserControl
{
    public InternalTestingToolDialog(NotificationTestDialogViewModel vm)
    {
        DataContext = vm;
        InitializeComponent();
    }
}
