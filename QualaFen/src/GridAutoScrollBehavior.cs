/*
 * Keeps a GridListView scrolled to the bottom as its content changes. On attach it polls every 50
 * ms until the template's PART_ScrollViewer is found, then hooks LayoutUpdated. Each layout pass
 * scrolls to the end when the extent height has moved more than one unit since the last scroll.
 */
using EvtaRia.Controls;
using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Interactivity;

public sealed class GridAutoScrollBehavior : Behavior<GridListView>
{
    private double lastExtentHeight;
    private ScrollViewer scrollViewer;

    public GridAutoScrollBehavior() {}

    protected override async void OnAttached()
    {
        base.OnAttached();

        while (scrollViewer == null)
        {
            scrollViewer = AssociatedObject.Template.FindName("PART_ScrollViewer", AssociatedObject) as ScrollViewer;
            if (scrollViewer == null)
            {
                await Task.Delay(50);
            }
        }

        scrollViewer.LayoutUpdated += OnLayoutUpdated;
    }

    private void OnLayoutUpdated(object sender, EventArgs args)
    {
        // Because of Math.Abs, shrinking also triggers a scroll; for example, a change from 400 to
        // 650 scrolls to 650 and stores 650.
        if (Math.Abs(scrollViewer.ExtentHeight - lastExtentHeight) > 1)
        {
            scrollViewer.ScrollToVerticalOffset(scrollViewer.ExtentHeight);
            lastExtentHeight = scrollViewer.ExtentHeight;
        }
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();

        if (scrollViewer != null)
        {
            scrollViewer.LayoutUpdated -= OnLayoutUpdated;
        }
    }
}
