using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace EvtaRia.Misc
{
    public static class GuiUtils
    {
        /// <summary>Runs the action on the UI thread: directly when already there, else queued (async) or waited for.</summary>
        public static void Invoke(Action action, bool async = false)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
                action();
            else if (async)
                dispatcher.BeginInvoke(action);
            else
                dispatcher.Invoke(action);
        }

        /// <summary>The nearest visual (or logical) ancestor of type T, the element itself included.</summary>
        public static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            while (child != null && !(child is T))
                child = child is Visual ? VisualTreeHelper.GetParent(child) ?? LogicalTreeHelper.GetParent(child) : LogicalTreeHelper.GetParent(child);
            return child as T;
        }

        /// <summary>The first item of type T in the list (a collection view in its current order).</summary>
        public static T First<T>(IEnumerable items) => items == null ? default : items.OfType<T>().FirstOrDefault();

        /// <summary>Brings the main window to the front, restoring it from the tray or minimized state.</summary>
        public static void ShowApp(bool activate)
        {
            var window = Application.Current?.MainWindow;
            if (window == null) return;
            window.Show();
            if (window.WindowState == WindowState.Minimized) window.WindowState = WindowState.Normal;
            if (activate) window.Activate();
        }
    }
}
