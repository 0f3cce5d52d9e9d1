/*
 * Provides an attached AutoClose flag for WPF popups and an application-wide mouse hook that
 * closes a tracked popup. Setting the flag makes the popup stop staying open, so WPF can close it
 * when focus leaves it. The static constructor registers a PreviewMouseDown class handler for
 * every UIElement. That handler closes the popup held in the shared static field when a click
 * lands inside a window.
 */
using EvtaRia.Misc;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Ixvanix.App.Misc
{
    public static class PopupExtension
    {
        /// <summary>
        /// Shared by every popup; OnPreviewMouseDown returns at once while this is null.
        /// </summary>
        private static Popup popupOpen;

        public static readonly DependencyProperty AutoCloseProperty = DependencyProperty.RegisterAttached(
            "AutoClose",
            typeof(bool),
            typeof(PopupExtension),
            new PropertyMetadata(false, new PropertyChangedCallback(OnAutoCloseChanged)));

        private static void OnAutoCloseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as Popup).StaysOpen = false;
            var popup = d as Popup;

            (d as Popup).Opened += (sender, args) =>
            {
            };

            popup.Closed += (sender, args) =>
            {
            };
        }

        static PopupExtension()
        {
            // Runs once, on first use of the class; a class handler on UIElement sees the
            // tunnelling mouse-down of every element before instance handlers do.
            EventManager.RegisterClassHandler(
                typeof(UIElement),
                UIElement.PreviewMouseDownEvent,
                new MouseButtonEventHandler(OnPreviewMouseDown));
        }

        private static void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (popupOpen == null)
                return;

            // Closes the popup only when the clicked element has a Window ancestor; the window
            // found is not otherwise used.
            if (GuiUtils.FindParent<Window>(e.OriginalSource as DependencyObject) is {} parent)
            {
                popupOpen.IsOpen = false;
            }
        }

        public static bool GetAutoClose(DependencyObject element)
        {
            return (bool)element.GetValue(AutoCloseProperty);
        }

        public static void SetAutoClose(DependencyObject element, bool value)
        {
            element.SetValue(AutoCloseProperty, value);
        }
    }
}
