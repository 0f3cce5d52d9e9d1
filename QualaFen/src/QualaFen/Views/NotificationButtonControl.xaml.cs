/*
 * Code-behind for a parameterless control that only loads its markup.
 */
using System.Windows.Controls;

namespace QualaFen.Views;

public sealed partial class NotificationButtonView : UserControl
{
    public NotificationButtonView()
    {
        InitializeComponent();
    }
}
