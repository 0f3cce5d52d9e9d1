/*
 * Code-behind that sets the given IntervalDialogViewModel as DataContext, then loads the markup.
 */
using System.Windows.Controls;

namespace QualaFen.Views;

internal sealed partial class TimeIntervalAlertDialog : UserControl
{
    public TimeIntervalAlertDialog(IntervalDialogViewModel vm)
    {
        DataContext = vm;
        InitializeComponent();
    }
}
