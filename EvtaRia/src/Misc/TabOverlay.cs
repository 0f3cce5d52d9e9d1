using System.Windows;
using System.Windows.Media;
using EvtaRia.Controls;

namespace EvtaRia.Misc
{
    /// <summary>A tab view that offers an overlay for dialogs shown over that tab.</summary>
    public interface ITabOverlay
    {
        SubDialogOverlay Overlay { get; }
    }

    public static class TabOverlayExtensions
    {
        /// <summary>The nearest enclosing ITabOverlay of the element, the element itself included; null when none.</summary>
        public static ITabOverlay GetCurrentTabOverlay(this FrameworkElement element)
        {
            DependencyObject current = element;
            while (current != null && !(current is ITabOverlay))
                current = VisualTreeHelper.GetParent(current) ?? LogicalTreeHelper.GetParent(current);
            return current as ITabOverlay;
        }
    }
}
