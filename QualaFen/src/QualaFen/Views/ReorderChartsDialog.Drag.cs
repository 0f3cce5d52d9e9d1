using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace QualaFen.Views
{
    public sealed partial class ReorderChartsDialog
    {
        /// <summary>The list row under a point of the list, if any.</summary>
        private ListBoxItem GetItemAt(Point position)
        {
            DependencyObject hit = ItemsListBox.InputHitTest(position) as DependencyObject;
            while (hit != null && !(hit is ListBoxItem)) hit = VisualTreeHelper.GetParent(hit);
            return (ListBoxItem)hit;
        }

        private sealed partial class DragPreviewAdorner
        {
            /// <summary>Moves the preview to the pointer.</summary>
            public void UpdatePosition(Point position)
            {
                _position = position;
                InvalidateVisual();
            }
        }
    }
}
